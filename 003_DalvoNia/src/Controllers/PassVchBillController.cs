/*
 * Handles the bill endpoints: saving, checking, auditing and discarding bills, listing and reading
 * order-application bills, preparing their lines, and asking whether a bill type allows
 * multi-level audit. The four bill actions share one pattern: BillData arrives as a JSON string,
 * is deserialized into an IHashObject, and is handed to PassVchBillBLL with CurrentDB; any
 * exception in that block becomes an errorcode/errormsg hash with ErrorCode.JSONERROR. Every
 * response, success or error, goes through ResultToJson.toJson with true.
 */
using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using DLL.Bill;
using DLL.Utils;
using DalvoNia.Utils;

namespace DalvoNia.Controllers
{
    public class PassVchBillController : BaseApiController
    {

        /// <summary>保存单据</summary>
        [HttpPost]
        public HttpResponseMessage SaveBill(PassBillDataRequest request)
        {
            // A serializer instance is created per call and used only for this request's BillData.
            JavaScriptSerializer ts = JavaScriptSerializer.CreateInstance();

            //尝试解析以确保request.BillData是一个有效的json
            try
            {
                // The business call sits inside the same try as the parse, so an exception thrown
                // by PassVchBillBLL.SaveBillData also comes back as JSONERROR, with its message
                // appended after "json parse failed:".
                IHashObject billData = ts.Deserialize<IHashObject>(request.BillData);

               return ResultToJson.toJson(PassVchBillBLL.SaveBillData(CurrentDB, billData), true);
            }
            catch (System.Exception ex)
            {
                // SaveBill, UpdateDlyRation and IsMultAudingBill append ex.Message to the error
                // text; CheckVchDataNew, PassVch and DeleteSaveDraft send only the fixed "json
                // parse failed", so their responses carry no cause.
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed:" + ex.Message;
                
                return ResultToJson.toJson(result, true);
            }
        }

        /// <summary>检查单据,有价格模式,会员折扣处理,库存检查</summary>
        [HttpPost]
        public HttpResponseMessage CheckVchDataNew(PassBillDataRequest request)
        {
            JavaScriptSerializer ts = JavaScriptSerializer.CreateInstance();
            //尝试解析以确保request.BillData是一个有效的json
            try
            {
                IHashObject billData = ts.Deserialize<IHashObject>(request.BillData);

                return ResultToJson.toJson(PassVchBillBLL.CheckVchDataNew(CurrentDB, billData), true);
            }
            catch (System.Exception)
            {
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed";

                return ResultToJson.toJson(result, true);
            }
        }

        /// <summary>前台销售、销售退货单据审核</summary>
        [HttpPost]
        public HttpResponseMessage PassVch(PassBillDataRequest request)
        {
            JavaScriptSerializer ts = JavaScriptSerializer.CreateInstance();
            //尝试解析以确保request.BillData是一个有效的json
            try
            {
                IHashObject billData = ts.Deserialize<IHashObject>(request.BillData);
               
                return ResultToJson.toJson(PassVchBillBLL.PassVch(CurrentDB, billData), true);
            }
            catch (System.Exception)
            {
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed";

                return ResultToJson.toJson(result, true);
            }
        }

        /// <summary>取消下载的单据</summary>
        [HttpPost]
        public HttpResponseMessage DeleteSaveDraft(PassBillDataRequest request)
        {
            JavaScriptSerializer ts = JavaScriptSerializer.CreateInstance();
            //尝试解析以确保request.BillData是一个有效的json
            try
            {
                IHashObject billData = ts.Deserialize<IHashObject>(request.BillData);

                return ResultToJson.toJson(PassVchBillBLL.DeleteSaveDraft(CurrentDB, billData), true);
            }
            catch (System.Exception)
            {
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed";

                return ResultToJson.toJson(result, true);
            }

        }

        /// <summary>根据部件显示对应的表头数据</summary>
        public HttpResponseMessage LoadApplyBillNdx(LoadApplyBillNdxRequest request)
        {
            // ptypeid, ktypeid, ktypeid2 and etypeid are always sent empty, so those filters
            // cannot be set through this endpoint; paging travels as separate Page and Limit
            // arguments rather than inside the hash.
            IHashObject strWhere = new HashObject();
            strWhere["mode"] = request.Mode;
            strWhere["ptypeid"] = "";
            strWhere["ktypeid"] = "";
            strWhere["ktypeid2"] = "";
            strWhere["etypeid"] = "";
            strWhere["begindate"] = request.BeginDate;
            strWhere["enddate"] = request.EndDate;
            strWhere["operatorid"] = request.OperatorID;
            strWhere["posmenid"] = request.PosMenid;
            strWhere["number"] = request.Number;
                    
            return ResultToJson.toJson(PassVchBillBLL.LoadApplyBillNdx(CurrentDB, request.Page, request.Limit, strWhere), true);
        }

        /// <summary>查询部件订货申请单的明细数据</summary>
        public HttpResponseMessage LoadApplyBillDly(LoadApplyBillDlyRequest request)
        {
            // Like LoadApplyBillNdx, this action has no verb attribute and no verb prefix in its
            // name, so Web API's convention serves it over POST with the request read from the
            // body. Only mode, vchcode and operatorid are filtered on.
            IHashObject strWhere = new HashObject();
            strWhere["mode"] = request.Mode;
            strWhere["vchcode"] = request.VchCode;
            strWhere["operatorid"] = request.OperatorID; 

            return ResultToJson.toJson(PassVchBillBLL.LoadApplyBillDly(CurrentDB, request.Page, request.Limit, strWhere), true);
        }

        /// <summary>订货申请单备货</summary>
        [HttpPost]
        public HttpResponseMessage UpdateDlyRation(UpdateDlyRationRequest request)
        {
            JavaScriptSerializer ts = JavaScriptSerializer.CreateInstance();
          
            try
            {
                IHashObject ipara = new HashObject();
                ipara["vchcode"] = request.VchCode;
                ipara["operatorid"] = request.OperatorID;
                // Details must be a JSON array string; it is stored as an object[] under
                // "details", and text that fails to deserialize lands in the catch below as
                // JSONERROR.
                ipara["details"] = ts.Deserialize<object[]>(request.Details);
               
                return ResultToJson.toJson(PassVchBillBLL.UpdateDlyRation(CurrentDB, ipara), true);
            }
            catch (System.Exception ex)
            {
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed:" + ex.Message;

                return ResultToJson.toJson(result, true);
            }
        }

        /// <summary>判断指定单据是否可以提交多级审核</summary>
        [HttpGet]
        public HttpResponseMessage IsMultAudingBill(int vchtype)
        {
            try
            {
                // No JSON is parsed here, yet any exception from PassVchBillBLL.IsMultAudingBill
                // is still reported with ErrorCode.JSONERROR and the "json parse failed:" prefix.
                return ResultToJson.toJson(PassVchBillBLL.IsMultAudingBill(CurrentDB, vchtype), true);
            }
            catch (System.Exception ex)
            {
                IHashObject result = new HashObject();
                result["errorcode"] = (int)ErrorCode.JSONERROR;
                result["errormsg"] = "json parse failed:" + ex.Message;
                return ResultToJson.toJson(result, true);
            }
        }

    }
}
