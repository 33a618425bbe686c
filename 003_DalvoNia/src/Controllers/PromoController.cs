/*
 * Exposes promotion lookups and full-amount limit handling, each forwarding its query or body
 * values to PromoBLL with CurrentDB and wrapping the result with ResultToJson.toJson with true.
 * Two groups are visible: per-line evaluators that take ptypeid, btypeid, ktypeid, vipcardid,
 * ucode and billdate together with quantities and totals, and bulk readers keyed only by enddate
 * (or nUpdateTag) that return whole promotion tables. SaveFullLimits takes a POST body;
 * CheckFullLimits is its GET counterpart with the same list arguments minus vchtype.
 */
using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Script;
using DLL.Promo;
using DLL.Utils;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class PromoController : BaseApiController
    {
        /// <summary>特价表e-isalone是否是都可以用(0表示:特价表e-isalone的值为0,1表示:特价表e-isalone的值为1并且是主促销表竖线分割的第一个)</summary>
        public HttpResponseMessage GetIsAlone(string promoVchcode)
        {

            // promoVchcode is a string here, while GetBindPromoFull takes promoVchcode as an int;
            // the value is forwarded without conversion.
            return ResultToJson.toJson(PromoBLL.GetIsAlone(CurrentDB, promoVchcode),true);
        }

        /// <summary>根据条件获取直接打折</summary>
        public HttpResponseMessage GetOnePromoDirectDiscount(string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate)
        {

            return ResultToJson.toJson(PromoBLL.GetOnePromoDirectDiscount(CurrentDB, ptypeid, btypeid, ktypeid, vipcardid, ucode, billdate), true);
        }

        /// <summary>取得满额促销</summary>
        public HttpResponseMessage GetOnePromoFull(string ptypeid, string btypeid, string ktypeid, string vipcardid, int ucode, string billdate, decimal qty, decimal total, int isSaleBillUsable, int vchcode)
        {
          
            // Adds qty, total, isSaleBillUsable and vchcode to the GetOnePromoDirectDiscount
            // arguments; ucode is an int here but a string in GetBindPromoFull and CheckPromoGift.
            return ResultToJson.toJson(PromoBLL.GetOnePromoFull(CurrentDB, ptypeid, btypeid, ktypeid, vipcardid, ucode, billdate, qty, total, isSaleBillUsable, vchcode),true);
        }

        /// <summary>获取捆绑促销</summary>
        /// remarks: 加入按金额销售 If cmode = 4 And r!.e_ispolicy = 1 {单据,按金额，按数量采用相同处理方式}
        ///          的判断, 价格模式时，购买数量和每单位促销价没关系
        public HttpResponseMessage GetBindPromoFull(int cmode, string ptypeid, string btypeid, string ktypeid, string vipcardid, string rowid, string ucode, string billdate, decimal qty, decimal total, decimal price, int isSaleBillUsable, int promoVchcode)
        {
           
            // cmode and price are forwarded untouched alongside qty and total; this action does no
            // mode-specific branching itself.
            return ResultToJson.toJson(PromoBLL.GetBindPromoFull(CurrentDB, cmode, ptypeid, btypeid, ktypeid, vipcardid, rowid, ucode, billdate, qty, total, price, isSaleBillUsable, promoVchcode), true);
        }

        /// <summary>取赠送数量</summary>
        public HttpResponseMessage CheckPromoGift(string ptypeid, string btypeid, string ktypeid, string vipcardid, string rowid, string ucode, string billdate, decimal qty, decimal total, decimal price)
        {

            // With no verb attribute and no Get prefix, CheckPromoGift falls to Web API's POST
            // default, though all its arguments are simple values read from the query string.
            return ResultToJson.toJson(PromoBLL.CheckPromoGift(CurrentDB, ptypeid, btypeid, ktypeid, vipcardid, rowid, ucode, billdate, qty, total, price),true);
        }

        /// <summary>满额处理</summary>
        [HttpGet]
        public HttpResponseMessage CheckFullLimits(string billdate, string aRowids, string aPromoVchcodes,
                                                 string aPromoDlyOrders, string aPtypeids,
                                                 string aKwtypeids, string aUcodes, string aQtys)
        {
            // The eight a-prefixed lists arrive as single query strings and are passed through
            // unsplit; nothing here checks that they have matching lengths.
            return ResultToJson.toJson(PromoBLL.CheckFullLimits(CurrentDB, billdate, aRowids, aPromoVchcodes,
                                                 aPromoDlyOrders, aPtypeids,
                                                 aKwtypeids, aUcodes, aQtys), true);
        }

        /// <summary>满额处理提交数据</summary>
        [HttpPost]
        public HttpResponseMessage SaveFullLimits(SaveFullLimitsRequest request)
        {
            // Carries the same eight list strings as CheckFullLimits plus vchtype, read from the
            // posted SaveFullLimitsRequest.
            return ResultToJson.toJson(PromoBLL.SaveFullLimits(CurrentDB, request.billdate, request.aRowids, request.aPromoVchcodes,
                                                 request.aPromoDlyOrders, request.aPtypeids,
                                                 request.aKwtypeids, request.aUcodes, request.aQtys, request.vchtype), true);
        }
         /// <summary>取特价表头</summary>
        public HttpResponseMessage GetPromoNdx(string enddate)
        {
            
                // GetPromoNdx through GetPromoRole, apart from GetDumyPtype, each take only
                // enddate and forward it unchanged.
                return ResultToJson.toJson(PromoBLL.GetPromoNdx(CurrentDB, enddate), true);
       
        }
         /// <summary>取特价表体</summary>
        public HttpResponseMessage GetPromoDly(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoDly(CurrentDB, enddate), true);

        }
         /// <summary>取特价方案</summary>
        public HttpResponseMessage GetPromoPlan(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoPlan(CurrentDB, enddate), true);

        }
         /// <summary>取特价对比类型或商品</summary>
        public HttpResponseMessage GetPromoPtype(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoPtype(CurrentDB, enddate), true);

        }
         /// <summary>取特价条件信息</summary>
        public HttpResponseMessage GetPromoCon(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoCon(CurrentDB, enddate), true);

        }
         /// <summary>取特价数据</summary>
        public HttpResponseMessage GetDummyNdx(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetDummyNdx(CurrentDB, enddate), true);

        }
        /// <summary>取特价对比类型或商品,(eunitqty>1包含特价计划的特价调整的内容，并且为参单为审核的提交后台)</summary>
        public HttpResponseMessage GetPromoPtypeDetail(string enddate)
        {
            return ResultToJson.toJson(PromoBLL.GetPromoPtypeDetail(CurrentDB, enddate), true);
        }
        /// <summary>取促销对比类型或商品,(如果特价调整参单表体若存在eunitqty&lt;=1则直接上传)</summary>
        public HttpResponseMessage GetDumyPtype(int nUpdateTag)
        {
            // The only table reader keyed by an int nUpdateTag instead of an enddate string.
            return ResultToJson.toJson(PromoBLL.GetDumyPtype(CurrentDB, nUpdateTag), true);
        }
        /// <summary>满额促销</summary>
        public HttpResponseMessage GetPromoFull(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoFull(CurrentDB, enddate), true);

        }
         /// <summary>取特价会员折扣,会员折扣6为指定会员折后价格,会员折扣7为指定会员只能使用该价格</summary>
        public HttpResponseMessage GetPromoMesz(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoMesz(CurrentDB, enddate), true);

        }
        /// <summary>取促销权限</summary>
        public HttpResponseMessage GetPromoRole(string enddate)
        {

            return ResultToJson.toJson(PromoBLL.GetPromoRole(CurrentDB, enddate), true);

        }
    }
}
