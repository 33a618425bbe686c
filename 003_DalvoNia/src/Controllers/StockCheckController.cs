/*
 * Saves stocktaking data and imports check tags by building arguments for StockCheckDLL with
 * CurrentDB and wrapping results via ResultToJson.toJson with true; both actions default to POST
 * under Web API's naming convention.
 */
using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Script;
using DLL.StockCheck;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class StockCheckController : BaseApiController
    {
        /// <summary>盘点保存</summary>
        public HttpResponseMessage SaveCheckData(CheckDataRequest request)
        {
            // The stocktaking header.
            IHashObject checkHeader = new HashObject();
            checkHeader["krec"] = request.krec;
            checkHeader["updatetag"] = request.updatetag;
            checkHeader["erec"] =request.erec;
            checkHeader["enddate"] = request.enddate;
            // pdmode is always empty and allover always 0, whatever the client sends; only the
            // other header fields come from the request.
            checkHeader["pdmode"] ="";
            checkHeader["ktypeid"] = request.ktypeid;
            checkHeader["etypeid"] = request.etypeid;
            checkHeader["operatorid"] = request.operatorid;
            checkHeader["allover"] = 0;
     
            return ResultToJson.toJson(StockCheckDLL.SaveCheckData(CurrentDB, checkHeader, request.checkdata, false), true);
              
        }
        /// <summary>数据导入POS</summary>
        public HttpResponseMessage AddOneCheckTag(AddOneCheckTagRequest request)
        {
           
            // Only ktypeid and operatorid come from the request; the third argument is always the
            // empty string.
            return ResultToJson.toJson(StockCheckDLL.AddOneCheckTag(CurrentDB, request.ktypeid,request.operatorid,""), true);
        }
    }
}
