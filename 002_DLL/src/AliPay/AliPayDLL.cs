/*
 * Static entry points for Alipay barcode payment and refund, each returning an IHashObject whose
 * "result" flag says whether the step succeeded, with "msg" or "errmsg" explaining a failure. A
 * refund runs in three steps: CheckAlipay reads the stored merchant and Alipay trade ids,
 * GetAliTotalFee asks Alipay for the paid total through those ids, and RefundPay sends the refund.
 * MicroPay and RefundPay each build their own merchant serial number, call AliMicroPay, and after
 * a successful call record the trade through PayDAL.InsertAliPayInfo. The last argument is false
 * for a payment and true for a refund. A failed insert is only logged and does not change the
 * returned result.
 */
using Carpa.Web.Script;
using DAL.Pay;
using DLL.Alipay.AlipayBase;
using DLL.WxPay.Libs;
using Aop.Api.Response;
using Aop.Api;
using System;
using System.Data;

namespace DLL.AliPay
{
    public class AliPayDLL
    {
        #region  获取该订单的付款可退金额
        public static IHashObject GetAliTotalFee(string dbName, string tradeid, string alitradeid)
        {
            // Starting from false means every early return reports failure without setting the
            // flag again.
            IHashObject result = new HashObject();
            result["result"] = false;
            AliMicroPay bll = new AliMicroPay(dbName);
            // Query sets ret.result to true only when Alipay answers with the SUCCESS code, and
            // that happens even when the trade itself is unpaid or closed.
            AlipayTradeQueryResponse ret = bll.Query(tradeid, alitradeid);
            double alltotal = 0;
            if (!ret.result)
            {
                result["msg"] = ret.errmsg;
                return result;
            }
            else
            {
                // TryParse leaves alltotal at 0 when TotalAmount is empty or not numeric, so a
                // successful query can still report a total of 0. For example, "12.50" becomes
                // 12.5.
                double.TryParse(ret.TotalAmount, out alltotal);
                // A closed trade is rejected even though the query itself succeeded, and no
                // alltotal is returned in that case.
                if (ret.TradeStatus == AlipayTradeStatus.CLOSED)
                {
                    result["msg"] = "该笔订单已关闭，无法使用支付宝继续退款！";
                    result["result"] = false;
                    return result;
                }
                result["alltotal"] = alltotal;
                result["result"] = true;
                return result;
            }
        }
        #endregion

        #region  检测是否可以使用支付宝退款
        public static IHashObject CheckAlipay(string dbName, string oldvchcode, int vchType)
        {
            IHashObject result = new HashObject();
            result["result"] = false;
            PayDAL dal = new PayDAL();
            // Only the first matching row is used. An order with several stored Alipay records is
            // decided by whichever row the query returns first.
            DataTable aliPayInfo = dal.GetAliPayInfo(dbName, oldvchcode.ToString(), vchType.ToString());
            if (aliPayInfo.Rows.Count == 0)
            {
                result["msg"] = "该订单未使用支付宝付款，无法使用支付宝退款！";
                return result;
            }
            DataRow dr = aliPayInfo.Rows[0];
            string tradeid = dr["tradeid"].ToString();
            string alitradeid = dr["alitradeid"].ToString();
            // Failure needs both ids to be empty. Either id alone is accepted because Query sends
            // both, and Alipay needs only one of them.
            if (string.IsNullOrEmpty(tradeid) && string.IsNullOrEmpty(alitradeid))
            {
                result["msg"] = "缺少支付宝订单查询必要参数，无法退款！";
                return result;
            }

            result["tradeid"] = tradeid;
            result["alitradeid"] = alitradeid;
            result["result"] = true;
            return result;
        } 
        #endregion

        #region  支付宝条码自动付款
        public static IHashObject MicroPay(string dbName, int vchtype, string vchcode, string guid, string body, double total_fee, string auth_code, object goods)
        {
            // A caller-supplied guid is kept. An empty or null one is replaced so that the stored
            // payment record always carries a guid.
            if (string.IsNullOrEmpty(guid))
            {
                guid = System.Guid.NewGuid().ToString();
            }

            // Builds "HH-" + "ZF" + at most the first 10 characters of dbName + a generated
            // number. For example, dbName "ShopDatabase01" contributes "ShopDataba", giving
            // "HH-ZFShopDataba" followed by the generated part. RefundPay uses "TK" in place of
            // "ZF".
            string outtradeno = string.Format("{0}{1}{2}{3}", "HH-", "ZF", dbName.Length > 10 ? dbName.Substring(0, 10) : dbName, DLL.WxPay.Libs.WxPayApi.GenerateOutTradeNo());

            AliMicroPay pay = new AliMicroPay(dbName);
            var result = pay.MicroPay(body, total_fee, auth_code, outtradeno, goods);
            if (result.result)
            {
                string tradeno = result.TradeNo;
                // The payment is recorded only after Alipay reports success. Any return value
                // other than 1 counts as a failed insert.
                int ret = new PayDAL().InsertAliPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), guid, outtradeno, tradeno, Convert.ToDecimal(total_fee), "", "zfb", false);
                if (ret != 1)
                {
                    PayLog.WriteLog(PayCategory.Pay, "插入支付宝支付信息表失败", string.Format("Vchcode:{0},VchType:{1},WxTradeId:{2},TradeId:{3}", vchcode, vchtype, tradeno, outtradeno));
                }
            }
            else
            {
                PayLog.WriteLog(PayCategory.Pay, "条码支付", "条码支付调用异常, 原因 : " + result.Body);
            }

            // outtradeno is returned even when the payment failed, so the caller can still refer
            // to the attempt by its merchant number.
            HashObject retJson = new HashObject();
            retJson["result"] = result.result;
            retJson["errmsg"] = result.errmsg;
            retJson["outtradeno"] = outtradeno;
            return retJson;
        }
        #endregion

        #region  支付宝付款退款
        /// <summary>
        /// vchcode is an int here but a string in MicroPay. Both are converted to strings before
        /// they are stored.
        /// </summary>
        public static IHashObject RefundPay(string dbName, int vchtype, int vchcode, string guid, string tradeid, string alitradeid, double total, double alltotal)
        {
            //退款流水号
            string outtradeno = string.Format("{0}{1}{2}{3}", "HH-", "TK", dbName.Length > 10 ? dbName.Substring(0, 10) : dbName, DLL.WxPay.Libs.WxPayApi.GenerateOutTradeNo());

            // total is formatted by double.ToString, so 12.5 is sent as "12.5". A true result only
            // means Alipay accepted the refund request. Unlike MicroPay, a failed refund is not
            // logged here.
            var result = new AliMicroPay(dbName).Refund(alitradeid, tradeid, total.ToString(), outtradeno);
            if (result.result)
            {
                string tradeno = result.TradeNo;
                // The true flag marks this record as a refund, using the new TK serial number as
                // the merchant id.
                int ret = new PayDAL().InsertAliPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), guid, outtradeno, tradeno, Convert.ToDecimal(total), "", "zfb", true);
                if (ret != 1)
                {
                    PayLog.WriteLog(PayCategory.Refund, "插入支付宝退款信息表失败", string.Format("Vchcode:{0},VchType:{1},RefundTradeId:{2},AliRefundTradeId:{3}", vchcode, vchtype, outtradeno, tradeno));
                }
            }
            HashObject retJson = new HashObject();
            retJson["result"] = result.result;
            retJson["errmsg"] = result.errmsg;
            retJson["outtradeno"] = outtradeno;
            return retJson;
        } 
        #endregion
    }
}
