/*
 * Exposes Web API actions for retail bills: saving bills and their detail rows, building draft and
 * final records, querying hung (pending) bills, listing and detailing retail bills, and saving
 * on-account settlements. Most actions copy fields from a request DTO, pass them with CurrentDB to
 * BillDLL, and wrap the result with ResultToJson.toJson. The list and settlement actions first
 * copy CurrentDB into a local dbname on the request thread and use only that inside a Task. They
 * then block on the task's result, so the request still waits for the whole query. SaveBill,
 * SaveBillDlyA and RetailPendAccountSave turn exceptions into JSON objects carrying errorcode and
 * errormsg; the other actions let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DalvoNia.Utils;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using System.Data;
using System.Threading.Tasks;
using System.Transactions;
using DLL.Bill;
using Newtonsoft.Json;
using DataRow = System.Data.DataRow;
using DataSet = System.Data.DataSet;
using DataTable = System.Data.DataTable;
using HttpPostAttribute = System.Web.Http.HttpPostAttribute;
using HttpGetAttribute = System.Web.Http.HttpGetAttribute;
using DLL.Utils;
using System.Security.Cryptography;

namespace DalvoNia.Controllers
{
    public class BillController: BaseApiController
    {

        [HttpPost]
        public HttpResponseMessage SaveBill(BillDataRequest request)
        {
            try
            {
                // Any exception here, whether from parsing BillData or from saving, is reported as
                // error 555 "json parse failed:" followed by its message.
                var billData = JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(request.BillData);
                // request.BillData is a JSON string parsed into an IHashObject by the Carpa
                // serializer before it is passed to BillDLL.SaveBill together with SaveMode.
                return ResultToJson.toJson(BillDLL.SaveBill(CurrentDB, request.SaveMode, billData), true);
            }
            catch (Exception ex)
            {
                var hash = new HashObject();
                hash["errorcode"] = (int)ErrorCode.JSONERROR;
                hash["errormsg"] = "json parse failed:" + ex.Message;
                return ResultToJson.toJson(hash, true);
            }
        }


        [HttpPost]
        public HttpResponseMessage SaveBillDlyA(BillDLYADataRequest request)
        {
            try
            {
                // As in SaveBill, every failure, not only a parse error, comes back as error 555
                // with its message.
                var dlyADetails = JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(request.dlyADetails);
                // The detail rows arrive as one JSON string and are stored against both
                // RetailVchcode and BakVchcode.
                return ResultToJson.toJson(BillDLL.SaveBillDlyA(CurrentDB, request.RetailVchcode, request.BakVchcode, dlyADetails), true);
            }
            catch (Exception ex)
            {
                var hash = new HashObject();
                hash["errorcode"] = (int)ErrorCode.JSONERROR;
                hash["errormsg"] = "json parse failed:" + ex.Message;
                return ResultToJson.toJson(hash, true);
            }
        }

        [HttpPost]
        public HttpResponseMessage CheckMutuRetailData(CheckMutuRetailRequest request)
        {
            // There is no try/catch here, so a data-layer exception reaches the Web API pipeline
            // instead of becoming an errorcode response.
            return ResultToJson.toJson(BillDLL.CheckMutuRetailData(CurrentDB, request.SaveOption, request.Vctype, request.Vchcode), true);
        }


        [HttpPost]
        public HttpResponseMessage CreateDraftDly(CreateDraftDlyRequest request)
        {
            // Eight request fields are forwarded positionally, so their order must match
            // BillDLL.CreateDraftDly.
            return ResultToJson.toJson(BillDLL.CreateDraftDly(CurrentDB,request.TradeVersion,request.ModiDly,request.Draft, request.Vchtype, request.Vchcode, request.OldVchcode,request.SaveOption), true);
        }

        [HttpPost]
        public HttpResponseMessage CreateDly(CreateDlyRequest request)
        {
            // RetailPendAccountSave also calls BillDLL.CreateDly, passing only a vchcode and zero
            // or empty values for the rest.
            return ResultToJson.toJson(BillDLL.CreateDly(CurrentDB, request.Vchcode, request.OldVchcode, request.Hightauditstatus, request.Btypeid, request.Total, request.RetailVchcode,request.GatherDate), true);
        }

        [HttpPost]
        public HttpResponseMessage ClearDlyRetailData(ClearDlyRetailRequest request)
        {
            // The four deal fields are bundled into a hash under lowercase keys. All other fields
            // are passed individually, in the positional order BillDLL.ClearDlyRetailData expects.
            var dealData = new HashObject();
            dealData["dealintegral"] = request.DealIntegral;
            dealData["inputno"] = request.InputNO;
            dealData["dealdate"] = request.DealDate;
            dealData["dealwhat"] = request.DealWhat;
            return ResultToJson.toJson(BillDLL.ClearDlyRetailData(CurrentDB, request.TradeVersion,request.SaveOption,
                request.RetailVchcode, request.BakVchcode, request.HasSigleVipPay,request.SavecardId,request.Total,request.HasMultiPay, request.HasIntegalPay,dealData,request.hasxjjPay,request.xjjNoStr), true);
        }


        public HttpResponseMessage GetHangData(int draft, int worknum, string btypeid, string ktypeid)
        {
            // Hung bills are selected by draft flag, work number, btypeid and ktypeid.
            return ResultToJson.toJson(BillDLL.GetHangData(CurrentDB,draft,worknum,btypeid,ktypeid),true);
        }


        public HttpResponseMessage GetSubData(int mode, int vchcode, string ktypeid, string date)
        {
            return ResultToJson.toJson(BillDLL.GetSubData(CurrentDB, mode,vchcode,ktypeid,date), true);
        }

        [Obsolete("弃用", false)]
        public HttpResponseMessage GetRetailVch(string number,int mode,string operatorid,int menid)
        {
            // This overload is marked obsolete without error, so callers only get a compiler
            // warning. Web API tells it apart from the overload below by which query parameters
            // are supplied.
            return ResultToJson.toJson(BillDLL.GetRetailVch(CurrentDB, number, mode,operatorid,menid), true);
        }

        /// <summary>
        /// 开单-查看单据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage GetRetailVch(string operatorid, string bdate, string edate,string btypeid,string ktypeid,string etypeid,string etype2id,string menID, int limit, string number ,int type = 0, int page = -1)
        {
            // dbname is read here, on the request thread, and only this local is used inside the
            // task.
            var dbname = CurrentDB;
            var task = new Task<HttpResponseMessage>(() =>
            {
                IHashObject result = new HashObject();
                DateTime _bdtime;
                DateTime _edtime;
                // Both dates must parse, otherwise the 时间转换失败 error is returned. A null or empty
                // bdate or edate also fails TryParse and takes this path.
                if (DateTime.TryParse(bdate,out _bdtime)&&DateTime.TryParse(edate,out _edtime))
                {
                    if (_bdtime>_edtime)
                    {
                      return  Helpers.ToErrorJson(result, ErrorCode.时间大于当前时间,"开始时间大于结束时间");
                    }

                    // An end time of exactly 00:00:00, as a date-only value like yyyy-MM-dd
                    // produces, is widened to 23:59:59 of the same day so the whole end day is
                    // included. Only the edate string changes; the earlier start/end comparison
                    // used the original value.
                    if (_edtime.Hour.Equals(0))
                    {
                        if (_edtime.Minute.Equals(0))
                        {
                            if (_edtime.Second.Equals(0))
                            {
                                edate = _edtime.ToString("yyyy-MM-dd") + " 23:59:59";
                            }
                        }
                    }

                }
                else
                {
                    return Helpers.ToErrorJson(result, ErrorCode.时间转换失败, "时间格式错误");
                }

                IHashObject tab = new HashObject();
                IHashObject tab1 = new HashObject();
                // The filters go into result, which serves both as the query input for
                // GetRetailVch and as the hash that GetGetRetailVch later fills for the response.
                // A null number is stored as an empty string.
                Action action = () =>
                {
                    result.Add("operatorid", operatorid);
                    result.Add("bdate", bdate);

                    result.Add("edate", edate);
                    result.Add("btypeid", btypeid);
                    result.Add("ktypeid", ktypeid);

                    result.Add("etypeid", etypeid);
                    result.Add("etype2id", etype2id);
                    result.Add("number", number ?? string.Empty);

                    result.Add("page", page);
                    result.Add("limit", limit);
                    result.Add("type", type);
                    tab = BillDLL.GetRetailVch(dbname, result);
                };

                // += appends a second delegate, so action() runs the bill query and then the
                // pending-account query, one after the other, on the task's thread. The second
                // query always asks for page -1 with limit 10 and ignores ktypeid, etype2id,
                // operatorid, page, limit and type.
                action += () =>
                {
                    var _params = new HashObject();
                    _params.Add("szBeginDate", bdate);
                    _params.Add("szEndDate", edate);
                    _params.Add("szNumber", string.Empty);
                    _params.Add("szBtypeID", btypeid);
                    _params.Add("szEtypeID", etypeid);
                    _params.Add("number", number ?? string.Empty);
                    _params.Add("szMenID", menID);
                    tab1 = BillDLL.GetRetailPendAccountList(dbname,_params, -1, 10);
                };
                action();
                DataTable balistLpList;
                // If a query result has no "lists" key, an empty DataTable stands in, so
                // GetGetRetailVch always receives two tables.
                if (((IDictionary<string, object>)tab).Keys.Contains("lists"))
                {
                    balistLpList = (DataTable) ((IDictionary<string, object>) tab)["lists"];
                }
                else
                {
                    balistLpList = new DataTable();
                }

                DataTable lpList;
                if (((IDictionary<string, object>)tab1).Keys.Contains("lists"))
                {
                    lpList = (DataTable)((IDictionary<string, object>)tab1)["lists"];
                }
                else
                {
                    lpList = new DataTable();
                }

                // result is replaced by the merged output built from both lists plus the filter
                // values already stored in result.
                result = BillDLL.GetGetRetailVch(balistLpList,lpList,result);
                return ResultToJson.toJson(result, true);
            });
            task.Start();
            // Start plus .Result blocks the request thread until the task finishes. An exception
            // inside the task surfaces here wrapped in an AggregateException.
            return task.ContinueWith(r => r.Result).Result;
        }

        /// <summary>
        /// 零售单详细
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage GetRetailVchDetail(string vchcode)
        {
            var dbname = CurrentDB;
            var task = new Task<HttpResponseMessage>(() =>
            {
                IHashObject result = new HashObject();
                // A null or empty vchcode returns an error response before any query is made.
                if (string.IsNullOrEmpty(vchcode))
                {
                    return Helpers.ToErrorJson(result, ErrorCode.时间大于当前时间, "时间格式错误");
                }
                result.Add("vchcode", vchcode);
                ((IDictionary<string, object>)result)["lists"] = BillDLL.GetRetailVchDetail(dbname,result);
                return ResultToJson.toJson(result, true);
            });
            task.Start();
            return task.ContinueWith(r => r.Result).Result;
        }

        
        public HttpResponseMessage GetRetailVchDly(int vchcode, string operatorid, int isDeposit)
        {
            // Here vchcode is an int, whereas GetRetailVchDetail takes it as a string.
            return ResultToJson.toJson(BillDLL.GetRetailVchDly(CurrentDB,vchcode,operatorid, isDeposit), true);
        }


        /// <summary>
        /// 判断挂单存在
        /// </summary>
        /// <param name="workNum"></param>
        /// <returns></returns>
        public HttpResponseMessage HaveHangUpBill(string workNum)
        {
            return ResultToJson.toJson(BillDLL.HaveHangUpBill(CurrentDB, workNum), true);
        }

        /// <summary>
        /// 删除挂单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage DeleteHangUpBill(DeleteHangUpBillRequest request)
        {
            // The hung bill to delete is identified only by WorkNum from the posted body.
            return ResultToJson.toJson(BillDLL.DeleteHangUpBill(CurrentDB, request.WorkNum), true);
        }




        /// <summary>
        /// 查询挂单列表数据
        /// </summary>
        /// <param name="szBeginDate"></param>
        /// <param name="szEndDate"></param>
        /// <param name="szNumber"></param>
        /// <param name="szBtypeID"></param>
        /// <param name="szEtypeID"></param>
        /// <param name="szMenID"></param>
        /// <param name="limit"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        [Obsolete("弃用-已被getRetailVch替代", false)]
        [HttpGet]
        public HttpResponseMessage GetRetailPendAccountList(string szBeginDate, string szEndDate, string szNumber,
            string szBtypeID, string szEtypeID, string szMenID,int limit, int page = -1)
        {
            var dbname = CurrentDB;
            var task=new Task<HttpResponseMessage>(() => {
                IHashObject _params = new HashObject();
                _params.Add("szBeginDate", szBeginDate);
                _params.Add("szEndDate", szEndDate);
                _params.Add("szNumber", szNumber);
                _params.Add("szBtypeID", szBtypeID);
                _params.Add("szEtypeID", szEtypeID);
                _params.Add("szMenID", szMenID);
                // If either date is missing, both are replaced with today's 00:00:00 to 23:59:59.
                // A supplied start date is overwritten when only the end date is empty.
                if (string.IsNullOrEmpty(_params["szBeginDate"]?.ToString())||
                    string.IsNullOrEmpty( _params["szEndDate"]?.ToString()))
                {
                    _params["szBeginDate"] = DateTime.Now.ToString("yyyy-MM-dd") + " 00:00:00";
                    _params["szEndDate"] = DateTime.Now.ToString("yyyy-MM-dd") + " 23:59:59";
                }

                DateTime _bdtime;
                DateTime _edtime;
                // Any date that fails to parse falls through to the 时间转换失败 error at the end.
                if (DateTime.TryParse(_params["szBeginDate"]?.ToString(),out _bdtime))
                {
                    if (DateTime.TryParse(_params["szEndDate"]?.ToString(), out _edtime))
                    {
                        if (_bdtime>_edtime)
                        {
                            return Helpers.ToErrorJson(_params, ErrorCode.时间大于当前时间,"开始时间大于结束时间");
                        }
                        // On success _params is replaced by the data-layer result, and page
                        // defaults to -1 when the client omits it.
                        _params = BillDLL.GetRetailPendAccountList(dbname,_params, page, limit);
                        return ResultToJson.toJson(_params, true);
                    }
                }
                return Helpers.ToErrorJson(_params, ErrorCode.时间转换失败, "时间格式错误");
            });
            task.Start();
            return task.ContinueWith(r => r.Result).Result;
        }

        /// <summary>
        /// 零售单挂账保存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage RetailPendAccountSave(RetailPendAccountRequest request)
        {
            // These parameters are built on the request thread, before the task starts, so
            // failures here are not caught by the task's try block.
            var dbname = CurrentDB;
            IHashObject _params = new HashObject();
            _params.Add("loginDate", DateTime.Now.ToString("yyyy-MM-dd"));
            _params.Add("getSelectNumbers", request.GetSelectNumbers);
            _params.Add("vchcode", request.Vchcode);
            _params.Add("fbtypeid", request.FbtypeID);
            // The same FbtypeID value fills both fbtypeid and szgatherbtypeid.
            _params.Add("szgatherbtypeid", request.FbtypeID);
            _params.Add("operatorid", request.OperatorID);
            decimal money = default(decimal);
            // Each Atypes element is read dynamically as it.money.Value and converted to decimal;
            // for example, items with money 30 and 20 give 50. A missing property or null Atypes
            // throws here, outside the task's try, so it is not turned into an errorcode response.
            request.Atypes.ForEach(it => money += Convert.ToDecimal(((dynamic)it).money.Value));

            _params.Add("money",money);
            _params.Add("atypeList", request.Atypes);
            _params.Add("dpendtotal", request.DpendTotal);
            _params.Add("depid", request.DepID);

            // 保存到收款单备份
            // nGatheringVchCode: 应付款收款代码
            // vchcode: 零售单
            void SaveToBakGathering(char v, int nGatheringVchCode,int vchcode)
            {
                var paytype = 1;
                var outlays = 0;
                var OutputNO = 0;
                var isPaySalaary = 1;
                 // dpendtotal is passed on as the raw request string, not as a parsed number.
                 var  dpendtotal =  _params["dpendtotal"].ToString();
                 BillDLL.SaveToBakGathering(dbname, "", 0,
                    nGatheringVchCode, "0", 0, out OutputNO, 0, isPaySalaary, "0");
                if (OutputNO < 0)
                {
                    throw new Exception("数据保存失败请稍后");
                }
                if (nGatheringVchCode > 0)
                {
                    BillDLL.SaveToBakGathering(dbname, _params["fbtypeid"].ToString(),
                     vchcode, nGatheringVchCode, _params["money"].ToString(),
                        paytype, out OutputNO, outlays, isPaySalaary, dpendtotal);
                }
            }

            var task = new Task<HttpResponseMessage>(() => {
                IHashObject outPut = new HashObject();
                try
                {
                    // The gathering code returned here drives both the backup step and the later
                    // CreateDly call.
                    var nGatheringVchCode = BillDLL.SaveGatheringData(dbname, _params);
                    if (nGatheringVchCode >= 0)
                    {
                        SaveToBakGathering('M', nGatheringVchCode, _params.GetValue<int>("vchcode"));
                    }
                    // CreateDly runs even when the gathering code is negative. Its returned hash
                    // is cleared right away, so only its effect remains and the response is
                    // rebuilt from scratch.
                    outPut = BillDLL.CreateDly(dbname, nGatheringVchCode,0,0,"","","","",0,0);
                    outPut.Clear();
                    // The remaining retail total is the pending total minus the paid sum; for
                    // example, DpendTotal "100" with money 50 gives 50. A DpendTotal that is not a
                    // number throws and is reported via the catch.
                    outPut["retailtotal"] = decimal.Parse(request.DpendTotal) - money;
                    outPut["errorcode"] = 0;
                    outPut["errormsg"] = "success";
                }
                catch (Exception ex)
                {
                    // Every exception inside the task, including the one thrown by
                    // SaveToBakGathering, becomes errorcode -10000 with its message.
                    outPut["errorcode"] = -10000;
                    outPut["errormsg"] = ex.Message;
                }
                return ResultToJson.toJson(outPut, true);

            });
            task.Start();
            return task.ContinueWith(r => r.Result).Result;
        }
    }
}
