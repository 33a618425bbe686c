// Stand-in for the WeChat Pay server (barcode pay, order query, refund, refund query), written only
// from what DLL.WxPay.WxPayDLL needs. Requests and answers are the field/value pairs of the WeChat Pay
// interface (out_trade_no, total_fee in fen, return_code, result_code, err_code, ...). WeChat Pay is a
// billing service: this stand-in makes no network call and answers "not paid" (pay fails, no order,
// no refund). Only a test's own call may set WxPayServer.AnswerPaid; then pay answers success with
// the request's total_fee and query/refund/refund query find that order.
using System;
using System.Collections.Generic;

namespace WxPayService
{
    public static class WxPayServer
    {
        /// <summary>
        /// Test-only switch: false (default) = every order is unpaid; true = pay succeeds.
        /// </summary>
        public static bool AnswerPaid;

        // Orders paid while AnswerPaid was set: { out_trade_no, transaction_id, total_fee, refunded fee }.
        private static readonly List<string[]> orders = new List<string[]>();

        /// <summary>
        /// 刷卡支付
        /// </summary>
        public static Dictionary<string, string> Micropay(IDictionary<string, string> request)
        {
            if (!AnswerPaid)
            {
                return Fail("TRADE_ERROR", "支付失败，用户未付款");
            }
            string[] order = { request["out_trade_no"], Guid.NewGuid().ToString("N"), request["total_fee"], "0" };
            orders.Add(order);
            return Success(order);
        }

        /// <summary>
        /// 查询订单
        /// </summary>
        public static Dictionary<string, string> OrderQuery(IDictionary<string, string> request)
        {
            string[] order = Find(request);
            if (order == null)
            {
                return Fail("ORDERNOTEXIST", "此交易订单号不存在");
            }
            Dictionary<string, string> answer = Success(order);
            answer["trade_state"] = order[3] == "0" ? "SUCCESS" : "REFUND";
            return answer;
        }

        /// <summary>
        /// 申请退款
        /// </summary>
        public static Dictionary<string, string> Refund(IDictionary<string, string> request)
        {
            string[] order = Find(request);
            if (order == null)
            {
                return Fail("ORDERNOTEXIST", "此交易订单号不存在");
            }
            order[3] = (decimal.Parse(order[3]) + decimal.Parse(request["refund_fee"])).ToString();
            Dictionary<string, string> answer = Success(order);
            answer["out_refund_no"] = request["out_refund_no"];
            answer["refund_id"] = Guid.NewGuid().ToString("N");
            answer["refund_fee"] = request["refund_fee"];
            return answer;
        }

        /// <summary>
        /// 查询退款
        /// </summary>
        public static Dictionary<string, string> RefundQuery(IDictionary<string, string> request)
        {
            string[] order = Find(request);
            if (order == null || order[3] == "0")
            {
                return Fail("REFUNDNOTEXIST", "退款订单查询失败");
            }
            Dictionary<string, string> answer = Success(order);
            answer["refund_fee"] = order[3];
            return answer;
        }

        private static string[] Find(IDictionary<string, string> request)
        {
            request.TryGetValue("out_trade_no", out string outTradeNo);
            request.TryGetValue("transaction_id", out string transactionId);
            return AnswerPaid ? orders.Find(o => o[0] == outTradeNo || o[1] == transactionId) : null;
        }

        private static Dictionary<string, string> Success(string[] order)
        {
            return new Dictionary<string, string> { { "return_code", "SUCCESS" }, { "result_code", "SUCCESS" }, { "out_trade_no", order[0] }, { "transaction_id", order[1] }, { "total_fee", order[2] } };
        }

        private static Dictionary<string, string> Fail(string errCode, string errCodeDes)
        {
            return new Dictionary<string, string> { { "return_code", "SUCCESS" }, { "result_code", "FAIL" }, { "err_code", errCode }, { "err_code_des", errCodeDes } };
        }
    }
}
