/*
 * Records and checks Alipay and WeChat payments by forwarding to PayDLL with CurrentDB and
 * wrapping results via ResultToJson.toJson with true. The Check actions read oldvchcode and
 * vchType from the query over GET; the Insert actions take a posted PayRequest and pass its fields
 * positionally.
 */
using System.Net.Http;
using System.Web.Http;
using DLL.Manage;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class PayController : BaseApiController
    {
        /// <summary>支付宝付款查询 与InsertAliPay同时调用，做到不同设备同时支付，只要前一个真正支付成功，后一个就能知道，并提示重复支付</summary>

        [HttpGet]
        public HttpResponseMessage CheckAlipay(int oldvchcode, int vchType)
        {
        
            return ResultToJson.toJson(PayDLL.CheckAlipay(CurrentDB, oldvchcode, vchType), true);
        }


        /// <summary>微信付款查询,与InsertWxPay同时调用，做到不同设备同时支付，只要前一个真正支付成功，后一个就能知道，并提示重复支付</summary>
        [HttpGet]
        public HttpResponseMessage CheckWxpay(int oldvchcode, int vchType)
        {

            return ResultToJson.toJson(PayDLL.CheckWxpay(CurrentDB, oldvchcode, vchType), true);
        }

        /// <summary>付款入库处理 支付宝</summary>
        [HttpPost]
        public HttpResponseMessage InsertAliPay(PayRequest request)
        {    
            return ResultToJson.toJson(PayDLL.InsertAliPay(CurrentDB, request.vchcode, request.vchtype, request.ndx_uniqueid, request.tradeid, request.paytradeid, request.paytotal, request.atypeid, request.isRePay, request.paytype), true);
        }
        /// <summary>付款入库处理 微信</summary>
        [HttpPost]
        public HttpResponseMessage InsertWxPay(PayRequest request)
        {
        
            // Same argument list as InsertAliPay except that wxmchid sits after ndx_uniqueid, so
            // the positional order must match PayDLL.InsertWxPay exactly.
            return ResultToJson.toJson(PayDLL.InsertWxPay(CurrentDB, request.vchcode, request.vchtype, request.ndx_uniqueid, request.wxmchid, request.tradeid, request.paytradeid, request.paytotal, request.atypeid, request.isRePay, request.paytype), true);
        }
    }
}
