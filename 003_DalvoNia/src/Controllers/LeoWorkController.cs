/*
 * Forwards the LeoWork requests to LeoWorkDLL with CurrentDB from the base controller and wraps
 * each result via ResultToJson.toJson with true; no action validates or transforms its input.
 * Without verb attributes, Web API's naming convention serves GetWorkNum and GetWorkNumInfo over
 * GET and the other two over POST.
 */
using System.Net.Http;
using Carpa.Web.Script;
using DLL.LeoWork;
using DLL.Utils;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class LeoWorkController : BaseApiController
    {
        public HttpResponseMessage InitLeoWork(InitLeoWorkRequest request)
        {   
            return ResultToJson.toJson(LeoWorkDLL.InitLeoWork(CurrentDB, request.menid, request.menname, request.posno, request.operatorid, request.onworkdate), true);
        }


        public HttpResponseMessage GetWorkNum(string uniqueID)
        {

            return ResultToJson.toJson(LeoWorkDLL.GetWorkNum(CurrentDB, uniqueID), true);
        }

        public HttpResponseMessage UpdateLeoWork(UpdateLeoWorkRequest request)
        {
            return ResultToJson.toJson(LeoWorkDLL.UpdateLeoWork(CurrentDB, request.Offwork, request.UniqueID), true);
        }

        public HttpResponseMessage GetWorkNumInfo(string worknum, string onwork, string offwork, string workuniqueid, string operatorid)
        {
            return ResultToJson.toJson(LeoWorkDLL.GetWorkNumInfo(CurrentDB, worknum, onwork, offwork, workuniqueid, operatorid), true);
        }
    }
}
