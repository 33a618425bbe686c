/*
 * Exposes membership-card operations over HTTP. Most actions take their inputs from the query
 * string or a request object and pass them, with the current account database, to the VipCardDLL
 * method of the same purpose. The result goes back through ResultToJson.toJson. POST actions with
 * many fields first repack the request into a HashObject keyed by lowercase field names. Two GET
 * actions run their data-layer call on a separate task and block until it finishes, so they still
 * answer synchronously. List actions pass page and limit through unchanged.
 */
namespace DalvoNia.Controllers
{
    using Carpa.Web.Script;
    using DLL.VipCard;
    using DalvoNia.Utils;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web.Http;

    public class VipCardController : BaseApiController
    {
        [HttpGet]
        public HttpResponseMessage GetCardType(string operatorid, int page, int limit)
        {
            // operatorid, page and limit go through unchanged; paging and any filtering are done
            // inside VipCardDLL.GetCardType.
            return ResultToJson.toJson(VipCardDLL.GetCardType(CurrentDB, operatorid, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage SelectVipData(string cardno, string operatorid, string menid, int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.SelectVipData(CurrentDB, cardno, operatorid, menid, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage SelectVipData(string cardno, string operatorid, int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.SelectVipData(CurrentDB, cardno, operatorid, string.Empty, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetVipDataDetail(int cardid, string operatorid)
        {
            return ResultToJson.toJson(VipCardDLL.GetVipDataDetail(CurrentDB, cardid, operatorid), true);
        }

        [HttpPost]
        public HttpResponseMessage Create(CreateVipCardRequest request)
        {
            return ResultToJson.toJson(VipCardDLL.CreateVipCard(CurrentDB, new HashObject { 
            ["cmode"] = request.CMode,
            ["cardid"] = request.CardID,
            ["cardno"] = request.CardNo,
            ["handoutdate"] = request.HandOutDate,
            ["validdate"] = request.ValidDate,
            ["cardtypeid"] = request.CardTypeID,
            ["cardstate"] = request.CardState,
            ["holdername"] = request.HolderName,
            ["holderid"] = request.HolderID,
            ["holdertel"] = request.HolderTel,
            ["holderbirth"] = request.HolderBirth,
            ["holderadd"] = request.HolderAdd,
            ["comment"] = request.Comment,
            ["oldpwd"] = request.OldPwd,
            ["savepass"] = request.SavePass,
            ["savemenid"] = request.SaveMenID,
            ["sponorcarno"] = request.SponorCarNo,
            ["menidissuer"] = request.MenIDIssuer,
            ["etypeidissuer"] = request.EtypeidIssuer,
            ["holdernamepy"] = request.HolderNamePY,
            ["appmenflag"] = request.AppMenFlag,
            ["gender"] = request.Gender,
            ["operatorid"] = request.Operatorid,
            ["imgstr"] = request.ImgStr
        }), true);
        }

        public HttpResponseMessage Edit()
        {
            return ResultToJson.toJson(new HashObject(), true);
        }

        [HttpPost]
        public HttpResponseMessage VipCardPayFee(VipPayfeeDataRequest request)
        {
            // paytype is fixed at 0 instead of being read from the request. The other fields,
            // including SaveMenid and Btypeid, are copied as given.
            return ResultToJson.toJson(VipCardDLL.VipCardPayFee(CurrentDB, new HashObject { 
            ["workuniqueid"] = request.workuniqueid,
            ["menid"] = request.menid,
            ["paytype"] = 0,
            ["paydate"] = request.paydate,
            ["cardid"] = request.cardid,
            ["etypeid"] = request.etypeid,
            ["operatorid"] = request.operatorid,
            ["atypeid"] = request.atypeid,
            ["paytotal"] = request.paytotal,
            ["largesstypeid"] = request.largesstypeid,
            ["largesstotal"] = request.largesstotal,
            ["comment"] = request.comment,
            ["summarytotal"] = request.summarytotal,
            ["savemenid"] = request.SaveMenid,
            ["btypeid"] = request.Btypeid
        }), true);
        }

        [HttpPost]
        public HttpResponseMessage VipOperate(VipOperateRequest request)
        {
            // Only five request fields reach VipOperate: cardid, dealintegral, inputno, dealdate
            // and dealwhat.
            return ResultToJson.toJson(VipCardDLL.VipOperate(CurrentDB, new HashObject { 
            ["cardid"] = request.cardid,
            ["dealintegral"] = request.dealintegral,
            ["inputno"] = request.inputno,
            ["dealdate"] = request.dealdate,
            ["dealwhat"] = request.dealwhat
        }), true);
        }

        [HttpPost]
        public HttpResponseMessage SaveDealIntegral(SaveDealIntegralRequest request)
        {
            // The details line items are passed as-is beside the header fields; ismodify and
            // vchcode are forwarded unchanged as well.
            return ResultToJson.toJson(VipCardDLL.SaveDealIntegral(CurrentDB, new HashObject { 
            ["draft"] = request.draft,
            ["dealdate"] = request.dealdate,
            ["operatorid"] = request.operatorid,
            ["btypeid"] = request.btypeid,
            ["etypeid"] = request.etypeid,
            ["ktypeid"] = request.ktypeid,
            ["atypeid"] = request.atypeid,
            ["dtypeid"] = request.dtypeid,
            ["cardid"] = request.cardid,
            ["cardno"] = request.cardno,
            ["dealintegral"] = request.dealintegral,
            ["comment"] = request.comment,
            ["ismodify"] = request.ismodify,
            ["vchcode"] = request.vchcode,
            ["date"] = request.date,
            ["qty"] = request.qty,
            ["details"] = request.details
        }), true);
        }

        [HttpPost]
        public HttpResponseMessage ModifyVipSaveTotal(ModifyVipSaveTotalRequest request)
        {
            // This endpoint always passes false as the final argument.
            return ResultToJson.toJson(VipCardDLL.ModifyVipSaveTotal(CurrentDB, request.retailvchcode, request.savecardid, request.total, request.hasvipsinglepay, false), true);
        }

        [HttpPost]
        public HttpResponseMessage ModifyIntegralReckon(ModifyIntegralReckonRequest request)
        {
            return ResultToJson.toJson(VipCardDLL.ModifyIntegralReckon(CurrentDB, request.vchcode, request.vchtype), true);
        }

        [HttpPost]
        public HttpResponseMessage UpdateVipSale(UpdateVipSaleRequest request)
        {
            // savetotal, lastrate and lastdiscounttotal are not altered here; they reach
            // UpdateVipSale exactly as posted.
            return ResultToJson.toJson(VipCardDLL.UpdateVipSale(CurrentDB, request.vipcardid, request.vchcode, request.vchtype, request.operatorid, request.savetotal, request.lastrate, request.lastdiscounttotal), true);
        }

        [HttpPost]
        public HttpResponseMessage BillVipMultiPay(BillVipMultiPayRequest request)
        {
            return ResultToJson.toJson(string.Empty, true);
        }

        [HttpPost]
        public HttpResponseMessage UseXjj(UseXjjRequest request)
        {
            // ptypeidStr, ptypetotalStr and xjjdata stay as the strings they arrive as; no parsing
            // happens in this action.
            return ResultToJson.toJson(VipCardDLL.UseXjj(CurrentDB, request.number, request.menid, request.savecardid, request.payTotal, request.ptypeidStr, request.ptypetotalStr, request.xjjdata), true);
        }

        [HttpGet]
        public HttpResponseMessage CheckVipAdaptMen(int menid, int carid)
        {
            // 任务线程上没有HttpContext.Current，先取当前账套
            string dbname = CurrentDB;
            // The task is created unstarted and started explicitly below; inside, it reads only
            // the captured dbname and the two parameters.
            Task<HttpResponseMessage> task = new Task<HttpResponseMessage>(delegate {
            HashObject result = new HashObject();
            string msg = "";
            if (VipCardDLL.CheckVipAdaptMen(dbname, menid, carid, out msg))
            {
                result["errorcode"] = 0;
                result["successmsg"] = msg;
                result["errormsg"] = string.Empty;
            }
            else
            {
                result["errorcode"] = -10000;
                result["errormsg"] = msg;
            }
            return ResultToJson.toJson(result, true);
        });
            task.Start();
            // The continuation only hands back the first task's result. The outer .Result blocks
            // the request thread until both tasks finish, so the response is still produced
            // synchronously. An exception thrown in the task surfaces here wrapped in
            // AggregateException.
            return task.ContinueWith<HttpResponseMessage>(delegate (Task<HttpResponseMessage> rtnTask) {
            return rtnTask.Result;
        }).Result;
        }

        [HttpGet]
        public HttpResponseMessage GetVipCardTypeConfig()
        {
            // 任务线程上没有HttpContext.Current，先取当前账套
            string dbname = CurrentDB;
            // Uses the same pattern as CheckVipAdaptMen: the lambda captures dbname, and the
            // action blocks on .Result.
            Task<HttpResponseMessage> task = new Task<HttpResponseMessage>(() => ResultToJson.toJson(VipCardDLL.GetCardTypeByExtent(dbname), true));
            task.Start();
            return task.ContinueWith<HttpResponseMessage>(delegate (Task<HttpResponseMessage> rtnTask) {
            return rtnTask.Result;
        }).Result;
        }

        [HttpGet]
        public HttpResponseMessage GetVIPCardTypes(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetVIPCardTypes(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetCradTypeCTF(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetCradTypeCTF(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetVipcardAutoDiscounts(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetVipcardAutoDiscounts(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetPtypeIntegral(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetPtypeIntegral(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetIntegralPremium(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetIntegralPremium(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetCardtypeDiscount(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.GetCardtypeDiscount(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage CardTypeCZYH(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.CardTypeCZYH(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage GetVipCard(int page, int limit)
        {
            // No card number or operator filter is applied; the query string supplies only page
            // and limit.
            return ResultToJson.toJson(VipCardDLL.GetVipCard(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage VipIntegralPInfoM(int page, int limit)
        {
            return ResultToJson.toJson(VipCardDLL.VipIntegralPInfoM(CurrentDB, page, limit), true);
        }

        [HttpGet]
        public HttpResponseMessage VipIntegralPInfodly(int page, int limit)
        {
            // Like the neighbouring list actions, this one adds no filter beyond page and limit
            // before forwarding.
            return ResultToJson.toJson(VipCardDLL.VipIntegralPInfodly(CurrentDB, page, limit), true);
        }
    }
}
