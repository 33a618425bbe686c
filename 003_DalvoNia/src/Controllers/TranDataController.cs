/*
 * Uploads a bill and optional stock-check entries in one POST. The bill JSON is stored through
 * TranDataDLL.DataUp, and each stock-check entry is then sent to StockCheckDLL.UpCheckData. Those
 * results are attached under "checkdata" to the hash that DataUp returned. The whole sequence runs
 * inside one try block, so any exception becomes a JSONERROR response.
 */
namespace DalvoNia.Controllers
{
    using Carpa.Web.Ajax;
    using Carpa.Web.Script;
    using DLL.Manage;
    using DLL.StockCheck;
    using DalvoNia.Utils;
    using System;
    using System.Net.Http;
    using System.Web.Http;

    public class TranDataController : BaseApiController
    {
        [HttpPost]
        public HttpResponseMessage DataUp(DataUpRequest request)
        {
            try
            {
                IHashObject billData = JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(request.BillData);
                IHashObject item = TranDataDLL.DataUp(CurrentDB, billData);
                // CheckData is optional: when it deserializes to null or an empty array, the
                // response gets no "checkdata" key.
                object[] checkArray = JavaScriptSerializer.CreateInstance().Deserialize<object[]>(request.CheckData);
                if ((checkArray != null) && (checkArray.Length > 0))
                {
                    IHashObjectList list = new HashObjectList();
                    // The foreach casts each element to IHashObject, so an element of another type
                    // throws and lands in the catch.
                    foreach (IHashObject checkItem in checkArray)
                    {
                        // pdmode is always sent as empty and allover as 0; the other fields are
                        // copied from the entry as strings.
                        IHashObject checkdata = new HashObject {
                            ["krec"] = checkItem.GetValue<string>("krec"),
                            ["erec"] = checkItem.GetValue<string>("erec"),
                            ["enddate"] = checkItem.GetValue<string>("enddate"),
                            ["pdmode"] = "",
                            ["ktypeid"] = checkItem.GetValue<string>("ktypeid"),
                            ["etypeid"] = checkItem.GetValue<string>("etypeid"),
                            ["operatorid"] = checkItem.GetValue<string>("operatorid"),
                            ["allover"] = 0
                        };
                        IHashObject checkResult = StockCheckDLL.UpCheckData(CurrentDB, checkdata, checkItem.GetValue<object[]>("ptypelist"));
                        // Each result is stored beside its entry's ktypeid, so results can be
                        // matched back to entries.
                        list.Add(new HashObject { 
                            ["ktypeid"] = checkItem.GetValue<string>("ktypeid"),
                            ["checkdata"] = checkResult
                        });
                    }
                    item["checkdata"] = list;
                }
                return ResultToJson.toJson(item, true);
            }
            catch (Exception ex)
            {
                // Exceptions from DataUp and UpCheckData also end up here, so every failure gets
                // JSONERROR and the "json parse failed:" prefix, not just parse errors.
                return ResultToJson.toJson(new HashObject { 
                ["errorcode"] = (int)DLL.Utils.ErrorCode.JSONERROR,
                ["errormsg"] = "json parse failed:" + ex.Message
            }, true);
            }
        }
    }
}
