/*
 * Wraps the database calls behind saving, checking, clearing and reading bills. Each call targets
 * a database chosen by name and works with header tables such as DLYNDX and DLYNDXRETAIL and with
 * their detail rows. Every method opens its own helper in a using block, binds arguments or
 * hash-object values as parameters, runs one stored procedure or inline SQL text, and returns the
 * result, so nothing is kept between calls. Detail rows travel as column strings in which each
 * row's value follows a separator, so one procedure call can carry many rows; SaveBakdly cuts long
 * detail lists into batches sized by GetSaveMaxRow. Calls with output parameters return the
 * helper's output map, with the procedure's integer added under a key that differs by method, such
 * as "retrunValue", "returnvalue", "ret" or "retuenvalue".
 */
using System;
using System.Collections;
using System.Data;
using Carpa.Web.Script;
using System.Collections.Generic;
using DAL.Utils;
using System.Text;
using System.Text.RegularExpressions;

namespace DAL.Bill
{
    /// <summary>
    /// Instances hold no fields, so one BillDAL can serve any number of databases and callers; the
    /// database is picked per call by the dbName argument. GetRetailVchDetail and GetSaveMaxRow are
    /// static, and every other method needs an instance even though it uses no instance data.
    /// </summary>
    public class BillDAL
    {
        public IHashObject CreateRetailDlyNdx(string dbName, IHashObject billData)
        {
            // Every call in this class that reads output parameters through
            // ExecuteOutputParameterProcedureAndReturnValue builds a DbHelper from
            // GraspDBHelper.GetDBConnStr(dbName) instead of constructing a GraspDBHelper directly.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // Most header values are read as strings and passed on as text. Only realtotal is
                // read as decimal, and worknum, SaveCardID, promovchcode, billstate, menid, ispos
                // and posid are read as int. The procedure receives these types as bound here.
                helper.AddParameter("@SaveOption", billData.GetValue<string>("saveoption"));
                helper.AddParameter("@Date", billData.GetValue<string>("billdate"));
                helper.AddParameter("@Number", billData.GetValue<string>("order"));
                helper.AddParameter("@BTYPEID", billData.GetValue<string>("btypeid"));
                helper.AddParameter("@ETYPEID", billData.GetValue<string>("etypeid"));
                helper.AddParameter("@KTYPEID", billData.GetValue<string>("ktypeid"));
                helper.AddParameter("@VCHTYPE", billData.GetValue<string>("vchtype"));
                helper.AddParameter("@SUMMARY", billData.GetValue<string>("summary"));
                helper.AddParameter("@COMMENT", billData.GetValue<string>("comment"));
                helper.AddParameter("@DRAFT", billData.GetValue<string>("draft"));
                // @VchtypeState is fixed at 2 and is not taken from billData, so a caller cannot
                // change it through this method; SaveToDlyNdx also binds 2 and CreateDlyNdx falls
                // back to 2.
                helper.AddParameter("@VchtypeState", 2);
                helper.AddParameter("@INPUTNO", billData.GetValue<string>("operatorid"));
                // The key is read exactly as "realtotal", and "SaveCardID" below keeps its mixed
                // case, unlike the other lower-case keys here; a caller writing under another
                // spelling passes whatever GetValue yields for a missing key.
                helper.AddParameter("@TOTAL", billData.GetValue<decimal>("realtotal"));
                helper.AddParameter("@VIPCARDID", billData.GetValue<string>("vipno"));
                helper.AddParameter("@VIPDISCOUNT", billData.GetValue<string>("vipdis"));
                helper.AddParameter("@DEFDISCOUNT", billData.GetValue<string>("fdefdis"));
                helper.AddParameter("@WORKNUM", billData.GetValue<int>("worknum"));
                helper.AddParameter("@SAVECARDID", billData.GetValue<int>("SaveCardID"));
                helper.AddParameter("@PromoVchcode", billData.GetValue<int>("promovchcode"));
                helper.AddParameter("@PStutas", billData.GetValue<int>("billstate"));
                // The two output parameters start at 0, and the procedure's values for them are
                // read back through the map the call fills in. A retail code and a backup code are
                // what CreateDlyDetail and SaveToDlyA later take as retailvchcode and bakvchcode.
                helper.AddOutputParameter("@RETAILVchcode", 0);
                helper.AddOutputParameter("@BakVchcode", 0);
                helper.AddParameter("@Menid", billData.GetValue<int>("menid"));
                helper.AddParameter("@IsPOS", billData.GetValue<int>("ispos"));
                helper.AddParameter("@posid", billData.GetValue<int>("posid"));
                helper.AddParameter("@WorkUniqueID", billData.GetValue<string>("workuniqueid"));

                IHashObject retMap = new HashObject();
                // Because retMap is an out argument, the HashObject created on the line above is
                // replaced by the map the helper assigns, so that first instance never reaches the
                // caller.
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("p_hh_SaveretailNdx", out retMap);
                
                // The integer result goes into the same map under "retrunValue", next to the
                // output parameters, so a caller gets both from one object and must read that
                // exact key.
                retMap["retrunValue"] = retValue;

                return retMap;
            }
        }
        /// <summary>
        /// Sends one set of retail detail columns to p_hh_SaveRetailDly and returns the procedure's
        /// integer unchanged. The details values are passed as given, so each must already be a
        /// separator-joined column string. Each column needs one segment per row, in the layout
        /// SaveToDlyA builds for the same procedure.
        /// </summary>
        public int CreateDlyDetail(string dbName, string retailvchcode, string bakvchcode, IHashObject details)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Every key has an empty-string fallback, so a column missing from details reaches
                // the procedure as an empty string rather than failing here; the procedure then
                // sees zero segments for that column.
                helper.AddParameter("@SaveOption", details.GetValue<string>("saveoption", ""));
                helper.AddParameter("@SaveDupData", details.GetValue<string>("savedupdata", ""));
                helper.AddParameter("@szRowId", details.GetValue<string>("rowid", ""));
                // The two codes come from the caller's arguments, not from details, so the same
                // detail hash can be saved against different retail and backup headers.
                helper.AddParameter("@RetailVCHCODE", retailvchcode);
                helper.AddParameter("@BakVCHCODE", bakvchcode);
                
                // From here on, the parameter list matches the one SaveToDlyA binds one for one,
                // because both methods feed the same procedure; a parameter added to the procedure
                // has to be added in both places.
                helper.AddParameter("@VCHTYPE", details.GetValue<string>("vchtype", ""));
                helper.AddParameter("@ColRowNo", details.GetValue<string>("colrowno", ""));
                helper.AddParameter("@Date", details.GetValue<string>("date", ""));
                helper.AddParameter("@ATYPEID", details.GetValue<string>("atypeid", ""));
                helper.AddParameter("@BTYPEID", details.GetValue<string>("btypeid", ""));
                helper.AddParameter("@ETYPEID", details.GetValue<string>("etypeid", ""));
                helper.AddParameter("@KTYPEID", details.GetValue<string>("ktypeid", ""));
                helper.AddParameter("@KWTYPEID", details.GetValue<string>("kwtypeid", ""));
                helper.AddParameter("@PTYPEID", details.GetValue<string>("ptypeid", ""));
                // Quantities, prices and totals are passed as strings, not numbers, because each
                // value holds the joined segments for all rows rather than a single figure.
                helper.AddParameter("@QTY", details.GetValue<string>("qty", ""));
                helper.AddParameter("@SideQty", details.GetValue<string>("sideqty", ""));
                helper.AddParameter("@PRICE", details.GetValue<string>("price", ""));
                helper.AddParameter("@TOTAL", details.GetValue<string>("total", ""));
                helper.AddParameter("@DISCOUNT", details.GetValue<string>("discount", ""));
                helper.AddParameter("@DISCOUNTPRICE", details.GetValue<string>("discountprice", ""));
                helper.AddParameter("@DISCOUNTTOTAL", details.GetValue<string>("discounttotal", ""));
                helper.AddParameter("@Prodate", details.GetValue<string>("prodate", ""));
                helper.AddParameter("@Blockno", details.GetValue<string>("blockno", ""));
                helper.AddParameter("@goodsorderID", details.GetValue<string>("goodsorderid", ""));
                helper.AddParameter("@COMMENT", details.GetValue<string>("comment", ""));
                helper.AddParameter("@usedtype", details.GetValue<string>("usedtype", ""));
                helper.AddParameter("@PSTUTAS", details.GetValue<string>("pstutas", ""));
                helper.AddParameter("@COSTMODE", details.GetValue<string>("costmode", ""));
                helper.AddParameter("@UNIT", details.GetValue<string>("unit", ""));
                helper.AddParameter("@ORDERCODE", details.GetValue<string>("ordercode", ""));
                helper.AddParameter("@ORDERDLYCODE", details.GetValue<string>("orderdlycode", ""));
                helper.AddParameter("@VIPCARDID", details.GetValue<string>("vipcardid", ""));
                helper.AddParameter("@AssQty", details.GetValue<string>("assqty", ""));
                helper.AddParameter("@AssPrice", details.GetValue<string>("assprice", ""));
                helper.AddParameter("@AssDiscountPrice", details.GetValue<string>("assdiscountprice", ""));
                helper.AddParameter("@UnitRate", details.GetValue<string>("unitrate", ""));
                helper.AddParameter("@PromoVchcode", details.GetValue<string>("promovchcode", ""));
                helper.AddParameter("@PDummyCode", details.GetValue<string>("pdummycode", ""));
                helper.AddParameter("@Promotype", details.GetValue<string>("promotype", ""));
                helper.AddParameter("@pgManCode", details.GetValue<string>("pgmancode", ""));
                helper.AddParameter("@SnManCode", details.GetValue<string>("snmancode", ""));
                helper.AddParameter("@PjobManCode", details.GetValue<string>("pjobmancode", ""));
                helper.AddParameter("@KwManCode", details.GetValue<string>("kwmancode", ""));
                helper.AddParameter("@pgholqty", details.GetValue<string>("pgholqty", ""));
                helper.AddParameter("@pgholInqty", details.GetValue<string>("pgholinqty", ""));
                helper.AddParameter("@COSTPRICE", details.GetValue<string>("costprice", ""));
                helper.AddParameter("@COSTTOTAL", details.GetValue<string>("costtotal", ""));
                helper.AddParameter("@RetailPrice", details.GetValue<string>("retailprice", ""));
                helper.AddParameter("@HandZeroCost", details.GetValue<string>("handzerocost", ""));
                helper.AddParameter("@InputCostPrice", details.GetValue<string>("inputcostprice", ""));
                helper.AddParameter("@UsefulEndDate", details.GetValue<string>("usefulenddate", ""));
                helper.AddParameter("@GoodsBatchID", details.GetValue<string>("goodsbatchid", ""));
                helper.AddParameter("@szUbarcode", details.GetValue<string>("szubarcode", ""));
                helper.AddParameter("@Prcaticed", details.GetValue<string>("prcaticed", ""));
                // The parameter list ends with @sltypeid, the last one SaveToDlyA binds as well;
                // any reordering here has no effect, since parameters are bound by name.
                helper.AddParameter("@sltypeid", details.GetValue<string>("sltypeid", ""));

                // The integer from ExecuteReturnValueProcedure is returned as is; this method does
                // not test it, so a caller must read its meaning from the procedure.
                return helper.ExecuteReturnValueProcedure("p_hh_SaveRetailDly");
            }
        }

        /// <summary>
        /// 保存辅助核算明细
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="retailvchcode"></param>
        /// <param name="bakvchcode"></param>
        /// <param name="accountData"></param>
        /// <returns></returns>
        public int SaveToDlyA(string dbName, string retailvchcode, string bakvchcode, IHashObject accountData)
        {
            // Counts the separators in the atypeid column to learn how many account rows it holds;
            // the pattern has no regex metacharacters, so each literal occurrence counts once. An
            // atypeid holding three separator-prefixed ids gives count 3, and a missing atypeid
            // falls back to an empty string and gives 0.
            int count = Regex.Matches(accountData.GetValue<string>("atypeid", ""), @"ǒǜ").Count;
            // The three fillers start empty, so with count 0 every filled column below is an empty
            // string, matching the empty atypeid column.
            string spEmpty = "";
            string spZero = "";
            string spOne = "";

            // Filler patterns per row: spEmpty is an empty segment, spZero is 0 and spOne is 1.
            // For a count of 3, spZero is "ǒǜ0ǒǜ0ǒǜ0" and spOne is "ǒǜ1ǒǜ1ǒǜ1".
            for (int i = 0; i < count; i++)
            {
                // Each loop pass adds one segment to each filler, so every filled column has
                // exactly as many segments as atypeid, which keeps the rows of all columns aligned
                // for the procedure.
                spEmpty = spEmpty + "ǒǜ";
                spZero = spZero + "ǒǜ0";
                spOne = spOne + "ǒǜ1";
            }

            // Only saveoption, savedupdata, rowid, vchtype, colrowno, date, atypeid, btypeid,
            // etypeid, ktypeid, total, usedtype and vipcardid come from accountData. Every
            // product-related column is filled from spEmpty, spZero or spOne. The account columns
            // taken from accountData must each hold as many segments as atypeid.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // The first block of parameters is identical to CreateDlyDetail's, so an account
                // row is stored through the same detail procedure as a product row.
                helper.AddParameter("@SaveOption", accountData.GetValue<string>("saveoption", ""));
                helper.AddParameter("@SaveDupData", accountData.GetValue<string>("savedupdata", ""));
                helper.AddParameter("@szRowId", accountData.GetValue<string>("rowid", ""));
                helper.AddParameter("@RetailVCHCODE", retailvchcode);
                helper.AddParameter("@BakVCHCODE", bakvchcode);
                
                helper.AddParameter("@VCHTYPE", accountData.GetValue<string>("vchtype", ""));
                helper.AddParameter("@ColRowNo", accountData.GetValue<string>("colrowno", ""));
                helper.AddParameter("@Date", accountData.GetValue<string>("date", ""));
                // atypeid is both passed through and used above to size the fillers, so its
                // segment count sets the row count for the whole call.
                helper.AddParameter("@ATYPEID", accountData.GetValue<string>("atypeid", ""));
                helper.AddParameter("@BTYPEID", accountData.GetValue<string>("btypeid", ""));
                helper.AddParameter("@ETYPEID", accountData.GetValue<string>("etypeid", ""));
                helper.AddParameter("@KTYPEID", accountData.GetValue<string>("ktypeid", ""));
                // Location and product ids get one empty segment per row, because account rows
                // carry no product.
                helper.AddParameter("@KWTYPEID", spEmpty);
                helper.AddParameter("@PTYPEID", spEmpty);
                helper.AddParameter("@QTY", spZero);
                helper.AddParameter("@SideQty", spZero);
                helper.AddParameter("@PRICE", spZero);
                // Total is the one amount taken from accountData; quantity, price and discount
                // columns are zero-filled so that each row's value comes from total alone.
                helper.AddParameter("@TOTAL", accountData.GetValue<string>("total", ""));
                helper.AddParameter("@DISCOUNT", spZero);
                helper.AddParameter("@DISCOUNTPRICE", spZero);
                helper.AddParameter("@DISCOUNTTOTAL", spZero);
                helper.AddParameter("@Prodate", spEmpty);
                helper.AddParameter("@Blockno", spEmpty);
                helper.AddParameter("@goodsorderID", spZero);
                helper.AddParameter("@COMMENT", spEmpty);
                helper.AddParameter("@usedtype", accountData.GetValue<string>("usedtype", ""));
                helper.AddParameter("@PSTUTAS", spZero);
                helper.AddParameter("@COSTMODE", spZero);
                helper.AddParameter("@UNIT", spZero);
                helper.AddParameter("@ORDERCODE", spZero);
                helper.AddParameter("@ORDERDLYCODE", spZero);
                helper.AddParameter("@VIPCARDID", accountData.GetValue<string>("vipcardid", ""));
                helper.AddParameter("@AssQty", spZero);
                helper.AddParameter("@AssPrice", spZero);
                helper.AddParameter("@AssDiscountPrice", spZero);
                // UnitRate gets spOne, so each account row has a rate of 1 rather than the 0 used
                // for the other numeric fillers.
                helper.AddParameter("@UnitRate", spOne);
                helper.AddParameter("@PromoVchcode", spZero);
                helper.AddParameter("@PDummyCode", spZero);
                helper.AddParameter("@Promotype", spZero);
                helper.AddParameter("@pgManCode", spZero);
                helper.AddParameter("@SnManCode", spZero);
                helper.AddParameter("@PjobManCode", spZero);
                helper.AddParameter("@KwManCode", spZero);
                helper.AddParameter("@pgholqty", spZero);
                helper.AddParameter("@pgholInqty", spZero);
                helper.AddParameter("@COSTPRICE", spZero);
                helper.AddParameter("@COSTTOTAL", spZero);
                helper.AddParameter("@RetailPrice", spZero);
                helper.AddParameter("@HandZeroCost", spZero);
                helper.AddParameter("@InputCostPrice", spZero);
                helper.AddParameter("@UsefulEndDate", spEmpty);
                helper.AddParameter("@GoodsBatchID", spZero);
                helper.AddParameter("@szUbarcode", spEmpty);
                helper.AddParameter("@Prcaticed", spEmpty);
                helper.AddParameter("@sltypeid", spEmpty);

                // Calls the same p_hh_SaveRetailDly as CreateDlyDetail and returns its integer
                // untouched, leaving interpretation to the caller.
                return helper.ExecuteReturnValueProcedure("p_hh_SaveRetailDly");
            }
        }

        /// <summary>
        /// 获得零售草稿表头
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static DataTable GetRetailVchDetail(string dbName, IHashObject result)
        {
            // Static, so it can be called without a BillDAL instance; it opens a DbHelper although
            // it does not read output parameters.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // result["vchcode"] is bound as the raw object the hash holds, with no conversion,
                // so its type reaches the procedure as stored.
                helper.AddParameter("@vchcode", result["vchcode"]);
                return helper.ExecuteProcedure("P_HH_GetRetailPendDetail");
            }
        }

        /// <summary>
        /// 获得零售挂单账
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetRetailPendAccountList(string dbName, IHashObject param)
        {

            // Each parameter takes the value stored under the same name without the @ sign, passed
            // as raw objects; the keys keep the sz prefix and mixed case.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Begin and end dates go through untouched, so any date format checks happen in
                // p_hh_GetRetailPendAccountList, not here.
                helper.AddParameter("@szBeginDate", param["szBeginDate"]);
                helper.AddParameter("@szEndDate", param["szEndDate"]);
                helper.AddParameter("@szNumber", param["szNumber"]);
                helper.AddParameter("@szBtypeID", param["szBtypeID"]);
                helper.AddParameter("@szEtypeID", param["szEtypeID"]);
                helper.AddParameter("@szMenID", param["szMenID"]);

                return helper.ExecuteProcedure("p_hh_GetRetailPendAccountList");
            }
        }

        public int CheckMutuRetailData(string dbName, int checkMode, int saveOption, int vctype, int vchcode)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Parameter order differs from the argument order (vchcode is bound before
                // vctype), which is harmless because binding is by name.
                helper.AddParameter("@CheckMode", checkMode);
                helper.AddParameter("@SaveOption",saveOption);
                helper.AddParameter("@VCHCODE", vchcode);
                helper.AddParameter("@VCHTYPE", vctype);
                // The check result is returned without being tested, so a caller decides what a
                // given return code allows.
                return helper.ExecuteReturnValueProcedure("p_hh_CheckMutuRetailDly");
            }
        }

        /// <summary>
        /// 挂单生成草稿
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="vchcode"></param>
        /// <param name="oldVchcode"></param>
        /// <returns></returns>
        public IHashObject CreateDraftDly(string dbName, int vchcode, int oldVchcode)
        {
            // Runs z_createRetailDly for one old and one new code and returns its output map with
            // the integer added.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // The argument vchcode is bound to @newvchcode and oldVchcode to @oldVchcode, so
                // swapping the two arguments at a call site would swap the procedure's source and
                // target codes.
                helper.AddParameter("@oldVchcode", oldVchcode);
                helper.AddParameter("@newvchcode", vchcode);
                // Five string outputs start as empty strings; the procedure's values for them come
                // back in the returned map.
                helper.AddOutputParameter("@szDTypeID", "");
                helper.AddOutputParameter("@szKTypeID", "");
                helper.AddOutputParameter("@szETypeID", "");
                helper.AddOutputParameter("@SzPtypeid", "");
                helper.AddOutputParameter("@szKWTypeID", "");

                IHashObject retMap = new HashObject();
                // As elsewhere, the out argument replaces the HashObject built on the line before.
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("z_createRetailDly", out retMap);

                // This method stores the integer under "createdraftreturn", a key no other method
                // here uses.
                retMap["createdraftreturn"] = retValue;
                return retMap;
            }
        }

        public int CheckMutuBakData(string dbName, int vchcode, int oldVchcode, int vchtype, int modify, int checkmode = 0)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Binds the same kind of checks as CheckMutuRetailData, but adds @modiDly and
                // @OldVCHCODE, and calls p_hh_CheckMutuBakDly.
                helper.AddParameter("@CheckMode", checkmode);
                helper.AddParameter("@modiDly", modify);
                helper.AddParameter("@OldVCHCODE", oldVchcode);
                helper.AddParameter("@VCHCODE", vchcode);
                helper.AddParameter("@VCHTYPE", vchtype);
                return helper.ExecuteReturnValueProcedure("p_hh_CheckMutuBakDly");
            }
        }

        /// <summary>
        /// 批售回款
        /// </summary>
        /// <param name="szBTypeID">往来单位</param>
        /// <param name="nVchCode">零售单类型</param>
        /// <param name="nGatheringVchCode">零售单Vchcode</param>
        /// <param name="dTotal">实付</param>
        /// <param name="nType">0:回款，1：反结算</param>
        /// <param name="nRet">0:成功，1：往来单位为空，4：找不到零售单，-1：执行错误</param>
        public void SaveToBakGathering(string dbname, string szBTypeID, int nVchcode, int nGatheringVchCode, string dTotal, int nType, out int nRet, int lsFee, int nRetail, string dPendTotal = "0")
        {
            // The result goes out through nRet instead of a return value, assigned from the
            // procedure's integer once the call returns; if the call throws, the exception reaches
            // the caller before nRet is read.
            using (GraspDBHelper helper = new GraspDBHelper(dbname))
            {
                // The argument nVchcode feeds @nVchCode and nRetail feeds @lsRetail.
                helper.AddParameter("@szBTypeID", szBTypeID);
                helper.AddParameter("@nVchCode", nVchcode);
                helper.AddParameter("@nGatheringVchCode", nGatheringVchCode);
                // dTotal is passed as a string, and dPendTotal defaults to the text "0", so both
                // amounts reach the procedure in whatever text form the caller supplies.
                helper.AddParameter("@dTotal", dTotal);
                helper.AddParameter("@nType", nType);
                helper.AddParameter("@lsFee", lsFee);
                helper.AddParameter("@lsRetail", nRetail);
                helper.AddParameter("@dPendTotal", dPendTotal);
                // The doc comment lists the codes this integer can carry; this method only copies
                // it into nRet and adds no checking of its own.
                nRet = helper.ExecuteReturnValueProcedure("p_hh_SaveToBakGathering");
            }
        }

        /// <summary>
        /// Binds two codes and the audit status to Z_CreateDly and returns its output map with the
        /// integer under "retrunValue". The other id and unit arguments of this overload are not
        /// bound to any parameter.
        /// </summary>
        public IHashObject CreateDly(string dbname, int bakVchcode, int aOldVchCode, int aPtypeID, string aKwtypeID, string aBtypeID, string aAtypeID, string aKtypeID, int aUnit, int aHightauditstatus)
        {
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbname)))
            {
                // bakVchcode feeds @nVchcode and aOldVchCode feeds @noldVchcode.
                helper.AddParameter("@nVchcode", bakVchcode);
                helper.AddParameter("@noldVchcode", aOldVchCode);
                // These six are input-output parameters seeded with empty strings and 0, while the
                // four-argument overload further down declares the same names as output-only.
                helper.AddInputOutputParameter("@szPtypeido", "");
                helper.AddInputOutputParameter("@szBtypeido", "");
                helper.AddInputOutputParameter("@szAtypeido", "");
                helper.AddInputOutputParameter("@szKtypeido", "");
                helper.AddInputOutputParameter("@szKWTypeIDo", "");
                helper.AddInputOutputParameter("@nUnito", 0);
                // @nSwitch is fixed at 12 here and at 0 in the other overload; that constant is
                // the main difference between the two calls to Z_CreateDly.
                helper.AddParameter("@nSwitch", 12);
                helper.AddParameter("@nHightAuditStatus", aHightauditstatus);
                // @szSlTypeIDo is bound as a plain input with an empty string, so its value does
                // not come back in the returned map as an output would.
                helper.AddParameter("@szSlTypeIDo", "");

                IHashObject retMap = new HashObject();
                // The map produced by the call replaces the new HashObject, and the integer is
                // then added to it under "retrunValue".
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_CreateDly", out retMap);

                retMap["retrunValue"] = retValue;

                return retMap;
            }
        }

        /// <summary>
        /// Binds the trade version, modify flag, type and two codes to p_hh_DeleteSaveDraftDly and
        /// returns its integer.
        /// </summary>
        public int ClearDlyBakData(string dbName, int tradeVertion, int modify, int vchtype, int vchcode, int oldVchcode)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // tradeVertion feeds @PRODUCT_TRADE and modify feeds @nModi, and vchcode goes to
                // @NewVCHCODE.
                helper.AddParameter("@PRODUCT_TRADE", tradeVertion);
                helper.AddParameter("@nModi", modify);
                helper.AddParameter("@vchtype", vchtype);
                helper.AddParameter("@NewVCHCODE", vchcode);
                helper.AddParameter("@oldVchcode", oldVchcode);
                // The integer is returned unchecked, so a caller must test it before relying on
                // the clearing having happened.
                return helper.ExecuteReturnValueProcedure("p_hh_DeleteSaveDraftDly");
            }
        }

        /// <summary>
        /// POS挂账回款单据主表新增
        /// </summary>
        /// <param name="BillData"></param>
        /// <param name="dbname"></param>
        /// <returns></returns>
        public IHashObject SaveToDlyNdx(IHashObject BillData, string dbname)
        {
            // The summary joins fixed text with getSelectNumbers; with ?. a null value adds
            // nothing, so the summary then ends right after the fixed text instead of throwing.
            string summary = "pos挂账回款，结算单号为：" + BillData["getSelectNumbers"]?.ToString();
            // Unlike getSelectNumbers, szNumber is converted without a null guard, so a null value
            // there throws before any database work starts.
            string number = BillData["szNumber"].ToString();

            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbname)))
            {
                helper.AddParameter("@nlsRetail", 1);
                // A fresh Guid is bound on every call, so two calls with the same BillData still
                // send different guids.
                helper.AddParameter("@guid", Guid.NewGuid());
                // The bill date is today's date on the machine running this code, formatted as
                // yyyy-MM-dd, and is not taken from BillData.
                helper.AddParameter("@Date", DateTime.Now.ToString("yyyy-MM-dd"));
                helper.AddParameter("@Number", number);
                helper.AddParameter("@VchType", BillData["vchtype"]);
                helper.AddParameter("@Summary", summary);
                helper.AddParameter("@Comment", "");
                // The payer comes from "fbtypeid" and the gathering unit from "szgatherbtypeid".
                helper.AddParameter("@btypeid", BillData["fbtypeid"]);
                helper.AddParameter("@gatherbtypeid", BillData["szgatherbtypeid"]);
                helper.AddParameter("@etypeid", BillData["operatorid"]);
                helper.AddParameter("@ktypeid", "");
                helper.AddParameter("@ktypeid2", "");
                helper.AddParameter("@atypeid", "");
                helper.AddParameter("@ifcheck", "");
                helper.AddParameter("@checke", "");
                helper.AddParameter("@Period", 0);
                helper.AddParameter("@accounte", "");
                // operatorid is bound three times, as @etypeid, @inputno and @szPostNo, so one
                // value fills all three roles.
                helper.AddParameter("@inputno", BillData["operatorid"]);
                helper.AddParameter("@szPostNo", BillData["operatorid"]);
                // The key is read as "Draft" with a capital D, unlike the lower-case keys
                // CreateDlyNdx uses for the same parameter.
                helper.AddParameter("@draft", BillData["Draft"]);
                helper.AddParameter("@redword", "F");
                helper.AddParameter("@nAttach", 0);
                helper.AddParameter("@nBillType", 0);
                helper.AddParameter("@szGatheringDate", "");
                helper.AddParameter("@szProjectid", BillData["depid"]);
                helper.AddParameter("@VchtypeState", 2);
                helper.AddParameter("@pmtypeid", "");
                helper.AddParameter("@VIPCardID", 0);
                helper.AddParameter("@VIPDisCount", 0);
                helper.AddParameter("@DefDiscount", 0);
                // The total comes from "money" as a raw object, without the decimal conversion
                // CreateDlyNdx applies to @nTotal.
                helper.AddParameter("@nTotal", BillData["money"]);
                helper.AddParameter("@nInvoceTag", 0);
                helper.AddParameter("@nlsfull", 0);
                helper.AddParameter("@nFromOrderCode", 0);
                helper.AddParameter("@FeeBtypeid", "");
                helper.AddParameter("@SaveCardID", 0);
                helper.AddParameter("@FeeType", -1);
                helper.AddParameter("@nFeeTotal", 0);
                helper.AddParameter("@chkPBomItem", 1);
                helper.AddParameter("@ismanualadd", 0);
                helper.AddParameter("@zctypeid", "");
                helper.AddParameter("@PRTypeid", "");

                IHashObject retMap = new HashObject();
                // CreateDlyNdx calls the same Z_Insertdlyndx but returns only the integer; this
                // method keeps the output map as well, with the integer under "returnvalue".
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_Insertdlyndx", out retMap);

                // The key here is "returnvalue", spelled differently from the "retrunValue" used
                // by CreateRetailDlyNdx and the CreateDly overloads, so each caller must use its
                // method's key.
                retMap["returnvalue"] = retValue;

                return retMap;
            }
        }

        public int SaveToGatheringDlyA(string dbName, string btypeid, int vchcode, int gatheringvchcode, decimal total, int type,int lsfee = 0)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@szBTypeID", btypeid);
                helper.AddParameter("@nVchCode", vchcode);
                helper.AddParameter("@nGatheringVchCode", gatheringvchcode);
                // total is a decimal here, while SaveToBakGathering passes its dTotal as a string
                // to a parameter of the same name.
                helper.AddParameter("@dTotal", total);
                helper.AddParameter("@nType", type);
                helper.AddParameter("@lsFee", lsfee);
                // The procedure's integer is returned as is; this method does not test it.
                return helper.ExecuteReturnValueProcedure("Lcb_SaveToGatheringDly");
            }
        }

        /// <summary>
        /// 修改零售单据为正常
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="sqlStr"></param>
        /// <param name="vchcode"></param>
        public void UpdateVch(string dbName, string sqlStr, int vchcode)
        {
            // Runs caller-supplied SQL text with only @vchcode bound, so the text must reference
            // @vchcode by that exact name to use the code, and it may not rely on any other
            // parameter.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@vchcode", vchcode);
                // The result of ExecuteNonQuerySQL is discarded, so a statement that changes no
                // rows looks the same to the caller as one that does.
                helper.ExecuteNonQuerySQL(sqlStr);
            }
        }

        /// <summary>
        /// Returns true when at least one DLYNDX row has that vchcode and DRAFT = 2. It returns
        /// false when the table is null or has no rows.
        /// </summary>
        public bool VchExsist(string dbName, int vchcode)
        {
            // Only rows whose DRAFT equals 2 count, so a bill with that vchcode at any other DRAFT
            // value still yields false.
            string sql = "SELECT VCHCODE FROM DLYNDX WHERE DRAFT = 2 AND VCHCODE = @vchcode";


            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@vchcode", vchcode);

                DataTable dt = helper.ExecuteDataTable(sql);

                // A null table and an empty table are treated alike, and the helper is disposed
                // before the final true is returned.
                if ((dt == null) || (dt.Rows.Count == 0))
                {
                    return false;
                }

            }
            return true;

        }
        /// <summary>
        /// Returns true when DLYNDXRETAIL has at least one row with DRAFT = 4 for the given
        /// WORKNUM, false for a null or empty result.
        /// </summary>
        public bool HaveHangUpBill(string dbName, string workNum)
        {
            // workNum is bound as a string here, while GetHangData binds its worknum as an int
            // against the same column.
            string sql = "SELECT 1 FROM DLYNDXRETAIL WHERE DRAFT = 4 AND WORKNUM = @worknum";


            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@worknum", workNum);

                DataTable dt = helper.ExecuteDataTable(sql);

                if ((dt == null) || (dt.Rows.Count == 0))
                {
                    return false;
                }

            }
            return true;

        }
        /// <summary>
        /// Deletes the DRAFT = 4 retail headers for one WORKNUM along with their DlyRetailSave
        /// rows, using the same filter HaveHangUpBill tests. It returns the integer from
        /// ExecuteNonQuerySQL.
        /// </summary>
        public int DeleteHangUpBill(string dbName, string workNum)
        {
            // The DlyRetailSave delete comes first because its subquery finds the vchcodes through
            // the DLYNDXRETAIL rows; running the header delete first would leave the subquery
            // nothing to match and the saved rows behind.
            string sql = " DELETE FROM DlyRetailSave WHERE VCHCODE IN (SELECT VCHCODE FROM DLYNDXRETAIL WHERE DRAFT = 4 AND WORKNUM =  @worknum) ";
            // Both statements go in one batch with @worknum bound once, so they run in the order
            // written within a single ExecuteNonQuerySQL call.
            sql += " DELETE FROM DLYNDXRETAIL WHERE DRAFT = 4 AND WORKNUM =  @worknum ";

            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@worknum", workNum);

                return helper.ExecuteNonQuerySQL(sql);

            }

        }
        /// <summary>
        /// Looks up the uniqueid of one DLYNDXRETAIL row by vchcode, with retailvchcode bound as a
        /// string.
        /// </summary>
        public string GetRetailBillUniqueid(string dbName, string retailvchcode)
        {
            // If several rows share the vchcode, the value comes from whichever row
            // ExecuteFirstRowSQL returns first.
            string sql = " select uniqueid from  DLYNDXRETAIL where vchcode = @vchcode";

            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@vchcode", retailvchcode);

                DataRow dr = helper.ExecuteFirstRowSQL(sql);
                // With no row the method returns an empty string, and a database NULL also becomes
                // an empty string through DBNull's ToString, so callers cannot tell the two cases
                // apart.
                if (dr != null)
                {
                    return dr["uniqueid"].ToString();
                }
                return "";
            }

        }
        /// <summary>
        /// 单据主表新增
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billData"></param>
        /// <returns></returns>
        public int CreateDlyNdx(string dbName, IHashObject billData)
        {
            // Binds a full bill header from billData to Z_Insertdlyndx and returns only the
            // procedure's integer, with no output map.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                helper.AddParameter("@Date", billData.GetValue<string>("date"));
                helper.AddParameter("@Number", billData.GetValue<string>("number"));
                helper.AddParameter("@VchType", billData.GetValue<string>("vchtype"));
                // Keys with a second argument to GetValue have a fallback, such as "" for summary,
                // 0 for Period and -1 for feetype. Keys without one, such as date, number,
                // vchtype, btypeid, etypeid, inputno, postno, draft, gatheringdate and guid, are
                // expected to be present.
                helper.AddParameter("@Summary", billData.GetValue<string>("summary", ""));
                helper.AddParameter("@Comment", billData.GetValue<string>("comment"));
                helper.AddParameter("@btypeid", billData.GetValue<string>("btypeid"));
                helper.AddParameter("@gatherbtypeid", billData.GetValue<string>("gatherbtypeid", ""));
                helper.AddParameter("@zctypeid", billData.GetValue<string>("zctypeid", ""));
                helper.AddParameter("@etypeid", billData.GetValue<string>("etypeid"));
                helper.AddParameter("@ktypeid", billData.GetValue<string>("ktypeid"));
                helper.AddParameter("@ktypeid2", billData.GetValue<string>("ktypeid2"));
                helper.AddParameter("@Atypeid", billData.GetValue<string>("atypeid", ""));
                helper.AddParameter("@ifcheck", billData.GetValue<string>("ifcheck", ""));
                helper.AddParameter("@checke", billData.GetValue<string>("checke", ""));
                // Period is read as an int, while SaveBakdly carries period as text inside each
                // detail column.
                helper.AddParameter("@Period",billData.GetValue<int>("Period", 0));
                helper.AddParameter("@accounte", billData.GetValue<string>("accounte", ""));
                helper.AddParameter("@inputno", billData.GetValue<string>("inputno"));
                helper.AddParameter("@inputno1", billData.GetValue<string>("inputno1", ""));
                helper.AddParameter("@szPostNo", billData.GetValue<string>("postno"));
                helper.AddParameter("@draft", billData.GetValue<int>("draft"));
                // redword falls back to "F", the same value SaveToDlyNdx binds as a constant.
                helper.AddParameter("@redword", billData.GetValue<string>("redword","F"));
                helper.AddParameter("@nAttach", billData.GetValue<int>("attach", 0));
                helper.AddParameter("@nBillType", billData.GetValue<int>("billtype", 0));
                helper.AddParameter("@szGatheringDate", billData.GetValue<string>("gatheringdate"));
                helper.AddParameter("@szProjectid", billData.GetValue<string>("projectid", ""));
                helper.AddParameter("@PRTypeid", billData.GetValue<string>("prtypeid", ""));
                // vchtypestate falls back to 2, matching the fixed 2 bound by CreateRetailDlyNdx
                // and SaveToDlyNdx.
                helper.AddParameter("@VchtypeState", billData.GetValue<int>("vchtypestate",2));
                helper.AddParameter("@VIPCardID", billData.GetValue<int>("vipcardid", 0));
                helper.AddParameter("@VIPDisCount", billData.GetValue<decimal>("vipdiscount", 0));
                helper.AddParameter("@DefDiscount", billData.GetValue<decimal>("defdiscount", 0));
                helper.AddParameter("@nTotal", billData.GetValue<decimal>("total", 0));
                helper.AddParameter("@nInvoceTag", billData.GetValue<int>("invocetag", 0));
                helper.AddParameter("@nlsRetail", billData.GetValue<int>("isretail", 0));
                helper.AddParameter("@nlsfull", billData.GetValue<int>("isfull", 0));
                helper.AddParameter("@nFromOrderCode", billData.GetValue<int>("fromordercode", 0));
                // feetype falls back to -1, the value SaveToDlyNdx binds as a constant.
                helper.AddParameter("@FeeType", billData.GetValue<int>("feetype", -1));
                helper.AddParameter("@FeeBtypeid", billData.GetValue<string>("feebtypeid", ""));
                helper.AddParameter("@nFeeTotal", billData.GetValue<decimal>("feetotal", 0));
                helper.AddParameter("@SaveCardID", billData.GetValue<int>("savecardid", 0));
                helper.AddParameter("@guid", billData.GetValue<string>("guid"));
                helper.AddParameter("@IsPOS", billData.GetValue<int>("ispos", 0));
                helper.AddParameter("@savemenid", billData.GetValue<int>("savemenid", 0));
                helper.AddParameter("@mdtypeid", billData.GetValue<int>("mdtypeid", 0));
                helper.AddParameter("@isAccept", billData.GetValue<int>("isaccept", 0));
                helper.AddParameter("@DataSource", billData.GetValue<string>("datasource", ""));
                // menid is read as a string with the text "0" as fallback, unlike the int menid in
                // CreateRetailDlyNdx.
                helper.AddParameter("@MenID", billData.GetValue<string>("menid", "0"));
                // The caller gets only the integer here; SaveToDlyNdx calls the same procedure
                // through the output-map variant.
                return helper.ExecuteReturnValueProcedure("Z_Insertdlyndx");
            }
        }

        /// <summary>
        /// 单据保存
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="billdata"></param>
        /// <param name="billOpenState"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public IHashObject SaveBakdly(string dbName, IHashObject billdata, int billOpenState = 0, int vchtype = 0)
        {
            // Retvalue is returned unchanged when details is empty, so such a caller gets an empty
            // map with no "retrunValue" key.
            IHashObject Retvalue = new HashObject();
            // details must be an IList of hash objects; each one is one detail row whose keys are
            // read below.
            IList details = billdata.GetValue<IList>("details");
            int addnumber = 0;
            // maxnumber is the batch size. With 120 short-id rows GetSaveMaxRow returns 50, so the
            // rows go out as three procedure calls of 50, 50 and 20.
            int maxnumber = GetSaveMaxRow(details);
            // savecount is never reset between batches, so row ids keep counting: the first batch
            // sends 1 to 50 and the second 51 to 100.
            int savecount = 0;
            // spLastCount counts batches already sent; spLastCount * maxnumber is the number of
            // rows already saved, used in every remaining-row test.
            int spLastCount = 0;
            // Every appended value is prefixed with this separator, so a column string for n rows
            // has n separators and n segments.
            string strspSplit = "ǒǜ";
            // strTransVchcode stays empty unless billOpenState is 4 and vchtype falls in the else
            // branch below.
            string strTransVchcode = string.Empty;
            StringBuilder sprowid = new StringBuilder();//单据分录标识
            StringBuilder spcolrowno = new StringBuilder();//分录行号
            StringBuilder spatypeid = new StringBuilder();//核算类型
            StringBuilder spbtypeid = new StringBuilder();    //往来单位
            StringBuilder spetypeid = new StringBuilder();    //员工
            StringBuilder spktypeid = new StringBuilder();    //仓库
            StringBuilder spktype2id = new StringBuilder();   //调拨入仓
            StringBuilder spkwtypeid = new StringBuilder();   //货位
            StringBuilder spptypeid = new StringBuilder();    //商品
            StringBuilder spunit = new StringBuilder();   //销售单位
            StringBuilder sptaxprice = new StringBuilder();   //含税进价
            StringBuilder sptaxtotal = new StringBuilder();    //进货税额
            StringBuilder spprice = new StringBuilder();    //单价    
            StringBuilder sptotal = new StringBuilder();    //总价    
            StringBuilder spcomment = new StringBuilder();    //备注    
            StringBuilder spdate = new StringBuilder();    //发生日期    
            StringBuilder spusedtype = new StringBuilder();    //启用辅助核算    
            StringBuilder spperiod = new StringBuilder();    //会计期间    
            StringBuilder sptax_total = new StringBuilder();    //税总价    
            StringBuilder sptax = new StringBuilder();    //税金    
            StringBuilder spdiscounttotal = new StringBuilder();    //折扣额    
            StringBuilder spassqty = new StringBuilder();    //基本数量    
            StringBuilder spassprice = new StringBuilder();    //基本数量单价    
            StringBuilder spassdiscountprice = new StringBuilder();    //基本数量折单价    
            StringBuilder spasstaxprice = new StringBuilder();    //基本数量税单价    
            StringBuilder spunitrates = new StringBuilder();    //换算率
            StringBuilder spcostmode = new StringBuilder();    //计价方式    
            StringBuilder spqty = new StringBuilder();    //数量
            StringBuilder sporderCode = new StringBuilder();    //订单代号    
            StringBuilder sporderdlycode = new StringBuilder();    //业务厅单代号    
            StringBuilder spordervchtype = new StringBuilder();    //订单单据类型    
            StringBuilder spgoodsbatchid = new StringBuilder();    //商品批次号
            StringBuilder spbarcode = new StringBuilder();    //条码
            StringBuilder spinvocetotal = new StringBuilder();    //已入票数量    
            StringBuilder spprojectid = new StringBuilder();    //清算部门
            StringBuilder spusefulenddate = new StringBuilder();    //有效期至    
            StringBuilder spjhdate = new StringBuilder();
            StringBuilder spretailprice = new StringBuilder();    //零售价    
            StringBuilder sphandzerocost = new StringBuilder();    //手工差额(零成本出库)    
            StringBuilder spdiscountprice = new StringBuilder();    //折扣单价    
            StringBuilder spdiscount = new StringBuilder();    //折扣
            StringBuilder spcosttotal = new StringBuilder();    //成本总价
            StringBuilder spcostprice = new StringBuilder();    //成本单价    
            StringBuilder spgoodsorderid = new StringBuilder();    //订单物料链    
            StringBuilder spblockno = new StringBuilder();    //区块批号    
            StringBuilder sppstatus = new StringBuilder();    //单据状态    
            StringBuilder spvipcardid = new StringBuilder();    //会员卡号    
            StringBuilder sppromovchcode = new StringBuilder();    //促销单号
            StringBuilder sppdummycode = new StringBuilder();    //POS终端商品虚拟码    
            StringBuilder spprodate = new StringBuilder();    //生产日期    
            StringBuilder sppromotype = new StringBuilder();    //POS促销品类型    
            StringBuilder spfeetotal = new StringBuilder();    //某分录费用总金额    
            StringBuilder spstufftotal = new StringBuilder();    //人工成本/标准
            StringBuilder spmentotal = new StringBuilder();    //机械成本/标准
            StringBuilder sppreduretotal = new StringBuilder();    //制造费用/标准
            StringBuilder spinprice = new StringBuilder();    //入库单价/法定
            StringBuilder spintotal = new StringBuilder();    //入库金额/法定
            StringBuilder spsideqty = new StringBuilder();    //副单位数量    
            StringBuilder sppgmancode = new StringBuilder();    //件数为整数数量    
            StringBuilder spsnmancode = new StringBuilder();    //件数为实数数量    
            StringBuilder sppgholqty = new StringBuilder();    //拆散数量    
            StringBuilder sppgholinqty = new StringBuilder();    //仓库流水账分类 
            StringBuilder spdlyorder = new StringBuilder();    //业务厅单代号
            StringBuilder sporderuniqueid = new StringBuilder();	//订单物料链
            StringBuilder rationqty = new StringBuilder();	//整件商品该商品应取部分数
            StringBuilder menid = new StringBuilder();	//制单人关联表
            StringBuilder istypeid = new StringBuilder();	//产品物料编码
            StringBuilder tmpdlyorder = new StringBuilder();	//当前单据产生的临时代码
            StringBuilder typestate = new StringBuilder();	//订单明细状态
            StringBuilder yearperiod = new StringBuilder();	//当月期间
            StringBuilder invocetotal = new StringBuilder();	//已入票价数量
            StringBuilder upnumber = new StringBuilder();	//转出物料产品序号
            StringBuilder dlyorder = new StringBuilder();	//业务厅单代号
            StringBuilder kwmancode = new StringBuilder();  //经管人
            StringBuilder acceptqty = new StringBuilder();   //送货数量
            StringBuilder acceptpgholqty = new StringBuilder();//送货拆零数量
            StringBuilder accepgholinqty = new StringBuilder();//送货拆零入库数量
            StringBuilder acceptsideqty = new StringBuilder(); //送货副单位数量
            StringBuilder uniqueid = new StringBuilder(); //单据物料链
            StringBuilder assacceptqty = new StringBuilder();//应送货基本数量
            StringBuilder sltypeid = new StringBuilder(); //产品线
            StringBuilder sltypeid2 = new StringBuilder();//生产产品线
            StringBuilder prodprice = new StringBuilder();//加价前售价
            StringBuilder othertotal = new StringBuilder();//其他费用总金额
            StringBuilder backqty = new StringBuilder();//被退/拒收数量
            StringBuilder olddlyorder = new StringBuilder();//单据的原始业务厅单序
            StringBuilder forceover = new StringBuilder();//表头订单明细是否强制结案,1强制结案

            string vlchcode = string.Empty;
            string saveoption = string.Empty;
            string savedupdata = string.Empty;
            string vchtypeStr = string.Empty;
            string handzerocost = String.Empty;
            string inputcostprice = String.Empty;
            // Each pass appends one row to every column builder. When the batch fills or the rows
            // run out, the same pass sends the batch and clears the builders.
            foreach (IHashObject obj in details)
            {
                // A row is appended only while the batch has room and rows remain. With maxnumber
                // 50 and 120 rows, the 50th row makes addnumber 50, the test after appending
                // fails, and the batch is sent in the same pass.
                if ((addnumber < maxnumber) && ((addnumber + spLastCount * maxnumber) < details.Count))
                {
                    savecount = savecount + 1;
                    sprowid.Append(strspSplit + savecount.ToString());
                    spcolrowno.Append(strspSplit + obj.GetValue<string>("colrowno"));
                    // The vchcode choice depends only on billdata and the arguments, so it gives
                    // the same result for every row and is simply reassigned each pass.
                    if (billOpenState == 4)
                    {
                        // This branch tests the method argument vchtype, not billdata's vchtype,
                        // which is what reaches the procedure as @vchtype.
                        if (vchtype == 7 || vchtype == 8 || vchtype == 147 || vchtype == 184)
                        {
                            vlchcode = billdata.GetValue<string>("vchcode");
                        }
                        else
                        {
                            // For billOpenState 4 with any other vchtype, billdata's vchcode is
                            // kept in strTransVchcode and oldvchcode becomes the code bound to
                            // @vchcode.
                            strTransVchcode = billdata.GetValue<string>("vchcode");
                            vlchcode = billdata.GetValue<string>("oldvchcode");
                        }
                    }
                    else
                    {
                        // In every billOpenState other than 4, the bill's own vchcode is the one
                        // saved against.
                        vlchcode = billdata.GetValue<string>("vchcode");
                    }

                    // saveoption and savedupdata are overwritten per row, so the value stored in
                    // saveHas is the last row's of the batch.
                    saveoption = obj.GetValue<string>("saveoption", string.Empty);
                    savedupdata = obj.GetValue<string>("savedupdata", string.Empty);
                    // vchtypeStr comes from billdata and is the same for every row.
                    vchtypeStr = billdata.GetValue<string>("vchtype");
                    spatypeid.Append(strspSplit + obj.GetValue<string>("atypeid"));
                    spbtypeid.Append(strspSplit + obj.GetValue<string>("btypeid"));
                    spetypeid.Append(strspSplit + obj.GetValue<string>("etypeid"));
                    spktypeid.Append(strspSplit + obj.GetValue<string>("ktypeid"));
                    spktype2id.Append(strspSplit + obj.GetValue<string>("ktypeid2"));
                    spkwtypeid.Append(strspSplit + obj.GetValue<string>("kwtypeid"));
                    spptypeid.Append(strspSplit + obj.GetValue<string>("ptypeid"));
                    // Values are read with no fallback, so a row missing a key adds whatever
                    // GetValue returns for a missing key, and the segment for that row is still
                    // appended, keeping the columns aligned.
                    spqty.Append(strspSplit + obj.GetValue<string>("qty"));
                    spdiscount.Append(strspSplit + obj.GetValue<string>("discount"));
                    spdiscountprice.Append(strspSplit + obj.GetValue<string>("discountprice"));
                    spcosttotal.Append(strspSplit + obj.GetValue<string>("costtotal"));
                    spcostprice.Append(strspSplit + obj.GetValue<string>("costprice"));
                    spblockno.Append(strspSplit + obj.GetValue<string>("blockno"));
                    spgoodsorderid.Append(strspSplit + obj.GetValue<string>("goodsorderid"));
                    spprice.Append(strspSplit + obj.GetValue<string>("price"));   
                    sptotal.Append(strspSplit + obj.GetValue<string>("total"));   
                    spprodate.Append(strspSplit + obj.GetValue<string>("prodate"));
                    spjhdate.Append(strspSplit + obj.GetValue<string>("jhdate"));
                    sptaxprice.Append(strspSplit + obj.GetValue<string>("taxprice"));
                    sptaxtotal.Append(strspSplit + obj.GetValue<string>("taxtotal"));
                    spcomment.Append(strspSplit + obj.GetValue<string>("comment"));
                    spdate.Append(strspSplit + obj.GetValue<string>("date"));
                    spusedtype.Append(strspSplit + obj.GetValue<string>("usedtype"));
                    spperiod.Append(strspSplit + obj.GetValue<string>("period"));
                    sptax_total.Append(strspSplit + obj.GetValue<string>("tax_total"));
                    sptax.Append(strspSplit + obj.GetValue<string>("tax"));
                    spdiscounttotal.Append(strspSplit + obj.GetValue<string>("discounttotal"));
                    spassqty.Append(strspSplit + obj.GetValue<string>("assqty"));
                    spassprice.Append(strspSplit + obj.GetValue<string>("assprice"));
                    spassdiscountprice.Append(strspSplit + obj.GetValue<string>("assdiscountprice"));
                    spasstaxprice.Append(strspSplit + obj.GetValue<string>("asstaxprice"));

                    // The unit rate column is built like the others, one segment per row.
                    spunitrates.Append(strspSplit + obj.GetValue<string>("unitrate"));
                    handzerocost = handzerocost + strspSplit + obj.GetValue<string>("handzerocost");
                    // inputcostprice is built the same way, and is not passed either.
                    inputcostprice = inputcostprice + strspSplit + obj.GetValue<string>("inputcostprice", string.Empty);
                    spcostmode.Append(strspSplit + obj.GetValue<string>("costmode"));
                    spunit.Append(strspSplit + obj.GetValue<string>("unit"));
                    sporderCode.Append(strspSplit + obj.GetValue<string>("ordercode"));
                    sporderdlycode.Append(strspSplit + obj.GetValue<string>("orderdlycode"));
                    spordervchtype.Append(strspSplit + obj.GetValue<string>("ordervchtype"));
                    spgoodsbatchid.Append(strspSplit + obj.GetValue<string>("goodsbatchid"));
                    spbarcode.Append(strspSplit + obj.GetValue<string>("ubarcode"));
                    spinvocetotal.Append(strspSplit + obj.GetValue<string>("invocetotal"));
                    spprojectid.Append(strspSplit + obj.GetValue<string>("projectid"));
                    spusefulenddate.Append(strspSplit + obj.GetValue<string>("usefulenddate"));
                    spretailprice.Append(strspSplit + obj.GetValue<string>("retailprice"));
                    // sphandzerocost reads the "handinputzero" key, and it is this column, not the
                    // handzerocost string, that is bound to @nHandInputZero.
                    sphandzerocost.Append(strspSplit + obj.GetValue<string>("handinputzero"));
                    sppstatus.Append(strspSplit + obj.GetValue<string>("pstatus"));
                    spvipcardid.Append(strspSplit + obj.GetValue<string>("vipcardid"));
                    sppromovchcode.Append(strspSplit + obj.GetValue<string>("promovchcode"));
                    sppdummycode.Append(strspSplit + obj.GetValue<string>("pdummycode"));
                    sppromotype.Append(strspSplit + obj.GetValue<string>("promotype"));
                    spfeetotal.Append(strspSplit + obj.GetValue<string>("feetotal"));
                    spstufftotal.Append(strspSplit + obj.GetValue<string>("stufftotal"));
                    spmentotal.Append(strspSplit + obj.GetValue<string>("mentotal"));
                    sppreduretotal.Append(strspSplit + obj.GetValue<string>("produretotal"));
                    spinprice.Append(strspSplit + obj.GetValue<string>("inprice"));
                    spintotal.Append(strspSplit + obj.GetValue<string>("intotal"));
                    spsideqty.Append(strspSplit + obj.GetValue<string>("sideqty"));
                    sppgmancode.Append(strspSplit + obj.GetValue<string>("pgmancode"));
                    spsnmancode.Append(strspSplit + obj.GetValue<string>("snmancode"));
                    sppgholqty.Append(strspSplit + obj.GetValue<string>("pgholqty"));
                    sppgholinqty.Append(strspSplit + obj.GetValue<string>("pgholinqty"));
                    // spdlyorder and the dlyorder builder further down both read "dlyorder", so
                    // saveHas["dlyorder"] ends up with the same text whichever assignment runs
                    // last.
                    spdlyorder.Append(strspSplit + obj.GetValue<string>("dlyorder"));

                    // The columns from here on mostly use empty-string fallbacks; several of them
                    // are stored in saveHas without being bound to a procedure parameter.
                    sporderuniqueid.Append(strspSplit + obj.GetValue<string>("orderuniqueid"));
                    rationqty.Append(strspSplit + obj.GetValue<string>("rationqty"));
                    menid.Append(strspSplit + obj.GetValue<string>("menid"));
                    istypeid.Append(strspSplit + obj.GetValue<string>("istypeid", string.Empty));
                    tmpdlyorder.Append(strspSplit + obj.GetValue<string>("tmpdlyorder", string.Empty));
                    typestate.Append(strspSplit +obj.GetValue<string>("typestate", string.Empty));
                    yearperiod.Append(strspSplit + obj.GetValue<string>("yearperiod", string.Empty));
                    // invocetotal and spinvocetotal both read "invocetotal", so the two saveHas
                    // assignments to that key store identical text.
                    invocetotal.Append(strspSplit + obj.GetValue<string>("invocetotal"));
                    upnumber.Append(strspSplit + obj.GetValue<string>("upnumber"));
                    dlyorder.Append(strspSplit + obj.GetValue<string>("dlyorder"));
                    kwmancode.Append(strspSplit + obj.GetValue<string>("kwmancode", string.Empty));
                    acceptqty.Append(strspSplit + obj.GetValue<string>("acceptqty", string.Empty));
                    acceptpgholqty.Append(strspSplit + obj.GetValue<string>("acceptpgholqty", string.Empty));
                    accepgholinqty.Append(strspSplit + obj.GetValue<string>("acceptpgholinqty", string.Empty));
                    acceptsideqty.Append(strspSplit + obj.GetValue<string>("acceptsideqty", string.Empty));
                    uniqueid.Append(strspSplit + obj.GetValue<string>("uniqueid", string.Empty));
                    assacceptqty.Append(strspSplit + obj.GetValue<string>("assacceptqty", string.Empty));
                    sltypeid.Append(strspSplit + obj.GetValue<string>("sltypeid", string.Empty));
                    sltypeid2.Append(strspSplit + obj.GetValue<string>("sltypeid2", string.Empty));
                    prodprice.Append(strspSplit + obj.GetValue<string>("prodprice", string.Empty));
                    othertotal.Append(strspSplit + obj.GetValue<string>("othertotal", string.Empty));
                    backqty.Append(strspSplit + obj.GetValue<string>("backqty", string.Empty));
                    olddlyorder.Append(strspSplit + obj.GetValue<string>("olddlyorder", string.Empty));
                    forceover.Append(strspSplit + obj.GetValue<string>("forceover", string.Empty));

                    // addnumber counts rows in the current batch only; it is set back to 0 after
                    // each batch is sent.
                    addnumber = addnumber + 1;

                    // Both tests must pass to skip the save block; once the batch holds maxnumber
                    // rows or the last detail row has been appended, control falls through to send
                    // the batch.
                    if ((addnumber + spLastCount * maxnumber) < details.Count && addnumber < maxnumber)
                    {
                        //判断是否需要循环
                        continue;
                    }
                }

                #region 保存数值
                // saveHas gathers the finished column strings under lower-case keys, and the
                // parameter block reads them back by those keys. A key renamed on one side, such
                // as "barcode" or "acceppgholqty", must be renamed on the other.
                IHashObject saveHas = new HashObject();
                saveHas["saveoption"] = saveoption;
                saveHas["savedupdata"] = savedupdata;
                // The retail and backup codes come from billdata's "vchcode" and "backvchcode";
                // they are stored in saveHas but are not among the parameters bound below.
                saveHas["retailvchcode"] = billdata.GetValue<string>("vchcode");
                saveHas["bakvchcode"] = billdata.GetValue<string>("backvchcode");
                saveHas["handzerocost"] = handzerocost;
                saveHas["inputcostprice"] = inputcostprice;
                // rowid holds this batch's row numbers, which continue from the previous batch
                // because savecount is not reset.
                saveHas["rowid"] = sprowid.ToString();
                saveHas["colrowno"] = spcolrowno.ToString();
                // modivchcode holds billdata's vchcode only in the billOpenState 4 else branch and
                // stays empty otherwise.
                saveHas["modivchcode"] = strTransVchcode.ToString();
                saveHas["vchcode"] = vlchcode.ToString();
                saveHas["atypeid"] = spatypeid.ToString();
                saveHas["btypeid"] = spbtypeid.ToString();
                saveHas["etypeid"] = spetypeid.ToString();
                saveHas["ktypeid"] = spktypeid.ToString();
                saveHas["ktypeid2"] = spktype2id.ToString();
                saveHas["kwtypeid"] = spkwtypeid.ToString();
                saveHas["ptypeid"] = spptypeid.ToString();
                saveHas["qty"] = spqty.ToString();
                saveHas["discount"] = spdiscount.ToString();
                saveHas["discountprice"] = spdiscountprice.ToString();
                saveHas["costtotal"] = spcosttotal.ToString();
                saveHas["costprice"] = spcostprice.ToString();
                saveHas["blockno"] = spblockno.ToString();
                saveHas["goodsorderid"] = spgoodsorderid.ToString();
                saveHas["price"] = spprice.ToString();
                saveHas["total"] = sptotal.ToString();
                saveHas["prodate"] = spprodate.ToString();
                saveHas["jhdate"] = spjhdate.ToString();
                saveHas["taxprice"] = sptaxprice.ToString(); 
                saveHas["taxtotal"] = sptaxtotal.ToString();
                saveHas["comment"] = spcomment.ToString();
                saveHas["date"] = spdate.ToString();
                saveHas["usedtype"] = spusedtype.ToString();
                saveHas["period"] = spperiod.ToString();
                saveHas["tax_total"] = sptax_total.ToString();
                saveHas["tax"] = sptax.ToString();
                saveHas["discounttotal"] = spdiscounttotal.ToString();
                saveHas["assqty"] = spassqty.ToString();
                saveHas["assprice"] = spassprice.ToString();
                saveHas["assdiscountprice"] = spassdiscountprice.ToString();
                saveHas["asstaxprice"] = spasstaxprice.ToString();
                saveHas["unitrate"] = spunitrates.ToString();
                saveHas["vchtype"] = vchtypeStr.ToString();
                saveHas["costmode"] = spcostmode.ToString();
                saveHas["unit"] = spunit.ToString();
                saveHas["ordercode"] = sporderCode.ToString();
                saveHas["orderdlycode"] = sporderdlycode.ToString();
                saveHas["ordervchtype"] = spordervchtype.ToString();
                saveHas["goodsbatchid"] = spgoodsbatchid.ToString();
                saveHas["barcode"] = spbarcode.ToString();
                saveHas["invocetotal"] = spinvocetotal.ToString();
                saveHas["projectid"] = spprojectid.ToString();
                saveHas["usefulenddate"] = spusefulenddate.ToString();
                saveHas["retailprice"] = spretailprice.ToString();
                saveHas["handinputzero"] = sphandzerocost.ToString();
                saveHas["pstatus"] = sppstatus.ToString();
                saveHas["vipcardid"] = spvipcardid.ToString();
                saveHas["promovchcode"] = sppromovchcode.ToString();
                saveHas["pdummycode"] = sppdummycode.ToString();
                saveHas["promotype"] = sppromotype.ToString();
                saveHas["feetotal"] = spfeetotal.ToString();
                saveHas["stufftotal"] = spstufftotal.ToString();
                saveHas["mentotal"] = spmentotal.ToString();
                saveHas["produretotal"] = sppreduretotal.ToString();
                saveHas["inprice"] = spinprice.ToString();
                saveHas["intotal"] = spintotal.ToString();
                saveHas["sideqty"] = spsideqty.ToString();
                saveHas["pgmancode"] = sppgmancode.ToString();
                saveHas["snmancode"] = spsnmancode.ToString();
                saveHas["pgholqty"] = sppgholqty.ToString();
                saveHas["pgholinqty"] = sppgholinqty.ToString();
                saveHas["dlyorder"] = spdlyorder.ToString();

                saveHas["orderuniqueid"] = sporderuniqueid.ToString();
                saveHas["rationqty"] = rationqty.ToString();
                saveHas["menid"] = menid.ToString();
                saveHas["istypeid"] = istypeid.ToString();
                saveHas["tmpdlyorder"] = tmpdlyorder.ToString();
                saveHas["typestate"] = typestate.ToString();
                saveHas["yearperiod"] = yearperiod.ToString();
                saveHas["invocetotal"] = invocetotal.ToString();
                saveHas["upnumber"] = upnumber.ToString();
                saveHas["dlyorder"] = dlyorder.ToString();
                saveHas["kwmancode"] = kwmancode.ToString();
                saveHas["acceptqty"] = acceptqty.ToString();
                saveHas["acceppgholqty"] = acceptpgholqty.ToString();
                saveHas["accepgholinqty"] = accepgholinqty.ToString();
                saveHas["acceptsideqty"] = acceptsideqty.ToString();
                saveHas["assacceptqty"] = assacceptqty.ToString();
                saveHas["uniqueid"] = uniqueid.ToString();
                saveHas["sltypeid"] = sltypeid.ToString();
                saveHas["sltypeid2"] = sltypeid2.ToString();
                saveHas["prodprice"] = prodprice.ToString();
                saveHas["othertotal"] = othertotal.ToString();
                saveHas["backqty"] = backqty.ToString();
                saveHas["olddlyorder"] = olddlyorder.ToString();
                saveHas["forceover"] = forceover.ToString();

                // A new DbHelper is opened for every batch, so each batch is a separate procedure
                // call; nothing in this method undoes an earlier batch when a later one returns a
                // negative code.
                using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
                {
                    helper.AddParameter("@szRowId", saveHas.GetValue<string>("rowid"));
                    // @vchcode gets vlchcode, which is billdata's oldvchcode in the billOpenState
                    // 4 else branch and its vchcode in all other cases.
                    helper.AddParameter("@vchcode", saveHas.GetValue<string>("vchcode"));
                    
                    helper.AddParameter("@ColRowNo", saveHas.GetValue<string>("colrowno"));

                    // Each column parameter gets the joined string for this batch, so all of them
                    // must carry the same number of segments for the rows to line up.
                    helper.AddParameter("@atypeid", saveHas.GetValue<string>("atypeid"));
                    helper.AddParameter("@btypeid", saveHas.GetValue<string>("btypeid"));
                    helper.AddParameter("@etypeid", saveHas.GetValue<string>("etypeid"));
                    helper.AddParameter("@ktypeid", saveHas.GetValue<string>("ktypeid"));
                    helper.AddParameter("@ktypeid2", saveHas.GetValue<string>("ktypeid2"));
                    helper.AddParameter("@kwtypeid", saveHas.GetValue<string>("kwtypeid"));
                    helper.AddParameter("@PtypeId", saveHas.GetValue<string>("ptypeid"));
                    helper.AddParameter("@Qty", saveHas.GetValue<string>("qty"));
                    helper.AddParameter("@discount", saveHas.GetValue<string>("discount"));
                    helper.AddParameter("@DiscountPrice", saveHas.GetValue<string>("discountprice"));
                    helper.AddParameter("@CostTotal", saveHas.GetValue<string>("costtotal"));
                    helper.AddParameter("@CostPrice", saveHas.GetValue<string>("costprice"));
                    helper.AddParameter("@Blockno", saveHas.GetValue<string>("blockno"));
                    helper.AddParameter("@GoodsorderID", saveHas.GetValue<string>("goodsorderid"));
                    helper.AddParameter("@Price", saveHas.GetValue<string>("price"));
                    helper.AddParameter("@total", saveHas.GetValue<string>("total"));
                    helper.AddParameter("@Prodate", saveHas.GetValue<string>("prodate"));
                    helper.AddParameter("@UsefulEndDate", saveHas.GetValue<string>("usefulenddate"));
                    helper.AddParameter("@TaxTotal", saveHas.GetValue<string>("taxtotal"));
                    helper.AddParameter("@Comment", saveHas.GetValue<string>("comment"));
                    helper.AddParameter("@date", saveHas.GetValue<string>("date"));
                    helper.AddParameter("@usedtype", saveHas.GetValue<string>("usedtype"));
                    helper.AddParameter("@period", saveHas.GetValue<string>("period"));
                    helper.AddParameter("@TaxPrice", saveHas.GetValue<string>("taxprice"));
                    helper.AddParameter("@Tax_total", saveHas.GetValue<string>("tax_total"));
                    helper.AddParameter("@tax", saveHas.GetValue<string>("tax"));
                    helper.AddParameter("@discounttotal", saveHas.GetValue<string>("discounttotal"));
                    helper.AddParameter("@dAssQty", saveHas.GetValue<string>("assqty"));
                    helper.AddParameter("@dAssPrice", saveHas.GetValue<string>("assprice"));
                    helper.AddParameter("@dAssDiscountPrice", saveHas.GetValue<string>("assdiscountprice"));
                    helper.AddParameter("@dAssTaxPrice", saveHas.GetValue<string>("asstaxprice"));
                    helper.AddParameter("@dUnitRate", saveHas.GetValue<string>("unitrate"));
                    helper.AddParameter("@vchtype", saveHas.GetValue<string>("vchtype"));
                    helper.AddParameter("@nCostMode", saveHas.GetValue<string>("costmode"));
                    helper.AddParameter("@unit", saveHas.GetValue<string>("unit"));
                    helper.AddParameter("@nOrderCode", saveHas.GetValue<string>("ordercode"));
                    helper.AddParameter("@nOrderDlyCode", saveHas.GetValue<string>("orderdlycode"));
                    helper.AddParameter("@nOrderVchtype", saveHas.GetValue<string>("ordervchtype"));
                    helper.AddParameter("@dInvoceTotal", saveHas.GetValue<string>("invocetotal"));
                    helper.AddParameter("@szProjectid", saveHas.GetValue<string>("projectid"));
                    helper.AddParameter("@RetailPrice", saveHas.GetValue<string>("retailprice"));
                    helper.AddParameter("@nHandInputZero", saveHas.GetValue<string>("handinputzero"));
                    helper.AddParameter("@nPstatus", saveHas.GetValue<string>("pstatus"));
                    helper.AddParameter("@nVipCardID", saveHas.GetValue<string>("vipcardid"));
                    helper.AddParameter("@nPromoVchCode", saveHas.GetValue<string>("promovchcode"));
                    helper.AddParameter("@dFeeTotal", saveHas.GetValue<string>("feetotal"));
                    helper.AddParameter("@dInPrice", saveHas.GetValue<string>("inprice"));
                    helper.AddParameter("@dstuffTotal", saveHas.GetValue<string>("stufftotal"));
                    helper.AddParameter("@dMenTotal", saveHas.GetValue<string>("mentotal"));
                    helper.AddParameter("@dProdureTotal", saveHas.GetValue<string>("produretotal"));
                    helper.AddParameter("@dInTotal", saveHas.GetValue<string>("intotal"));
                    helper.AddParameter("@SideQty", saveHas.GetValue<string>("sideqty"));
                    helper.AddParameter("@pgManCode", saveHas.GetValue<string>("pgmancode"));
                    helper.AddParameter("@SnManCode", saveHas.GetValue<string>("snmancode"));
                    helper.AddParameter("@KwManCode", saveHas.GetValue<string>("kwmancode"));
                    helper.AddParameter("@pgholqty", saveHas.GetValue<string>("pgholqty"));
                    helper.AddParameter("@dpgholInqty", saveHas.GetValue<string>("pgholinqty"));
                    helper.AddParameter("@ndlyorder", saveHas.GetValue<string>("dlyorder"));
                    helper.AddParameter("@OrderuniqueID", saveHas.GetValue<string>("orderuniqueid"));
                    helper.AddParameter("@GoodsBatchID", saveHas.GetValue<string>("goodsbatchid"));
                    helper.AddParameter("@upNumber", saveHas.GetValue<string>("upnumber"));
                    // @szUbarcode reads the "barcode" key, which spbarcode filled from each row's
                    // "ubarcode".
                    helper.AddParameter("@szUbarcode", saveHas.GetValue<string>("barcode"));
                    helper.AddParameter("@AcceptQty", saveHas.GetValue<string>("acceptqty"));
                    helper.AddParameter("@AcceptPgHolQty", saveHas.GetValue<string>("acceppgholqty"));
                    helper.AddParameter("@AcceptPhHolInQty", saveHas.GetValue<string>("accepgholinqty"));
                    helper.AddParameter("@AcceptSideQty", saveHas.GetValue<string>("acceptsideqty"));
                    helper.AddParameter("@uniqueID", saveHas.GetValue<string>("uniqueid"));
                    helper.AddParameter("@AssAcceptQty", saveHas.GetValue<string>("assacceptqty"));
                    helper.AddParameter("@sltypeid", saveHas.GetValue<string>("sltypeid"));
                    helper.AddParameter("@sltypeid2", saveHas.GetValue<string>("sltypeid2"));
                    helper.AddParameter("@prodPrice", saveHas.GetValue<string>("prodprice"));
                    helper.AddParameter("@otherTotal", saveHas.GetValue<string>("othertotal"));
                    helper.AddParameter("@backqty", saveHas.GetValue<string>("backqty"));
                    // The procedure's output parameters replace Retvalue, and its return code is
                    // added under "retrunValue". Callers read that misspelled key of the last
                    // batch.
                    int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_InsertBakdly", out Retvalue);

                    Retvalue["retrunValue"] = retValue;

                    // A refused batch, or the last one, ends the save with its outputs. Otherwise
                    // the next batch starts empty after the rows saved so far.
                    if (retValue < 0 || addnumber + spLastCount * maxnumber >= details.Count)
                    {
                        return Retvalue;
                    }
                    // The rows already saved now total spLastCount * maxnumber. With 120 rows and
                    // maxnumber 50, the third batch stops at addnumber 20 because 20 + 2 * 50
                    // reaches 120.
                    spLastCount++;
                    addnumber = 0;
                    handzerocost = string.Empty;
                    inputcostprice = string.Empty;
                    // Every builder must be cleared here; one left out would carry its rows into
                    // the next batch and shift that column against the others.
                    foreach (StringBuilder column in new[] { sprowid, spcolrowno, spatypeid, spbtypeid, spetypeid,
                        spktypeid, spktype2id, spkwtypeid, spptypeid, spunit, sptaxprice, sptaxtotal, spprice,
                        sptotal, spcomment, spdate, spusedtype, spperiod, sptax_total, sptax, spdiscounttotal,
                        spassqty, spassprice, spassdiscountprice, spasstaxprice, spunitrates, spcostmode, spqty,
                        sporderCode, sporderdlycode, spordervchtype, spgoodsbatchid, spbarcode, spinvocetotal,
                        spprojectid, spusefulenddate, spjhdate, spretailprice, sphandzerocost, spdiscountprice,
                        spdiscount, spcosttotal, spcostprice, spgoodsorderid, spblockno, sppstatus, spvipcardid,
                        sppromovchcode, sppdummycode, spprodate, sppromotype, spfeetotal, spstufftotal, spmentotal,
                        sppreduretotal, spinprice, spintotal, spsideqty, sppgmancode, spsnmancode, sppgholqty,
                        sppgholinqty, spdlyorder, sporderuniqueid, rationqty, menid, istypeid, tmpdlyorder,
                        typestate, yearperiod, invocetotal, upnumber, dlyorder, kwmancode, acceptqty, acceptpgholqty,
                        accepgholinqty, acceptsideqty, uniqueid, assacceptqty, sltypeid, sltypeid2, prodprice,
                        othertotal, backqty, olddlyorder, forceover })
                    {
                        column.Clear();
                    }
                }
                                
                #endregion                          
            }
            // This is reached when details is empty, since otherwise the last row triggers the
            // send and return above.
            return Retvalue;
        }

        /// <summary>
        /// 转批发后清除零售草稿
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="oldvchcode"></param>
        public void AfterSettleDeleteDraft(string dbName, int oldvchcode)
        {
            // Runs z_deletedlyndx for oldvchcode, and the DataTable from ExecuteProcedure is
            // discarded, so the caller learns nothing about the outcome unless the call throws.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@vchcode", oldvchcode);
                // The method returns nothing, so a failed deletion shows up only as an exception
                // from the helper.
                helper.ExecuteProcedure("z_deletedlyndx");

            }
        }

        /// <summary>
        /// 获取单据单次保存最大条数
        /// </summary>
        /// <param name="details">单据分录表</param>
        /// <returns></returns>
        public static int GetSaveMaxRow(IList details)
        {
            // 200 is what comes back when a row lacks ptypeid or the index passes 200, and it
            // skips the final caps below. A list whose rows have no ptypeid therefore goes out in
            // one batch of up to 200.
            int maxnumber = 200;
            int addnumber = 0;
            string strSqlLength = string.Empty;
            for (; addnumber < details.Count; addnumber++)
            {
                // Elements must be HashObject instances, the concrete type, since the cast here is
                // to HashObject rather than IHashObject.
                HashObject hv = details[addnumber] as HashObject;
                // The first row without ptypeid ends the scan at once, even if earlier rows had
                // one.
                if (!hv.ContainsKey("ptypeid"))
                {
                    return maxnumber;
                }

                // The index passes 200 only at the 202nd row, and with the caps below any count
                // that large would end as 50 anyway.
                if (addnumber > maxnumber)
                {
                    return maxnumber;
                }
                // The comma-joined ptypeid string estimates how long a batch's id column would be;
                // each row adds its id length plus one.
                strSqlLength = strSqlLength + "," + hv.GetValue<string>("ptypeid"); 

                // The row that pushes the length past 7000 is not counted, because break skips the
                // increment. With 199-character ids each row adds 200, row index 34 reaches
                // exactly 7000, index 35 passes it, and 35 is returned.
                if (strSqlLength.Length > 7000)
                {
                    break;
                } 
            }
            //单据分录较多时手机保存会闪退，单次保存最多50条
            if (addnumber > 150)
                addnumber = 150;
            // The three caps run in turn, so any count above 50 ends as 50: 120 becomes 100 and
            // then 50, while 30 passes through unchanged.
            if (addnumber > 100)
                addnumber = 100;
            if (addnumber > 50)
                addnumber = 50;
            // An empty list returns 0, and SaveBakdly's loop then never runs.
            return addnumber;
        }
        
        public string GetSNFormat(string dbName, int vchtype)
        {
            // vchtype is an int, so formatting it into the text yields a plain number in the WHERE
            // clause.
            string sqlstr = string.Format("Select snformat from Vchtype where VchType= {0}", vchtype);

            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                DataRow dr = helper.ExecuteFirstRowSQL(sqlstr);
                // No row gives an empty string, and a NULL snformat also gives an empty string
                // through DBNull's ToString.
                if (dr == null)
                {
                    return string.Empty;
                }
                else
                {
                    return dr["snformat"].ToString();
                }
            }
        }

        public IHashObject GetVchNumberByRetailPendAccount(string dbName, IHashObject objparam)
        {
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // Values are passed as raw objects from objparam, except nVchtype, which is read
                // as an int.
                helper.AddParameter("@nWork", objparam["nWork"]);
                // @nVchcode is fixed at 0 here, while GetVchNumber takes it from objparam.
                helper.AddParameter("@nVchcode", 0);
                helper.AddParameter("@nVchcodeNew", objparam["nVchcodeNew"]);
                helper.AddParameter("@nVchtype", objparam.GetValue<int>("nVchtype"));
                helper.AddParameter("@szDate", objparam["szDate"]);
                helper.AddParameter("@szNumberin", objparam["szNumberin"]);
                // The number comes back through the @szNumber output, seeded with an empty string,
                // and @szComputer and @szBtypeid are sent empty.
                helper.AddOutputParameter("@szNumber", "");
                helper.AddParameter("@szComputer", "");
                helper.AddParameter("@szBtypeid", "");

                IHashObject retMap = new HashObject();
                // Calls the same p_hh_GetVchNumber as GetVchNumber but stores the integer under
                // "ret" instead of "returnvalue".
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("p_hh_GetVchNumber", out retMap);
                retMap["ret"] = retValue;

                return retMap;
            }
        }

        public IHashObject GetVchNumber(string dbName, IHashObject objparam)
        {
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // Every value is read from objparam under lower-case keys, and "billnumber" feeds
                // @szNumberin while "number" seeds the @szNumber output.
                helper.AddParameter("@nWork", objparam.GetValue<int>("nwork"));
                helper.AddParameter("@nVchtype", objparam.GetValue<int>("vchtype"));
                helper.AddParameter("@nVchcode", objparam.GetValue<int>("vchcode"));
                helper.AddParameter("@nVchcodeNew", objparam.GetValue<string>("vchcodenew"));
                helper.AddParameter("@szDate", objparam.GetValue<string>("billdate"));
                helper.AddParameter("@szNumberin", objparam.GetValue<string>("billnumber"));
                // Seeding the output from "number" means the procedure starts with the caller's
                // current number rather than an empty string.
                helper.AddOutputParameter("@szNumber", objparam.GetValue<string>("number"));
                helper.AddParameter("@szComputer", objparam.GetValue<string>("computer"));
                helper.AddParameter("@szBtypeid", objparam.GetValue<string>("btypeid"));

                IHashObject retMap = new HashObject();
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("p_hh_GetVchNumber", out retMap);
                // The integer goes under "returnvalue", so callers switching between the two
                // number methods must change the key they read.
                retMap["returnvalue"] = retValue;

                return retMap;
            }
        }
        /// <summary>
        /// 更新暂存单编号
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="AVchcode"></param>
        /// <param name="number"></param>
        public void UpdateNdxNumber(string dbName, int AVchcode, string number)
        {
            // Sets the Number of the Dlyndx row with that vchcode, binding both values as
            // parameters.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                string strSql = "Update Dlyndx set Number = @number Where vchcode = @vchcode";
                helper.AddParameter("@number", number);
                helper.AddParameter("@vchcode", AVchcode);
                // The integer from ExecuteIntSQL is discarded, so the caller cannot tell whether
                // any row matched.
                helper.ExecuteIntSQL(strSql);
            }
        }
        public IHashObject CreateDraftDly(string dbname, IHashObject draftdlyPara)
        {
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbname)))
            {
                // @modiDly is fixed at 0, and @SzPtypeid, @szAtypeid and @RetMsg are sent as plain
                // empty inputs.
                helper.AddParameter("@modiDly", 0);
                helper.AddParameter("@nAdraft", draftdlyPara["nAdraft"]);
                helper.AddParameter("@oldVchcode", draftdlyPara["oldVchcode"]);
                helper.AddParameter("@newvchcode", draftdlyPara["newvchcode"]);
                helper.AddParameter("@szBTypeID", draftdlyPara["szBTypeID"]);
                helper.AddParameter("@szKTypeID", draftdlyPara["szKTypeID"]);
                helper.AddParameter("@szETypeID", draftdlyPara["szETypeID"]);
                helper.AddParameter("@SzPtypeid", "");
                helper.AddParameter("@szAtypeid", "");
                helper.AddParameter("@RetMsg", "");
                // The out argument replaces the local draftdlyPara reference with the helper's
                // map, so the returned map is not the caller's input object and the caller's map
                // does not get "ret".
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_createDraftDly", out draftdlyPara);

                // The integer is stored under "ret" in the map produced by the call.
                draftdlyPara["ret"] = retValue;
                return draftdlyPara;
            }
        }
        /// <summary>
        /// 普通业务单保存
        /// </summary>
        /// <param name="billData"></param>
        /// <returns></returns>
        public IHashObject SaveToDly(IHashObject billData)
        {
            // billData must hold "dbname"; a null value there throws before the helper opens.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(billData["dbname"].ToString())))
            {
                string sp = "ǒǜ";
                // atypeList must be a List<object>; each element is read through dynamic access
                // below, so it needs a szatypeid member that itself has a Value.
                List<object> atypeList = (List<object>)billData["atypeList"];
                // These assignments write into the caller's billData, so after the call the caller
                // sees them replaced with the fixed values set here.
                billData["szBtypeid"] = "";
                // etypeid, total and usedtype are constants, so every generated row gets the same
                // employee, a total of 1 and a usedtype of 1.
                billData["szEtypeid"] = "00001";
                billData["szKtypeid"] = "";
                billData["szDeptID"] = "";
                billData["dTotal"] = 1;
                billData["szComment"] = "";
                billData["AUsedType"] = 1;


                // Every key starts null; the first concatenation treats null as empty, so each
                // column begins with the separator just like the columns built with StringBuilder.
                HashObject saveHash = new HashObject();
                saveHash["szRowId"] = null;
                saveHash["ColRowNo"] = null;
                saveHash["atypeid"] = null;
                saveHash["btypeid"] = null;
                saveHash["etypeid"] = null;
                saveHash["ktypeid"] = null;
                saveHash["kwtypeid"] = null;
                saveHash["szProjectid"] = null;
                saveHash["Date"] = null;
                saveHash["total"] = null;
                saveHash["ktypeid2"] = null;
                saveHash["PtypeId"] = null;
                saveHash["Qty"] = null;
                saveHash["discount"] = null;
                saveHash["DiscountPrice"] = null;
                saveHash["CostTotal"] = null;
                saveHash["CostPrice"] = null;
                saveHash["Blockno"] = null;
                saveHash["goodsorderID"] = null;
                saveHash["Price"] = null;
                saveHash["Prodate"] = null;
                saveHash["TaxPrice"] = null;
                saveHash["TaxTotal"] = null;
                saveHash["Comment"] = null;
                saveHash["usedtype"] = null;
                saveHash["period"] = null;
                saveHash["Tax_total"] = null;
                saveHash["tax"] = null;
                saveHash["discounttotal"] = null;
                saveHash["dAssQty"] = null;
                saveHash["dAssPrice"] = null;
                saveHash["dAssDiscountPrice"] = null;
                saveHash["dAssTaxPrice"] = null;
                saveHash["dUnitRate"] = null;
                saveHash["nCostMode"] = null;
                saveHash["unit"] = null;
                saveHash["nOrderCode"] = null;
                saveHash["nOrderDlyCode"] = null;
                saveHash["nOrderVchtype"] = null;
                saveHash["dInvoceTotal"] = null;
                saveHash["RetailPrice"] = null;
                saveHash["nHandInputZero"] = null;
                saveHash["nPstatus"] = null;
                saveHash["nVipCardID"] = null;
                saveHash["nPromoVchCode"] = null;
                saveHash["dFeeTotal"] = null;
                saveHash["dInPrice"] = null;
                saveHash["dInTotal"] = null;
                saveHash["SideQty"] = null;
                saveHash["pgholqty"] = null;
                saveHash["GoodsBatchID"] = null;

                // Builds one row per atypeList entry. With two entries, szRowId holds two
                // separator-prefixed ids, 1 and 2. With an empty list every value stays null and
                // null is passed for each column.
                for (int i = 0; i < atypeList.Count; i++)
                {
                    // Row ids number the rows from 1.
                    saveHash["szRowId"] = saveHash["szRowId"]?.ToString() + sp + (i + 1).ToString();
                    // ColRowNo gets only the separator, so each row's column number is an empty
                    // segment.
                    saveHash["ColRowNo"] = saveHash["ColRowNo"]?.ToString() + sp;
                    // += on an object-typed entry concatenates as a string, with null treated as
                    // empty, so it builds the same result as the ?.ToString() form used on other
                    // keys.
                    saveHash["atypeid"] += sp + ((dynamic)atypeList[i]).szatypeid.Value;
                    saveHash["btypeid"] += sp + billData["szBtypeid"]?.ToString();
                    saveHash["etypeid"] += sp + billData["szEtypeid"]?.ToString();
                    saveHash["ktypeid"] += sp + billData["szKtypeid"]?.ToString();
                    saveHash["kwtypeid"] += sp;
                    saveHash["szProjectid"] += sp + billData["szDeptID"]?.ToString();
                    saveHash["Date"] += sp + DateTime.Now.ToString("yyyy-MM-dd");
                    saveHash["total"] += sp + billData["dTotal"]?.ToString();
                    saveHash["ktypeid2"] += sp;
                    saveHash["PtypeId"] += sp;
                    // Quantities, prices and costs get 0 for every row, so each row carries only
                    // its account id and the fixed total.
                    saveHash["Qty"] = saveHash["Qty"]?.ToString() + sp + 0.ToString();
                    saveHash["discount"] = saveHash["discount"]?.ToString() + sp + 0.ToString();
                    saveHash["DiscountPrice"] = saveHash["DiscountPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["CostTotal"] = saveHash["CostTotal"]?.ToString() + sp + 0.ToString();
                    saveHash["CostPrice"] = saveHash["CostPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["Blockno"] = saveHash["Blockno"]?.ToString() + sp;
                    saveHash["goodsorderID"] = saveHash["goodsorderID"]?.ToString() + sp + 0.ToString();
                    saveHash["Price"] = saveHash["Price"]?.ToString() + sp + 0.ToString();
                    saveHash["Prodate"] = saveHash["Prodate"]?.ToString() + sp;
                    saveHash["TaxPrice"] = saveHash["TaxPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["TaxTotal"] = saveHash["TaxTotal"]?.ToString() + sp + 0.ToString();
                    saveHash["Comment"] = saveHash["Comment"]?.ToString() + sp + billData["szComment"]?.ToString();
                    saveHash["usedtype"] = saveHash["usedtype"]?.ToString() + sp + billData["AUsedType"]?.ToString();
                    saveHash["period"] = saveHash["period"]?.ToString() + sp + 0.ToString();
                    saveHash["Tax_total"] = saveHash["Tax_total"]?.ToString() + sp + 0.ToString();
                    saveHash["tax"] = saveHash["tax"]?.ToString() + sp + 0.ToString();
                    saveHash["discounttotal"] = saveHash["discounttotal"]?.ToString() + sp + 0.ToString();
                    saveHash["dAssQty"] = saveHash["dAssQty"]?.ToString() + sp + 0.ToString();
                    saveHash["dAssPrice"] = saveHash["dAssPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["dAssDiscountPrice"] = saveHash["dAssDiscountPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["dAssTaxPrice"] = saveHash["dAssTaxPrice"]?.ToString() + sp + 0.ToString();
                    // Unit rate is zero-filled here, whereas SaveToDlyA fills it with 1 for each
                    // row.
                    saveHash["dUnitRate"] = saveHash["dUnitRate"]?.ToString() + sp + 0.ToString();
                    saveHash["nCostMode"] = saveHash["nCostMode"]?.ToString() + sp + 0.ToString();
                    saveHash["unit"] = saveHash["unit"]?.ToString() + sp + 0.ToString();
                    saveHash["nOrderCode"] = saveHash["nOrderCode"]?.ToString() + sp + 0.ToString();
                    saveHash["nOrderDlyCode"] = saveHash["nOrderDlyCode"]?.ToString() + sp + 0.ToString();
                    saveHash["nOrderVchtype"] = saveHash["nOrderVchtype"]?.ToString() + sp + 0.ToString();
                    saveHash["dInvoceTotal"] = saveHash["dInvoceTotal"]?.ToString() + sp + 0.ToString();
                    saveHash["RetailPrice"] = saveHash["RetailPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["nHandInputZero"] = saveHash["nHandInputZero"]?.ToString() + sp + 0.ToString();
                    saveHash["nPstatus"] = saveHash["nPstatus"]?.ToString() + sp + 0.ToString();
                    saveHash["nVipCardID"] = saveHash["nVipCardID"]?.ToString() + sp + 0.ToString();
                    saveHash["nPromoVchCode"] = saveHash["nPromoVchCode"]?.ToString() + sp + 0.ToString();
                    saveHash["dFeeTotal"] = saveHash["dFeeTotal"]?.ToString() + sp + 0.ToString();
                    saveHash["dInPrice"] = saveHash["dInPrice"]?.ToString() + sp + 0.ToString();
                    saveHash["dInTotal"] = saveHash["dInTotal"]?.ToString() + sp + 0.ToString();
                    saveHash["SideQty"] = saveHash["SideQty"]?.ToString() + sp + 0.ToString();
                    saveHash["pgholqty"] = saveHash["pgholqty"]?.ToString() + sp + 0.ToString();
                    saveHash["GoodsBatchID"] = saveHash["GoodsBatchID"]?.ToString() + sp;
                }


                // vchtype is bound straight from billData as a raw object, not from the per-row
                // columns.
                helper.AddParameter("@vchtype", billData["vchtype"]);
                helper.AddParameter("@atypeid", saveHash["atypeid"]);
                helper.AddParameter("@btypeid", saveHash["btypeid"]);
                helper.AddParameter("@etypeid", saveHash["etypeid"]);
                helper.AddParameter("@ktypeid", saveHash["ktypeid"]);
                helper.AddParameter("@kwtypeid", saveHash["kwtypeid"]);
                helper.AddParameter("@szProjectid", saveHash["szProjectid"]);
                helper.AddParameter("@Date", saveHash["Date"]);
                helper.AddParameter("@total", saveHash["total"]);
                helper.AddParameter("@ktypeid2", saveHash["ktypeid2"]);
                helper.AddParameter("@PtypeId", saveHash["PtypeId"]);
                helper.AddParameter("@Qty", saveHash["Qty"]);
                helper.AddParameter("@discount", saveHash["discount"]);
                helper.AddParameter("@DiscountPrice", saveHash["DiscountPrice"]);
                helper.AddParameter("@CostTotal", saveHash["CostTotal"]);
                helper.AddParameter("@CostPrice", saveHash["CostPrice"]);
                helper.AddParameter("@Blockno", saveHash["Blockno"]);
                helper.AddParameter("@goodsorderID", saveHash["goodsorderID"]);
                helper.AddParameter("@Price", saveHash["Price"]);
                helper.AddParameter("@Prodate", saveHash["Prodate"]);
                helper.AddParameter("@TaxPrice", saveHash["TaxPrice"]);
                helper.AddParameter("@TaxTotal", saveHash["TaxTotal"]);
                helper.AddParameter("@Comment", saveHash["Comment"]);
                helper.AddParameter("@usedtype", saveHash["usedtype"]);
                helper.AddParameter("@period", saveHash["period"]);
                helper.AddParameter("@Tax_total", saveHash["Tax_total"]);
                helper.AddParameter("@tax", saveHash["tax"]);
                helper.AddParameter("@discounttotal", saveHash["discounttotal"]);
                helper.AddParameter("@dAssQty", saveHash["dAssQty"]);
                helper.AddParameter("@dAssPrice", saveHash["dAssPrice"]);
                helper.AddParameter("@dAssDiscountPrice", saveHash["dAssDiscountPrice"]);
                helper.AddParameter("@dAssTaxPrice", saveHash["dAssTaxPrice"]);
                helper.AddParameter("@dUnitRate", saveHash["dUnitRate"]);
                helper.AddParameter("@nCostMode", saveHash["nCostMode"]);
                helper.AddParameter("@unit", saveHash["unit"]);
                helper.AddParameter("@nOrderCode", saveHash["nOrderCode"]);
                helper.AddParameter("@nOrderDlyCode", saveHash["nOrderDlyCode"]);
                helper.AddParameter("@nOrderVchtype", saveHash["nOrderVchtype"]);
                helper.AddParameter("@dInvoceTotal", saveHash["dInvoceTotal"]);
                helper.AddParameter("@RetailPrice", saveHash["RetailPrice"]);
                helper.AddParameter("@nHandInputZero", saveHash["nHandInputZero"]);
                helper.AddParameter("@nPstatus", saveHash["nPstatus"]);
                helper.AddParameter("@nVipCardID", saveHash["nVipCardID"]);
                helper.AddParameter("@nPromoVchCode", saveHash["nPromoVchCode"]);
                helper.AddParameter("@dFeeTotal", saveHash["dFeeTotal"]);
                helper.AddParameter("@dInPrice", saveHash["dInPrice"]);
                helper.AddParameter("@dInTotal", saveHash["dInTotal"]);
                helper.AddParameter("@SideQty", saveHash["SideQty"]);
                helper.AddParameter("@pgholqty", saveHash["pgholqty"]);
                helper.AddParameter("@GoodsBatchID", saveHash["GoodsBatchID"]);
                helper.AddParameter("@szRowId", saveHash["szRowId"]);
                // The bill code comes from billData's "retVchcode".
                helper.AddParameter("@vchcode", billData["retVchcode"]);
                helper.AddParameter("@ColRowNo", saveHash["ColRowNo"]);

                IHashObject retMap = new HashObject();
                // Calls the same Z_InsertBakdly as SaveBakdly, in one call for all rows without
                // batching.
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_InsertBakdly", out retMap);

                // The integer is stored under "retuenvalue", a spelling used by no other method
                // here.
                retMap["retuenvalue"] = retValue;

                return retMap;
            }
        }

        public IHashObject CreateDly(string dbName, int vchcode, int oldVchcode, int hightauditstatus)
        {
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                // vchcode feeds @nVchcode and oldVchcode feeds @noldVchcode, as in the longer
                // overload.
                helper.AddParameter("@nVchcode", vchcode);
                helper.AddParameter("@noldVchcode", oldVchcode);
                // The six values are declared as output-only here, unlike the input-output
                // parameters of the longer overload.
                helper.AddOutputParameter("@szPtypeido", "");
                helper.AddOutputParameter("@szBtypeido", "");
                helper.AddOutputParameter("@szAtypeido", "");
                helper.AddOutputParameter("@szKtypeido", "");
                helper.AddOutputParameter("@szKWTypeIDo", "");
                helper.AddOutputParameter("@nUnito", 0);
                // @nSwitch is 0 here against 12 in the longer overload, and no @szSlTypeIDo is
                // bound.
                helper.AddParameter("@nSwitch", 0);
                helper.AddParameter("@nHightAuditStatus", hightauditstatus);
                IHashObject retMap = new HashObject();
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("Z_CreateDly", out retMap);

                retMap["retrunValue"] = retValue;

                return retMap;
            }
        }
        /// <summary>
        /// 积分处理
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public IHashObject SaveIntegral(string dbName, IHashObject param)
        {
            
            // Binds one points transaction to P_HH_DealIntegralPtype; vchtype and vchcode are read
            // as ints and dealintegral as a decimal.
            using (DbHelper helper = new DbHelper(GraspDBHelper.GetDBConnStr(dbName)))
            {
                helper.AddParameter("@OperatorID", param.GetValue<string>("operatorid"));
                helper.AddParameter("@DealGUID", param.GetValue<string>("dealguid"));
                helper.AddParameter("@DealMode", param.GetValue<string>("dealmode"));
                helper.AddParameter("@FromID", param.GetValue<string>("fromid"));
                helper.AddParameter("@CardID", param.GetValue<string>("cardid"));
                helper.AddParameter("@Vchtype", param.GetValue<int>("vchtype"));
                helper.AddParameter("@Vchcode", param.GetValue<int>("vchcode"));
                helper.AddParameter("@DealIntegral", param.GetValue<decimal>("dealintegral"));
                helper.AddParameter("@InputNO", param.GetValue<string>("inputno"));
                helper.AddParameter("@AtypeID", param.GetValue<string>("atypeid"));
                helper.AddParameter("@DealDate", param.GetValue<string>("dealdate"));
                helper.AddParameter("@DealWhat", param.GetValue<string>("dealwhat"));
                helper.AddParameter("@Comment", param.GetValue<string>("comment"));
                helper.AddParameter("@summary", param.GetValue<string>("summary"));
                // @Msg is input-output, seeded from the caller's "msg", so the procedure's message
                // returns in the map.
                helper.AddInputOutputParameter("@Msg", param.GetValue<string>("msg"));

                IHashObject retMap = new HashObject();
                int retValue = helper.ExecuteOutputParameterProcedureAndReturnValue("P_HH_DealIntegralPtype",out retMap);

                // The integer is stored under "retrunValue" alongside the outputs.
                retMap["retrunValue"] = retValue;

                return retMap;
            }
        }

        public int ClearDlyRetailData(string dbName, int tradeVersion, int saveoption, int retailVchcode, int bakVchcode)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Counterpart of ClearDlyBakData for retail data: it binds saveoption plus the
                // retail and backup codes and runs p_hh_DeleteMutuRetailDly.
                helper.AddParameter("@PRODUCT_TRADE", tradeVersion);
                helper.AddParameter("@SaveOption", saveoption);
                helper.AddParameter("@RetailVCHCODE", retailVchcode);
                helper.AddParameter("@BakVCHCODE", bakVchcode);
                // The integer is returned unchecked, as with the other clearing call.
                return helper.ExecuteReturnValueProcedure("p_hh_DeleteMutuRetailDly");
            }
        }

        public DataTable GetHangData(string dbName, int draft, int worknum, string btypeid, string ktypeid)
        {
            // Rows must match the sets from fn_getbtypetypeid and fn_getktypetypeid on btypeid and
            // ktypeid. The inner joins to BTYPE, EMPLOYEE E2 and STOCK drop any row lacking a
            // match there. LEOWORK and E1 are left joins, so opername and posname can be null.
            string sql = @" SELECT vchtype, vchcode, number, date, E1.efullname AS opername, W.POS AS posname, B.BFULLNAME AS btypename, "
                + "      K.KFULLNAME AS ktypename, E2.EFULLNAME AS etypename, total "
               + "   FROM dbo.fn_getbtypetypeid(@btypeid) tbright,dbo.fn_getktypetypeid(@ktypeid) tkright, "
               + "  DLYNDXRETAIL D "
               + "  LEFT JOIN LEOWORK W ON D.WORKNUM = W.ID LEFT JOIN EMPLOYEE E1 ON W.OPERID = E1.ETYPEID, "
               + " BTYPE B, EMPLOYEE E2, STOCK K "
               + " WHERE tbright.btypeid = d.btypeid and tkright.ktypeid = d.ktypeid and  "
               + "  D.DRAFT = @draft AND D.WORKNUM = @worknum AND D.BTYPEID = B.BTYPEID AND D.KTYPEID = K.KTYPEID AND D.ETYPEID = E2.ETYPEID";

            // draft and worknum are ints here, while HaveHangUpBill binds worknum as a string.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@draft", draft);
                helper.AddParameter("@worknum", worknum);
                helper.AddParameter("@btypeid", btypeid);
                helper.AddParameter("@ktypeid", ktypeid);
                return helper.ExecuteDataTable(sql);
            }
           
        }

        /// <summary>
        /// 获取反审核明细数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="mode"></param>
        /// <param name="vchcode"></param>
        /// <param name="ktypeid"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public DataTable GetSubData(string dbName, int mode, int vchcode, string ktypeid, string date)
        {
           
            // Binds mode, code, store id and date to p_hh_GetLoadSubData; the date is passed as
            // the caller's string.
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@cmode", mode);
                helper.AddParameter("@Avchcode", vchcode);
                helper.AddParameter("@Aktypeid", ktypeid);
                helper.AddParameter("@Adate", date);
                return helper.ExecuteProcedure("p_hh_GetLoadSubData");
            }
        }

        /// <summary>
        /// 获取零售单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="number"></param>
        /// <param name="mode"></param>
        /// <param name="operatorid"></param>
        /// <param name="menid"></param>
        /// <returns></returns>
        public DataTable GetRetailVch(string dbName, string number, int mode, string operatorid, int menid)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // This overload fetches by number and mode, with operatorid and menid bound as
                // well.
                helper.AddParameter("@sznumber", number);
                helper.AddParameter("@szMode", mode);
                helper.AddParameter("@szoperid", operatorid);
                helper.AddParameter("@menid", menid);
                return helper.ExecuteProcedure("p_hh_getretailvch");
            }
        }

        /// <summary>
        /// 单据查询
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public DataTable GetRetailVch(string dbName, IHashObject param)
        {

            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                // Values are taken as raw objects. The key names differ from the parameters:
                // "etype2id" feeds @inputid, "bdate" feeds @stardate and "edate" feeds @enddate.
                helper.AddParameter("@btypeid", param["btypeid"]);
                helper.AddParameter("@ktypeid", param["ktypeid"]);
                helper.AddParameter("@etypeid", param["etypeid"]);
                // topmode is passed as given, and p_hh_Retail applies it.
                helper.AddParameter("@inputid", param["etype2id"]);
                helper.AddParameter("@stardate", param["bdate"]);
                helper.AddParameter("@enddate", param["edate"]);
                helper.AddParameter("@OPERATORID", param["operatorid"]);
                helper.AddParameter("@Topmode", param["topmode"]);

                return helper.ExecuteProcedure("p_hh_Retail");
            }

        }

        /// <summary>
        /// 获取核算类型数量
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public int GetAtypeCount(string userId, string dbName)
        {
            // Counts atype rows that also appear in fn_Atype for the operator, whose atypeid
            // starts with the literal prefix in the LIKE, and that have asonnum = 0 and deleted =
            // 0.
            string strSql = string.Format("select COUNT(*) as cnt " +
                            " from  atype a,dbo.fn_Atype('N',@OperatorID,-1) fa " +
                            " where a.atypeid = fa.atypeid and a.atypeid like '0000100004%' and a.asonnum = 0 and a.deleted = 0");
            
            // The helper comes from GraspDBHelper.GetDbHelper, not from a constructor as in the
            // other methods.
            using (DbHelper helper = GraspDBHelper.GetDbHelper(dbName))
            {
                helper.AddParameter("OperatorID", userId);
                DataRow dr = helper.ExecuteFirstRowSQL(strSql);

                var num = 0;
                // A count that does not parse leaves num at 0, so the method returns 0 rather than
                // throwing.
                int.TryParse(dr["cnt"].ToString(), out num);

                return num;
            }
        }

        /// <summary>
        /// Binds code, operator id and deposit flag to p_hh_getretailvchdly and returns its table.
        /// </summary>
        public DataTable GetRetailVchDly(string dbName, int vchcode, string operatorid, int isDeposit)
        {
            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@nvchcode", vchcode);
                helper.AddParameter("@szoperid", operatorid);
                helper.AddParameter("@IsDeposit", isDeposit);
                return helper.ExecuteProcedure("p_hh_getretailvchdly");
            }
        }

        public decimal GetBillXjTotal(string dbName, int vchcode)
        {
            // ISNULL around SUM makes the query return 0 when no DlyRetail row matches, so a bill
            // with no rows for that atypeid yields 0, not NULL.
            string sql = "SELECT ISNULL(SUM(total),0) xjtotal FROM DlyRetail WHERE Vchcode = @vchcode AND atypeid='000040000300007'";

            using (GraspDBHelper helper = new GraspDBHelper(dbName))
            {
                helper.AddParameter("@vchcode", vchcode);
                DataRow dr = helper.ExecuteFirstRowSQL(sql);

                // A missing row also returns 0, so callers get 0 in both the no-row and no-match
                // cases.
                if (dr == null)
                {
                    return 0;
                }

                // Convert.ToDecimal turns the summed column into a decimal; ISNULL keeps it from
                // being NULL.
                return Convert.ToDecimal(dr["xjtotal"]); 
                
            }

        }
    }
}
