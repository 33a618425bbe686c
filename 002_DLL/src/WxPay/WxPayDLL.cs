/*
 * Wraps WxPayServer calls for scan-code payment, refund, order query and refund query, and turns
 * each reply dictionary into an IHashObject carrying ERROR_CODE and ERROR_MSG. Payment and refund
 * build a prefixed merchant number, log the request and the reply through PayLog, and require
 * SUCCESS in both return_code and result_code. On success they record the transaction through the
 * shared PayDAL. The two query methods share QueryParam and return the order total (alltotal, the
 * same name as WxRefundPay's argument) and the refunded fee, both in fen. NUM0 means success, NUM4
 * a gateway failure or unpaid order, and NUM3 an exception caught by the pay or refund method.
 */
using System;
using System.Collections.Generic;
using Carpa.Web.Script;
using DAL.Pay;
using DLL.Utils;
using DLL.WxPay.Libs;
using WxPayService;

namespace DLL.WxPay
{
    /// <summary>
    /// 微信支付（刷卡支付、退款、订单查询、退款查询），金额单位为分
    /// </summary>
    public class WxPayDLL
    {
        /// <summary>
        /// One instance shared by every static call, and used only after a successful gateway
        /// reply.
        /// </summary>
        private static PayDAL dal = new PayDAL();

        /// <summary>
        /// 微信刷卡支付，成功后写入微信支付信息表
        /// </summary>
        public static IHashObject WxPay(string dbName, int vchtype, int vchcode, string body, string guid, string wxmchid, string authCode, double totalFee)
        {
            IHashObject ret = new HashObject();
            try
            {
                // The merchant number is "HH-ZF", then at most the first 10 characters of dbName,
                // then the 17 digits. For example, dbName "shopdatabase01" gives "HH-ZFshopdataba"
                // followed by the digits. A null dbName throws here and ends in NUM3.
                string outtradeno = string.Format("{0}{1}{2}{3}", "HH-", "ZF", dbName.Length > 10 ? dbName.Substring(0, 10) : dbName, WxPayApi.GenerateOutTradeNo());
                Dictionary<string, string> param = new Dictionary<string, string>();
                param["sub_mch_id"] = wxmchid;
                param["body"] = body;
                param["out_trade_no"] = outtradeno;
                // totalFee is already in fen. Convert.ToInt64 rounds to the nearest integer with
                // ties to even, so 12.5 becomes 12.
                param["total_fee"] = Convert.ToInt64(totalFee).ToString();
                param["auth_code"] = authCode;
                PayLog.WriteLog(PayCategory.Pay, "微信刷卡支付：发送", string.Join(",", param));
                Dictionary<string, string> result = WxPayServer.Micropay(param);
                PayLog.WriteLog(PayCategory.Pay, "微信刷卡支付：结果", string.Join(",", result));
                // On a rejected reply the merchant number is still returned with NUM4; the
                // exception path returns none.
                if (!IsSuccess(result))
                {
                    ret[Numeric.ERROR_CODE] = Numeric.NUM4;
                    ret[Numeric.ERROR_MSG] = ErrMsg(result);
                    ret["outtradeno"] = outtradeno;
                    return ret;
                }
                // The amount is stored in yuan by dividing by 100, so 1250 fen becomes 12.50. The
                // final false here, set to true in WxRefundPay, separates payment rows from refund
                // rows.
                if (dal.InsertWxPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), guid, wxmchid, outtradeno, result["transaction_id"], Convert.ToDecimal(totalFee) / 100, "", "wx", false) != 1)
                {
                    // A failed insert is only logged; the method still reports NUM0 because the
                    // gateway has already accepted the payment.
                    PayLog.WriteLog(PayCategory.Pay, "插入微信支付信息表失败", string.Format("Vchcode:{0},VchType:{1},TradeId:{2},WxTradeId:{3},WxMchID:{4}", vchcode, vchtype, outtradeno, result["transaction_id"], wxmchid));
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["outtradeno"] = outtradeno;
                return ret;
            }
            catch (Exception ex)
            {
                // This also catches a missing transaction_id, return_code or result_code in the
                // reply, since the dictionary indexer throws on an absent key.
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 微信退款，成功后写入微信退款信息
        /// </summary>
        public static IHashObject WxRefundPay(string dbName, int vchtype, int vchcode, string guid, string wxmchid, string wxtradeid, string tradeid, string total, string alltotal)
        {
            IHashObject ret = new HashObject();
            try
            {
                // Same scheme as the payment number, with the prefix "HH-TK" instead of "HH-ZF".
                string outrefundno = string.Format("{0}{1}{2}{3}", "HH-", "TK", dbName.Length > 10 ? dbName.Substring(0, 10) : dbName, WxPayApi.GenerateOutTradeNo());
                Dictionary<string, string> param = new Dictionary<string, string>();
                param["sub_mch_id"] = wxmchid;
                param["out_trade_no"] = tradeid;
                param["transaction_id"] = wxtradeid;
                param["out_refund_no"] = outrefundno;
                // total_fee is the whole order amount and refund_fee the part being refunded; both
                // strings go to the gateway unchanged, as fen.
                param["total_fee"] = alltotal;
                param["refund_fee"] = total;
                PayLog.WriteLog(PayCategory.Refund, "微信退款：发送", string.Join(",", param));
                Dictionary<string, string> result = WxPayServer.Refund(param);
                PayLog.WriteLog(PayCategory.Refund, "微信退款：结果", string.Join(",", result));
                if (!IsSuccess(result))
                {
                    ret[Numeric.ERROR_CODE] = Numeric.NUM4;
                    ret[Numeric.ERROR_MSG] = ErrMsg(result);
                    // The refund number is returned under the same "outtradeno" key that payments
                    // use.
                    ret["outtradeno"] = outrefundno;
                    return ret;
                }
                // The gateway's refund_id is stored. total must parse as a decimal here, or the
                // catch returns NUM3 after the refund has already gone through.
                if (dal.InsertWxPayInfo(dbName, vchcode.ToString(), vchtype.ToString(), guid, wxmchid, outrefundno, result["refund_id"], Convert.ToDecimal(total) / 100, "", "wx", true) != 1)
                {
                    PayLog.WriteLog(PayCategory.Refund, "插入微信退款信息表失败", string.Format("Vchcode:{0},VchType:{1},RefundTradeId:{2},WxRefundTradeId:{3},WxMchID:{4}", vchcode, vchtype, outrefundno, result["refund_id"], wxmchid));
                }
                ret[Numeric.ERROR_CODE] = Numeric.NUM0;
                ret[Numeric.ERROR_MSG] = "";
                ret["outtradeno"] = outrefundno;
                return ret;
            }
            catch (Exception ex)
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM3;
                ret[Numeric.ERROR_MSG] = ex.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取该订单的付款可退金额（alltotal，单位分）
        /// </summary>
        public static IHashObject GetWxTotalFee(string tradeid, string wxtradeid, string wxmchid)
        {
            // No try/catch here, so a gateway exception or a missing reply key reaches the caller.
            IHashObject ret = new HashObject();
            Dictionary<string, string> result = WxPayServer.OrderQuery(QueryParam(tradeid, wxtradeid, wxmchid));
            PayLog.WriteLog(PayCategory.Refund, "微信订单查询：结果", string.Join(",", result));
            if (!IsSuccess(result))
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM4;
                ret[Numeric.ERROR_MSG] = ErrMsg(result);
                return ret;
            }
            // Only SUCCESS and REFUND pass, so an order that already has a refund can be refunded
            // again; any other state, such as unpaid or closed, gives NUM4.
            if (result["trade_state"] != "SUCCESS" && result["trade_state"] != "REFUND")
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM4;
                ret[Numeric.ERROR_MSG] = "该笔订单未支付成功，无法使用微信退款！";
                return ret;
            }
            ret[Numeric.ERROR_CODE] = Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            // This is the order's total_fee as the gateway reports it; GetRefundData supplies the
            // amount already refunded.
            ret["alltotal"] = Convert.ToDecimal(result["total_fee"]);
            return ret;
        }

        /// <summary>
        /// 获取该订单的已退款金额（refundfee，单位分）
        /// </summary>
        public static IHashObject GetRefundData(string tradeid, string wxtradeid, string wxmchid)
        {
            IHashObject ret = new HashObject();
            Dictionary<string, string> result = WxPayServer.RefundQuery(QueryParam(tradeid, wxtradeid, wxmchid));
            PayLog.WriteLog(PayCategory.Refund, "微信退款查询：结果", string.Join(",", result));
            if (!IsSuccess(result))
            {
                ret[Numeric.ERROR_CODE] = Numeric.NUM4;
                ret[Numeric.ERROR_MSG] = ErrMsg(result);
                return ret;
            }
            ret[Numeric.ERROR_CODE] = Numeric.NUM0;
            ret[Numeric.ERROR_MSG] = "";
            // refund_fee is the refunded amount reported by the gateway, in fen.
            ret["refundfee"] = Convert.ToDecimal(result["refund_fee"]);
            return ret;
        }

        /// <summary>
        /// Both the merchant number and the gateway transaction number are sent under the given
        /// sub-merchant.
        /// </summary>
        private static Dictionary<string, string> QueryParam(string tradeid, string wxtradeid, string wxmchid)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param["sub_mch_id"] = wxmchid;
            param["out_trade_no"] = tradeid;
            param["transaction_id"] = wxtradeid;
            return param;
        }

        private static bool IsSuccess(Dictionary<string, string> result)
        {
            // Both codes must be SUCCESS. The indexer throws KeyNotFoundException if either is
            // absent, which escapes the two query methods.
            return result["return_code"] == "SUCCESS" && result["result_code"] == "SUCCESS";
        }

        private static string ErrMsg(Dictionary<string, string> result)
        {
            string msg;
            // Prefers the business error description and falls back to return_msg; that lookup
            // throws if return_msg is absent too.
            return result.TryGetValue("err_code_des", out msg) ? msg : result["return_msg"];
        }
    }
}
