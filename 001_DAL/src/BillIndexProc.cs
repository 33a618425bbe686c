/*
 * Four Proc subclasses each tie one stored procedure to a fixed table of parameters and then run
 * it through a DbHelper. Each constructor passes a procedure name to the base constructor and
 * registers parameters with Add, each call giving a parameter name, a lowercase key and a third
 * value that is null, an empty string or a fixed number or character. Run calls base.Run first and
 * then executes this.Name. BillIndexProc and InsertApplyNdxProc store the procedure's integer
 * return value under Str_ReturnValue. InsertBillDetailProc and InsertApplyDetailProc store a
 * HashObject there instead, holding both that value and the rows the procedure selects.
 */
using System.Data.SqlClient;
using Carpa.Web.Script;
using DAL;

namespace DAL
{
    /// <summary>
    /// Passes "Z_Insertdlyndx" to the base constructor and reports the integer the procedure
    /// returns, as a bare int, under Str_ReturnValue.
    /// </summary>
    public class BillIndexProc : Proc
    {
        public BillIndexProc()
            : base("Z_Insertdlyndx")
        {
            // A key is not always the parameter name without its prefix: @szPostNo reads "postno",
            // @nAttach reads "attach" and @nlsRetail reads "isretail". Renaming one side does not
            // rename the other, so both have to be checked when editing this table.
            this.Add("@Date", "date", null);
            this.Add("@Number", "number", null);
            this.Add("@VchType", "vchtype", null);
            this.Add("@Summary", "summary", null);
            // "" and string.Empty are the same empty string, so entries written either way behave
            // alike.
            this.Add("@Comment", "comment", "");
            this.Add("@btypeid", "btypeid", null);
            this.Add("@gatherbtypeid", "gatherbtypeid", string.Empty);
            this.Add("@zctypeid", "zctypeid", string.Empty);
            this.Add("@etypeid", "etypeid", null);
            this.Add("@ktypeid", "ktypeid", null);
            this.Add("@ktypeid2", "ktypeid2", string.Empty);
            this.Add("@Atypeid", "atypeid", string.Empty);
            this.Add("@ifcheck", "ifcheck", string.Empty);
            this.Add("@checke", "checke", string.Empty);
            // @Period takes the integer 0, while @VchtypeState below takes 2 and @FeeType takes
            // -1. These are the only non-zero integer values in this table apart from @fcrate's 1
            // and @chkPBomItem's 1.
            this.Add("@Period", "period", 0);
            this.Add("@accounte", "accounte",string.Empty);
            this.Add("@inputno", "inputno", null);
            this.Add("@inputno1", "inputno1", string.Empty);
            this.Add("@szPostNo", "postno", null);
            this.Add("@draft", "draft", null);
            // 'F' is a char literal, not a string, so the boxed third value for @redword has type
            // char.
            this.Add("@redword", "redword", 'F');
            this.Add("@nAttach", "attach", 0);
            this.Add("@nBillType", "billtype", 0);
            this.Add("@szGatheringDate", "gatheringdate", null);
            this.Add("@szProjectid", "projectid",string.Empty);
            this.Add("@PRTypeid", "prtypeid", string.Empty);
            this.Add("@VchtypeState", "vchtypestate", 2);
            this.Add("@VIPCardID", "vipcardid", 0);
            // @VIPDisCount, @DefDiscount and @nTotal use the decimal literal 0m, while @nFeeTotal
            // further down uses the int 0. Similar amounts therefore carry different boxed types.
            this.Add("@VIPDisCount", "vipdiscount", 0m);
            this.Add("@DefDiscount", "defdiscount", 0m);
            this.Add("@noinvoice", "noinvoice", 0);
            this.Add("@nTotal", "total", 0m);
            this.Add("@nInvoceTag", "invocetag", 0);
            this.Add("@nlsRetail", "isretail", 0);
            this.Add("@nlsfull", "isfull", 0);
            this.Add("@nFromOrderCode", "fromordercode", 0);
            this.Add("@FeeType", "feetype", -1);
            this.Add("@FeeBtypeid", "feebtypeid",string.Empty);
            this.Add("@nFeeTotal", "feetotal", 0);
            this.Add("@SaveCardID", "savecardid", 0);
            // @guid takes null, like @Date, @Number and the other leading fields, rather than an
            // empty string.
            this.Add("@guid", "guid", null);
            this.Add("@IsPOS", "ispos", 0);
            this.Add("@savemenid", "savemenid", 0);
            this.Add("@mdtypeid", "mdtypeid", 0);
            this.Add("@isAccept", "isaccept",0);
            this.Add("@DataSource", "datasource", string.Empty);
            // The third value here is the string "0", while InsertApplyNdxProc's @MenID uses the
            // integer 0.
            this.Add("@MenID", "menid", "0");
            this.Add("@fctypeid", "fctypeid", string.Empty);
            // @fcrate takes the integer 1, while InsertBillDetailProc's @fcrate takes an empty
            // string.
            this.Add("@fcrate", "fcrate", 1);
            this.Add("@isFcAuto", "isfcauto", 0);
            this.Add("@wtypeid", "wtypeid", string.Empty);
            this.Add("@wgtypeid", "wgtypeid", string.Empty);
            this.Add("@chkPBomItem", "chkpbomitem", 1);
            this.Add("@bomptypeid", "bomptypeid", string.Empty);
            this.Add("@produceqty", "produceqty", 0);
            this.Add("@finishqty", "finishqty", 0);
            this.Add("@customer", "customer", "");
            this.Add("@bomtype", "bomtype", 0);
            this.Add("@bomvchcode", "bomvchcode", 0);
            this.Add("@pmtypeid", "pmtypeid", string.Empty);
            this.Add("@province", "province", "");
            this.Add("@city", "city", "");
            this.Add("@region", "region", "");
            this.Add("@address", "address", "");
            this.Add("@btypeholder", "btypeholder", "");
            this.Add("@btypetel", "btypetel", "");
            this.Add("@ismanualadd", "ismanualadd", 0);
            this.Add("@scanbomcode", "scanbomcode", 0);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            // base.Run comes before the procedure call, so whatever it does with dbHelper and
            // param is complete before this.Name executes.
            base.Run(dbHelper, param);
            int vchcode;
            // The procedure's return value arrives through the out parameter and is added as a
            // boxed int. Callers of this class read an int under Str_ReturnValue, not a
            // HashObject.
            dbHelper.ExecuteProcedureAndReturnValue(this.Name, out vchcode);
            this.ReturnValues.Add(Str_ReturnValue, vchcode);
        }

    }

    /// <summary>
    /// Passes "Z_InsertBakdly" to the base constructor and reports both the procedure's return
    /// value and the rows it selects.
    /// </summary>
    public class InsertBillDetailProc : Proc
    {
        public InsertBillDetailProc()
            : base("Z_InsertBakdly")
        {
            // Most parameters here take null. The exceptions are the empty-string type ids,
            // @goodsorderID, @KwManCode, @PjobManCode, the three fc fields, @customer, @bomtype
            // and @bomvchcode.
            this.Add("@szRowId", "rowid", null);
            this.Add("@vchcode", "vchcode", null);
            this.Add("@ColRowNo", "colrowno", null);
            this.Add("@atypeid", "atypeid", string.Empty);
            this.Add("@btypeid", "btypeid", string.Empty);
            this.Add("@etypeid", "etypeid", string.Empty);
            this.Add("@ktypeid", "ktypeid", string.Empty);
            this.Add("@ktypeid2", "ktypeid2", string.Empty);
            this.Add("@kwtypeid", "kwtypeid", string.Empty);
            this.Add("@PtypeId", "ptypeid", null);
            this.Add("@Qty", "qty", null);
            this.Add("@discount", "discount", null);
            this.Add("@DiscountPrice", "discountprice", null);
            this.Add("@CostTotal", "costtotal", null);
            this.Add("@CostPrice", "costprice", null);
            this.Add("@Blockno", "blockno", null);
            this.Add("@goodsorderID", "goodsorderid", 0);
            this.Add("@Price", "price", null);
            this.Add("@total", "total", null);
            this.Add("@Prodate", "prodate", null);
            this.Add("@UsefulEndDate", "usefulenddate", null);
            this.Add("@TaxPrice", "taxprice", null);
            this.Add("@TaxTotal", "taxtotal", null);
            this.Add("@Comment", "comment", null);
            this.Add("@date", "date", null);
            this.Add("@usedtype", "usedtype", null);
            this.Add("@period", "period", null);
            this.Add("@Tax_total", "tax_total", null);
            this.Add("@tax", "tax", null);
            this.Add("@discounttotal", "discounttotal", null);
            this.Add("@dAssQty", "assqty", null);
            this.Add("@dAssPrice", "assprice", null);
            this.Add("@dAssDiscountPrice", "assdiscountprice", null);
            this.Add("@dAssTaxPrice", "asstaxprice", null);
            this.Add("@dUnitRate", "unitrate", null);
            this.Add("@vchtype", "vchtype", null);
            this.Add("@nCostMode", "costmode", null);
            this.Add("@unit", "unit", null);
            this.Add("@nOrderCode", "ordercode", null);
            this.Add("@nOrderDlyCode", "orderdlycode", null);
            this.Add("@nOrderVchtype", "ordervchtype", null);
            this.Add("@dInvoceTotal", "invocetotal", null);
            this.Add("@szProjectid", "projectid", null);
            this.Add("@RetailPrice", "retailprice", null);
            this.Add("@nHandInputZero", "handinputzero", null);
            this.Add("@nPstatus", "pstatus", null);
            this.Add("@nVipCardID", "vipcardid", null);
            this.Add("@nPromoVchCode", "promovchcode", null);
            this.Add("@dFeeTotal", "feetotal", null);
            this.Add("@dInPrice", "inprice", null);
            this.Add("@dstuffTotal", "stufftotal", null);
            this.Add("@dMenTotal", "mentotal", null);
            this.Add("@dProdureTotal", "produretotal", null);
            this.Add("@dInTotal", "intotal", null);
            this.Add("@SideQty", "sideqty", null);
            this.Add("@pgManCode", "pgmancode", null);
            this.Add("@SnManCode", "snmancode", null);
            // @KwManCode and @PjobManCode take the string "0" rather than null or the integer 0.
            this.Add("@KwManCode", "kwmancode", "0");
            this.Add("@PjobManCode", "pjobmancode", "0");
            this.Add("@pgholqty", "pgholqty", null);
            this.Add("@dpgholInqty", "pgholinqty", null);
            this.Add("@ndlyorder", "dlyorder", null);
            this.Add("@OrderuniqueID", "orderuniqueid", null);
            this.Add("@GoodsBatchID", "goodsbatchid", null);
            this.Add("@upNumber", "upnumber", null);
            // The key "barcode" does not follow the parameter name @szUbarcode. The same key is
            // used by InsertApplyDetailProc, which gives it "" instead of null.
            this.Add("@szUbarcode", "barcode", null);
            this.Add("@AcceptQty", "acceptqty", null);
            // The keys "acceppgholqty" and "accepgholinqty" are spelled as written. A caller has
            // to use exactly these spellings for the values to line up.
            this.Add("@AcceptPgHolQty", "acceppgholqty", null);
            this.Add("@AcceptPhHolInQty", "accepgholinqty", null); 
            this.Add("@AcceptSideQty", "acceptsideqty", null);
            this.Add("@uniqueID", "uniqueid", null);
            this.Add("@AssAcceptQty", "assacceptqty", null);
            this.Add("@sltypeid", "sltypeid", null);
            this.Add("@sltypeid2", "sltypeid2", null);
            this.Add("@prodPrice", "prodprice", null);
            this.Add("@otherTotal", "othertotal", null);
            this.Add("@backqty", "backqty", null);
            // @fcrate and @fctotal take empty strings here, unlike the numeric @fcrate of 1 in
            // BillIndexProc.
            this.Add("@fctypeid", "fctypeid", "");
            this.Add("@fcrate", "fcrate", "");
            this.Add("@fctotal", "fctotal", "");
            this.Add("@ProTaxRate", "protaxrate", null);
            this.Add("@ProTaxAmount", "protaxamount", null);
            this.Add("@ProInTaxPrice", "prointaxprice", null);
            this.Add("@ProInTaxTotal", "prointaxtotal", null);
            this.Add("@customer", "customer", "");
            // @bomtype and @bomvchcode take the integer 0, matching the same keys in
            // BillIndexProc.
            this.Add("@bomtype", "bomtype",0);
            this.Add("@bomvchcode", "bomvchcode",0);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int returnValue = 0;
            // ProcedureSelectAndReturnValue yields the selected rows and the return value
            // together. Both are wrapped in one HashObject, so ReturnValues[Str_ReturnValue] is an
            // object here rather than an int.
            IHashObjectList outputData = dbHelper.ProcedureSelectAndReturnValue(this.Name, out returnValue);
            IHashObject retunrObj = new HashObject();
            retunrObj[Str_ReturnValue] = returnValue;
            // Callers reading the rows have to use the exact mixed-case key "outPutData".
            retunrObj["outPutData"] = outputData;
            this.ReturnValues.Add(Str_ReturnValue, retunrObj);
        }
    }

    /// <summary>
    /// Passes "z_insertApplyGoodsNdx" to the base constructor and reports the integer return value,
    /// in the same way as BillIndexProc.
    /// </summary>
    public class InsertApplyNdxProc : Proc
    {
        public InsertApplyNdxProc()
            : base("z_insertApplyGoodsNdx")
        {
            this.Add("@guid", "guid", null);
            this.Add("@VchType", "vchtype", null);
            this.Add("@Date", "date", null);
            this.Add("@Number", "number", null);
            this.Add("@Dtypeid", "dtypeid", null);
            this.Add("@MenID", "menid", 0);
            this.Add("@etypeid", "etypeid", null);
            this.Add("@ktypeid", "ktypeid", null);
            this.Add("@defdiscount", "defdiscount", null);
            // This is the only call in this class that goes through base.Add with a fourth
            // argument, the flag true. The null is cast to object so the call binds to that
            // four-argument overload.
            base.Add("@Total", "total", true, (object)null);
            // @arrivalDate takes an empty string, unlike @Date, which takes null.
            this.Add("@arrivalDate", "arrivaldate", string.Empty);
            this.Add("@Summary", "summary", null);
            this.Add("@Comment", "comment", null);
            this.Add("@inputno", "inputno", null);
            this.Add("@inputno1", "inputno1", string.Empty);
            this.Add("@state", "state", null);
            this.Add("@MdTypeid", "mdtypeid", 0);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int vchcode;
            // The return value is stored as a bare int, so callers read it the same way as
            // BillIndexProc's result.
            dbHelper.ExecuteProcedureAndReturnValue(this.Name, out vchcode);
            this.ReturnValues.Add(Str_ReturnValue, vchcode);
        }
    }

    /// <summary>
    /// Passes "z_insertApplyGoodsDly" to the base constructor and reports the return value and the
    /// selected rows together.
    /// </summary>
    public class InsertApplyDetailProc : Proc
    {
        public InsertApplyDetailProc()
            : base("z_insertApplyGoodsDly")
        {
            this.Add("@szRowId", "colrowno", null);
            this.Add("@vchcode", "vchcode", null);
            this.Add("@ColRowNo", "colrowno", null);
            this.Add("@VchType", "vchtype", null);
            this.Add("@date", "date", null);
            this.Add("@etypeid", "etypeid", string.Empty);
            this.Add("@ktypeid", "ktypeid", string.Empty);
            this.Add("@kwtypeId", "kwtypeid", string.Empty);
            // @MenID takes null here, while InsertApplyNdxProc gives the integer 0 for the same
            // key.
            this.Add("@MenID", "menid", null);
            this.Add("@PtypeId", "ptypeid", null);
            this.Add("@unit", "unit", null);
            this.Add("@unitRate", "unitrate", null);
            this.Add("@Qty", "qty", null);
            this.Add("@Price", "price", null);
            this.Add("@dAssPrice", "assprice", null);
            this.Add("@total", "total", null);
            this.Add("@AssQty", "assqty", null);
            this.Add("@discount", "discount", null);
            this.Add("@DiscountPrice", "discountprice", null);
            this.Add("@dAssDiscountPrice", "assdiscountprice", null);
            this.Add("@discounttotal", "discounttotal", null);
            this.Add("@RationQty", "rationqty", null);
            this.Add("@SideQty", "sideqty", null);
            this.Add("@Comment", "comment", null);
            // @szUbarcode takes "" here, while InsertBillDetailProc uses null for the same
            // "barcode" key.
            this.Add("@szUbarcode", "barcode", "");
            this.Add("@nPstatus", "pstatus", null);
        }

        public override void Run(DbHelper dbHelper, IHashObject param)
        {
            base.Run(dbHelper, param);
            int returnValue = 0;
            // As in InsertBillDetailProc, the rows and the return value go into one HashObject
            // under Str_ReturnValue, with the rows keyed "outPutData".
            IHashObjectList outputData = dbHelper.ProcedureSelectAndReturnValue(this.Name, out returnValue);
            IHashObject retunrObj = new HashObject();
            retunrObj[Str_ReturnValue] = returnValue;
            retunrObj["outPutData"] = outputData;
            this.ReturnValues.Add(Str_ReturnValue, retunrObj);
        }
    }
}
