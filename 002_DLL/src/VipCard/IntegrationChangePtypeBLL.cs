/*
 * Runs a member-card points exchange against the database through two separate paths and reports
 * each outcome as a hash with errorcode and errormsg, where 0 means success and 500 carries a
 * caught exception. IntegrationChangePtype first turns the request's detail rows into temporary
 * rows tagged with the deal GUID and temp ID, then calls the exchange procedure with the same IDs,
 * and passes the temp ID to dal.DeleteData when that step reports an error. SaveDraftData builds
 * one bill hash, creates the bill and its backup, and returns backvchcode and oldvchcode, which
 * match PassVch's inputs. SaveIntegral forwards a parameter hash unchanged.
 */
using Carpa.Web.Script;
using DAL.Bill;
using DAL.VipCard;

using DLL.Utils;


using System;
using System.Collections;
using System.Collections.Generic;

namespace DLL.VipCard
{
    /// <summary>
    /// Holds no per-call state; every method but AfterSettleDeleteDraft is static and works only
    /// through its parameters and the two shared DAL fields.
    /// </summary>
    public class IntegrationChangePtypeBLL
    {
        /// <summary>
        /// Single VipCardDAL used for the temporary rows, the exchange procedure and the temp-data
        /// cleanup; it is created once with the class and shared by all callers.
        /// </summary>
        private static VipCardDAL dal = new VipCardDAL();
        /// <summary>
        /// Single BillDAL shared by the bill, backup, posting, gathering and points calls.
        /// </summary>
        private static BillDAL billDal = new BillDAL();

        /// <summary>
        /// The temp ID sTmpFGUID links the rows written by SaveDetail_Role to the procedure run by
        /// SaveDealIntegral, so both steps get the same value and must run in this order.
        /// </summary>
        public static IHashObject IntegrationChangePtype(string dbName, string dealMode, string sDealGuid, string sTmpFGUID, string dealWhat, IHashObject data)
        {
            IHashObject returnValue = new HashObject();
            string dealdate = data.GetValue<string>("dealdate");

            try
            {
                //调用内部函数生成临时表数据
                SaveDetail_Role(dbName, 0, sDealGuid, sTmpFGUID, data);
                //临时表生成后，开始执行积分兑换换货过账
                IHashObject tmpReturn = SaveDealIntegral(dbName, sDealGuid, dealMode, sTmpFGUID, data);
                // SaveDealIntegral catches its own exceptions and returns 500, so a database
                // failure there also lands here and triggers the cleanup; on success this method
                // makes no DeleteData call.
                if (tmpReturn.GetValue<int>("errorcode") != 0)
                {
                    dal.DeleteData(dbName, sTmpFGUID);
                    return tmpReturn;
                }
                return tmpReturn;
            }
            catch (Exception e)
            {
                // Reached when building or saving the temp rows throws; DeleteData is not called
                // on this path, and the exception message is returned as-is.
                returnValue["errorcode"] = 500;
                returnValue["errormsg"] = e.Message;
                return returnValue;
            }
        }

        #region 私有方法
        /// <summary>
        /// Every temp row starts from these header values: counters are zero and isModi is false,
        /// and the DealType set here is overwritten on each row later.
        /// </summary>
        private static void SaveDetail_Role(string dbName,
            int nvchcode,
            string ADealGuid,
            string AId,
            IHashObject data)
        {
            IHashObject DlyPackData = new HashObject();
            DlyPackData["PRODUCTTRADE"] = 0;
            DlyPackData["Draft"] = 0;
            DlyPackData["vchCode"] = 0;
            DlyPackData["vchType"] = 0;
            DlyPackData["isModi"] = false;
            DlyPackData["DealType"] = "PackTmpDealData";

            SaveToDly_Role(dbName, DlyPackData, ADealGuid, AId, data);
        }

        /// <summary>
        /// Adds the procedure name to the shared header before the rows are built, because each row
        /// copies the header at that moment; then all rows are saved in one call under the
        /// request's operatorid.
        /// </summary>
        private static void SaveToDly_Role(string dbName, IHashObject DlyPackData, string ADealGuid, string AId, IHashObject data)
        {
            //装配过程ID，用来绑定过程
            DlyPackData["procname"] = "Z_InsertTmpDealData";

            //装配质量过程表
            IList Dly = SaveToDly_RoleGrid(data, DlyPackData, ADealGuid, AId);

            //执行插队存过
            dal.SaveTmpRoleData(dbName, data.GetValue<string>("operatorid"), Dly);
        }

        /// <summary>
        /// 装配质量数据转换
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static IList SaveToDly_RoleGrid(IHashObject data, IHashObject DlyPackData, string ADealGuid, string AId)
        {
            // details must hold the array of rows; the converted list is what the loop below reads
            // and writes DlyID into.
            IHashObjectList dlyItems = DLL.Utils.AppUtils.JObjectArrayToHashObjectList(data.GetValue<object[]>("details"));

            List<IHashObject> result = new List<IHashObject>();
            // Every temp row gets the same data type and deal type, which replace the header's
            // DealType of PackTmpDealData.
            string datatype = "IPT";
            string dealtype = "DEALINTEGRAL_ROLE";

            foreach (IHashObject rowValue in dlyItems)
            {
                // Rows without a product ID are skipped, so there can be fewer temp rows than
                // details, while ColRowNo still follows the grid index.
                if (!string.IsNullOrEmpty(rowValue.GetValue<string>("ptypeid")))
                {
                    IHashObject newRowdata = new HashObject();
                    // Copies the header values, including procname, into the new row; the
                    // assignments that follow overwrite DealType.
                    DlyPackData.CopyTo(newRowdata);

                    // Grid rows are zero-based: __rowIndex 2 gives ColRowNo 3, and a missing index
                    // gives 1.
                    newRowdata["ColRowNo"] = rowValue.GetValue<int>("__rowIndex", 0) + 1;
                    newRowdata["DealGUID"] = ADealGuid;
                    newRowdata["DealType"] = dealtype;
                    newRowdata["DataType"] = datatype;
                    // A fresh GUID per row joins the temp row to its source detail, which is given
                    // the same DlyID.
                    string dlyid = Guid.NewGuid().ToString();
                    newRowdata["DlyID"] = dlyid;
                    rowValue["DlyID"] = dlyid;
                    newRowdata["ID"] = AId;
                    newRowdata["Comment"] = "";

                    // The temp row stores values in positional vcharN and NumN slots, so moving a
                    // value to another slot changes what the database side receives.
                    newRowdata["vchar1"] = "0000100001";
                    newRowdata["vchar2"] = data.GetValue<string>("btypeid"); //调出
                    newRowdata["vchar3"] = data.GetValue<string>("etypeid"); //调入
                    newRowdata["vchar4"] = data.GetValue<string>("ktypeid");//出库仓位
                    newRowdata["vchar5"] = "";
                    newRowdata["vchar6"] = rowValue.GetValue<string>("kwtypeid", string.Empty);
                    newRowdata["vchar7"] = rowValue["ptypeid"];
                    // An absent prodate or usefulenddate is passed to StringToDate as an empty
                    // string rather than null.
                    newRowdata["vchar8"] = FormatData.StringToDate(rowValue.GetValue<string>("prodate", string.Empty), "");
                    newRowdata["vchar9"] = FormatData.StringToDate(rowValue.GetValue<string>("usefulenddate", string.Empty), "");
                    newRowdata["vchar10"] = rowValue.GetValue<string>("blockno", string.Empty);
                    newRowdata["vchar11"] = rowValue.GetValue<string>("dlyid_info", string.Empty);
                    newRowdata["vchar12"] = rowValue.GetValue<string>("sltypeid", string.Empty);

                    // Num1 is the quantity converted by the unit rate through
                    // CalcRunner.CalcBaseQty, while Num3 keeps the entered quantity; a missing qty
                    // or urate is passed as 0.
                    newRowdata["Num1"] = CalcRunner.CalcBaseQty(rowValue.GetValue<decimal>("qty", 0), rowValue.GetValue<decimal>("urate", 0));
                    // sideqty is read as a string first so that an empty or missing value becomes
                    // 0 instead of being converted to decimal.
                    newRowdata["Num2"] = string.IsNullOrEmpty(rowValue.GetValue<string>("sideqty")) ? 0 : rowValue.GetValue<decimal>("sideqty", 0);
                    newRowdata["Num3"] = rowValue.GetValue<decimal>("qty", 0);
                    newRowdata["Num4"] = rowValue.GetValue<decimal>("costtotal", 0);
                    newRowdata["Num5"] = rowValue.GetValue<decimal>("costprice", 0);
                    newRowdata["Num6"] = rowValue.GetValue<string>("goodsorderid", string.Empty);
                    // Num7 is the entered price converted by the same unit rate through
                    // CalcRunner.CalcBasePrice.
                    newRowdata["Num7"] = CalcRunner.CalcBasePrice(rowValue.GetValue<decimal>("price", 0), rowValue.GetValue<decimal>("urate", 0));
                    newRowdata["Num8"] = rowValue.GetValue<decimal>("total", 0);
                    // Discount is fixed at 1 for every row regardless of the detail data.
                    newRowdata["Num9"] = 1; //discount
                    newRowdata["Num10"] = rowValue.GetValue<decimal>("assdiscountprice", 0);
                    newRowdata["Num11"] = rowValue.GetValue<decimal>("discounttotal", 0);
                    newRowdata["Num12"] = rowValue.GetValue<int>("pgholqty", 0);
                    newRowdata["Num13"] = rowValue.GetValue<int>("dpgholinqty", 0);
                    newRowdata["Num14"] = rowValue.GetValue<decimal>("asstaxprice", 0);
                    newRowdata["Num15"] = rowValue.GetValue<decimal>("tax_total", 0);
                    newRowdata["Num16"] = rowValue.GetValue<int>("unit", 0);

                    // Num17 to Num19 carry the per-row integral figures read as integers,
                    // defaulting to 0.
                    newRowdata["Num17"] = rowValue.GetValue<int>("qty_info", 0);
                    newRowdata["Num18"] = rowValue.GetValue<int>("integral_info", 0);
                    newRowdata["Num19"] = rowValue.GetValue<int>("integral_deal", 0);
                    result.Add(newRowdata);
                }
            }
            return result;
        }

        //执行积分兑换换货数据过账
        private static IHashObject SaveDealIntegral(string dbName, string sDealGuid, string strDealMode, string sTmpFGUID, IHashObject data)
        {
            // Builds the named parameters for dal.IntegralExchange; fguid carries the temp ID
            // under which SaveDetail_Role wrote the rows.
            IHashObject result = new HashObject();
            IHashObject returnValue = new HashObject();
            IHashObject param = new HashObject();
            param["operatorid"] = data.GetValue<string>("operatorid");
            param["dealguid"] = sDealGuid;
            param["dealmode"] = strDealMode;
            param["fguid"] = sTmpFGUID;
            param["cardid"] = data.GetValue<string>("cardid");
            param["dealintegral"] = data.GetValue<decimal>("dealintegral");
            // draft is passed as the string "3", and deptid comes from the request's dtypeid
            // field.
            param["draft"] = "3";
            param["dealdate"] = data.GetValue<string>("dealdate");
            param["atypeid"] = data.GetValue<string>("atypeid");
            param["btypeid"] = data.GetValue<string>("btypeid");
            param["etypeid"] = data.GetValue<string>("etypeid");
            param["ktypeid"] = data.GetValue<string>("ktypeid");
            param["deptid"] = data.GetValue<string>("dtypeid");
            // The operator is recorded both as operatorid and as inputno.
            param["inputno"] = param["operatorid"];
            param["comment"] = data.GetValue<string>("comment");
            // retmsg starts empty; on failure the message is read back from @RetMsg in the output
            // hash.
            param["retmsg"] = "";
            try
            {
                IHashObject TmpOut = dal.IntegralExchange(dbName, param);
                // Any nonzero rectvalue, positive or negative, becomes errorcode 10005 with the
                // procedure's @RetMsg text, or an empty message if that key is absent.
                if (TmpOut.GetValue<int>("rectvalue") != 0)
                {
                    result["errorcode"] = 10005;
                    result["errormsg"] = TmpOut.GetValue<string>("@RetMsg", "");
                    return result;
                }
                else
                {
                    result["errorcode"] = 0;
                    result["errormsg"] = "";
                    return result;
                }
            }
            catch (Exception)
            {
                // The exception text is discarded and a fixed message is returned, so
                // IntegrationChangePtype sees 500 and calls DeleteData for the temp ID.
                result["errorcode"] = 500;
                result["errormsg"] = "操作失败!";
                return result;
            }

        }

        /// <summary>
        /// 保存单据数据
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="DlyPackData"></param>
        private static void SaveToDlyNdx(string dbName, IHashObject billData, IHashObject data)
        {
            // Fills the bill header in billData from the request; SaveDraftData calls it before
            // SaveToDly so the same hash carries both header and details.
            string user = data.GetValue<string>("operatorid");
            bool isModi = data.GetValue<bool>("ismodify", false);
            // ismodify chooses between the modify and insert procedure; when true, vchcode and
            // modino are also set from the request, and SaveDraftData reports that vchcode as
            // oldvchcode.
            billData["ProcName"] = isModi ? "P_HH_ModiDlyNdx" : "Z_Insertdlyndx";
            billData["None_Audit_Flow"] = 1; //跳过审核直接过账
            billData["nlsRetail"] = 0;

            if (isModi)
            {
                billData["vchcode"] = data.GetValue<int>("vchcode");
                billData["modino"] = user;
            }

            billData["date"] = data.GetValue<string>("date");
            // A new bill number is requested for GIVE_VCHTYPE and the request's btypeid every time
            // this runs, including in modify mode.
            billData["number"] = BillNumberUtils.GetBillNumber(dbName, (int)VchType.GIVE_VCHTYPE, data.GetValue<string>("btypeid"), "");
            billData["vchtype"] = (int)VchType.GIVE_VCHTYPE;
            // Example: cardno 8001 and dealintegral 200 give the summary 8001号会员卡，200积分兑换商品。
            billData["summary"] = data.GetValue<string>("cardno") + "号会员卡，" + data.GetValue<string>("dealintegral") + "积分兑换商品。";
            billData["comment"] = data.GetValue<string>("comment");
            billData["btypeid"] = data.GetValue<string>("btypeid");
            billData["etypeid"] = data.GetValue<string>("etypeid");
            billData["ktypeid"] = data.GetValue<string>("ktypeid");
            billData["ktypeid2"] = string.Empty;
            billData["atypeid"] = data.GetValue<string>("atypeid");
            billData["ifcheck"] = string.Empty;
            billData["checke"] = string.Empty;
            billData["period"] = 0;
            billData["accounte"] = string.Empty;
            billData["inputno"] = user;
            billData["postno"] = user;
            // The header is saved with draft 3 and redword F, with total 0 and period 0.
            billData["draft"] = 3; //未审
            billData["redword"] = "F"; //正字
            billData["attach"] = 0;
            billData["billtype"] = 0;
            billData["gatheringdate"] = "";

            //项目 门店
            billData["projectid"] = data.GetValue<string>("dtypeid");
            // projectid and dtypeid both take the request's dtypeid; vipcardid takes cardid, not
            // cardno.
            billData["dtypeid"] = data.GetValue<string>("dtypeid");
            billData["vipcardid"] = data.GetValue<string>("cardid"); //会员卡 
            billData["vipdiscount"] = 0;
            billData["defdiscount"] = 0;   //整单折扣                
            billData["total"] = 0;
            billData["invocetag"] = 0;
            billData["isfull"] = 0;
            billData["fromordercode"] = 0; //订购单编码
            billData["feebtypeid"] = "";
            billData["savecardid"] = 0;
            billData["vchtypestate"] = -1;
        }

        /// <summary>
        /// 保存明细数据
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="data"></param>
        private static void SaveToDly(IHashObject billData, IHashObject data)
        {
            // Builds the detail list from the same details array as the temp rows, skipping rows
            // without ptypeid, and stores it under billData details.
            bool isModi = data.GetValue<bool>("ismodify", false);
            IList Dly = new List<IHashObject>();
            IHashObjectList dlyItems = DLL.Utils.AppUtils.JObjectArrayToHashObjectList(data.GetValue<object[]>("details"));
            foreach (IHashObject rowValue in dlyItems)
            {
                if (!string.IsNullOrEmpty(rowValue.GetValue<string>("ptypeid")))
                {
                    int pstatus = 0;
                    IHashObject newRowdata = new HashObject();
                    // Uses the same zero-based-to-one-based row number rule as the temp rows, so
                    // both sides number a given detail alike.
                    newRowdata["colrowno"] = rowValue.GetValue<int>("__rowIndex", 0) + 1;

                    newRowdata["atypeid"] = "0000100001";//域
                    newRowdata["btypeid"] = data.GetValue<string>("btypeid");
                    newRowdata["etypeid"] = data.GetValue<string>("etypeid");
                    newRowdata["ktypeid"] = data.GetValue<string>("ktypeid");
                    newRowdata["sltypeid"] = rowValue.GetValue<string>("sltypeid", "");
                    newRowdata["ktypeid2"] = "";
                    newRowdata["ptypeid"] = rowValue["ptypeid"];
                    newRowdata["kwtypeid"] = rowValue.GetValue<string>("kwtypeid", string.Empty);
                    newRowdata["prodate"] = FormatData.StringToDate(rowValue.GetValue<string>("prodate", string.Empty), "");
                    newRowdata["usefulenddate"] = FormatData.StringToDate(rowValue.GetValue<string>("usefulenddate", string.Empty), "");

                    // qty here is the entered quantity, not converted by urate; the rate is
                    // carried separately in unitrate.
                    newRowdata["qty"] = rowValue.GetValue<decimal>("qty", 0);
                    newRowdata["sideqty"] = string.IsNullOrEmpty(rowValue.GetValue<string>("sideqty")) ? 0 : rowValue.GetValue<decimal>("sideqty", 0);
                    newRowdata["assqty"] = rowValue.GetValue<decimal>("assqty", 0);
                    newRowdata["costtotal"] = rowValue.GetValue<decimal>("costtotal");
                    newRowdata["costprice"] = rowValue.GetValue<decimal>("costprice", 0);
                    newRowdata["blockno"] = rowValue.GetValue<string>("blockno", string.Empty);
                    newRowdata["goodsorderid"] = rowValue.GetValue<string>("goodsorderid", string.Empty);
                    newRowdata["price"] = rowValue.GetValue<decimal>("price");
                    newRowdata["assprice"] = rowValue.GetValue<decimal>("assprice", 0);
                    newRowdata["total"] = rowValue.GetValue<decimal>("total");
                    // No discount or tax is applied: discount is 1, tax and taxtotal are 0, and
                    // the discounted and tax-inclusive prices and totals are copied from price and
                    // total.
                    newRowdata["discount"] = 1;
                    newRowdata["discountprice"] = rowValue.GetValue<decimal>("discountprice");
                    newRowdata["assdiscountprice"] = newRowdata["price"];
                    newRowdata["discounttotal"] = newRowdata["total"];
                    newRowdata["tax"] = 0;
                    newRowdata["taxprice"] = rowValue.GetValue<decimal>("taxprice");
                    newRowdata["asstaxprice"] = newRowdata["price"];
                    newRowdata["taxtotal"] = 0;
                    newRowdata["tax_total"] = newRowdata["total"];

                    newRowdata["comment"] = rowValue.GetValue<string>("comment", string.Empty);
                    newRowdata["date"] = data.GetValue<string>("date");
                    newRowdata["usedtype"] = 1;  //商品状态
                    newRowdata["period"] = 0;      //帐期
                    newRowdata["unitrate"] = rowValue.GetValue<decimal>("urate", 0);   //系数
                    newRowdata["vchtype"] = (int)VchType.GIVE_VCHTYPE;
                    newRowdata["costmode"] = rowValue.GetValue<int>("costmode", 0);
                    newRowdata["unit"] = rowValue.GetValue<int>("unit", 0); //单位
                    newRowdata["ordercode"] = 0;   //订单编号
                    newRowdata["orderdlycode"] = 0;//订单明细编号
                    newRowdata["goodsbatchid"] = rowValue.GetValue<string>("goodsbatchid", string.Empty);    
                    newRowdata["invocetotal"] = 0;
                    newRowdata["projectid"] = data.GetValue<string>("dtypeid");
                    newRowdata["retailprice"] = rowValue.GetValue<decimal>("retailprice", 0);
                    newRowdata["handinputzero"] = rowValue.GetValue<decimal>("zerocostprice", 0);
                    // pstatus is always 0 here.
                    newRowdata["pstatus"] = pstatus; //出入库状态
                    newRowdata["pgmancode"] = rowValue.GetValue<int>("pgmancode", 0);
                    newRowdata["pgholqty"] = 0;
                    newRowdata["pgholinqty"] = 0;
                    newRowdata["feetotal"] = 0;
                    newRowdata["stufftotal"] = 0;
                    newRowdata["mentotal"] = 0;
                    newRowdata["produretotal"] = 0;
                    newRowdata["inprice"] = 0;
                    newRowdata["intotal"] = 0;
                    newRowdata["snmancode"] = rowValue.GetValue<int>("snmancode", 0);
                    newRowdata["kwmancode"] = rowValue.GetValue<int>("kwmancode"); //仓位控制
                    newRowdata["ubarcode"] = rowValue.GetValue<string>("ubarcode", string.Empty);
                    // In modify mode each row also carries the request's vchcode, matching the
                    // header.
                    if (isModi)
                    {
                        newRowdata["vchcode"] = data.GetValue<int>("vchcode");
                    }
                    // dlyorder defaults to 0 when absent.
                    newRowdata["dlyorder"] = rowValue.GetValue<decimal>("dlyorder", 0); //明细行号（修改用）
                    newRowdata["olddata"] = null;
                    Dly.Add(newRowdata);
                }
            }
            // The list is attached even when empty, so billData always has a details entry after
            // this runs.
            billData["details"] = Dly;
        }

        /// <summary>
        /// 保存到草稿
        /// </summary>
        /// <param name="param"></param>
        /// <param name="strDelModel"></param>
        public static IHashObject SaveDraftData(string dbName, int Draft, string strDelModel, IHashObject saveDealIntegral)
        {
            // Header and details are built before the try block, so an exception while filling
            // them reaches the caller instead of becoming errorcode 500.
            IHashObject billData = new HashObject();
            SaveToDlyNdx(dbName, billData, saveDealIntegral);
            SaveToDly(billData, saveDealIntegral);
            IHashObject returnValue = new HashObject();

            try
            {
                // oldvchcode is the request's vchcode in modify mode and 0 otherwise, since
                // SaveToDlyNdx sets vchcode only then.
                int oldvchcode = billData.GetValue<int>("vchcode", 0);
                int bakvchcode = billDal.CreateDlyNdx(dbName, billData);
                // A returned code of 0 means the bill was not created; the backup step is then
                // skipped and errorcode 5 is returned.
                if (bakvchcode != 0)
                {
                    returnValue["errorcode"] = 0;
                    returnValue["errormsg"] = "";
                }
                else
                {
                    returnValue["errorcode"] = 5;
                    returnValue["errormsg"] = "保存单据失败！";
                    return returnValue;
                }
                // SaveBakdly runs with the code CreateDlyNdx returned.
                billData["vchcode"] = bakvchcode;
                IHashObject Outparam = billDal.SaveBakdly(dbName, billData, 0, 0);//保存备份单据 
                // Only -999 in the backup result counts as failure here; any other value falls
                // through to success, and the full output hash is returned under savebackdlyreturn
                // for the caller to inspect.
                if (Outparam.GetValue<int>("retrunValue") == -999)
                {
                    returnValue["errorcode"] = -999;
                    returnValue["errormsg"] = Outparam.GetValue<string>("@RetMsg", "");
                    return returnValue;
                }
                // On success the caller gets the new code as backvchcode and the prior one as
                // oldvchcode.
                returnValue["errorcode"] = 0;
                returnValue["errormsg"] = "";
                returnValue["backvchcode"] = bakvchcode;
                returnValue["oldvchcode"] = oldvchcode;
                returnValue["savebackdlyreturn"] = Outparam;
                return returnValue;
            }
            catch (Exception e)
            {
                returnValue["errorcode"] = 500;
                returnValue["errormsg"] = e.Message;
                return returnValue;
            }
        }

        /// <summary>
        /// Posts the bill saved under bakvchcode; the result code from CreateDly decides which
        /// checks run.
        /// </summary>
        public static IHashObject PassVch(string dbName, int bakvchcode, int oldVchcode, string btypeid, decimal total)
        {
            IHashObject retVal = new HashObject();
            try
            {
                IHashObject Outparam = billDal.CreateDly(dbName, bakvchcode, oldVchcode, 0);//创建并执行过账
                int num = Outparam.GetValue<int>("retrunValue");
                // Codes 0 and 308 both require the bill to exist after posting; if it is missing,
                // errorcode 5 is returned before any other step.
                if (num == 0 || num == 308)//过账
                {
                    bool isVchCodeExsist = billDal.VchExsist(dbName, bakvchcode);//确认审核成功

                    if (!isVchCodeExsist)
                    {
                        retVal["errorcode"] = 5;
                        retVal["errormsg"] = "过账后无法找到该单据！";
                        return retVal;
                    }
                }
                // Only code 0 records the gathering line. Example: code 308 passes the existence
                // check, skips the gathering step and is returned as errorcode 308; any other code
                // skips both checks.
                if (num == 0)//过账成功
                {
                    // bakvchcode is passed in two argument positions, along with total, 1 and 0; a
                    // negative result is treated as failure.
                    int TmpCheck = billDal.SaveToGatheringDlyA(dbName, btypeid,
                        bakvchcode, bakvchcode, total, 1, 0);

                    if (TmpCheck < 0)
                    {
                        retVal["errorcode"] = 5;
                        retVal["errormsg"] = "保存收款明细失败！";
                        return retVal;
                    }
                    // Success returns errorcode 0 with the output IDs from the posting procedure.
                    retVal["errorcode"] = num;
                    retVal["errormsg"] = "";
                    retVal["ptypeido"] = Outparam.GetValue<string>("@szPtypeido");
                    retVal["btypeido"] = Outparam.GetValue<string>("@szBtypeido");
                    retVal["atypeido"] = Outparam.GetValue<string>("@szAtypeido");
                    retVal["ktypeido"] = Outparam.GetValue<string>("@szKtypeido");
                    retVal["kwtypeido"] = Outparam.GetValue<string>("@szKWTypeIDo");
                    return retVal;
                }
                else
                {
                    // Nonzero codes are returned as errorcode with an empty message, so the caller
                    // must interpret the code itself; the output IDs are still included.
                    retVal["errorcode"] = Outparam.GetValue<int>("retrunValue");
                    retVal["errormsg"] = "";
                    retVal["ptypeido"] = Outparam.GetValue<string>("@szPtypeido");
                    retVal["btypeido"] = Outparam.GetValue<string>("@szBtypeido");
                    retVal["atypeido"] = Outparam.GetValue<string>("@szAtypeido");
                    retVal["ktypeido"] = Outparam.GetValue<string>("@szKtypeido");
                    retVal["kwtypeido"] = Outparam.GetValue<string>("@szKWTypeIDo");
                    return retVal;
                }
            }
            catch (Exception e)
            {
                retVal["errorcode"] = 500;
                retVal["errormsg"] = e.Message;
                return retVal;
            }
        }

        public static IHashObject SaveIntegral(string dbName, IHashObject param)
        {
            IHashObject retVal = new HashObject();
            try
            {
                IHashObject outPutParam = billDal.SaveIntegral(dbName, param);
                retVal["errorcode"] = outPutParam.GetValue<int>("retrunValue");
                retVal["errormsg"] = outPutParam.GetValue<string>("@Msg", "");
                return retVal;
            }
            catch (Exception e)
            {
                retVal["errorcode"] = 500;
                retVal["errormsg"] = e.Message;
                return retVal;
            }
        }

        /// <summary>
        /// 生成单据完成以后，需要清空单据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="oldvchcode"></param>
        private void AfterSettleDeleteDraft(string dbName, int oldvchcode)
        {
            // Passes oldvchcode to the bill DAL's matching method; as the only instance member, it
            // needs an IntegrationChangePtypeBLL object, unlike all other methods.
            billDal.AfterSettleDeleteDraft(dbName, oldvchcode);
        }
        #endregion
    }
}
