/*
 * Checks and records Alipay and WeChat Pay payment or refund rows for a voucher through PayDAL.
 * The Check methods read the stored payment for an original voucher and return its trade IDs and
 * amount. They return errorcode 4 when the voucher was not paid that way or has neither trade ID.
 * The Insert methods write one pay or refund row, chosen by isRePay. On any affected-row count
 * other than 1 they log the voucher and IDs through PayLog and return errorcode 500. Results are
 * hashes with errorcode 0 and an empty errormsg on success.
 */
using System;
using DAL.Pay;
using System.Data;
using Carpa.Web.Script;
using DLL.WxPay.Libs;

namespace DLL.Manage
{
    /// <summary>
    /// 描述：支付业务处理
    /// </summary>
    public class PayDLL
    {
        #region 静态变量

        /// <summary>
        /// Shared by CheckAlipay and both Insert methods.
        /// </summary>
        private static PayDAL payDal = new PayDAL();
        #endregion

        #region 静态方法

        /// <summary>
        /// 描述：获取支付宝数据
        /// </summary>
        public static IHashObject CheckAlipay(String dbName, int oldvchcode, int vchType)
        {
            IHashObject retObj = new HashObject();

            DataTable aliUser = payDal.GetAliPayInfo(dbName, oldvchcode.ToString(), vchType.ToString());
            if (aliUser.Rows.Count == 0)
            {
                retObj["errorcode"] = 4;
                retObj["errormsg"] = "该订单未使用支付宝付款，无法使用支付宝退款！";
                return retObj;
            }
            // Only the first row is read; if the payment lookup returns several rows, the rest are
            // ignored.
            DataRow aliUserInfo = aliUser.Rows[0];
            // A null column becomes an empty string through DBNull.ToString, so the check below
            // treats it as missing. paytotal has no such fallback, and Convert.ToDecimal on DBNull
            // throws an exception that this method does not catch.
            string tradeID = aliUserInfo["tradeid"].ToString();
            string aliTradeID = aliUserInfo["alitradeid"].ToString();
            decimal payTotal = Convert.ToDecimal(aliUserInfo["paytotal"]);

            // Either ID alone is enough, and a refund is refused only when both are empty. For
            // example, an empty tradeid with alitradeid set still passes.
            if (string.IsNullOrEmpty(tradeID) && string.IsNullOrEmpty(aliTradeID))
            {
                retObj["errorcode"] = 4;
                retObj["errormsg"] = "缺少支付宝订单查询必要参数，无法退款！";
                return retObj;
            }
            retObj["errorcode"] = 0;
            retObj["errormsg"] = "";
            retObj["tradeid"] = tradeID;
            retObj["alitradeid"] = aliTradeID;
            retObj["paytotal"] = payTotal;
            return retObj;
        }


        /// <summary>
        /// 描述：获取微信数据
        /// </summary>
        public static IHashObject CheckWxpay(String dbName, int oldvchcode, int vchType)
        {
            IHashObject retObj = new HashObject();
            PayDAL dal = new PayDAL();
            DataTable wpUser = dal.GetWxPayInfo(dbName, oldvchcode.ToString(), vchType.ToString());
            if (wpUser.Rows.Count == 0)
            {
                retObj["errorcode"] = 4;
                retObj["errormsg"] = "该订单未使用微信支付付款，无法使用微信支付退款！";
                return retObj;
            }
            DataRow wpUserInfo = wpUser.Rows[0];
            string tradeID = wpUserInfo["tradeid"].ToString();
            string wxTradeID = wpUserInfo["wxtradeid"].ToString();
            string wxMchId = wpUserInfo["wxmchid"].ToString();
            decimal payTotal = Convert.ToDecimal(wpUserInfo["paytotal"]);

            // Same rule as the Alipay check. wxmchid is returned as read, even if it is empty.
            if (string.IsNullOrEmpty(tradeID) && string.IsNullOrEmpty(wxTradeID))
            {
                retObj["errorcode"] = 4;
                retObj["errormsg"] = "缺少微信订单查询必要参数，无法退款！";
                return retObj;
            }

            retObj["errorcode"] = 0;
            retObj["errormsg"] = "";
            retObj["tradeid"] = tradeID;
            retObj["wxtradeid"] = wxTradeID;
            retObj["wxmchid"] = wxMchId;
            retObj["paytotal"] = payTotal;
            return retObj;
        }
        /// <summary>
        /// 描述：录入支付宝数据
        /// </summary>
        public static IHashObject InsertAliPay(String dbName, int vchcode, int vchtype, String ndx_uniqueid, string tradeid, string alitradeid, decimal paytotal, String atypeid, Boolean isRePay, String paytype)
        {
            IHashObject retObj = new HashObject();

            // The DAL takes paytype before isRePay, the reverse of this method's parameter order.
            // A result of 0 rows or of more than 1 row both count as failure.
            if (payDal.InsertAliPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), ndx_uniqueid, tradeid, alitradeid, paytotal, atypeid, paytype, isRePay) != 1)
            {
                var errmsg = isRePay == false ? "插入支付宝支付信息表失败" : "插入支付宝退款信息表失败";
                if (!isRePay)
                {
                    PayLog.WriteLog(1, errmsg, string.Format("Vchcode:{0},VchType:{1},TradeId:{2},AliTradeId:{3}", vchcode, vchtype, tradeid, alitradeid));
                }
                else
                {
                    // For a refund, the same tradeid and alitradeid arguments are logged under
                    // refund labels.
                    PayLog.WriteLog(1, errmsg, string.Format("Vchcode:{0},VchType:{1},RefundTradeId:{2},AliRefundTradeId:{3}", vchcode, vchtype, tradeid, alitradeid));
                }
                
                retObj["errorcode"] = 500;
                retObj["errormsg"] = errmsg;
                return retObj;
            }
            retObj["errorcode"] = 0;
            retObj["errormsg"] = "";
            return retObj;

        }


        /// <summary>
        /// 描述：录入微信数据
        /// </summary>
        public static IHashObject InsertWxPay(String dbName, int vchcode, int vchtype, String ndx_uniqueid, string wxmchid, string tradeid, string wxtradeid, decimal paytotal, String atypeid, Boolean isRePay, String paytype)
        {
            HashObject retObj = new HashObject();
            // Mirrors InsertAliPay, except that the merchant ID is also passed to the DAL and
            // logged.
            if (payDal.InsertWxPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), ndx_uniqueid, wxmchid, tradeid, wxtradeid, paytotal, atypeid, paytype, isRePay) != 1)
            {
                var errmsg = isRePay == false ? "插入微信支付信息表失败" : "插入微信退款信息表失败";
                if (!isRePay)
                {
                    PayLog.WriteLog(0, errmsg, string.Format("Vchcode:{0},VchType:{1},TradeId:{2},WxTradeId:{3},WxMchID:{4}", vchcode, vchtype, tradeid, wxtradeid, wxmchid));
                }
                else
                {
                    PayLog.WriteLog(0, errmsg, string.Format("Vchcode:{0},VchType:{1},RefundTradeId:{2},WxRefundTradeId:{3}`,wxmchid:{4}", vchcode, vchtype, tradeid, wxtradeid, wxmchid));
                }
                
                retObj["errorcode"] = 500;
                retObj["errormsg"] = errmsg;
                return retObj;
            }
            retObj["errorcode"] = 0;
            retObj["errormsg"] = "";
            return retObj;

        }

        #endregion
    }
}
