/*
 * Wraps the bill data-access layer for retail and gathering bills: it saves a retail bill's
 * header, then its detail rows, then optional account rows, and it checks, drafts, posts and
 * clears those bills by the vchcodes the header save returns. Most public methods turn each DAL
 * result into a HashObject with "errorcode" and "errormsg", mapping negative codes to messages and
 * catching exceptions as errorcode 500. SaveGatheringData, the pass-through CreateDly and
 * SaveToBakGathering, GetRetailVchDetail and GetGetRetailVch have no catch and let exceptions
 * reach the caller. GetGetRetailVch works only on tables it is given: it tags rows by "Number" and
 * "vchtype", filters them and pages them. Every static DAL call goes through one shared BillDAL
 * instance, except SaveGatheringData, which also builds its own, and GetRetailVchDetail, which
 * calls a static DAL method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Carpa.Web.Script;
using DAL.Bill;

namespace DLL.Bill
{
    /// <summary>
    /// Most members are static; HasPayData and WxPay are instance methods and need an object of
    /// this class.
    /// </summary>
    public class BillDLL
    {
        /// <summary>
        /// A single DAL instance is shared by every static method that reaches the database through
        /// billDAL, so it is used from every caller at once.
        /// </summary>
        private static BillDAL billDAL = new BillDAL();

        /// <summary>
        /// 保存零售单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="savemode"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static IHashObject SaveBill(string dbName, int savemode, IHashObject billData)
        {
            var ret = new HashObject();
            // Both codes stay empty strings until the header insert reports success; later steps
            // and the returned map depend on them.
            var retailVchcode = "";
            var bakVchcode = "";
            try
            {
                // The header write returns a map that holds the status under "retrunValue" and the
                // new codes as the output parameters "@RETAILVchcode" and "@BakVchcode".
                var result = billDAL.CreateRetailDlyNdx(dbName, billData);
                var type = result.GetValue<int>("retrunValue");
                // Only status 0 goes on to the detail writes. Any other status goes to
                // CheckNdxError; for example, status -134 comes back as errorcode -134 with the
                // message about the staff member.
                if (result != null && result.Count > 0 && type == 0)
                {
                    retailVchcode = result.GetValue<string>("@RETAILVchcode");
                    bakVchcode = result.GetValue<string>("@BakVchcode");
                    // save to dlydetail
                    var details = billData.GetValue<IHashObject>("details", new HashObject());
                    var r = billDAL.CreateDlyDetail(dbName, retailVchcode, bakVchcode, details);
                    // A negative detail result is mapped by CheckDlyError and returned at once;
                    // the header written above is not removed here.
                    if (r < 0)
                    {
                        return CheckDlyError(r);
                    }
                    //saveoption==0 save into dlydlyA
                    if (savemode == 0)
                    {
                        //save retail datalist
                        var accountDetails = billData.GetValue<IHashObject>("accountDetails", new HashObject());
                        // A missing or empty "accountDetails" skips the account write and still
                        // counts as success.
                        if (accountDetails != null && accountDetails.Count > 0)
                        {
                            var r1 = billDAL.SaveToDlyA(dbName, retailVchcode, bakVchcode, accountDetails);
                            if (r1 < 0)
                            {
                                return CheckDlyError(r1);
                            }
                        }
                    }
                    // Success returns both vchcodes, plus the unique id read back from the
                    // database after all writes have finished.
                    ret["errorcode"] = 0;
                    ret["errormsg"] = "";
                    ret["retailvchcode"] = retailVchcode;
                    ret["bakvchcode"] = bakVchcode;
                    ret["uniqueid"] = billDAL.GetRetailBillUniqueid(dbName, retailVchcode);
                    return ret;
                }
                return CheckNdxError(type);
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 保存零售单表体
        /// </summary>
        public static IHashObject SaveBillDlyA(string dbName, string retailvchcode, string bakvchcode, IHashObject dlyADetails)
        {
            // Does the same account-row write as SaveBill's savemode 0 branch, for codes that an
            // earlier SaveBill returned.
            var ret = new HashObject();
            try
            {
                var r1 = billDAL.SaveToDlyA(dbName, retailvchcode, bakvchcode, dlyADetails);
                if (r1 < 0)
                {
                    // A negative result is mapped through the same CheckDlyError table that
                    // SaveBill uses, so callers see the same codes and messages.
                    return CheckDlyError(r1);
                }
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["retailvchcode"] = retailvchcode;
                ret["bakvchcode"] = bakvchcode;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 清空缓存
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="tradeVersion"></param>
        /// <param name="retailVchcode"></param>
        /// <param name="bakVchcode"></param>
        /// <returns></returns>
        public static IHashObject ClearDlyRetailData(string dbName, int tradeVersion, int saveoption, int retailVchcode, int bakVchcode, bool hasSigleVipPay
            , int savecardid, decimal total, bool hasMultiPay, bool hasIntegalPay, IHashObject integalPay, bool hasxjjPay, string xjjNoStr)
        {
            // The member-card effects of the bill are reversed first, in this order: stored-value
            // total, multi-payment, points, then the xjj vouchers. Only after that is the bill's
            // data cleared. If any of these calls throws, the clear does not run.
            var ret = new HashObject();
            try
            {
                if (hasSigleVipPay)
                {
                    // Passes the card id and the bill total with both flags set to true, reversing
                    // the stored-value payment for this retailVchcode.
                    DLL.VipCard.VipCardDLL.ModifyVipSaveTotal(dbName, retailVchcode, savecardid, total, true, true);
                }
                if (hasMultiPay)
                {
                    // The -1 argument is passed for this bill's multi-payment records.
                    DLL.VipCard.VipCardDLL.BillVipMultiPay(dbName, retailVchcode, -1);
                }
                if (hasIntegalPay)
                {
                    // Writes savecardid into the caller's integalPay map before handing it to
                    // VipOperate, so the caller's map keeps that "cardid" afterwards.
                    integalPay["cardid"] = savecardid;
                    DLL.VipCard.VipCardDLL.VipOperate(dbName, integalPay);
                }
                if (hasxjjPay)
                {
                    DLL.VipCard.VipCardDLL.CancleXjj(dbName, xjjNoStr);
                }
                // The DAL's return value becomes the errorcode unchanged; no message is mapped for
                // it.
                var r1 = billDAL.ClearDlyRetailData(dbName, tradeVersion, saveoption, retailVchcode, bakVchcode);
                ret["errorcode"] = r1;
                ret["errormsg"] = "";
                return ret;
            }
            catch (Exception)
            {
                // A failure anywhere in the sequence returns a fixed message instead of the
                // exception text.
                ret["errorcode"] = 500;
                ret["errormsg"] = "sql run error!";
                return ret;
            }
        }

        /// <summary>
        /// 验证零售单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="saveOption"></param>
        /// <param name="vchcode"></param>
        /// <returns></returns>
        public static IHashObject CheckMutuRetailData(string dbName, int saveOption, int vctype, int vchcode)
        {
            var ret = new HashObject();
            // A zero vchcode is rejected with errorcode 5 before any database call is made.
            if (vchcode == 0)
            {
                ret["errorcode"] = 5;
                ret["errormsg"] = "invalid vchcode";
                return ret;
            }
            var result = 0;
            // The check modes run in this order. The first one that returns a negative code stops
            // the loop, and that mode is reported as "checkmode".
            var allcode = new int[] { 503, 504, 505, 506, 514, 517 };
            // After the loop, i holds the mode that failed, or 517 when every mode passed.
            int i = 503;
            try
            {
                for (int j = 0; j < allcode.Length; j++)
                {
                    i = allcode[j];
                    result = billDAL.CheckMutuRetailData(dbName, i, saveOption, vctype, vchcode);
                    // For example, -504 from a mode gives errorcode -504 with the message for a
                    // price below the lowest sale price. Codes that GetErrorMsg does not list get
                    // an empty message.
                    if (result < 0)
                    {
                        ret["errorcode"] = result;
                        ret["errormsg"] = GetErrorMsg(result);
                        ret["checkmode"] = i;
                        break;
                    }
                    else
                    {
                        // Each passing mode resets the map to success, so a pass only stands when
                        // no later mode fails.
                        ret["errorcode"] = 0;
                        ret["errormsg"] = "";
                    }
                }
            }
            catch (Exception)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = "sql run error!";
                return ret;
            }
            // The warning type depends on the last mode reached. If every mode passes, i is 517
            // and warntype is 1; if the loop stops at mode 506, warntype is 0. An exception
            // returns before this point, without warntype.
            if (i == 506 || i == 511)
            {
                ret["warntype"] = 0;
            }
            else
            {
                ret["warntype"] = 1;
            }
            return ret;
        }

        /// <summary>
        /// 生成草稿单
        /// </summary>
        /// <returns></returns>
        public static IHashObject CreateDraftDly(string dbName, int tradeVersion, int modiDly, int draft, int vchtype, int retailvchcode, int oldVchcode, int saveoption)
        {
            var ret = new HashObject();
            try
            {
                IHashObject result = null;
                // Runs check mode 0 on the bill through the private CheckMutuBakData before any
                // draft is made.
                var checkdata = CheckMutuBakData(dbName, modiDly, oldVchcode, vchtype, retailvchcode, 0, out result);
                if (checkdata < 0)
                {
                    // On a failed check, the bak bill data for these codes is cleared, and the
                    // negative code is returned with warntype 0.
                    billDAL.ClearDlyBakData(dbName, tradeVersion, modiDly, vchtype, retailvchcode, oldVchcode);
                    ret["errorcode"] = checkdata;
                    ret["errormsg"] = "";
                    ret["warntype"] = 0;
                    return ret;
                }
                // The draft call returns a map with "createdraftreturn" as the status and the
                // output type ids read below.
                var r = billDAL.CreateDraftDly(dbName, retailvchcode, oldVchcode);
                // When the draft succeeds and saveoption is 0, the retail header's DRAFT is set to
                // 33 and then to 3, in this order, leaving 3.
                if (r.GetValue<int>("createdraftreturn") == 0 && saveoption == 0)
                {
                    billDAL.UpdateVch(dbName, "UPDATE DLYNDXRETAIL SET DRAFT = 33 WHERE VCHCODE = @vchcode", retailvchcode);
                    billDAL.UpdateVch(dbName, "UPDATE DLYNDXRETAIL SET DRAFT = 3 WHERE VCHCODE = @vchcode", retailvchcode);
                }
                ret["errorcode"] = r.GetValue<int>("createdraftreturn");
                ret["errormsg"] = "";
                // Any missing output id falls back to an empty string, so each key in the returned
                // map always holds a string.
                ret["ptypeid"] = r.GetValue<string>("@SzPtypeid", "");
                ret["ktypeid"] = r.GetValue<string>("@szKTypeID", "");
                ret["dtypeid"] = r.GetValue<string>("@szDTypeID", "");
                ret["kwtypeid"] = r.GetValue<string>("@SzKWtypeid", "");
                ret["etypeid"] = r.GetValue<string>("@szETypeID", "");
                // "newvchcode" echoes the retail code that was passed in; this method creates no
                // new code.
                ret["newvchcode"] = retailvchcode;
                return ret;
            }
            catch (Exception)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = "sql run error!";
                return ret;
            }
        }

        /// <summary>
        /// Reads "type" as the list mode, plus "page" and "limit" from result. It tags the rows of
        /// retTable against retailtable by "Number", filters them for the mode and pages the
        /// survivors.
        /// </summary>
        public static IHashObject GetGetRetailVch(DataTable retTable, DataTable retailtable, IHashObject result)
        {
            var mode = Convert.ToInt32(result["type"]);
            var page = Convert.ToInt32(result["page"]);
            var limit = Convert.ToInt32(result["limit"]);
            IHashObject ret = new HashObject();

            //分页
            Action paging = () =>
            {
                if (page != -1)
                {
                    ret = DLL.Utils.TablePagerData.GetPagerTable(retTable, page, limit);
                }
                else
                {
                    ret["lists"] = retTable;
                    ret["errorcode"] = 0;
                    ret["errormsg"] = "";
                }
            };

            // A null table returns success with a null "lists" and does not page.
            if (retTable == null)
            {
                ret["lists"] = retTable;
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                return ret;
            }
            // A null retailtable is treated as empty, so no row can match a Number in it.
            retailtable = retailtable == null ? new DataTable() : retailtable;
            // This adds an Int32 "type" column to the caller's own table. If that table already
            // has a "type" column, the add throws.
            retTable.Columns.Add("type", Type.GetType("System.Int32"));
            // Only modes 0 to 3 fill the map; any other mode returns an empty map with no
            // "errorcode".
            switch (mode)
            {
                case 0://0服务清单列表
                    // Every row gets a tag: vchtype 13 gets 1; a vchtype 12 row whose Number is in
                    // retailtable gets 2; every other row gets 3. When retailtable is empty, only
                    // vchtype 12 rows get 3 and the rest stay null. For example, a vchtype 12 row
                    // "A1" with "A1" in retailtable gets 2, and a vchtype 11 row gets 3.
                    if (retTable.Rows.Count > 0)
                    {
                        bool isequal = false;
                        foreach (DataRow row in retTable.Rows)
                        {
                            if (row["vchtype"].ToString() == "13") //预约
                            {
                                row["type"] = 1;
                                continue;
                            }
                            if (retailtable.Rows.Count == 0)
                            {
                                if (row["vchtype"].ToString() == "12")
                                {
                                    row["type"] = "3";
                                }
                                continue;
                            }
                            foreach (DataRow dyrow in retailtable.Rows)
                            {
                                if (row["Number"].ToString() == dyrow["Number"].ToString() && row["vchtype"].ToString() == "12")
                                {
                                    isequal = true;
                                    break;
                                }
                            }
                            if (isequal)
                            {
                                row["type"] = 2; //封存
                            }
                            else
                            {
                                row["type"] = 3; //现场
                            }
                            // The flag is reset after each row so that one match does not carry
                            // over to the next row.
                            isequal = false;
                        }
                    }
                    else
                    {
                        // An empty input is replaced by a new table that has no columns, which is
                        // then paged.
                        retTable = new DataTable();
                    }
                    paging();
                    break;
                case 1://1预约单
                    // Keeps only the vchtype 13 rows and builds a new table from them with
                    // retTable passed alongside. The temporary "type" column is then dropped
                    // before paging.
                    retTable = DLL.Utils.Helpers.ToDataTable(retTable.Select("vchtype=13"), retTable);
                    retTable.Columns.Remove("type");
                    paging();
                    break;
                case 2://2封存单
                    // If either table is empty, the result is an empty table, because no row can
                    // match.
                    if (retTable.Rows.Count > 0 && retailtable.Rows.Count > 0)
                    {
                        var isequal = false;
                        foreach (DataRow row in retTable.Rows)
                        {
                            // Any row whose Number appears in retailtable is tagged 2, whatever
                            // its vchtype.
                            foreach (DataRow retRow in retailtable.Rows)
                            {
                                if (row["Number"].ToString() == retRow["Number"].ToString())
                                {
                                    isequal = true;
                                    break;
                                }
                            }
                            if (isequal)
                            {
                                row["type"] = 2;
                            }
                            isequal = false;
                        }
                        // Keeps only the tagged rows and drops the "type" column, so mode 2
                        // returns the rows whose Number is in retailtable.
                        retTable = DLL.Utils.Helpers.ToDataTable(retTable.Select("type=2"), retTable);
                        retTable.Columns.Remove("type");
                    }
                    else
                    {
                        retTable = new DataTable();
                    }
                    paging();
                    break;
                case 3://现场
                    if (retTable.Rows.Count > 0)
                    {
                        // Starts from the vchtype 12 rows only. Rows whose Number is in
                        // retailtable are then tagged 2, and the "type is null" filter keeps the
                        // rest.
                        retTable = DLL.Utils.Helpers.ToDataTable(retTable.Select("vchtype=12"), retTable);
                        var isequal = false;
                        if (retailtable.Rows.Count > 0)
                        {
                            foreach (DataRow row in retTable.Rows)
                            {
                                foreach (DataRow dyrow in retailtable.Rows)
                                {
                                    if (row["Number"].ToString() == dyrow["Number"].ToString())
                                    {
                                        isequal = true;
                                        break;
                                    }
                                }
                                if (isequal)
                                {
                                    row["type"] = 2; //封存
                                }
                                isequal = false;
                            }
                            // For example, with vchtype 12 rows "A1" and "A2" and "A1" in
                            // retailtable, only "A2" is left. When retailtable is empty, every
                            // vchtype 12 row is kept.
                            retTable = DLL.Utils.Helpers.ToDataTable(retTable.Select("type is null"), retTable);//排除封存 
                        }
                        // The column is removed whether or not retailtable had rows, so the
                        // returned table has no "type" column.
                        retTable.Columns.Remove("type");
                    }
                    else
                    {
                        retTable = new DataTable();
                    }
                    paging();
                    break;
            }
            return ret;
        }

        //生成当日流水记录
        public static IHashObject CreateDly(string dbname, int bakVchcode, int AOldVchCode, int APtypeID, string AKwtypeID, string ABtypeID, string AAtypeID, string aKtypeID, int AUnit, int AHightauditstatus)
        {
            // Passes every argument to the DAL unchanged and returns its map as is, with no error
            // mapping.
            return billDAL.CreateDly(dbname, bakVchcode, AOldVchCode, APtypeID, AKwtypeID, ABtypeID, AAtypeID, aKtypeID, AUnit, AHightauditstatus);
        }

        //销售零售单产生收款单
        public static void SaveToBakGathering(string dbname, string szBTypeID, int nVchcode, int nGatheringVchCode, string money, int nType, out int nRet, int lsFee, int nRetail, string dPendTotal)
        {
            // The DAL sets nRet directly; this method adds nothing to that result.
            billDAL.SaveToBakGathering(dbname, szBTypeID, nVchcode, nGatheringVchCode, money, nType, out nRet, lsFee, nRetail, dPendTotal);
        }

        /// <summary>
        /// 保存储值单
        /// </summary>
        public static int SaveGatheringData(string dbname, IHashObject param)
        {
            // Becomes true only when the number request returns "ret" 0. Any other value throws
            // first, so after that branch it is always true.
            bool nRegenerateNumber = false;

            DAL.Bill.BillDAL aDAL = new DAL.Bill.BillDAL();
            var szNumberin = string.Empty;

            // The bill number format for the gathering vchtype is read before any number is
            // requested.
            var szNumberformat = aDAL.GetSNFormat(dbname, (int)DLL.Utils.VchType.GATHERING_VCHTYPE);

            // These keys are added to the caller's param map, so that map carries them after the
            // call. nWork 2 asks the DAL for a number for the current login date.
            param.Add("nWork", 2);
            param.Add("nVchcode", 0);
            param.Add("nVchcodeNew", 0);
            param.Add("nVchtype", (int)DLL.Utils.VchType.GATHERING_VCHTYPE);
            param.Add("szDate", param["loginDate"]);//当前日期
            param.Add("szNumberin", szNumberin);
            param.Add("szNumber", "");
            param.Add("szComputer", "");
            param.Add("szBtypeid", "");
            param.Add("nwork", 2);
            var sSqlResult = aDAL.GetVchNumberByRetailPendAccount(dbname, param);
            if (Convert.ToInt32(sSqlResult["ret"]) == 0)
            {
                nRegenerateNumber = true;
            }
            else
            {
                // A non-zero "ret" throws with a message saying the numbering rule uses a machine
                // number that this machine does not have, and that no number will be generated.
                throw new Exception("单据编号规则采用了“机器号”，本机还没有设置机器号，请到“单据编号规则及样式”配置本机机器号，否则，系统将不自动产生编号！");
            }
            if (nRegenerateNumber == true)
            {
                // The numeric "@szNumber" is formatted with the stored format and the login date
                // into the bill number that is saved on the header.
                szNumberin = DLL.Utils.BillNumberUtils.GetVchSN(Convert.ToInt32(sSqlResult["@szNumber"]), szNumberformat, Convert.ToDateTime(param["loginDate"]), string.Empty);
            }

            // The gathering header is always saved as Draft 3, vchCode 0 and not modified. All
            // party, operator, money and account fields are copied from param.
            IHashObject aBillData = new HashObject();
            aBillData["vchtype"] = (int)DLL.Utils.VchType.GATHERING_VCHTYPE;
            aBillData["Draft"] = 3;
            aBillData["product_trade"] = 0;
            aBillData["vchCode"] = 0;
            aBillData["isModi"] = false;
            aBillData["szNumber"] = szNumberin;
            aBillData["dbname"] = dbname;
            aBillData["getSelectNumbers"] = param["getSelectNumbers"];
            aBillData["fbtypeid"] = param["fbtypeid"];
            aBillData["szgatherbtypeid"] = param["szgatherbtypeid"];
            aBillData["operatorid"] = param["operatorid"];
            aBillData["money"] = param["money"];//总金额
            aBillData["depid"] = param["depid"];
            aBillData["atypeList"] = param["atypeList"];
            //保存单据信息
            var saveResult = billDAL.SaveToDlyNdx(aBillData, dbname);
            var retVchcode = saveResult.GetValue<int>("returnvalue"); //收款单vchcode
            aBillData["retVchcode"] = retVchcode;
            //保存流水
            var saveLsResult = billDAL.SaveToDly(aBillData);
            // Copies the header save result into the row save result map.
            saveResult.CopyTo(saveLsResult);
            //验证单据是否正确
            var checkReturn = billDAL.CheckMutuBakData(dbname, retVchcode, 0, aBillData.GetValue<int>("vchtype"), 0, 516);
            if (checkReturn < 0)
            {
                throw new Exception("验证单据错误" + checkReturn.ToString());
            }
            checkReturn = billDAL.CheckMutuBakData(dbname, retVchcode, 0, aBillData.GetValue<int>("vchtype"), 0, 0);
            if (checkReturn < 0)
            {
                throw new Exception("验证单据错误2" + checkReturn.ToString());
            }
            //获取nwork=1时产生的szNumberin,判断szNumberin是否唯一，不唯一则删除当前流水，产生新的用户编号
            IHashObject sSqlResultTemp = new HashObject();
            sSqlResultTemp.Add("nWork", 1);
            sSqlResultTemp.Add("nVchcode", 0);
            sSqlResultTemp.Add("nVchcodeNew", retVchcode);
            sSqlResultTemp.Add("nVchtype", (int)DLL.Utils.VchType.GATHERING_VCHTYPE);
            sSqlResultTemp.Add("szDate", string.Empty);//当前日期
            sSqlResultTemp.Add("szNumberin", szNumberin);
            sSqlResultTemp.Add("szNumber", "");
            sSqlResultTemp.Add("szComputer", "");
            sSqlResultTemp.Add("szBtypeid", "");
            sSqlResultTemp.Add("loginDate", param["loginDate"]);

            sSqlResultTemp = aDAL.GetVchNumberByRetailPendAccount(dbname, sSqlResultTemp);
            if (sSqlResultTemp.GetValue<string>("@szNumber") == "yes")
            {
                // When the number is a duplicate, the saved bill's data is cleared before
                // throwing, so no bill is left behind under that number.
                billDAL.ClearDlyBakData(dbname, 0, 0, (int)DLL.Utils.VchType.GATHERING_VCHTYPE, retVchcode, 0);//删除货币流水
                throw new Exception("编号重复，删除单据！！");
            }
            //save draft
            IHashObject alPar = new HashObject();
            // The draft is made with draft state 3, no old bill, the paying unit from "fbtypeid"
            // and the operator as the staff member.
            alPar.Add("modiDly", 0);
            alPar.Add("nAdraft", 3);
            alPar.Add("oldVchcode", 0);
            alPar.Add("newvchcode", retVchcode);
            alPar.Add("szBTypeID", aBillData["fbtypeid"]);
            alPar.Add("szKTypeID", "");
            alPar.Add("szETypeID", aBillData["operatorid"]);
            // The draft call answers a new map; its "ret" below 0 means the draft was not made.
            int nRet = aDAL.CreateDraftDly(dbname, alPar).GetValue<int>("ret");
            if (nRet < 0)
            {
                throw new Exception("生成草稿错误" + nRet.ToString());
            }
            // The gathering bill's vchcode is returned only after the header, rows, both checks,
            // the number check and the draft have all passed.
            return retVchcode;
        }

        /// <summary>
        /// 当日流水明细记录
        /// </summary>
        public static DataTable GetRetailVchDetail(string dbName, IHashObject result)
        {
            // Calls the DAL's static method, not the shared instance, and lets any exception reach
            // the caller.
            return BillDAL.GetRetailVchDetail(dbName, result);
        }

        /// <summary>
        /// 获取挂单列表
        /// </summary>
        public static IHashObject GetRetailPendAccountList(string dbName, IHashObject param, int page = -1, int limit = 10)
        {
            IHashObject ret = new HashObject();
            try
            {
                // A missing "number" becomes an empty string, which turns the filter below off.
                var number = param.GetValue<string>("number") == null ? string.Empty : param["number"].ToString().Trim();
                //获取服务清单列表
                var result = billDAL.GetRetailPendAccountList(dbName, param);

                // Narrows the rows in memory after the fetch. For example, the number a%b' becomes
                // the pattern a[%]b'' and matches those characters literally anywhere in "number".
                // Note that this ToDataTable call passes no template table.
                if (result != null && result.Rows.Count > 0 && !string.IsNullOrEmpty(number))
                {
                    // In the DataTable filter expression a quote is doubled and a wildcard or
                    // bracket is put in brackets, so they match as plain characters.
                    result = DLL.Utils.Helpers.ToDataTable(result.Select($"number like '%{Regex.Replace(number, @"[\[\]*%]", "[$0]").Replace("'", "''")}%'"));
                }

                // The default page of -1 returns every row, unpaged, under "lists".
                if (page != -1)
                {
                    ret = DLL.Utils.TablePagerData.GetPagerTable(result, page, limit);
                }
                else
                {
                    ret["lists"] = result;
                    ret["errorcode"] = 0;
                    ret["errormsg"] = "";
                }
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 生成流水
        /// </summary>
        public static IHashObject CreateDly(string dbName, int bakvchcode, int oldVchcode, int hightauditstatus, string btypeid, decimal total, int retailvchcode, string gatherDate)
        {
            var ret = new HashObject();
            try
            {
                // Posts the bak bill. The status is read from "retrunValue": 0 and 308 are treated
                // as posted, 309 takes its own path, and any other value is returned as an error.
                var result = billDAL.CreateDly(dbName, bakvchcode, oldVchcode, hightauditstatus);
                var r = result.GetValue<int>("retrunValue");
                //结论 0：过帐成功
                //308，过账时发现单据现金支付方式没有钱柜权限！该班工作账户已关闭，不允许再过账！
                if (r == 0 || r == 308)
                {
                    // After a posting counted as successful, the bak bill must still exist; if it
                    // is gone, errorcode 5 is returned and the steps below do not run.
                    if (!billDAL.VchExsist(dbName, bakvchcode))
                    {
                        //过账存储过程中存在操作单据的语句，比如单据中如果有会员付款（送积分、抵现等），则会调用该过程修改会员账户，如果该会员在此过程中提交会员扣减操作，从而由于逻辑冲突使此处无法找到该单据
                        ret["errorcode"] = 5;
                        ret["errormsg"] = "过账后无法找到该单据！";
                        return ret;
                    }
                }

                //309，过帐时发现单据现金方式支付方式没有钱柜权限！该班工作账户已关闭，不允许再过账！
                if (r == 309)
                {
                    // For 309, the bak header's draft flag is set to 1. The method then goes on to
                    // the shared updates below.
                    billDAL.UpdateVch(dbName, "UPDATE DLYNDX SET draft = 1 where VCHCODE = @vchcode", bakvchcode);
                }

                if (r == 0 || r == 308)
                {
                    billDAL.UpdateVch(dbName, "SELECT VCHCODE FROM DLYNDX WHERE DRAFT = 2 AND VCHCODE = @vchcode", bakvchcode);
                }

                // Any status other than 0, 308 or 309 returns at once with that status and the
                // output type ids, and the retail bill is left unchanged.
                switch (r)
                {
                    case 0:
                    case 308:
                    case 309:
                        break;
                    default:
                        ret["errorcode"] = result.GetValue<int>("retrunValue");
                        ret["errormsg"] = "";
                        ret["ptypeido"] = result.GetValue<string>("@szPtypeido");
                        ret["btypeido"] = result.GetValue<string>("@szBtypeido");
                        ret["atypeido"] = result.GetValue<string>("@szAtypeido");
                        ret["ktypeido"] = result.GetValue<string>("@szKtypeido");
                        ret["kwtypeido"] = result.GetValue<string>("@szKWTypeIDo");
                        return ret;
                }

                if (r == 0 || r == 308)
                {
                    // For 0 and 308, the gathering detail is written for the posted total, with
                    // bakvchcode passed in two places. A negative result returns errorcode 5.
                    if (billDAL.SaveToGatheringDlyA(dbName, btypeid, bakvchcode, bakvchcode, total, 1, 0) < 0)
                    {
                        ret["errorcode"] = 5;
                        ret["errormsg"] = "保存收款明细失败！";
                        return ret;
                    }
                }

                //更新零售单状态
                billDAL.UpdateVch(dbName, "UPDATE DLYNDXRETAIL SET DRAFT = 100 WHERE VCHCODE = @vchcode", retailvchcode);
                // This update runs for 0, 308 and 309, right after the retail header's DRAFT is
                // set to 100. The gather date is written with quotes doubled, and null becomes an
                // empty string. For example, a' is written as 'a'''. DEFDISCOUNT is divided by 100
                // and LSRETAIL is set to 1.
                billDAL.UpdateVch(dbName, "UPDATE DLYNDX SET DEFDISCOUNT = DEFDISCOUNT / 100, LSRETAIL = 1, GatheringDate = '" + (gatherDate ?? "").Replace("'", "''") + "' WHERE VCHCODE = @vchcode", bakvchcode);

                // The posting status itself is the errorcode, so 308 and 309 come back non-zero
                // even though the updates above ran.
                ret["errorcode"] = r;
                ret["errormsg"] = "";
                ret["ptypeido"] = result.GetValue<string>("@szPtypeido");
                ret["btypeido"] = result.GetValue<string>("@szBtypeido");
                ret["atypeido"] = result.GetValue<string>("@szAtypeido");
                ret["ktypeido"] = result.GetValue<string>("@szKtypeido");
                ret["kwtypeido"] = result.GetValue<string>("@szKWTypeIDo");
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取挂单数据
        /// </summary>
        public static IHashObject GetHangData(string dbName, int draft, int worknum, string btypeid, string ktypeid)
        {
            var ret = new HashObject();
            try
            {
                // The hang-bill rows for this draft state, work number, unit and warehouse are
                // returned under "lists" as the DAL gives them.
                var dt = billDAL.GetHangData(dbName, draft, worknum, btypeid, ktypeid);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 获取划菜单数据
        /// </summary>
        public static IHashObject GetSubData(string dbName, int mode, int vchcode, string ktypeid, string date)
        {
            var ret = new HashObject();
            try
            {
                // The DAL's table for this mode, vchcode, warehouse and date is returned unchanged
                // under "lists".
                var dt = billDAL.GetSubData(dbName, mode, vchcode, ktypeid, date);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// //当日流水单
        /// </summary>
        public static IHashObject GetRetailVch(string dbName, string number, int mode, string operatorid, int menid)
        {
            var ret = new HashObject();
            try
            {
                // Passes the number filter to the DAL; no filtering is done in memory here, unlike
                // the overload that takes a param map.
                var dt = billDAL.GetRetailVch(dbName, number, mode,operatorid,menid);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["lists"] = dt;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 当日流水单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static IHashObject GetRetailVch(string dbName, IHashObject param)
        {
            var ret = new HashObject();
            try
            {
                // A null "number" makes ToString throw, and that is reported as errorcode 500.
                var number = param["number"].ToString().Trim();
                param["topmode"] = 1;
                var atypesCount = billDAL.GetAtypeCount(param["operatorid"].ToString(), dbName);
                // "topmode" defaults to 1 and drops to 0 when the operator has more than 150
                // atypes. For example, 150 keeps 1 and 151 gives 0.
                if (atypesCount > 150)
                {
                    param["topmode"] = 0;
                }
                var dt = billDAL.GetRetailVch(dbName, param);
                if (dt != null && dt.Rows.Count > 0 && !string.IsNullOrEmpty(number))
                {
                    // Uses the same literal substring filter on "number" as
                    // GetRetailPendAccountList.
                    dt = DLL.Utils.Helpers.ToDataTable(dt.Select($"number like '%{Regex.Replace(number, @"[\[\]*%]", "[$0]").Replace("'", "''")}%'"));
                }
                ret["lists"] = dt;
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 流水SVCHECKLOG
        /// </summary>
        public static IHashObject GetRetailVchDly(string dbName, int vchcode, string operatorid, int isDeposit)
        {
            var ret = new HashObject();
            try
            {
                var dt = billDAL.GetRetailVchDly(dbName, vchcode, operatorid, isDeposit);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["lists"] = dt;
                // The bill's cash total is read in a second query and added alongside the flow
                // rows.
                ret["xjtotal"] = billDAL.GetBillXjTotal(dbName, vchcode);
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        //挂单控制
        public static IHashObject HaveHangUpBill(string dbName, string workNum)
        {
            var ret = new HashObject();
            try
            {
                var result = billDAL.HaveHangUpBill(dbName, workNum);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                // The DAL's answer is returned unchanged under "returnvalue", with errorcode 0
                // whenever no exception occurs.
                ret["returnvalue"] = result;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        /// <summary>
        /// 删除挂单控制
        /// </summary>
        public static IHashObject DeleteHangUpBill(string dbName, string workNum)
        {
            var ret = new HashObject();
            try
            {
                // The delete result is returned as is, so the caller must read "returnvalue" to
                // learn what was removed.
                var result = billDAL.DeleteHangUpBill(dbName, workNum);
                ret["errorcode"] = 0;
                ret["errormsg"] = "";
                ret["returnvalue"] = result;
                return ret;
            }
            catch (Exception e)
            {
                ret["errorcode"] = 500;
                ret["errormsg"] = e.Message;
                return ret;
            }
        }

        public IHashObject HasPayData(string dbName, int vchcode, int vchtype, string paySort)
        {
            return null;
        }

        /// <summary>
        /// Checks the amount and payment input before handing the payment off. It returns a map
        /// with errorcode 2 on the first failed check and null otherwise.
        /// </summary>
        [Obsolete("使用PayController")]
        public IHashObject WxPay(string dbName, decimal total, int vchtype, int vchcode, string body, string guid, string wxmchid, bool isPay, string authCode,
            decimal alltotal)
        {
            var ret = new HashObject();
            // The amount must lie in (0, 10000000]. For example, 0 and 10000000.01 are both
            // rejected.
            if (total <= 0)
            {
                ret["errorcode"] = 2;
                ret["errormsg"] = "金额不能小于等于0！";
                return ret;
            }

            if (total > 10000000)
            {
                ret["errorcode"] = 2;
                ret["errormsg"] = "支付金额超过最大限制,最大支付金额为10000000！";
                return ret;
            }

            if (isPay)
            {
                if (string.IsNullOrEmpty(body))
                {
                    ret["errorcode"] = 2;
                    ret["errormsg"] = "商品详情不能为空！";
                    return ret;
                }

                if (string.IsNullOrEmpty(authCode))
                {
                    ret["errorcode"] = 2;
                    ret["errormsg"] = "权码不能为空！";
                    return ret;
                }

                // CheckAuthCode returns true when the code fails the check, so true here means
                // rejection.
                if (CheckAuthCode(authCode))
                {
                    ret["errorcode"] = 2;
                    ret["errormsg"] = "请扫描微信支付授权码！（以10/11/12/13/14/15为前缀的18位数字）";
                    return ret;
                }

                // An empty guid is replaced by a new one, so every payment request carries an id.
                if (string.IsNullOrEmpty(guid))
                {
                    guid = Guid.NewGuid().ToString();
                }

                // The amount is multiplied by 100 before it is sent. For example, 12.34 becomes
                // 1234.
                var feetotal = Convert.ToDouble(total * 100);
                DLL.WxPay.WxPayDLL.WxPay(dbName, vchtype, vchcode, body, guid, wxmchid, authCode, feetotal);
            }
            else
            {
                // For a refund, the amount may not exceed the bill's total amount in alltotal; an
                // equal amount is allowed.
                if (total > alltotal)
                {
                    ret["errorcode"] = 2;
                    ret["errormsg"] = "退款金额不能大于总订单金额,如单据已过账请手动退款！）";
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// 判断付款授权码是否正确
        /// </summary>
        private static bool CheckAuthCode(string AuthCode)
        {
            // Returns true, meaning the code is rejected, unless it is exactly 18 characters long
            // and begins with 10 to 15. For example, a code of 18 digits starting with 13 returns
            // false, and one starting with 16 returns true.
            if (AuthCode.Length != 18)
            {
                return true;
            }

            var prefix = AuthCode.Substring(0, 2);
            if ("10" == prefix || "11" == prefix || "12" == prefix || "13" == prefix || "14" == prefix || "15" == prefix)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps the header-save status codes -2, -133, -134 and -135 to messages. Any other code
        /// returns an empty map with no "errorcode".
        /// </summary>
        private static IHashObject CheckNdxError(int errorCode)
        {
            var ret = new HashObject();
            if (errorCode == -2)
            {
                ret["errorcode"] = -2;
                ret["errormsg"] = "单据保存失败！";
                return ret;
            }

            if (errorCode == -133)
            {
                ret["errorcode"] = -133;
                ret["errormsg"] = "单位不存在或被分类！";
                return ret;
            }
            if (errorCode == -134)
            {
                ret["errorcode"] = -134;
                ret["errormsg"] = "职员不存在或被分类！";
                return ret;
            }
            if (errorCode == -135)
            {
                ret["errorcode"] = -135;
                ret["errormsg"] = "仓库不存在或被分类！";
                return ret;
            }
            return ret;
        }

        private static IHashObject CheckDlyError(int errorCode)
        {
            var ret = new HashObject();
            // The code is always set. Codes -2 to -15 also get a message; any other code is
            // returned without an "errormsg" key.
            ret["errorcode"] = errorCode;
            if (errorCode == -2)
            {
                ret["errormsg"] = "保存失败,商品明细码规则发生变化了";
                return ret;
            }

            if (errorCode == -3)
            {
                ret["errormsg"] = "组合促销商品已发生改变，不能保存！";
                return ret;
            }

            if (errorCode == -4)
            {
                ret["errormsg"] = "存在的组合促销商品的仓库，不等于单据的仓库！";
                return ret;
            }

            if (errorCode == -5)
            {
                ret["errormsg"] = "保存失败，存在的组合促销商品的数量或者金额小于等于0！";
                return ret;
            }

            if (errorCode == -6)
            {
                ret["errormsg"] = "有单个商品赠品数据";
                return ret;
            }

            if (errorCode == -7)
            {
                ret["errormsg"] = "保存失败，存在的组合促销商品已经被修改或者删除！";
                return ret;
            }

            if (errorCode == -8)
            {
                ret["errormsg"] = "过账方式为[存为小票]不支持手工指定法商品，不能保存！";
                return ret;
            }

            if (errorCode == -9)
            {
                ret["errormsg"] = "保存失败，存在被删除的会计科目！";
                return ret;
            }

            if (errorCode == -10)
            {
                ret["errormsg"] = "保存失败，商品口味规则发生变化了。";
                return ret;
            }

            if (errorCode == -11)
            {
                ret["errormsg"] = "保存失败，商品又不存在的口味";
                return ret;
            }
            if (errorCode == -12)
            {
                ret["errormsg"] = "保存失败，商品未被授权。";
                return ret;
            }
            if (errorCode == -13)
            {
                ret["errormsg"] = "保存失败，存在的套件商品未设置或者已删除！";
                return ret;
            }
            if (errorCode == -14)
            {
                ret["errormsg"] = "保存失败，存在的拆分商品未设置或者已删除！";
                return ret;
            }
            if (errorCode == -15)
            {
                ret["errormsg"] = "保存失败，商品批次规则发生变化了。";
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// 获取错误信息
        /// </summary>
        private static string GetErrorMsg(int errorcode)
        {
            // Maps the check-mode result codes to messages; a code not listed here gives an empty
            // string.
            switch (errorcode)
            {
                case -550:
                    return "商品是手工指定法";
                case -501:
                    return "商品已被删除";
                case -502:
                    return "有不存在的多单位";
                case -503:
                    return "折后售价低于最近折后进价";
                case -504:
                    return "折后售价低于最低售价";
                case -505:
                    return "折后售价低于库存成本";
                case -506:
                    return "折后售价低于最低售价，不能过账！";
                case -514:
                    return "无成本或者成本异常需要输入成本";
                case -515:
                    return "折扣小于职员最低折扣";
                case -517:
                    return "有效期至不准确";
            }
            return "";
        }

        /// <summary>
        /// 验证零售单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="modifyDly"></param>
        /// <param name="oldVchcode"></param>
        /// <param name="vchtype"></param>
        /// <param name="vchcode"></param>
        /// <param name="checkmode"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private static int CheckMutuBakData(string dbName, int modifyDly, int oldVchcode, int vchtype, int vchcode, int checkmode, out IHashObject result)
        {
            // The result map is filled for the caller with "warnType" 1 and the DAL code. A zero
            // vchcode sets "checkerror" but the DAL check still runs.
            result = new HashObject();
            result["warnType"] = 1;
            if (vchcode == 0)
            {
                result["checkerror"] = true;
            }
            // Note the argument order: vchcode goes second and modifyDly fifth, the same order
            // SaveGatheringData uses when it calls the DAL directly.
            var checkReturn = billDAL.CheckMutuBakData(dbName, vchcode, oldVchcode, vchtype, modifyDly, checkmode);
            result["checkdatareturn"] = checkReturn;
            return checkReturn;
        }
    }
}
