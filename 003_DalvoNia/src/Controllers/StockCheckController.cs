using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Script;
using DLL.StockCheck;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    /// <summary>
    /// Stocktaking save and import for the current account set.
    /// </summary>
    public class StockCheckController : BaseApiController
    {
        /// <summary>盘点保存</summary>
        public HttpResponseMessage SaveCheckData(CheckDataRequest request)
        {
            // The variable name vipcard has nothing to do with member cards; it holds the
            // stocktaking header.
            IHashObject vipcard = new HashObject();
            vipcard["krec"] = request.krec;
            vipcard["updatetag"] = request.updatetag;
            vipcard["erec"] =request.erec;
            vipcard["enddate"] = request.enddate;
            // pdmode is always sent empty and allover always 0, so each save is a partial count
            // that does not close the stocktake.
            vipcard["pdmode"] ="";
            vipcard["ktypeid"] = request.ktypeid;
            vipcard["etypeid"] = request.etypeid;
            vipcard["operatorid"] = request.operatorid;
            vipcard["allover"] = 0;
     
            // false is sent as the last argument on every call from this endpoint.
            return ResultToJson.toJson(StockCheckDLL.SaveCheckData(CurrentDB, vipcard, request.checkdata, false), true);
              
        }
        /// <summary>数据导入POS</summary>
        public HttpResponseMessage AddOneCheckTag(AddOneCheckTagRequest request)
        {
           
            // The last argument is always an empty string.
            return ResultToJson.toJson(StockCheckDLL.AddOneCheckTag(CurrentDB, request.ktypeid,request.operatorid,""), true);
        }
    }
}
