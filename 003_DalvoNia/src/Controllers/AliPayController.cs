/*
 * Exposes Alipay payment operations over HTTP: a total-fee lookup, a paid-status check, barcode
 * payment and refund. Each action does no work of its own. It passes the current request's
 * database name from BaseApiController.CurrentDB, along with the query or body values, to the
 * matching AliPayDLL method. Whatever that method returns is wrapped by ResultToJson.toJson.
 */
using DLL.AliPay;
using DalvoNia.Utils;
using System;
using System.Net.Http;
using System.Web.Http;

namespace DalvoNia.Controllers
{
    [Obsolete("支付现在是在客户端处理，需要接口处理的放在PayController中了")]
    public class AliPayController : BaseApiController
    {

        /// <summary>
        /// 获取支付宝总金额
        /// </summary>
        /// <param name="tradeid"></param>
        /// <param name="alitradeid"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage GetAliTotalFee(string tradeid, string alitradeid)
        {
            return ResultToJson.toJson(AliPayDLL.GetAliTotalFee(BaseApiController.CurrentDB,tradeid, alitradeid),true);
        }

        /// <summary>
        /// 检查支付宝单是否为支付状态
        /// </summary>
        /// <param name="oldvchcode"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage CheckAlipay(string oldvchcode, int vchType)
        {
            return ResultToJson.toJson(AliPayDLL.CheckAlipay(BaseApiController.CurrentDB,oldvchcode,vchType), true);
        }

        /// <summary>
        /// 支付宝条码付款
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage MicroPay(AliPayRequest request)
        {
            // The posted body is unpacked field by field into the positional arguments of
            // AliPayDLL.MicroPay, so their order must match that method's signature.
            return ResultToJson.toJson(AliPayDLL.MicroPay(BaseApiController.CurrentDB,request.Vchtype,request.Vchcode,request.Guid,request.Body,request.TotalFee,request.AuthCode,request.Goods), true);
        }

        /// <summary>
        /// 支付宝退款
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage RefundPay(AliRefundPayRequest request)
        {
            // As with MicroPay, the argument order must follow AliPayDLL.RefundPay; the two ids
            // and both amounts come straight from the posted body with no checks here.
            return ResultToJson.toJson(AliPayDLL.RefundPay(BaseApiController.CurrentDB,request.Vchtype,request.Vchcode,request.Guid,request.Tradeid,request.Alitradeid,request.Total,request.AllTotal), true);
        }

    }

}
