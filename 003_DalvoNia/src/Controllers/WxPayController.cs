/*
 * Forwards Wx payment requests to the data layer and returns the results as JSON: charges,
 * refunds, a payment check, and fee and refund lookups. The controller carries an Obsolete
 * attribute, so any code that references it gets a compiler warning.
 */
namespace DalvoNia.Controllers
{
    using DLL.WxPay;
    using DalvoNia.Utils;
    using System;
    using System.Net.Http;
    using System.Web.Http;

    [Obsolete("支付现在是在客户端处理，需要接口处理的放在PayController中了")]
    public class WxPayController : BaseApiController
    {
        [HttpPost]
        public HttpResponseMessage WxPay(WxPayRequest request)
        {
            // Each POST passes the current database first, then the request's fields in the order
            // the WxPayDLL method takes them.
            return ResultToJson.toJson(WxPayDLL.WxPay(CurrentDB, request.Vchtype, request.Vchcode, request.Body, request.Guid, request.Wxchid, request.AuthCode, request.TotalFee), true);
        }

        [HttpPost]
        public HttpResponseMessage WxRefundPay(WxRefundPayRequest request)
        {
            return ResultToJson.toJson(WxPayDLL.WxRefundPay(CurrentDB, request.Vchtype, request.Vchcode, request.Guid, request.Wxchid, request.Wxtradeid, request.Tradeid, request.Total, request.AllTotal), true);
        }

        [HttpGet]
        public HttpResponseMessage CheckWxpay(int oldvchcode, int vchType)
        {
            // CheckWxpay is served by PayDLL in DLL.Manage, not by WxPayDLL.
            return ResultToJson.toJson(DLL.Manage.PayDLL.CheckWxpay(CurrentDB, oldvchcode, vchType), true);
        }

        [HttpGet]
        public HttpResponseMessage GetWxTotalFee(string tradeid, string wxtradeid, string wxmchid)
        {
            // This lookup and GetRefundData receive no CurrentDB, so they work only from tradeid,
            // wxtradeid and wxmchid.
            return ResultToJson.toJson(WxPayDLL.GetWxTotalFee(tradeid, wxtradeid, wxmchid), true);
        }

        [HttpGet]
        public HttpResponseMessage GetRefundData(string tradeid, string wxtradeid, string wxmchid)
        {
            return ResultToJson.toJson(WxPayDLL.GetRefundData(tradeid, wxtradeid, wxmchid), true);
        }
    }
}
