// Stand-in for the Alipay SDK (namespaces Aop.Api, Aop.Api.Request, Aop.Api.Response), written only
// from how this project calls it (AliMicroPay, AliPayDLL). Alipay is a billing service: this client
// makes no network call and answers "not paid" (pay: code 40004; query/refund: trade not found;
// cancel: succeeded, nothing to undo). Only a test's own call may set DefaultAopClient.AnswerPaid;
// then pay answers success with the request's amount and query/refund find that trade.
using System;
using System.Collections.Generic;
using Aop.Api.Request;
using Aop.Api.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Aop.Api
{
    public interface IAopClient
    {
        AlipayTradePayResponse Execute(AlipayTradePayRequest request);
        AlipayTradeQueryResponse Execute(AlipayTradeQueryRequest request);
        AlipayTradeCancelResponse Execute(AlipayTradeCancelRequest request);
        AlipayTradeRefundResponse Execute(AlipayTradeRefundRequest request);
    }

    public class DefaultAopClient : IAopClient
    {
        /// <summary>
        /// Test-only switch: false (default) = every trade is unpaid; true = pay succeeds.
        /// </summary>
        public static bool AnswerPaid;

        // Trades paid while AnswerPaid was set: { out_trade_no, trade_no, total_amount }.
        private static readonly List<string[]> trades = new List<string[]>();

        public DefaultAopClient(string serverUrl, string appId, string privateKeyPem, string format, string version, string signType, string alipayPublicKey, string charset)
        {
        }

        public AlipayTradePayResponse Execute(AlipayTradePayRequest request)
        {
            if (!AnswerPaid)
            {
                return Answer(new AlipayTradePayResponse(), "40004", "支付失败，买家未付款");
            }
            JObject biz = JObject.Parse(request.BizContent);
            string[] trade = { (string)biz["out_trade_no"], Guid.NewGuid().ToString("N"), (string)biz["total_amount"] };
            trades.Add(trade);
            return Answer(new AlipayTradePayResponse { TradeNo = trade[1] }, "10000", null);
        }

        public AlipayTradeQueryResponse Execute(AlipayTradeQueryRequest request)
        {
            string[] trade = Find(request);
            if (trade == null)
            {
                return Answer(new AlipayTradeQueryResponse(), "40004", "交易不存在");
            }
            return Answer(new AlipayTradeQueryResponse { OutTradeNo = trade[0], TradeStatus = "TRADE_SUCCESS", TotalAmount = trade[2] }, "10000", null);
        }

        public AlipayTradeCancelResponse Execute(AlipayTradeCancelRequest request)
        {
            trades.Remove(Find(request));
            return Answer(new AlipayTradeCancelResponse { RetryFlag = "N" }, "10000", null);
        }

        public AlipayTradeRefundResponse Execute(AlipayTradeRefundRequest request)
        {
            string[] trade = Find(request);
            if (trade == null)
            {
                return Answer(new AlipayTradeRefundResponse(), "40004", "交易不存在");
            }
            return Answer(new AlipayTradeRefundResponse { TradeNo = trade[1] }, "10000", null);
        }

        private static string[] Find(AopRequest request)
        {
            JObject biz = JObject.Parse(request.BizContent);
            return AnswerPaid ? trades.Find(t => t[0] == (string)biz["out_trade_no"] || t[1] == (string)biz["trade_no"]) : null;
        }

        private static T Answer<T>(T response, string code, string subMsg) where T : AopResponse
        {
            response.Code = code;
            response.SubMsg = subMsg;
            response.Body = JsonConvert.SerializeObject(new { code, sub_msg = subMsg });
            return response;
        }
    }

    public abstract class AopRequest
    {
        public string BizContent { get; set; }

        public IDictionary<string, string> GetParameters()
        {
            return new Dictionary<string, string> { { "biz_content", BizContent } };
        }
    }

    public abstract class AopResponse
    {
        public string Code { get; set; }
        public string SubMsg { get; set; }
        public string Body { get; set; }

        // Set by the project's own code after Execute, not by the gateway.
        public bool result { get; set; }
        public string errmsg { get; set; }
    }
}

namespace Aop.Api.Request
{
    public class AlipayTradePayRequest : AopRequest { }
    public class AlipayTradeQueryRequest : AopRequest { }
    public class AlipayTradeCancelRequest : AopRequest { }
    public class AlipayTradeRefundRequest : AopRequest { }
}

namespace Aop.Api.Response
{
    public class AlipayTradePayResponse : AopResponse
    {
        public string TradeNo { get; set; }
    }

    public class AlipayTradeQueryResponse : AopResponse
    {
        public string OutTradeNo { get; set; }
        public string TradeStatus { get; set; }
        public string TotalAmount { get; set; }

        // Set by the project's own code (LoopQuery), not by the gateway.
        public string CancleCode { get; set; }
    }

    public class AlipayTradeCancelResponse : AopResponse
    {
        public string RetryFlag { get; set; }
    }

    public class AlipayTradeRefundResponse : AopResponse
    {
        public string TradeNo { get; set; }
    }
}
