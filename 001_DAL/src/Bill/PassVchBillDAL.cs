/*
 * Saves a bill in stored-procedure steps that share one BillIndex instance. SaveDlyndx writes the
 * header, moves the previous VchCode into OldVchCode and stores the new code. SaveBakdly, SaveDlyA
 * and the custom-field updaters then send rows tagged with those codes. Detail rows go out in
 * batches: each column of a batch is packed into one separator-joined string, and GetSaveMaxRow
 * sizes the batches. CreateDly, CreateApplyDly, DeleteSaveDraft and the checks read the same
 * codes, so the header must be saved before any of them runs. A few helpers open their own
 * connection from a database name for lookups that stand apart from the save.
 */
using Carpa.Web.Script;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Collections;
using DAL.Utils;
using System.Data.SqlClient;

namespace DAL.Bill
{
    /// <summary>
    /// Wraps the bill-saving procedures around one BillIndex. The methods pass codes to each other
    /// only through that object, so one instance should serve a whole save sequence.
    /// </summary>
    public class PassVchBillDAL
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public PassVchBillDAL()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="billIndex"></param>
        public PassVchBillDAL(BillIndex billIndex)
        {
            BillIndex = billIndex;
        }

        #endregion 构造函数

        /// <summary>
        /// Holds the state shared by every method: VchCode, OldVchCode, VchType, IsModi, CheckMode
        /// and the output fields. The parameterless constructor leaves it null, and every method
        /// that reads it needs it assigned first.
        /// </summary>
        public BillIndex BillIndex { get; set; }

        #region Public 方法

        /// <summary>
        /// 保存单据索引数据
        /// </summary>
        /// <param name="dbHelper">数据库连接</param>
        /// <param name="billModel">单据实体对象</param>
        public void SaveDlyndx(DbHelper dbHelper, IHashObject billModel)
        {
            Proc procObject = null;
            // The procedure runs on the clone returned by Clone rather than on billModel. Only the
            // vchtype and billopenstate checks read billModel directly.
            IHashObject icloneBillModel = billModel.Clone();
            // A missing vchtype reads as 0. Type 0 is not in the list, so it takes the
            // BillIndexProc path like any ordinary type.
            int vchType = billModel.GetValue<int>("vchtype", 0);
            // The header is saved through a procedure, in modify mode (state 4) too: CreateDly then
            // moves the old bill onto the new code. Type 147 uses the apply-index procedure.
            if (billModel.GetValue<int>("billopenstate", 0) != 4 || vchType == 912 || vchType == 913 || vchType == 914 || vchType == 915 || vchType == 916 || vchType == 917 || vchType == 918 || vchType == 7 || vchType == 8 || vchType == 147 || vchType == 184 || vchType == 163 || vchType == 164 || vchType == 165 || vchType == 166)
            {
                if (vchType == 147)
                {
                    procObject = new InsertApplyNdxProc();
                }
                else
                {
                    procObject = new BillIndexProc();
                }
            }
            else
            {
                // Example: billopenstate 4 with vchType 12 fails the first test and lands here,
                // which gives the same BillIndexProc as a new bill of type 12.
                procObject = new BillIndexProc();
            }

            procObject.Run(dbHelper, icloneBillModel);
            // The procedure's returnValue is the bill code just written. A negative value means
            // the header row could not be written, and the method throws before BillIndex changes.
            int vchCode = procObject.ReturnValues.GetValue<int>("returnValue");

            if (vchCode < 0)
            {
                throw new MessageException("保存失败，单据可能已经被过账或删除！");
            }

            // The order matters: the previous VchCode must be moved into OldVchCode before it is
            // overwritten. SaveBakdly, SaveDlyA, CreateDly and DeleteSaveDraft rely on OldVchCode
            // being the code from before this save and VchCode the code just returned.
            BillIndex.OldVchCode = BillIndex.VchCode;
            BillIndex.VchCode = vchCode;
        }

        /// <summary>
        /// 批量保存单据明细
        /// </summary>
        /// <param name="details"></param>
        /// <param name="dbHelper"></param>
        /// <param name="billOpenState"></param>
        public void SaveBakdly(DbHelper dbHelper, IList details, int billOpenState = 0, int vchtype = 0)
        {
            // currentRow counts rows in the current batch and is reset after each procedure call.
            // loopSave counts finished batches, so currentRow + loopSave * saveMaxRow is the
            // number of rows already consumed.
            int currentRow = 0;
            // The batch size is at most 50 unless GetSaveMaxRow takes its early exit with 200. A
            // single call therefore packs up to that many rows.
            int saveMaxRow = GetSaveMaxRow(details);
            // loopRow is never reset, so the rowid numbers run on across batches. With a batch
            // size of 50, the second batch sends rowids 51 to 100.
            int loopRow = 0;    //保存成功计数
            int loopSave = 0;   //保存成功的次数
            // Every value is appended with the separator in front, so each packed string begins
            // with the separator. Two rows with qty 3 and 5 give the separator, 3, the separator,
            // 5. The procedure must split on exactly this string.
            string separator = "ǒǜ";

            string modivchcode = string.Empty;
            string vchcode = string.Empty;
            string vchtypeStr = string.Empty;  //单据类型

            // One builder per detail column. All builders grow by one element per row, so the n-th
            // element of every packed string belongs to the same row.
            StringBuilder szrowid = new StringBuilder();
            StringBuilder szcolrowno = new StringBuilder();
            StringBuilder szatypeid = new StringBuilder();
            StringBuilder szbtypeid = new StringBuilder();
            StringBuilder szetypeid = new StringBuilder();
            StringBuilder szktypeid = new StringBuilder();
            StringBuilder szktypeid2 = new StringBuilder();
            StringBuilder szkwtypeid = new StringBuilder();
            StringBuilder szptypeid = new StringBuilder();
            StringBuilder szqty = new StringBuilder();
            StringBuilder szdiscount = new StringBuilder();
            StringBuilder szdiscountprice = new StringBuilder();
            StringBuilder szcosttotal = new StringBuilder();
            StringBuilder szcostprice = new StringBuilder();
            StringBuilder szblockno = new StringBuilder();
            StringBuilder szgoodsorderid = new StringBuilder();
            StringBuilder szprice = new StringBuilder();
            StringBuilder sztotal = new StringBuilder();
            StringBuilder szprodate = new StringBuilder();
            StringBuilder szjhdate = new StringBuilder();
            StringBuilder sztaxprice = new StringBuilder();
            StringBuilder sztaxtotal = new StringBuilder();
            StringBuilder szcomment = new StringBuilder();
            StringBuilder szdate = new StringBuilder();
            StringBuilder szusedtype = new StringBuilder();
            StringBuilder szperiod = new StringBuilder();
            StringBuilder sztax_total = new StringBuilder();
            StringBuilder sztax = new StringBuilder();
            StringBuilder szdiscounttotal = new StringBuilder();
            StringBuilder szassqty = new StringBuilder();
            StringBuilder szassprice = new StringBuilder();
            StringBuilder szassdiscountprice = new StringBuilder();
            StringBuilder szasstaxprice = new StringBuilder();
            StringBuilder szunitrate = new StringBuilder();
            StringBuilder szcostmode = new StringBuilder();
            StringBuilder szunit = new StringBuilder();
            StringBuilder szordercode = new StringBuilder();
            StringBuilder szorderdlycode = new StringBuilder();
            StringBuilder szordervchtype = new StringBuilder();
            StringBuilder szgoodsbatchid = new StringBuilder();
            StringBuilder szbarcode = new StringBuilder();
            StringBuilder szinvocetotal = new StringBuilder();
            StringBuilder szprojectid = new StringBuilder();
            StringBuilder szusefulenddate = new StringBuilder();

            StringBuilder szretailprice = new StringBuilder();
            StringBuilder szhandinputzero = new StringBuilder();
            StringBuilder szpstatus = new StringBuilder();
            StringBuilder szvipcardid = new StringBuilder();
            StringBuilder szpromovchcode = new StringBuilder();
            StringBuilder szpdummycode = new StringBuilder();
            StringBuilder szpromotype = new StringBuilder();
            StringBuilder szfeetotal = new StringBuilder();
            StringBuilder szstufftotal = new StringBuilder();
            StringBuilder szmentotal = new StringBuilder();
            StringBuilder szproduretotal = new StringBuilder();
            StringBuilder szinprice = new StringBuilder();
            StringBuilder szintotal = new StringBuilder();
            StringBuilder szsideqty = new StringBuilder();
            StringBuilder szpgmancode = new StringBuilder();
            StringBuilder szsnmancode = new StringBuilder();
            StringBuilder szpjobmancode = new StringBuilder();
            StringBuilder szpgholqty = new StringBuilder();
            StringBuilder szpgholinqty = new StringBuilder();
            StringBuilder szdlyorder = new StringBuilder();
            StringBuilder szorderuniqueid = new StringBuilder();
            StringBuilder szmenid = new StringBuilder();
            StringBuilder szrationqty = new StringBuilder();
            StringBuilder szhandzerocost = new StringBuilder();
            StringBuilder szinputcostprice = new StringBuilder();
            StringBuilder szistypeid = new StringBuilder();

            StringBuilder dlyorder = new StringBuilder();
            StringBuilder tmpdlyorder = new StringBuilder();
            StringBuilder typestate = new StringBuilder();
            StringBuilder yearperiod = new StringBuilder();
            StringBuilder invocetotal = new StringBuilder();
            StringBuilder upnumber = new StringBuilder();
            StringBuilder kwmancode = new StringBuilder();
            StringBuilder acceptqty = new StringBuilder();
            StringBuilder acceppgholqty = new StringBuilder();
            StringBuilder accepgholinqty = new StringBuilder();
            StringBuilder acceptsideqty = new StringBuilder();
            StringBuilder uniqueid = new StringBuilder();
            StringBuilder assacceptqty = new StringBuilder();
            StringBuilder sltypeid = new StringBuilder();
            StringBuilder sltypeid2 = new StringBuilder();
            StringBuilder prodprice = new StringBuilder();
            StringBuilder othertotal = new StringBuilder();
            StringBuilder backqty = new StringBuilder();
            StringBuilder olddlyorder = new StringBuilder();
            StringBuilder forceover = new StringBuilder();
            StringBuilder requestdate = new StringBuilder();
            StringBuilder fctypeid = new StringBuilder();
            StringBuilder fcrate = new StringBuilder();
            StringBuilder fctotal = new StringBuilder();
            StringBuilder protaxrate = new StringBuilder();
            StringBuilder protaxamount = new StringBuilder();
            StringBuilder prointaxprice = new StringBuilder();
            StringBuilder prointaxtotal = new StringBuilder();
            StringBuilder customer = new StringBuilder();
            StringBuilder bomtype = new StringBuilder();
            StringBuilder bomvchcode = new StringBuilder();

            string saveoption = string.Empty;
            string saveupdata = string.Empty;

            // Rows are gathered until the batch is full or the list is used up, and only then does
            // control fall through to the procedure call. Example with 120 rows and a batch size
            // of 50: calls happen after rows 50, 100 and 120, the last batch holding 20 rows.
            foreach (IHashObject d in details)
            {
                if (currentRow < saveMaxRow && currentRow + (loopSave * saveMaxRow) < details.Count)
                {
                    // loopRow gives each row its position in the bill, starting at 1.
                    loopRow++;
                    //行号
                    szrowid.Append(separator + loopRow.ToString());
                    szcolrowno.Append(separator + d.GetValue<string>("colrowno"));

                    // In modify state, the order, apply and initial types listed here send the new
                    // code as vchcode. Every other type sends the new code as modivchcode and the
                    // old code as vchcode. This matches the split used in CreateDly.
                    if (billOpenState == 4)
                    {
                        if (vchtype == 7 || vchtype == 8 || vchtype == 147 || vchtype == 184 || vchtype == 912 || vchtype == 913 || vchtype == 914 || vchtype == 915 || vchtype == 916 || vchtype == 917 || vchtype == 918)
                        {
                            vchcode = BillIndex.VchCode.ToString();
                        }
                        else
                        {
                            modivchcode = BillIndex.VchCode.ToString();
                            vchcode = BillIndex.OldVchCode.ToString();
                        }
                    }
                    else
                    {
                        vchcode = BillIndex.VchCode.ToString();
                    }

                    // These are single values, not packed lists. Each row overwrites them, so the
                    // value from the last row of a batch is what is sent.
                    saveoption = d.GetValue<string>("saveoption", string.Empty);
                    saveupdata = d.GetValue<string>("savedupdata", string.Empty);
                    vchtypeStr = BillIndex.VchType.ToString();
                    szatypeid.Append(separator + d.GetValue<string>("atypeid"));
                    // Each builder collects the row key named in its Append call. The key is mapped
                    // back by the data[...] assignments below, so the pairs must change together.
                    szbtypeid.Append(separator + d.GetValue<string>("btypeid"));
                    szetypeid.Append(separator + d.GetValue<string>("etypeid"));
                    szktypeid.Append(separator + d.GetValue<string>("ktypeid"));
                    szktypeid2.Append(separator + d.GetValue<string>("ktypeid2"));
                    szkwtypeid.Append(separator + d.GetValue<string>("kwtypeid"));
                    szptypeid.Append(separator + d.GetValue<string>("ptypeid"));
                    szqty.Append(separator + d.GetValue<string>("qty"));
                    szdiscount.Append(separator + d.GetValue<string>("discount"));
                    szdiscountprice.Append(separator + d.GetValue<string>("discountprice"));
                    szcosttotal.Append(separator + d.GetValue<string>("costtotal"));
                    szcostprice.Append(separator + d.GetValue<string>("costprice"));
                    szblockno.Append(separator + d.GetValue<string>("blockno"));
                    szgoodsorderid.Append(separator + d.GetValue<string>("goodsorderid"));
                    szprice.Append(separator + d.GetValue<string>("price"));
                    sztotal.Append(separator + d.GetValue<string>("total"));
                    szprodate.Append(separator + d.GetValue<string>("prodate"));
                    szjhdate.Append(separator + d.GetValue<string>("jhdate"));
                    sztaxprice.Append(separator + d.GetValue<string>("taxprice"));
                    sztaxtotal.Append(separator + d.GetValue<string>("taxtotal"));
                    szcomment.Append(separator + d.GetValue<string>("comment"));
                    szdate.Append(separator + d.GetValue<string>("date"));
                    szusedtype.Append(separator + d.GetValue<string>("usedtype"));
                    szperiod.Append(separator + d.GetValue<string>("period"));
                    sztax_total.Append(separator + d.GetValue<string>("tax_total"));
                    sztax.Append(separator + d.GetValue<string>("tax"));
                    szdiscounttotal.Append(separator + d.GetValue<string>("discounttotal"));
                    szassqty.Append(separator + d.GetValue<string>("assqty"));
                    szassprice.Append(separator + d.GetValue<string>("assprice"));
                    szassdiscountprice.Append(separator + d.GetValue<string>("assdiscountprice"));
                    szasstaxprice.Append(separator + d.GetValue<string>("asstaxprice"));
                    szunitrate.Append(separator + d.GetValue<string>("unitrate"));
                    szcostmode.Append(separator + d.GetValue<string>("costmode"));
                    szunit.Append(separator + d.GetValue<string>("unit"));
                    szordercode.Append(separator + d.GetValue<string>("ordercode"));
                    szorderdlycode.Append(separator + d.GetValue<string>("orderdlycode"));
                    szordervchtype.Append(separator + d.GetValue<string>("ordervchtype"));
                    szgoodsbatchid.Append(separator + d.GetValue<string>("goodsbatchid"));
                    szbarcode.Append(separator + d.GetValue<string>("ubarcode"));
                    szinvocetotal.Append(separator + d.GetValue<string>("invocetotal"));
                    szprojectid.Append(separator + d.GetValue<string>("projectid"));
                    szusefulenddate.Append(separator + d.GetValue<string>("usefulenddate"));

                    szretailprice.Append(separator + d.GetValue<string>("retailprice"));
                    szhandinputzero.Append(separator + d.GetValue<string>("handinputzero"));
                    szpstatus.Append(separator + d.GetValue<string>("pstatus"));
                    szvipcardid.Append(separator + d.GetValue<string>("vipcardid"));
                    szpromovchcode.Append(separator + d.GetValue<string>("promovchcode"));
                    szpdummycode.Append(separator + d.GetValue<string>("pdummycode"));
                    szpromotype.Append(separator + d.GetValue<string>("promotype"));
                    szfeetotal.Append(separator + d.GetValue<string>("feetotal"));
                    szstufftotal.Append(separator + d.GetValue<string>("stufftotal"));
                    szmentotal.Append(separator + d.GetValue<string>("mentotal"));
                    szproduretotal.Append(separator + d.GetValue<string>("produretotal"));
                    szinprice.Append(separator + d.GetValue<string>("inprice"));
                    szintotal.Append(separator + d.GetValue<string>("intotal"));
                    szsideqty.Append(separator + d.GetValue<string>("sideqty"));
                    szpgmancode.Append(separator + d.GetValue<string>("pgmancode"));
                    szsnmancode.Append(separator + d.GetValue<string>("snmancode"));
                    szpjobmancode.Append(separator + d.GetValue<string>("pjobmancode"));
                    // pgholqty is read as a decimal and sent as its absolute value, so -4 is sent
                    // as 4. Every other column is passed through as the string the row holds.
                    szpgholqty.Append(separator + Math.Abs(d.GetValue<decimal>("pgholqty")).ToString());
                    szpgholinqty.Append(separator + d.GetValue<string>("pgholinqty"));
                    szdlyorder.Append(separator + d.GetValue<string>("dlyorder"));
                    szorderuniqueid.Append(separator + d.GetValue<string>("orderuniqueid"));
                    szmenid.Append(separator + d.GetValue<string>("menid"));
                    szrationqty.Append(separator + d.GetValue<string>("rationqty"));
                    szhandzerocost.Append(separator + d.GetValue<string>("handzerocost"));
                    // From here on, a missing key is read with an explicit empty-string default.
                    szinputcostprice.Append(separator + d.GetValue<string>("inputcostprice", string.Empty));
                    szistypeid.Append(separator + d.GetValue<string>("istypeid",string.Empty));
                    // tmpdlyorder, typestate, yearperiod and the columns below use builders
                    // without the sz prefix. They still follow the same one-element-per-row rule.
                    tmpdlyorder.Append(separator + d.GetValue<string>("tmpdlyorder",string.Empty));
                    typestate.Append(separator + d.GetValue<string>("typestate",string.Empty));
                    yearperiod.Append(separator + d.GetValue<string>("yearperiod",string.Empty));
                    invocetotal.Append(separator + d.GetValue<string>("invocetotal"));
                    upnumber.Append(separator + d.GetValue<string>("upnumber"));
                    dlyorder.Append(separator + d.GetValue<string>("dlyorder"));

                    kwmancode.Append(separator + d.GetValue<string>("kwmancode", string.Empty));
                    acceptqty.Append(separator + d.GetValue<string>("acceptqty", string.Empty));
                    acceppgholqty.Append(separator + d.GetValue<string>("acceptpgholqty", string.Empty));
                    accepgholinqty.Append(separator + d.GetValue<string>("acceptpgholinqty", string.Empty));
                    acceptsideqty.Append(separator + d.GetValue<string>("acceptsideqty", string.Empty));
                    uniqueid.Append(separator + d.GetValue<string>("uniqueid", string.Empty));
                    assacceptqty.Append(separator + d.GetValue<string>("assacceptqty", string.Empty));
                    sltypeid.Append(separator + d.GetValue<string>("sltypeid", string.Empty));
                    sltypeid2.Append(separator + d.GetValue<string>("sltypeid2", string.Empty));
                    prodprice.Append(separator + d.GetValue<string>("prodprice", string.Empty));
                    othertotal.Append(separator + d.GetValue<string>("othertotal", string.Empty));
                    backqty.Append(separator + d.GetValue<string>("backqty", string.Empty));
                    olddlyorder.Append(separator + d.GetValue<string>("olddlyorder", string.Empty));
                    forceover.Append(separator + d.GetValue<string>("forceover", string.Empty));
                    requestdate.Append(separator + d.GetValue<string>("requestdate", string.Empty));
                    fctypeid.Append(separator + d.GetValue<string>("fctypeid", string.Empty));
                    fcrate.Append(separator + d.GetValue<string>("fcrate", string.Empty));
                    fctotal.Append(separator + d.GetValue<string>("fctotal", string.Empty));
                    protaxrate.Append(separator + d.GetValue<string>("protaxrate", string.Empty));
                    protaxamount.Append(separator + d.GetValue<string>("protaxamount", string.Empty));
                    prointaxprice.Append(separator + d.GetValue<string>("prointaxprice", string.Empty));
                    prointaxtotal.Append(separator + d.GetValue<string>("prointaxtotal", string.Empty));
                    customer.Append(separator + d.GetValue<string>("customer", string.Empty));
                    bomtype.Append(separator + d.GetValue<string>("bomtype", string.Empty));
                    bomvchcode.Append(separator + d.GetValue<string>("bomvchcode", string.Empty));

                    currentRow++;

                    // Skips the procedure call while the batch is not full and rows remain. When
                    // this test fails, the row just added was either the batch's last slot or the
                    // bill's last row.
                    if (currentRow + (loopSave * saveMaxRow) < details.Count && currentRow < saveMaxRow)
                    {
                        continue;
                    }
                }

                // The procedure is chosen anew for every batch, but vchtype and billOpenState are
                // fixed for the call, so every batch uses the same procedure.
                Proc InsertDetailProc = null;

                // Picks the detail procedure as SaveDlyndx does. Type 147 uses the apply-detail
                // procedure and every other type the bill-detail procedure.
                if (billOpenState != 4 || vchtype == 912 || vchtype == 913 || vchtype == 914 || vchtype == 915 || vchtype == 916 || vchtype == 917 || vchtype == 918 || vchtype == 7 || vchtype == 8 || vchtype == 147 || vchtype == 184 || vchtype == 163 || vchtype == 164 || vchtype == 165 || vchtype == 166)
                {
                    if (vchtype == 147)
                    {
                        InsertDetailProc = new InsertApplyDetailProc();
                    }
                    else
                    {
                        InsertDetailProc = new InsertBillDetailProc();
                    }
                }
                else
                {
                    InsertDetailProc = new InsertBillDetailProc();
                }

                // Each call gets a fresh parameter object holding this batch's packed strings plus
                // single header values: save options, bill codes and the type.
                IHashObject data = new HashObject();
                data["saveoption"] = saveoption;
                data["savedupdata"] = saveupdata;
                // retailvchcode and bakvchcode come straight from BillIndex. Unlike vchcode, they
                // do not depend on the open state.
                data["retailvchcode"] = BillIndex.VchCode;
                data["bakvchcode"] = BillIndex.BakVchCode;

                data["handzerocost"] = szhandzerocost.ToString();
                data["inputcostprice"] = szinputcostprice.ToString();
                // rowid carries the running loopRow numbers and colrowno carries the row's own
                // colrowno key. Both are packed the same way as the data columns.
                data["rowid"] = szrowid.ToString();
                data["colrowno"] = szcolrowno.ToString();
                data["modivchcode"] = modivchcode;
                data["vchcode"] = vchcode;
                data["atypeid"] = szatypeid.ToString();
                data["btypeid"] = szbtypeid.ToString();
                data["etypeid"] = szetypeid.ToString();
                data["ktypeid"] = szktypeid.ToString();
                data["ktypeid2"] = szktypeid2.ToString();
                data["kwtypeid"] = szkwtypeid.ToString();
                data["ptypeid"] = szptypeid.ToString();
                data["qty"] = szqty.ToString();
                data["discount"] = szdiscount.ToString();
                data["discountprice"] = szdiscountprice.ToString();
                data["costtotal"] = szcosttotal.ToString();
                data["costprice"] = szcostprice.ToString();
                data["blockno"] = szblockno.ToString();
                data["goodsorderid"] = szgoodsorderid.ToString();
                data["price"] = szprice.ToString();
                data["total"] = sztotal.ToString();
                data["prodate"] = szprodate.ToString();
                data["jhdate"] = szjhdate.ToString();
                data["taxprice"] = sztaxprice.ToString();
                data["taxtotal"] = sztaxtotal.ToString();
                data["comment"] = szcomment.ToString();
                data["date"] = szdate.ToString();
                data["usedtype"] = szusedtype.ToString();
                data["period"] = szperiod.ToString();
                data["tax_total"] = sztax_total.ToString();
                data["tax"] = sztax.ToString();
                data["discounttotal"] = szdiscounttotal.ToString();
                data["assqty"] = szassqty.ToString();
                data["assprice"] = szassprice.ToString();
                data["assdiscountprice"] = szassdiscountprice.ToString();
                data["asstaxprice"] = szasstaxprice.ToString();
                data["unitrate"] = szunitrate.ToString();
                // vchtype sent to the procedure comes from BillIndex.VchType, not from the vchtype
                // parameter used to pick the procedure and codes.
                data["vchtype"] = vchtypeStr;
                data["costmode"] = szcostmode.ToString();
                data["unit"] = szunit.ToString();
                data["ordercode"] = szordercode.ToString();
                data["orderdlycode"] = szorderdlycode.ToString();
                data["ordervchtype"] = szordervchtype.ToString();
                data["goodsbatchid"] = szgoodsbatchid.ToString();
                // The builder reads the row's ubarcode key, and the value is sent under the
                // barcode parameter.
                data["barcode"] = szbarcode.ToString();
                data["invocetotal"] = szinvocetotal.ToString();
                data["projectid"] = szprojectid.ToString();
                data["usefulenddate"] = szusefulenddate.ToString();
                data["retailprice"] = szretailprice.ToString();
                data["handinputzero"] = szhandinputzero.ToString();
                data["pstatus"] = szpstatus.ToString();
                data["vipcardid"] = szvipcardid.ToString();
                data["promovchcode"] = szpromovchcode.ToString();
                data["pdummycode"] = szpdummycode.ToString();
                data["promotype"] = szpromotype.ToString();
                data["feetotal"] = szfeetotal.ToString();
                data["stufftotal"] = szstufftotal.ToString();
                data["mentotal"] = szmentotal.ToString();
                data["produretotal"] = szproduretotal.ToString();
                data["inprice"] = szinprice.ToString();
                data["intotal"] = szintotal.ToString();
                data["sideqty"] = szsideqty.ToString();
                data["pgmancode"] = szpgmancode.ToString();
                data["snmancode"] = szsnmancode.ToString();
                data["pjobmancode"] = szpjobmancode.ToString();
                data["pgholqty"] = szpgholqty.ToString();
                data["pgholinqty"] = szpgholinqty.ToString();
                data["dlyorder"] = szdlyorder.ToString();
                data["orderuniqueid"] = szorderuniqueid.ToString();
                data["rationqty"] = szrationqty.ToString();
                data["menid"] = szmenid.ToString();
                data["istypeid"] = szistypeid.ToString();
                data["tmpdlyorder"] = tmpdlyorder.ToString();
                data["typestate"] = typestate.ToString();


                data["yearperiod"] = yearperiod.ToString();
                // invocetotal and dlyorder are each collected by two builders from the same key.
                // The later assignment here replaces the earlier one with the same content.
                data["invocetotal"] = invocetotal.ToString();
                data["upnumber"] = upnumber.ToString();
                data["dlyorder"] = dlyorder.ToString();

                data["kwmancode"] = kwmancode.ToString();
                data["acceptqty"] = acceptqty.ToString();
                // The builder reads acceptpgholqty from the row and sends it under acceppgholqty.
                // accepgholinqty below is mapped the same way.
                data["acceppgholqty"] = acceppgholqty.ToString();
                data["accepgholinqty"] = accepgholinqty.ToString();
                data["acceptsideqty"] = acceptsideqty.ToString();
                data["assacceptqty"] = assacceptqty.ToString();
                data["uniqueid"] = uniqueid.ToString();
                data["sltypeid"] = sltypeid.ToString();
                data["sltypeid2"] = sltypeid2.ToString();
                data["prodprice"] = prodprice.ToString();
                data["othertotal"] = othertotal.ToString();
                data["backqty"] = backqty.ToString();
                data["olddlyorder"] = olddlyorder.ToString();
                data["forceover"] = forceover.ToString();
                data["requestdate"] = requestdate.ToString();
                data["fctypeid"] = fctypeid.ToString();
                data["fcrate"] = fcrate.ToString();
                data["fctotal"] = fctotal.ToString();
                data["protaxrate"] = protaxrate.ToString();
                data["protaxamount"] = protaxamount.ToString();
                data["prointaxprice"] = prointaxprice.ToString();
                data["prointaxtotal"] = prointaxtotal.ToString();
                data["customer"] = customer.ToString();
                data["bomtype"] = bomtype.ToString();
                data["bomvchcode"] = bomvchcode.ToString();

                InsertDetailProc.Run(dbHelper, data);
                // returnValue holds a nested object carrying the procedure's own returnValue code
                // and its outPutData rows.
                IHashObject sp_ReturnValues = InsertDetailProc.ReturnValues.GetValue<IHashObject>("returnValue");

                // For types 12 and 13 the result is stored without testing for a negative code.
                // BillIndex is overwritten by every batch, so after the loop it holds the last
                // batch's output.
                if (vchtype == 12 || vchtype == 13)
                {
                    IHashObject lastReturnValue = InsertDetailProc.ReturnValues.GetValue<IHashObject>("returnValue");


                    // outPutData is read without a default here. The blank-key rename below needs
                    // a non-empty list.
                    IHashObjectList detailOutPut = lastReturnValue.GetValue<IHashObjectList>("outPutData");

                    //删除空白key
                    if (detailOutPut.Count == 1 && detailOutPut[0].ContainsKey(""))
                    {
                        // When the procedure returns a single row that has an empty-string column
                        // name, the value is moved to the key invalidKey and the blank key is
                        // removed.
                        IDictionary<string, object> outPutKeyValue = detailOutPut[0];
                        object outPutKeyValueVal = outPutKeyValue[""];
                        outPutKeyValue.Add("invalidKey", outPutKeyValueVal);
                        outPutKeyValue.Remove("");
                    }

                    BillIndex.OutPutData = detailOutPut;
                    BillIndex.ReturnValue = lastReturnValue.GetValue<int>("returnValue", 0);
                    // retaildlyorder and bakdlyorder are taken from the first output row and
                    // default to 0 when absent.
                    BillIndex.RetailDlyOrder = BillIndex.OutPutData[0].GetValue<int>("retaildlyorder", 0);
                    BillIndex.BakDlyOrder = BillIndex.OutPutData[0].GetValue<int>("bakdlyorder", 0);
                }
                else if (sp_ReturnValues.GetValue<int>("returnValue") < 0)
                {
                    // Each of the codes -2, -4, -6, -10, -13 and -14 stores the code and output
                    // rows on BillIndex and returns at once. Later batches are not sent, and the
                    // caller must inspect BillIndex.ReturnValue.
                    if (sp_ReturnValues.GetValue<int>("returnValue") == -2)
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else if (sp_ReturnValues.GetValue<int>("returnValue") == -4)
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else if (sp_ReturnValues.GetValue<int>("returnValue") == -6 )
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else if (sp_ReturnValues.GetValue<int>("returnValue") == -10)
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else if (sp_ReturnValues.GetValue<int>("returnValue") == -13)
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else if (sp_ReturnValues.GetValue<int>("returnValue") == -14)
                    {
                        BillIndex.ReturnValue = sp_ReturnValues.GetValue<int>("returnValue", 0);
                        BillIndex.OutPutData = sp_ReturnValues.GetValue<IHashObjectList>("outPutData", null);

                        return;
                    }
                    else 
                    {
                        // Any other negative code aborts the save with a retry message. Batches
                        // already sent are left to the caller's transaction handling.
                        throw new MessageException("保存失败，请稍后重试！");
                    }
                }

                //进入此行表示保存成功

                currentRow = 0;
                // This point is reached only after a batch was accepted. Resetting currentRow and
                // advancing loopSave keeps the consumed-row formula in step for the next batch.
                loopSave++;

                //清除变量
                szrowid.Clear();
                // Every builder must be emptied here, or the next batch would resend the previous
                // rows ahead of its own. This would break the element alignment with rowid.
                szrowid.Clear();
                szcolrowno.Clear();
                szatypeid.Clear();
                szbtypeid.Clear();
                szetypeid.Clear();
                szktypeid.Clear();
                szktypeid2.Clear();
                szkwtypeid.Clear();
                szptypeid.Clear();
                szqty.Clear();
                szdiscount.Clear();
                szdiscountprice.Clear();
                szcosttotal.Clear();
                szcostprice.Clear();
                szblockno.Clear();
                szgoodsorderid.Clear();
                szprice.Clear();
                sztotal.Clear();
                szprodate.Clear();
                szjhdate.Clear();
                sztaxprice.Clear();
                sztaxtotal.Clear();
                szcomment.Clear();
                szdate.Clear();
                szusedtype.Clear();
                szperiod.Clear();
                sztax_total.Clear();
                sztax.Clear();
                szdiscounttotal.Clear();
                szassqty.Clear();
                szassprice.Clear();
                szassdiscountprice.Clear();
                szasstaxprice.Clear();
                szunitrate.Clear();
                tmpdlyorder.Clear();
                szcostmode.Clear();
                szunit.Clear();
                szordercode.Clear();
                szorderdlycode.Clear();
                szordervchtype.Clear();
                szgoodsbatchid.Clear();
                szbarcode.Clear();
                szinvocetotal.Clear();
                szprojectid.Clear();
                szusefulenddate.Clear();
                szretailprice.Clear();
                szhandinputzero.Clear();
                szpstatus.Clear();
                szvipcardid.Clear();
                szpromovchcode.Clear();
                szpdummycode.Clear();
                szpromotype.Clear();
                szfeetotal.Clear();
                szstufftotal.Clear();
                szmentotal.Clear();
                szproduretotal.Clear();
                szinprice.Clear();
                szintotal.Clear();
                szsideqty.Clear();
                szpgmancode.Clear();
                szsnmancode.Clear();
                szpjobmancode.Clear();
                szpgholqty.Clear();
                szpgholinqty.Clear();
                szdlyorder.Clear();
                szhandzerocost.Clear();
                szinputcostprice.Clear();
                szorderuniqueid.Clear();
                szrationqty.Clear();
                szmenid.Clear();
                szistypeid.Clear();
                typestate.Clear();
                yearperiod.Clear();
                invocetotal.Clear();
                upnumber.Clear();
                dlyorder.Clear();
                kwmancode.Clear();
                acceptqty.Clear();
                accepgholinqty.Clear();
                acceppgholqty.Clear();
                acceptsideqty.Clear();
                uniqueid.Clear();
                assacceptqty.Clear();
                sltypeid.Clear();
                sltypeid2.Clear();
                prodprice.Clear();
                othertotal.Clear();
                backqty.Clear();
                olddlyorder.Clear();
                forceover.Clear();
                requestdate.Clear();
                fctypeid.Clear();
                fcrate.Clear();
                fctotal.Clear();
                protaxrate.Clear();
                prointaxprice.Clear();
                protaxamount.Clear();
                prointaxtotal.Clear();
                customer.Clear();
                bomtype.Clear();
                bomvchcode.Clear();
            }
        }

        /// <summary>
        /// Writes one accounting row per entry through InsertAccountProc, one call per row rather
        /// than in batches. A null list does nothing.
        /// </summary>
        public void SaveDlyA(DbHelper dbHelper, IList accountDetails, int billOpenBillState = 0)
        {
            if (accountDetails == null)
            {
                return;
            }

            foreach (IHashObject d in accountDetails)
            {
                // Rows whose total is 0, or have no total, are skipped. So a list of only
                // zero-total rows makes no calls.
                if (d.GetValue<decimal>("total", 0) == 0)
                {
                    continue;//批发额为空不保存
                }
                if (d.GetValue<string>("atypeid", string.Empty) == string.Empty && d.GetValue<decimal>("total", 0) == 0)
                {
                    continue;
                }
                InsertAccountProc dlyA = new InsertAccountProc();
                // The codes are written into the caller's row objects before the call. In modify
                // state the new code goes to modivchcode and the old one to vchcode, and these
                // keys stay on the rows afterwards.
                if (billOpenBillState == 4)
                {
                    d["modivchcode"] = BillIndex.VchCode;
                    d["vchcode"] = BillIndex.OldVchCode;
                }
                else
                {
                    d["vchcode"] = BillIndex.VchCode;
                }

                dlyA.Run(dbHelper, d);
                IHashObject sp_ReturnValues = dlyA.ReturnValues.GetValue<IHashObject>("returnValue");

                // Any negative code throws, and rows after the failing one are not written.
                if (sp_ReturnValues.GetValue<int>("returnValue") < 0)
                {
                    throw new MessageException("保存失败，请稍后重试！");
                }
            }
        }

        /// <summary>
        /// 更新xw_dsf,修改
        /// </summary>
        /// <param name="bill">IHashObject</param>
        public void UpdateXwVsfProc(DbHelper dbHelper, IHashObject bill)
        {
            // Updates the header custom fields from the bill's vsfdata object. Nothing happens
            // when it is absent or empty.
            IHashObject dsfData = bill.GetValue<IHashObject>("vsfdata");

            if (dsfData == null || dsfData.Count == 0)
            {
                return;
            }

            // The modify flag, bill code and type come from BillIndex and are written into the
            // vsfdata object the bill holds, so they are visible to the caller afterwards.
            dsfData["nmodi"] = BillIndex.IsModi;
            dsfData["nvchcode"] = BillIndex.VchCode;
            dsfData["nvchtype"] = BillIndex.VchType;

            UpdateXwVsfProc updateProc = new UpdateXwVsfProc();
            updateProc.Run(dbHelper, dsfData);
        }

        /// <summary>
        /// 更新表体自定义字段
        /// </summary>
        /// <param name="details"></param>
        /// <param name="dbHelper"></param>
        /// <param name="vchcode">批量过账保存</param>
        public void UpdateXwDsfProc(DbHelper dbHelper, IList details, int? vchcode = null, int? vchtype = null)
        {
            // Sends per-row custom fields xw_dsf1 to xw_dsf10 in the same packed batch format as
            // SaveBakdly. When vchcode and vchtype are both passed, they replace the BillIndex
            // values for batch post and save.
            IHashObject dsfData = null;
            int currentRow = 0;
            // The batch size is worked out over all detail rows, while the batches below count
            // only rows that carry dsfdata. Example: 120 rows of which 30 have dsfdata gives one
            // call of 30 rows under a size of 50.
            int saveMaxRow = GetSaveMaxRow(details);
            int loopRow = 0;    //保存成功计数
            int loopSave = 0;   //保存成功的次数
            string separator = "ǒǜ";

            string nmodi = string.Empty;
            string nvchcode = string.Empty;
            string nvchtype = string.Empty;

            StringBuilder szLRowID = new StringBuilder();
            StringBuilder ndlyorder = new StringBuilder();
            StringBuilder sxw_dsf1 = new StringBuilder();
            StringBuilder sxw_dsf2 = new StringBuilder();
            StringBuilder sxw_dsf3 = new StringBuilder();
            StringBuilder sxw_dsf4 = new StringBuilder();
            StringBuilder sxw_dsf5 = new StringBuilder();
            StringBuilder sxw_dsf6 = new StringBuilder();
            StringBuilder sxw_dsf7 = new StringBuilder();
            StringBuilder sxw_dsf8 = new StringBuilder();
            StringBuilder sxw_dsf9 = new StringBuilder();
            StringBuilder sxw_dsf10 = new StringBuilder();

         
            // The builders are created again before use, so every call starts with empty builders.
            szLRowID = new StringBuilder();
            ndlyorder = new StringBuilder();
            sxw_dsf1 = new StringBuilder();
            sxw_dsf2 = new StringBuilder();
            sxw_dsf3 = new StringBuilder();
            sxw_dsf4 = new StringBuilder();
            sxw_dsf5 = new StringBuilder();
            sxw_dsf6 = new StringBuilder();
            sxw_dsf7 = new StringBuilder();
            sxw_dsf8 = new StringBuilder();
            sxw_dsf9 = new StringBuilder();
            sxw_dsf10 = new StringBuilder();
            
            // Only rows with dsfdata are sent, so the batches are counted over those rows.
            List<IHashObject> dsfRows = details.Cast<IHashObject>().Where(r => r.GetValue<IHashObject>("dsfdata", new HashObject()).Count > 0).ToList();
            // With no row carrying dsfdata the loop body never runs and UpdateBSXwDsfProc is not
            // called.
            foreach (IHashObject d in dsfRows)
            {
                if (currentRow < saveMaxRow && currentRow + (loopSave * saveMaxRow) < dsfRows.Count)
                {
                    dsfData = d.GetValue<IHashObject>("dsfdata");

                    // Every row in dsfRows already passed the non-empty test, so this skip only
                    // guards against a null read.
                    if (dsfData == null || dsfData.Count == 0)
                    {
                        continue;
                    }

                    loopRow++;
                    //行号
                    szLRowID.Append(separator + loopRow.ToString());

                    // Both arguments must be non-null for the batch path. With only one given, the
                    // BillIndex values are used.
                    if (vchcode != null && vchtype != null)
                    {
                        //批量过账和保存
                        nmodi = "0";
                        nvchcode = vchcode.ToString();
                        nvchtype = vchtype.ToString();
                        ndlyorder.Append(separator + d.GetValue<string>("dlyorder", "0"));
                    }
                    else
                    {
                        // Type 147 always sends modify flag 0. Other types send BillIndex.IsModi.
                        nmodi = BillIndex.VchType == 147 ? "0" : BillIndex.IsModi.ToString();
                        nvchcode = BillIndex.VchCode.ToString();
                        nvchtype = BillIndex.VchType.ToString();
                        // For types 7 and 8, a positive olddlyorder is sent in place of dlyorder.
                        // For example, a row with olddlyorder 12 and dlyorder 30 sends 12, and one
                        // with olddlyorder 0 sends 30.
                        if (BillIndex.VchType == 7 || BillIndex.VchType == 8)
                        {
                            if (d.GetValue<int>("olddlyorder", 0) > 0)
                            {
                                ndlyorder.Append(separator + d.GetValue<string>("olddlyorder", "0"));
                            }
                            else 
                            {
                                ndlyorder.Append(separator + d.GetValue<string>("dlyorder", "0"));
                            }
                           
                        }
                        else
                        {
                            ndlyorder.Append(separator + d.GetValue<string>("dlyorder", "0"));
                        }
                    }
                    sxw_dsf1.Append(separator + dsfData.GetValue<string>("xw_dsf1", string.Empty));
                    sxw_dsf2.Append(separator + dsfData.GetValue<string>("xw_dsf2", string.Empty));
                    sxw_dsf3.Append(separator + dsfData.GetValue<string>("xw_dsf3", string.Empty));
                    sxw_dsf4.Append(separator + dsfData.GetValue<string>("xw_dsf4", string.Empty));
                    sxw_dsf5.Append(separator + dsfData.GetValue<string>("xw_dsf5", string.Empty));
                    sxw_dsf6.Append(separator + dsfData.GetValue<string>("xw_dsf6", string.Empty));
                    sxw_dsf7.Append(separator + dsfData.GetValue<string>("xw_dsf7", string.Empty));
                    sxw_dsf8.Append(separator + dsfData.GetValue<string>("xw_dsf8", string.Empty));
                    sxw_dsf9.Append(separator + dsfData.GetValue<string>("xw_dsf9", string.Empty));
                    sxw_dsf10.Append(separator + dsfData.GetValue<string>("xw_dsf10", string.Empty));

                    currentRow++;
                    if (currentRow + (loopSave * saveMaxRow) < dsfRows.Count && currentRow < saveMaxRow)
                    {
                        continue;
                    }
                }

                // nmodi, nvchcode and nvchtype are single values set from the last row of the
                // batch. They are the same for every row in a call.
                UpdateBSXwDsfProc updateBSProc = new UpdateBSXwDsfProc();
                IHashObject bsData = new HashObject();
                bsData["szrowid"] = szLRowID.ToString();
                bsData["nmodi"] = nmodi;
                bsData["nvchcode"] = nvchcode;
                bsData["nvchtype"] = nvchtype;
                bsData["ndlyorder"] = ndlyorder.ToString();
                bsData["xw_dsf1"] = sxw_dsf1.ToString();
                bsData["xw_dsf2"] = sxw_dsf2.ToString();
                bsData["xw_dsf3"] = sxw_dsf3.ToString();
                bsData["xw_dsf4"] = sxw_dsf4.ToString();
                bsData["xw_dsf5"] = sxw_dsf5.ToString();
                bsData["xw_dsf6"] = sxw_dsf6.ToString();
                bsData["xw_dsf7"] = sxw_dsf7.ToString();
                bsData["xw_dsf8"] = sxw_dsf8.ToString();
                bsData["xw_dsf9"] = sxw_dsf9.ToString();
                bsData["xw_dsf10"] = sxw_dsf10.ToString();
                updateBSProc.Run(dbHelper, bsData);        

                //进入此行表示保存成功

                currentRow = 0;
                // Reached after every call, since this procedure's result is not checked. The
                // clears below start the next batch empty.
                loopSave++;

                //清除变量
                szLRowID.Clear();
                ndlyorder.Clear();
                sxw_dsf1.Clear();
                sxw_dsf2.Clear();
                sxw_dsf3.Clear();
                sxw_dsf4.Clear();
                sxw_dsf5.Clear();
                sxw_dsf6.Clear();
                sxw_dsf7.Clear();
                sxw_dsf8.Clear();
                sxw_dsf9.Clear();
                sxw_dsf10.Clear();
            }
        }

        /// <summary>
        /// Opens its own connection from the database name and runs the draft-delete procedure with
        /// the current and previous codes. isPhysical is not read.
        /// </summary>
        public void DeleteSaveDraft(string dbName, bool isPhysical = false)
        {
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                IHashObject data = new HashObject();
                data["producttrade"] = BillIndex.ProductTrade;
                data["nmodi"] = BillIndex.IsModi;
                data["vchtype"] = BillIndex.VchType;
                data["newvchcode"] = BillIndex.VchCode;
                data["oldvchcode"] = BillIndex.OldVchCode;

                DeleteSaveDraftProc deleteSaveDraftProc = new DeleteSaveDraftProc();
                deleteSaveDraftProc.Run(dbHelper, data);
            }
        }

        /// <summary>
        /// 调用 z_createDraftDly 存储过程
        /// </summary>
        /// <returns></returns>
        public IHashObject CreateDraftDly(DbHelper dbHelper, IHashObject data, string procName)
        {
            // Chooses the procedure by exact, case-sensitive name. An unknown name returns an
            // empty HashObject without calling anything.
            IHashObject spReturnData = new HashObject();
            Proc spObject = null;
            switch (procName)
            {
                case ("Z_createDraftDly"):
                    spObject = new CreateDraftDlyProc();
                    break;
                case "z_createApplyDly":
                    // The apply path ignores data and builds its own parameters from BillIndex.
                    // Its result is returned by the null check below, because spObject stays null.
                    spReturnData = CreateApplyDly(dbHelper);
                    break;                    
                default:
                    break;
            }
            if (spObject == null) { return spReturnData; }
            spObject.Run(dbHelper, data);

            return spObject.ReturnValues.GetValue<IHashObject>("returnValue");
        }

        /// <summary>
        /// Builds the apply-bill detail from the saved header. The new and old codes come from
        /// BillIndex and the type filters are left empty.
        /// </summary>
        public IHashObject CreateApplyDly(DbHelper dbHelper)
        {
            CreateApplyDlyProc spObject = new CreateApplyDlyProc();
            IHashObject data = new HashObject();
            data["newvchcode"] = BillIndex.VchCode;
            data["oldvchcode"] = BillIndex.OldVchCode;
            data["dtypeid"] = string.Empty;
            data["ktypeid"] = string.Empty;
            data["etypeid"] = string.Empty;
            data["ptypeid"] = string.Empty;
            data["hightauditstatus"] = BillIndex.HightauditStatus;
            spObject.Run(dbHelper, data);

            return spObject.ReturnValues.GetValue<IHashObject>("returnValue");
        }
        /// <summary>
        /// 调用 za_createDly 存储过程
        /// </summary>
        /// <returns>生成dly的结果(返回dlyord)</returns>
        public IHashObject CreateDly(DbHelper dbHelper, int billOpenBillSate = 0)
        {
            // Modify state runs ModifyDlyProc with mode 'M', modiVchCode as the new code and
            // vchcode as the old one. Any other state runs CreateDlyProc with vchcode as the new
            // code and oldvchcode as the old one.
            Proc spObject = null;
            IHashObject data = new HashObject();
            if (billOpenBillSate == 4)
            {
                spObject = new ModifyDlyProc();
               
                data["cmode"] = 'M';
                data["modiVchCode"] = BillIndex.VchCode;
                data["vchcode"] = BillIndex.OldVchCode;
            }
            else
            {
                
                spObject = new CreateDlyProc();
              
                data["vchcode"] = BillIndex.VchCode;
                data["oldvchcode"] = BillIndex.OldVchCode;
            }

            // The type filters are sent empty and unit as 0. Only the codes and the high-audit
            // status vary between calls.
            data["ptypeid"] = string.Empty;
            data["btypeid"] = string.Empty;
            data["atypeid"] = string.Empty;
            data["ktypeid"] = string.Empty;
            data["kwtypeid"] = string.Empty;
            data["unit"] = 0;
            data["hightauditstatus"] = BillIndex.HightauditStatus;

            spObject.Run(dbHelper, data);

            return spObject.ReturnValues.GetValue<IHashObject>("returnValue");
        }

        /// <summary>
        /// 调用 za_AfterSettleDeleteDraft 存储过程
        /// </summary>
        /// <param name="dbHelper"></param>
        public void AfterSettleDeleteDraft(DbHelper dbHelper)
        {
            // Sends only the previous code, because by this point SaveDlyndx has already replaced
            // VchCode with the new one.
            IHashObject data = new HashObject();
            //已在保存的时候改过id，检查是看原id
            data["oldvchcode"] = BillIndex.OldVchCode;

            AfterSettleDeleteDraftProc spObject = new AfterSettleDeleteDraftProc();
            spObject.Run(dbHelper, data);
        }

        /// <summary>
        /// 调用za_DeleteSaveDraft
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="isPhysical"></param>
        public void DeleteSaveDraft(DbHelper dbHelper, bool isPhysical = false)
        {
            // Does the same work as the database-name overload but on the caller's connection, so
            // it can share the caller's transaction. isPhysical is not read.
            IHashObject data = new HashObject();
            data["producttrade"] = BillIndex.ProductTrade;
            data["nmodi"] = BillIndex.IsModi;
            data["vchtype"] = BillIndex.VchType;
            data["newvchcode"] = BillIndex.VchCode;
            data["oldvchcode"] = BillIndex.OldVchCode;
            DeleteSaveDraftProc deleteSaveDraftProc = new DeleteSaveDraftProc();

            deleteSaveDraftProc.Run(dbHelper, data);
        }

        /// <summary>
        /// 检查互斥区域bakdly是否存在
        /// </summary>
        /// <param name="dbHelper"></param>
        /// <param name="isPhysical"></param>
        /// <returns></returns>
        public IHashObject CheckMutuBakDly(DbHelper dbHelper, bool isPhysical = false)
        {

            // Sends both codes and the modify flag so the check can compare the bill before and
            // after the change.
            IHashObject data = new HashObject();
            //旧的需被修改
            data["modidly"] = BillIndex.IsModi;
            //0不检查 1过账检查 2新增或保存检查
            data["checkmode"] = BillIndex.CheckMode;
            data["vchcode"] = BillIndex.VchCode;
            data["vchtype"] = BillIndex.VchType;
            data["oldvchcode"] = BillIndex.OldVchCode;

            Proc spObject = null;

            // isPhysical only chooses between the two checking procedures. Their parameters are
            // identical.
            if (isPhysical)
            {
                spObject = new CheckMutuPhysicalDlyProc();
            }
            else
            {
                spObject = new CheckMutuBakDlyProc();
            }

            spObject.Run(dbHelper, data);
            IHashObject spReturn = spObject.ReturnValues.GetValue<IHashObject>("returnValue");
            //检查返回如果为0，表示没有需要提示的信息
            if (spReturn.GetValue<int>("erroNum", 0) == 0)
            {
                // A zero or missing erroNum means there is nothing to report, and the caller gets
                // null instead of an object.
                return null;
            }
            //否则有需要提示的信息
            else
            {
                // The result holds the procedure's table, with the error number under the key
                // checkmode, for the caller to show.
                HashObject hashResult = new HashObject();
                hashResult["table"] = spReturn.GetValue<DataTable>("table");
                hashResult["checkmode"] = spReturn["erroNum"];

                return hashResult;
            }
        }

        /// <summary>
        /// 检测某张单据是否存在
        /// </summary>
        /// <returns></returns>
        public string CheckDlyExist(string dbName, int vchCode, int vchType)
        {
            // Returns an empty string when the bill exists, and otherwise a message naming what
            // may have removed it.
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                string sql = string.Empty;
                string tableName = string.Empty;
                string strError = string.Empty;
                // Code 0 is treated as a bill not yet saved and reported as existing, without a
                // query.
                if (vchCode == 0)
                {
                    return string.Empty;
                }
                // Each type maps to the index table that stores it and to the action word used in
                // the message. Unlisted types fall back to dlyndx.
                switch (vchType)
                {
                                  
                    case 7: //订货单
                    case 8: //退货单
                        tableName = "DlyNdxOrder";
                        strError = @"删除";
                        break;
                    case 12://08零售单
                    case 13://09零售退货单
                        tableName = "DlyNdxRetail";
                        strError = @"删除";
                        break;
                    case 147://请购单
                    case 184://请购退单
                        tableName = "ApplyGoodsNdx";
                        strError = @"删除";
                        break;                    
                    case 901:
                    case 902://08结算单
                        tableName = "AQPriceNdx";
                        strError = @"删除";
                        break;
                    case 160://受订
                        tableName = "IsOrderNdx";
                        strError = @"删除";
                        break;
                    case 163: //报溢单
                    case 164: //报损单
                    case 165: //调拨单
                    case 166: //盘点单
                    // Type 913 is grouped with the stock types and checks StockDlyndx, while the
                    // other 91x types below check IniDlyndx.
                    case 913: //物上盘点单
                        tableName = "StockDlyndx";
                        strError = @"删除";
                        break;
                    case 162:
                        tableName = "DistNDX";
                        strError = @"删除";
                        break;
                    case 187:
                        tableName = "dlyndx";
                        strError = @"验收";
                        break;
                    case 179:
                        tableName = "RequisitionNdx";
                        strError = @"删除";
                        break;
                  
                    case 912:
                    case 914:
                    case 915:
                    case 916:
                    case 917:
                    case 918:                   
                        tableName = "IniDlyndx";
                        strError = @"删除或过账";
                        break;
                    default:
                        tableName = "dlyndx";
                        strError = @"删除或过账";
                        break;
                }

                // The statement is built from one of the fixed table names above and the integer
                // code only.
                sql = "Select Count(1) cnt From " + tableName + " Where vchcode =  " + vchCode.ToString();

                IHashObject cntRow = dbHelper.SelectFirstRow(sql);
                // A missing row, an empty row or a zero count all count as not found.
                if (cntRow == null || cntRow.Count == 0 || cntRow.GetValue<int>("cnt", 0) == 0)
                {
                    return "该单据不存在，可能已被" + strError + "。";
                }
                return string.Empty;
            }
        }
        #endregion Public 方法

        #region Private 方法

        /// <summary>
        /// 获取批量保存时的最大行数
        /// </summary>
        /// <param name="details">明细集合</param>
        /// <returns></returns>
        private static int GetSaveMaxRow(IList details)
        {
            // Returns the batch size for packed saves. Rows are counted until the comma-joined
            // ptypeid text passes 7000 characters, and the count is then capped.
            int saveMaxRow = 200;//一次性保存数量
            int rowCount = 0;

            #region 获取 物料ID合计长度

            string ptypeidString = string.Empty;
            for (; rowCount < details.Count; rowCount++)
            {
                // Rows must be HashObject instances, since the cast result is used without a null
                // test.
                IHashObject detail = details[rowCount] as HashObject;
                // If any scanned row lacks ptypeid, 200 is returned straight away without the caps
                // below.
                if (!detail.ContainsKey("ptypeid"))
                {
                    return saveMaxRow;
                }

                // This test passes only once rowCount reaches 201, so a list of more than 201 rows
                // with short ids returns 200.
                if (rowCount > saveMaxRow)//超过最大行则直接返回
                {
                    return saveMaxRow;
                }

                ptypeidString += "," + detail.GetValue<string>("ptypeid");
                // Breaking here leaves rowCount at the index of the row that crossed the limit,
                // which equals the number of rows that fit. Example: crossing on the 41st row
                // returns 40.
                if (ptypeidString.Length > 7000)
                {
                    break;
                }
            }

            #endregion 获取 物料ID合计长度

            // The three caps run in sequence, so any count above 50 ends as 50. Example: 120 rows
            // become 100 and then 50, while 30 rows stay 30 and an empty list gives 0.
            if (rowCount > 150)
            {
                rowCount = 150;
            }
            if (rowCount > 100)
            {
                rowCount = 100;
            }
            if (rowCount > 50)
            {
                rowCount = 50;
            }
            return rowCount;
        }
        #endregion Private 方法

        #region 请购转订货单 复制订货单 验收
        /// <summary>
        /// 读取请购单数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadApplyBillNdx(string dbName, IHashObject data)
        {
            // Opens its own connection and returns the procedure's table of apply-bill header data
            // for the given parameters.
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                RationManageProc proc = new RationManageProc();
                proc.Run(dbHelper, data);

                return proc.ReturnValues.GetValue<System.Data.DataTable>("returnValue");
            }
        }

        /// <summary>
        /// 读取请购单数据
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public System.Data.DataTable LoadApplyBillDly(string dbName, IHashObject data)
        {
            // Same pattern as LoadApplyBillNdx but with GetRationManageProc, which returns the
            // apply-bill detail table.
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                GetRationManageProc proc = new GetRationManageProc();
                proc.Run(dbHelper, data);

                return proc.ReturnValues.GetValue<System.Data.DataTable>("returnValue");
            }
        }
        /// <summary>
        /// 请购单是否没有被验收
        /// </summary>
        /// <param name="vchcode"></param>
        /// <returns></returns>
        public bool IsNotAccept(string dbName, int vchcode)
        {
            // Returns true when dlyndx holds a row for this code whose isAccept is 0. A missing
            // bill also returns false.
            string sql = "SELECT * FROM dlyndx WHERE isAccept = 0 AND vchcode = " + vchcode.ToString();
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteSQL(sql).Rows.Count > 0;
            }

        }

        /// <summary>
        /// 更新请购单dly的限量数量和备注
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public int UpdateDlyRation(string dbName, IHashObject data)
        {
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                // Passes the caller's data straight to the procedure and returns its integer
                // returnValue.
                UpdateDlyRationProc proc = new UpdateDlyRationProc();
                proc.Run(dbHelper, data);

                return proc.ReturnValues.GetValue<int>("returnValue");
            }
        }
        /// <summary>
        /// 调用存储过程生成订货单表体和表头
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        public IHashObject CreateDly(string dbName, IHashObject queryParam)
        {
            // The database-name overload opens its own connection and passes the caller's
            // parameters straight to CreateDlyProc, without reading BillIndex.
            using (DbHelper dbHelper = GraspDBHelper.GetDbHelper(dbName))
            {
                CreateDlyProc proc = new CreateDlyProc();
                proc.Run(dbHelper, queryParam);

                return proc.ReturnValues.GetValue<IHashObject>("returnValue");
            }
        }
        #endregion

        /// <summary>
        /// 调用存储过程获取审核工作流名
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="data"></param>
        /// <param name="dbHelper"></param>
        /// <returns></returns>
        public IHashObject GetFlowName(string dbName, IHashObject data, DbHelper dbHelper = null)
        {
            DbHelper sqlHelper = dbHelper;
            
            IHashObject para = new HashObject();
            // mode and vchtype are read from data without a default, while the level, old code and
            // names default to 0 or empty.
            para["nmode"] = data["mode"];
            para["vchtype"] = data["vchtype"];
            para["vchcode"] = data["vchcode"];
            para["oldvchcode"] = data.GetValue<int>("oldvchcode", 0);
            para["level"] = data.GetValue<int>("level", 0);
            para["name1"] = data.GetValue<string>("name1", string.Empty);
            para["name2"] = data.GetValue<string>("name2", string.Empty);
            para["name3"] = data.GetValue<string>("name3", string.Empty);
            para["name4"] = data.GetValue<string>("name4", string.Empty);
            para["name5"] = data.GetValue<string>("name5", string.Empty);
            GetFlowNameProc proc = new GetFlowNameProc();
            // With no connection passed in, a new one is opened from dbName and disposed after the
            // call. A connection passed in is used as is and left open for the caller.
            if (sqlHelper == null)
            {
                using (sqlHelper = GraspDBHelper.GetDbHelper(dbName))
                {
                    proc.Run(sqlHelper, para);
                }
            }
            else 
            {
                proc.Run(sqlHelper, para);
            }
            return proc.ReturnValues.GetValue<IHashObject>("returnValue");
        }

    }
}
