/*
 * Writes point-of-sale records, each held as an IHashObject of lowercase keys, into the database
 * named by dbName by calling one stored procedure per record kind. Every Tran method opens its own
 * GraspDBHelper inside a using block and passes the caller's deal type and deal GUID first. It
 * then reads each field from the hash with a typed GetValue and binds it to a named procedure
 * parameter, returning the procedure's integer return value. DealTmpDlyNdxRetail takes only that
 * same deal type and GUID pair, runs a procedure with two output parameters, and hands back the
 * outputs together with the return value in a single hash object. The class keeps no state between
 * calls, so the methods share nothing except the arguments the caller gives them.
 */
using Carpa.Web.Script;
using DAL.Utils;
using System.Data;
using Microsoft.SqlServer.Management.Smo;

namespace DAL.Manage {
	/// <summary>
	/// Holds no fields, so one instance can serve any number of calls, and each call opens and
	/// disposes its own database helper.
	/// </summary>
	public class TranDataDAL {

        /// <summary>
        /// Copies one leoWork record into p_hh_PosTranLEOWORK and returns that procedure's return
        /// value unchanged. The method does no checking of its own, so how a missing key or a wrong
        /// value type is handled is left to GetValue and the procedure.
        /// </summary>
        public int TranLeoWork(string dbName, string dealtype, string dealGuid, IHashObject leoWork) {
            // The using block disposes the helper when the method returns, and also when the
            // procedure call throws, so no connection outlives the call.
            using (DAL.Utils.GraspDBHelper db = new Utils.GraspDBHelper(dbName)) {
                // These two values come from the method arguments, not from the hash. Every Tran
                // method passes them in this same leading position.
                db.AddParameter("@DealType", dealtype);
                db.AddParameter("@DealGUID", dealGuid);
                db.AddParameter("@OPERID", leoWork.GetValue<string>("operid"));
                db.AddParameter("@ID", leoWork.GetValue<int>("id"));
                db.AddParameter("@MEN", leoWork.GetValue<string>("men"));
                db.AddParameter("@POS", leoWork.GetValue<string>("pos"));
                db.AddParameter("@ONWORK", leoWork.GetValue<string>("onwork"));
                db.AddParameter("@OFFWORK", leoWork.GetValue<string>("offwork"));
                db.AddParameter("@YearPeriod", leoWork.GetValue<int>("yearperiod"));
                db.AddParameter("@isPos", leoWork.GetValue<int>("ispos"));
                db.AddParameter("@MenID", leoWork.GetValue<int>("menid"));
                db.AddParameter("@uniqueID", leoWork.GetValue<string>("uniqueid"));
                // PettyCash is read as decimal, so the hash value must convert to decimal rather
                // than int or string.
                db.AddParameter("@PettyCash", leoWork.GetValue<decimal>("pettycash"));
                return db.ExecuteReturnValueProcedure("p_hh_PosTranLEOWORK");
            }
        }

        /// <summary>
        /// Passes one dlyNdxRetail record to p_hh_PosTranDlyNdxRetail and returns its return value.
        /// Apart from PrintNo, every parameter comes from a hash key spelled as the lowercase form
        /// of the parameter name.
        /// </summary>
        public int TranDlyNdxRetail(string dbName, string dealtype, string dealGuid, IHashObject dlyNdxRetail) {
            using (DAL.Utils.GraspDBHelper db = new Utils.GraspDBHelper(dbName)) {
                db.AddParameter("@DealType", dealtype);
                db.AddParameter("@DealGUID", dealGuid);
                db.AddParameter("@Vchcode", dlyNdxRetail.GetValue<int>("vchcode"));
                // Date-like fields such as date, gatheringdate and savedate are read as strings
                // and passed on as they are. Any parsing or format rule is left to the procedure.
                db.AddParameter("@Date", dlyNdxRetail.GetValue<string>("date"));
                db.AddParameter("@Number", dlyNdxRetail.GetValue<string>("number"));
                db.AddParameter("@VchType", dlyNdxRetail.GetValue<int>("vchtype"));
                db.AddParameter("@summary", dlyNdxRetail.GetValue<string>("summary"));
                db.AddParameter("@Comment", dlyNdxRetail.GetValue<string>("comment"));
                db.AddParameter("@btypeid", dlyNdxRetail.GetValue<string>("btypeid"));
                db.AddParameter("@etypeid", dlyNdxRetail.GetValue<string>("etypeid"));
                db.AddParameter("@ktypeid", dlyNdxRetail.GetValue<string>("ktypeid"));
                db.AddParameter("@ktypeid2", dlyNdxRetail.GetValue<string>("ktypeid2"));
                db.AddParameter("@ifcheck", dlyNdxRetail.GetValue<string>("ifcheck"));
                db.AddParameter("@checke", dlyNdxRetail.GetValue<string>("checke"));
                db.AddParameter("@period", dlyNdxRetail.GetValue<int>("period"));
                // redword is read as a string in this record, while TranDlyRetail reads the key of
                // the same name as int.
                db.AddParameter("@RedWord", dlyNdxRetail.GetValue<string>("redword"));
                db.AddParameter("@accounte", dlyNdxRetail.GetValue<string>("accounte"));
                db.AddParameter("@InputNo", dlyNdxRetail.GetValue<string>("inputno"));
                db.AddParameter("@draft", dlyNdxRetail.GetValue<int>("draft"));
                db.AddParameter("@DeptID", dlyNdxRetail.GetValue<string>("deptid"));
                db.AddParameter("@Total", dlyNdxRetail.GetValue<decimal>("total"));
                db.AddParameter("@CASHOVER", dlyNdxRetail.GetValue<int>("cashover"));
                db.AddParameter("@ATTACH", dlyNdxRetail.GetValue<int>("attach"));
                db.AddParameter("@BILLTYPE", dlyNdxRetail.GetValue<int>("billtype"));
                db.AddParameter("@GATHERINGDATE", dlyNdxRetail.GetValue<string>("gatheringdate"));
                db.AddParameter("@AVCHCODE", dlyNdxRetail.GetValue<int>("avchcode"));
                db.AddParameter("@COUNTTYPE", dlyNdxRetail.GetValue<int>("counttype"));
                db.AddParameter("@INVOCETAG", dlyNdxRetail.GetValue<int>("invocetag"));
                db.AddParameter("@INPUTN", dlyNdxRetail.GetValue<int>("inputn"));
                db.AddParameter("@INPUTNO1", dlyNdxRetail.GetValue<string>("inputno1"));
                db.AddParameter("@INPUTNO2", dlyNdxRetail.GetValue<string>("inputno2"));
                db.AddParameter("@INPUTNO3", dlyNdxRetail.GetValue<string>("inputno3"));
                db.AddParameter("@INPUTNO4", dlyNdxRetail.GetValue<string>("inputno4"));
                db.AddParameter("@INPUTNO5", dlyNdxRetail.GetValue<string>("inputno5"));
                db.AddParameter("@VipCardID", dlyNdxRetail.GetValue<int>("vipcardid"));
                db.AddParameter("@VipDiscount", dlyNdxRetail.GetValue<decimal>("vipdiscount"));
                db.AddParameter("@Deleted", dlyNdxRetail.GetValue<int>("deleted"));
                db.AddParameter("@WORKNUM", dlyNdxRetail.GetValue<int>("worknum"));
                db.AddParameter("@SaveCardID", dlyNdxRetail.GetValue<int>("savecardid"));
                db.AddParameter("@YearPeriod", dlyNdxRetail.GetValue<int>("yearperiod"));
                db.AddParameter("@Defdiscount", dlyNdxRetail.GetValue<decimal>("defdiscount"));
                db.AddParameter("@Savedate", dlyNdxRetail.GetValue<string>("savedate"));
                db.AddParameter("@VchtypeState", dlyNdxRetail.GetValue<int>("vchtypestate"));
                db.AddParameter("@uniqueID", dlyNdxRetail.GetValue<string>("uniqueid"));
                db.AddParameter("@PromoVchcode", dlyNdxRetail.GetValue<int>("promovchcode"));
                db.AddParameter("@PStutas", dlyNdxRetail.GetValue<int>("pstutas"));
                db.AddParameter("@Menid", dlyNdxRetail.GetValue<int>("menid"));
                db.AddParameter("@IsPOS", dlyNdxRetail.GetValue<int>("ispos"));
                // The key here is "work_uniqueid", with an underscore, although the parameter is
                // WorkUniqueID. The hash must use that exact spelling for the value to be found.
                db.AddParameter("@WorkUniqueID", dlyNdxRetail.GetValue<string>("work_uniqueid"));
                db.AddParameter("@SaveTotal", dlyNdxRetail.GetValue<decimal>("savetotal"));
                db.AddParameter("@LesTotal", dlyNdxRetail.GetValue<decimal>("lestotal"));
                db.AddParameter("@brec", dlyNdxRetail.GetValue<int>("brec"));
                db.AddParameter("@erec", dlyNdxRetail.GetValue<int>("erec"));
                db.AddParameter("@InputErec", dlyNdxRetail.GetValue<int>("inputerec"));
                // PrintNo is always bound to 0, whatever the hash holds.
                db.AddParameter("@PrintNo", 0);
                db.AddParameter("@posid", dlyNdxRetail.GetValue<int>("posid"));
                return db.ExecuteReturnValueProcedure("p_hh_PosTranDlyNdxRetail");
            }
        }

        /// <summary>
        /// Passes one dlyRetail record to p_hh_PosTranDlyRetail and returns its return value. The
        /// last three parameters are constants rather than hash values.
        /// </summary>
        public int TranDlyRetail(string dbName, string dealtype, string dealGuid, IHashObject dlyRetail) {
            using (DAL.Utils.GraspDBHelper db = new Utils.GraspDBHelper(dbName)) {
                db.AddParameter("@DealType", dealtype);
                db.AddParameter("@DealGUID", dealGuid);
                // NDX_uniqueID is read from the key "ndx_uniqueid". This is a different key from
                // the "uniqueid" that TranDlyNdxRetail reads.
                db.AddParameter("@NDX_uniqueID", dlyRetail.GetValue<string>("ndx_uniqueid"));
                db.AddParameter("@Vchcode", dlyRetail.GetValue<int>("vchcode"));
                db.AddParameter("@atypeid", dlyRetail.GetValue<string>("atypeid"));
                db.AddParameter("@btypeid", dlyRetail.GetValue<string>("btypeid"));
                db.AddParameter("@etypeid", dlyRetail.GetValue<string>("etypeid"));
                db.AddParameter("@ktypeid2", dlyRetail.GetValue<string>("ktypeid2"));
                db.AddParameter("@ktypeid", dlyRetail.GetValue<string>("ktypeid"));
                db.AddParameter("@PtypeId", dlyRetail.GetValue<string>("ptypeid"));
                db.AddParameter("@Qty", dlyRetail.GetValue<decimal>("qty"));
                db.AddParameter("@discount", dlyRetail.GetValue<decimal>("discount"));
                db.AddParameter("@DiscountPrice", dlyRetail.GetValue<decimal>("discountprice"));
                db.AddParameter("@costtotal", dlyRetail.GetValue<decimal>("costtotal"));
                db.AddParameter("@costprice", dlyRetail.GetValue<decimal>("costprice"));
                db.AddParameter("@Blockno", dlyRetail.GetValue<string>("blockno"));
                db.AddParameter("@goodsorderID", dlyRetail.GetValue<int>("goodsorderid"));
                db.AddParameter("@price", dlyRetail.GetValue<decimal>("price"));
                db.AddParameter("@total", dlyRetail.GetValue<decimal>("total"));
                db.AddParameter("@Prodate", dlyRetail.GetValue<string>("prodate"));
                db.AddParameter("@TaxPrice", dlyRetail.GetValue<decimal>("taxprice"));
                db.AddParameter("@TaxTotal", dlyRetail.GetValue<decimal>("taxtotal"));
                db.AddParameter("@comment", dlyRetail.GetValue<string>("comment"));
                db.AddParameter("@date", dlyRetail.GetValue<string>("date"));
                db.AddParameter("@usedtype", dlyRetail.GetValue<string>("usedtype"));
                db.AddParameter("@period", dlyRetail.GetValue<int>("period"));
                db.AddParameter("@tax_total", dlyRetail.GetValue<decimal>("tax_total"));
                db.AddParameter("@tax", dlyRetail.GetValue<decimal>("tax"));
                db.AddParameter("@discounttotal", dlyRetail.GetValue<decimal>("discounttotal"));
                db.AddParameter("@Vchtype", dlyRetail.GetValue<int>("vchtype"));
                // redword is read as int here, unlike the string read in TranDlyNdxRetail. A hash
                // shared between the two calls must hold a value that converts both ways.
                db.AddParameter("@redword", dlyRetail.GetValue<int>("redword"));
                db.AddParameter("@ptyperec", dlyRetail.GetValue<int>("ptyperec"));
                db.AddParameter("@costmode", dlyRetail.GetValue<int>("costmode"));
                db.AddParameter("@unit", dlyRetail.GetValue<int>("unit"));
                db.AddParameter("@OrderCode", dlyRetail.GetValue<int>("ordercode"));
                db.AddParameter("@OrderDlyCode", dlyRetail.GetValue<int>("orderdlycode"));
                db.AddParameter("@DlyOrder", dlyRetail.GetValue<int>("dlyorder"));
                db.AddParameter("@PDetail", dlyRetail.GetValue<int>("pdetail"));
                db.AddParameter("@INVOCETOTAL", dlyRetail.GetValue<decimal>("invocetotal"));
                db.AddParameter("@MEMO", dlyRetail.GetValue<string>("memo"));
                db.AddParameter("@INVOCETAG", dlyRetail.GetValue<int>("invocetag"));
                db.AddParameter("@DETAILGROUP", dlyRetail.GetValue<int>("detailgroup"));
                db.AddParameter("@DEPTID", dlyRetail.GetValue<string>("deptid"));
                db.AddParameter("@RETAILPRICE", dlyRetail.GetValue<decimal>("retailprice"));
                db.AddParameter("@VipCardId", dlyRetail.GetValue<int>("vipcardid"));
                db.AddParameter("@PStutas", dlyRetail.GetValue<int>("pstutas"));
                db.AddParameter("@AssQty", dlyRetail.GetValue<decimal>("assqty"));
                db.AddParameter("@AssPrice", dlyRetail.GetValue<decimal>("assprice"));
                db.AddParameter("@AssDiscountPrice", dlyRetail.GetValue<decimal>("assdiscountprice"));
                db.AddParameter("@AssTaxPrice", dlyRetail.GetValue<decimal>("asstaxprice"));
                // UnitRate is read as int, so a fractional rate in the hash would not survive the
                // conversion as a fraction.
                db.AddParameter("@UnitRate", dlyRetail.GetValue<int>("unitrate"));
                db.AddParameter("@PromoVchcode", dlyRetail.GetValue<int>("promovchcode"));
                db.AddParameter("@YearPeriod", dlyRetail.GetValue<int>("yearperiod"));
                db.AddParameter("@SideQty", dlyRetail.GetValue<decimal>("sideqty"));
                db.AddParameter("@pgholqty", dlyRetail.GetValue<decimal>("pgholqty"));
                db.AddParameter("@pgholInqty", dlyRetail.GetValue<decimal>("pgholinqty"));
                db.AddParameter("@CopySdlyorder", dlyRetail.GetValue<int>("copysdlyorder"));
                db.AddParameter("@ColRowNo", dlyRetail.GetValue<int>("colrowno"));
                db.AddParameter("@Promotype", dlyRetail.GetValue<int>("promotype"));
                db.AddParameter("@ptypeidtype", dlyRetail.GetValue<int>("ptypeidtype"));
                db.AddParameter("@UsefulEndDate", dlyRetail.GetValue<string>("usefulenddate"));
                db.AddParameter("@orderVchType", dlyRetail.GetValue<int>("ordervchtype"));
                db.AddParameter("@GoodsBatchID", dlyRetail.GetValue<string>("goodsbatchid"));
                db.AddParameter("@kwtypeid", dlyRetail.GetValue<string>("kwtypeid"));
                db.AddParameter("@UBarCode", dlyRetail.GetValue<string>("ubarcode"));
                db.AddParameter("@Prcaticed", dlyRetail.GetValue<string>("prcaticed"));
                db.AddParameter("@brec", dlyRetail.GetValue<int>("brec"));
                db.AddParameter("@erec", dlyRetail.GetValue<int>("erec"));
                db.AddParameter("@prec", dlyRetail.GetValue<int>("prec"));
                db.AddParameter("@OrderUniqueID", dlyRetail.GetValue<string>("orderuniqueid"));
                // ptypetype is fixed at 0 and not read from the hash.
                db.AddParameter("@ptypetype", 0);
                // The 0d literal makes the bound value a double zero rather than an int zero.
                db.AddParameter("@WeightPrice", 0d);
                // SuiteDetail is always bound to the empty string literal shown.
                db.AddParameter("@SuiteDetail", "");
                return db.ExecuteReturnValueProcedure("p_hh_PosTranDlyRetail");
            }
        }
        /// <summary>
        /// Passes one Alipay payment record to p_hh_PosTranAliPayInfo and returns its return value.
        /// AliPayInfoID is bound to the constant 0 rather than a hash value.
        /// </summary>
        public int TranAliPayInfo(string dbName, string dealtype, string dealGuid, IHashObject aliPayInfo) {
            using (DAL.Utils.GraspDBHelper db = new Utils.GraspDBHelper(dbName)) {
                db.AddParameter("@DealType", dealtype);
                db.AddParameter("@DealGUID", dealGuid);
                db.AddParameter("@NDX_uniqueID", aliPayInfo.GetValue<string>("ndx_uniqueid"));
                db.AddParameter("@AliPayInfoID", 0);
                db.AddParameter("@Vchcode", aliPayInfo.GetValue<int>("vchcode"));
                // This key is "VchType" in mixed case, unlike the lowercase keys elsewhere. If
                // IHashObject lookups are case-sensitive, the hash must hold exactly that
                // spelling.
                db.AddParameter("@VchType", aliPayInfo.GetValue<int>("VchType"));
                db.AddParameter("@TradeId", aliPayInfo.GetValue<string>("tradeid"));
                db.AddParameter("@AliTradeId", aliPayInfo.GetValue<string>("alitradeid"));
                db.AddParameter("@RefundTradeId", aliPayInfo.GetValue<string>("refundtradeid"));
                db.AddParameter("@AliRefundTradeId", aliPayInfo.GetValue<string>("alirefundtradeid"));
                db.AddParameter("@PayDate", aliPayInfo.GetValue<string>("paydate"));
                db.AddParameter("@isFaxed", aliPayInfo.GetValue<int>("isfaxed"));
                db.AddParameter("@MenID", aliPayInfo.GetValue<int>("menid"));
                db.AddParameter("@IsCancle", aliPayInfo.GetValue<int>("iscancle"));
                // paytotal is read as decimal. Every other field of this record is an int or a
                // string.
                db.AddParameter("@paytotal", aliPayInfo.GetValue<decimal>("paytotal"));
                db.AddParameter("@AtypeID", aliPayInfo.GetValue<string>("atypeid"));
                db.AddParameter("@PayType", aliPayInfo.GetValue<string>("paytype"));
                return db.ExecuteReturnValueProcedure("p_hh_PosTranAliPayInfo");
            }
        }

        /// <summary>
        /// Passes one WeChat Pay record to p_hh_PosTranWxPayInfo and returns its return value. Its
        /// fields mirror TranAliPayInfo, plus WxMchID.
        /// </summary>
        public int TranWxPayInfo(string dbName, string dealtype, string dealGuid, IHashObject wxPayInfo) {
            using (DAL.Utils.GraspDBHelper db = new Utils.GraspDBHelper(dbName)) {
                db.AddParameter("@DealType", dealtype);
                db.AddParameter("@DealGUID", dealGuid);
                // WxPayInfoID is always bound to 0.
                db.AddParameter("@WxPayInfoID", 0);
                // Vchcode and VchType are read as strings here, whereas TranAliPayInfo reads the
                // same fields as int.
                db.AddParameter("@Vchcode", wxPayInfo.GetValue<string>("vchcode"));
                db.AddParameter("@VchType", wxPayInfo.GetValue<string>("vchtype"));
                db.AddParameter("@TradeId", wxPayInfo.GetValue<string>("tradeid"));
                db.AddParameter("@WxTradeId", wxPayInfo.GetValue<string>("wxtradeid"));
                db.AddParameter("@RefundTradeId", wxPayInfo.GetValue<string>("refundtradeid"));
                db.AddParameter("@WxRefundTradeId", wxPayInfo.GetValue<string>("wxrefundtradeid"));
                db.AddParameter("@PayDate", wxPayInfo.GetValue<string>("paydate"));
                db.AddParameter("@NDX_uniqueID", wxPayInfo.GetValue<string>("ndx_uniqueid"));
                db.AddParameter("@isFaxed", wxPayInfo.GetValue<int>("isfaxed"));
                db.AddParameter("@MenID", wxPayInfo.GetValue<int>("menid"));
                db.AddParameter("@IsCancle", wxPayInfo.GetValue<int>("iscancle"));
                db.AddParameter("@WxMchID", wxPayInfo.GetValue<string>("wxmchid"));
                db.AddParameter("@paytotal", wxPayInfo.GetValue<decimal>("paytotal"));
                db.AddParameter("@AtypeID", wxPayInfo.GetValue<string>("atypeid"));
                db.AddParameter("@PayType", wxPayInfo.GetValue<string>("paytype"));
                return db.ExecuteReturnValueProcedure("p_hh_PosTranWxPayInfo");
            }
        }

        /// <summary>
        /// 解析临时销售零售单
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="dealType"></param>
        /// <param name="dealGuid"></param>
        /// <returns></returns>
        public IHashObject DealTmpDlyNdxRetail(string dbName, string dealType, string dealGuid) {
            // Unlike the Tran methods, this builds a DbHelper from the connection string that
            // GraspDBHelper.GetDBConnStr returns for dbName. That helper is the one whose
            // output-parameter execution is used below.
            using (DbHelper db = new DbHelper(GraspDBHelper.GetDBConnStr(dbName))) {
                db.AddParameter("@DealType", dealType);
                db.AddParameter("@DealGUID", dealGuid);
                // The "" and 0 passed here are only the starting values of the two output
                // parameters. After execution, outParameters holds whatever the procedure wrote to
                // them.
                db.AddOutputParameter("@RetMsg", "");
                db.AddOutputParameter("@RetValue", 0);
                IHashObject outParameters;
                // Runs P_HH_DealTmpDlyNdxRetail, filling outParameters with the output parameters
                // and returning the procedure's return value separately.
                var retrunValue= db.ExecuteOutputParameterProcedureAndReturnValue("P_HH_DealTmpDlyNdxRetail"
                    , out outParameters);
                // The return value is added to the output hash under the key "retrunValue",
                // spelled as written. Callers must read that exact key to get it.
                outParameters["retrunValue"] = retrunValue; //返回值
                return outParameters;
            }
        }
	}
}
