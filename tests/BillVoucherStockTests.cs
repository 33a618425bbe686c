/*
 * Runs the retail-bill, voucher, apply-bill, stock-count and offline-upload actions through the
 * shared Host with its login token, checking both the JSON answers and the SQL written to the
 * journal. The tests rely on fixed answers: SaveBill hands out vchcodes 7101 and 7102, 7105 is a
 * hung-up bill, 7107 a pending-account bill, 7201 the voucher and 7501 the apply bill, and several
 * tests reuse these numbers. Each check of written SQL first takes a JournalMark so that only the
 * action's own lines are searched.
 */
using System;
using Carpa.Web.Script;
using DLL.Utils;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Jobs 11-17, 25, 26 (retail bills, posting, hung-up bills, queries, pending accounts, vouchers,
    /// apply bills, stock count, offline upload) through the started app and the stand-in's journal.
    /// </summary>
    [Collection("host")]
    public class BillVoucherStockTests
    {
        /// <summary>
        /// Prefix put before each row's value in multi-row fields: two rows are S+a+S+b, and the
        /// journal shows the bound parameters with the same prefixes, e.g. QTY=ǒǜ0ǒǜ0 for two rows.
        /// </summary>
        private const string S = "ǒǜ";
        private readonly Host host;

        public BillVoucherStockTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Serialises body with Host.Json and posts it under the shared token; nested bill data is
        /// serialised to a string first, because the actions take it as a JSON string inside the
        /// body.
        /// </summary>
        private IHashObject Post(string action, object body)
        {
            return host.Post(action, Host.Json(body), host.Token);
        }

        private IHashObject Get(string action, string query)
        {
            return host.Get(action, query, host.Token);
        }

        /// <summary>
        /// One retail bill with a single product line and a single account line, both for 20 (2 ×
        /// 10); details and accountDetails are single objects whose fields carry S-prefixed row
        /// values. btypeid is a parameter so a test can pass an unknown unit.
        /// </summary>
        private static object RetailBill(string btypeid)
        {
            return new
            {
                saveoption = "0", billdate = "2024-05-01", order = "LS-2024-05-01-0001", btypeid, etypeid = "00001", ktypeid = "00001",
                vchtype = "12", draft = "2", operatorid = "00001", realtotal = 20, worknum = 7001, menid = 1, ispos = 1, posid = 1,
                details = new { saveoption = "0", savedupdata = "0", rowid = S + "1", colrowno = S + "1", ptypeid = S + "00001", qty = S + "2", price = S + "10", total = S + "20" },
                accountDetails = new { saveoption = "0", savedupdata = "0", rowid = S + "1", atypeid = S + "000040000300007", btypeid = S + "00001", etypeid = S + "00001", ktypeid = S + "00001", total = S + "20" }
            };
        }

        /// <summary>
        /// GetRetailVch query for the single day 2024-05-01; tests append type and page, or swap
        /// bdate or number with Replace.
        /// </summary>
        private const string Vch = "operatorid=00001&bdate=2024-05-01&edate=2024-05-01&btypeid=00001&ktypeid=00001&etypeid=00001&etype2id=00001&menID=1&limit=10&number=";

        [Fact]
        public void SaveBillWritesTheHeaderThenItsLinesUnderTheNewVchcodes()
        {
            long mark = host.JournalMark();
            // billData is a JSON string inside the JSON body, so the bill is serialised twice.
            var ret = Post("Bill/SaveBill", new { saveMode = 0, billData = Host.Json(RetailBill("00001")) });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            // The retail and backup vchcodes and the uniqueid come back from the save;
            // SaveBillDlyA and the posting test use the same 7101/7102 pair.
            Assert.Equal("7101", ret.GetValue<string>("retailvchcode"));
            Assert.Equal("7102", ret.GetValue<string>("bakvchcode"));
            Assert.Equal("5b0e61c2-7101-4d5e-9f3a-2f6c1d7a7101", ret.GetValue<string>("uniqueid"));
            string journal = host.JournalSince(mark);
            // The header procedure carries the bill's date, number and unit; the line call carries
            // the new vchcodes with an empty VCHTYPE, and fields the account line lacks are bound
            // as S alone or S+0 (KWTYPEID, PTYPEID, QTY).
            Assert.Contains("PROC p_hh_SaveretailNdx @SaveOption=0 @Date=2024-05-01 @Number=LS-2024-05-01-0001 @BTYPEID=00001", journal);
            Assert.Contains("@szRowId=ǒǜ1 @RetailVCHCODE=7101 @BakVCHCODE=7102 @VCHTYPE= @ColRowNo=ǒǜ1", journal);
            Assert.Contains("@ATYPEID=ǒǜ000040000300007 @BTYPEID=ǒǜ00001 @ETYPEID=ǒǜ00001 @KTYPEID=ǒǜ00001 @KWTYPEID=ǒǜ @PTYPEID=ǒǜ @QTY=ǒǜ0 ", journal);

            mark = host.JournalMark();
            // The payment is split over two account lines, 15 + 5 = 20, against the same vchcode
            // pair, and both QTY values are bound as 0.
            ret = Post("Bill/SaveBillDlyA", new { retailVchcode = "7101", bakVchcode = "7102", billData = Host.Json(new { atypeid = S + "000040000300007" + S + "000040000300008", total = S + "15" + S + "5" }) });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Contains("@RetailVCHCODE=7101 @BakVCHCODE=7102", host.JournalSince(mark));
            Assert.Contains("@QTY=ǒǜ0ǒǜ0 ", host.JournalSince(mark));
        }

        [Fact]
        public void PostingChecksTheBillDraftsItPostsItAndClearsTheBackup()
        {
            long mark = host.JournalMark();
            // CheckMutuRetailData runs one check procedure per mode, and all six modes 503-506,
            // 514 and 517 must appear for 7101; their order is not checked.
            Assert.Equal(0, Post("Bill/CheckMutuRetailData", new { saveOption = 0, vctype = 12, vchcode = 7101 }).GetValue<int>("errorcode"));
            // CreateDraftDly answers the bill's ktypeid and kwtypeid (00001, 00002), and its SQL
            // calls z_createRetailDly and sets DRAFT to 3 for 7101.
            var draft = Post("Bill/CreateDraftDly", new { tradeVersion = 0, modiDly = 0, draft = 3, vchtype = 12, vchcode = 7101, oldVchcode = 0, saveoption = 0 });
            Assert.Equal(0, draft.GetValue<int>("errorcode"));
            Assert.Equal("00001", draft.GetValue<string>("ktypeid"));
            Assert.Equal("00002", draft.GetValue<string>("kwtypeid"));
            // CreateDly posts backup bill 7102, books its gathering for the total 20 and writes
            // gatherdate into GatheringDate; ClearDlyRetailData then deletes the 7101/7102 pair.
            Assert.Equal(0, Post("Bill/CreateDly", new { vchcode = 7102, oldVchcode = 0, hightauditstatus = 0, btypeid = "00001", total = 20, retailvchcode = 7101, gatherdate = "2024-05-01" }).GetValue<int>("errorcode"));
            Assert.Equal(0, Post("Bill/ClearDlyRetailData", new { tradeVersion = 0, saveOption = 0, retailVchcode = 7101, bakVchcode = 7102, total = 20 }).GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            foreach (int mode in new[] { 503, 504, 505, 506, 514, 517 })
                Assert.Contains("PROC p_hh_CheckMutuRetailDly @CheckMode=" + mode + " @SaveOption=0 @VCHCODE=7101 @VCHTYPE=12", journal);
            Assert.Contains("PROC z_createRetailDly @oldVchcode=0 @newvchcode=7101", journal);
            Assert.Contains("UPDATE DLYNDXRETAIL SET DRAFT = 3 WHERE VCHCODE = @vchcode | @vchcode=7101", journal);
            Assert.Contains("PROC Z_CreateDly @nVchcode=7102 @noldVchcode=0", journal);
            Assert.Contains("PROC Lcb_SaveToGatheringDly @szBTypeID=00001 @nVchCode=7102 @nGatheringVchCode=7102 @dTotal=20", journal);
            Assert.Contains("GatheringDate = '2024-05-01' WHERE VCHCODE = @vchcode | @vchcode=7102", journal);
            Assert.Contains("PROC p_hh_DeleteMutuRetailDly @PRODUCT_TRADE=0 @SaveOption=0 @RetailVCHCODE=7101 @BakVCHCODE=7102", journal);
        }

        [Fact]
        public void HungUpBillsAreFoundListedAndDeletedByShift()
        {
            // HaveHangUpBill takes workNum in the URL and an empty JSON body.
            Assert.True(host.Post("Bill/HaveHangUpBill?workNum=7001", "{}", host.Token).GetValue<bool>("returnvalue"));
            long mark = host.JournalMark();
            // GetHangData binds its four filters as SQL parameters; shift 7001 has hung-up bill
            // 7105, whose lines are then loaded with mode 1.
            var hang = Get("Bill/GetHangData", "draft=4&worknum=7001&btypeid=00001&ktypeid=00001");
            Assert.Equal("7105", Host.Row(hang, "lists").GetValue<string>("vchcode"));
            Assert.Contains("| @draft=4 @worknum=7001 @btypeid=00001 @ktypeid=00001", host.JournalSince(mark));
            Assert.Equal("矿泉水", Host.Row(Get("Bill/GetSubData", "mode=1&vchcode=7105&ktypeid=00001&date=2024-05-01"), "lists").GetValue<string>("pfullname"));
            Assert.Contains("PROC p_hh_GetLoadSubData @cmode=1 @Avchcode=7105 @Aktypeid=00001 @Adate=2024-05-01", host.JournalSince(mark));

            // Deleting by shift 7002 answers returnvalue 1, and afterwards HaveHangUpBill is false
            // for that shift.
            Assert.Equal(1, Post("Bill/DeleteHangUpBill", new { worknum = "7002" }).GetValue<int>("returnvalue"));
            Assert.False(host.Post("Bill/HaveHangUpBill?workNum=7002", "{}", host.Token).GetValue<bool>("returnvalue"));
        }

        [Fact]
        public void RetailBillsAreQueriedMarkedParkedOrOnSiteAndShownInDetail()
        {
            // mode=0 with an empty number answers bill 7101.
            Assert.Equal("7101", Host.Row(Get("Bill/GetRetailVch", "number=&mode=0&operatorid=00001&menid=1"), "lists").GetValue<string>("vchcode"));
            long mark = host.JournalMark();
            // type=0 lists both kinds for the day, two rows in all: the first has type 3, the
            // second type 2, and the journal shows both p_hh_Retail and the pending-account
            // procedure.
            var ret = Get("Bill/GetRetailVch", Vch + "&type=0&page=0");
            Assert.Equal(2, ret.GetValue<int>("totalcount"));
            Assert.Equal(3, Host.Row(ret, "lists", 0).GetValue<int>("type"));
            Assert.Equal(2, Host.Row(ret, "lists", 1).GetValue<int>("type"));
            string journal = host.JournalSince(mark);
            // edate 2024-05-01 is bound as 2024-05-01 23:59:59 so the whole last day matches, and
            // operatorid 00001 is bound both as inputid and OPERATORID.
            Assert.Contains("PROC p_hh_Retail @btypeid=00001 @ktypeid=00001 @etypeid=00001 @inputid=00001 @stardate=2024-05-01 @enddate=2024-05-01 23:59:59 @OPERATORID=00001 @Topmode=1", journal);
            Assert.Contains("PROC p_hh_GetRetailPendAccountList @szBeginDate=2024-05-01 @szEndDate=2024-05-01 23:59:59", journal);

            Assert.Equal("5", Host.Row(Get("Bill/GetRetailVchDetail", "vchcode=7107"), "lists").GetValue<string>("qty"));
            // The line total comes back as the string "20.00" with two decimals, xjtotal as the
            // number 0; isDeposit=0 is bound as IsDeposit.
            ret = Get("Bill/GetRetailVchDly", "vchcode=7101&operatorid=00001&isDeposit=0");
            Assert.Equal("20.00", Host.Row(ret, "lists").GetValue<string>("total"));
            Assert.Equal(0m, ret.GetValue<decimal>("xjtotal"));
            Assert.Contains("PROC p_hh_getretailvchdly @nvchcode=7101 @szoperid=00001 @IsDeposit=0", host.JournalSince(mark));
        }

        [Fact]
        public void PendingAccountsAreListedAndAPaymentBooksAGatheringBill()
        {
            // szEndDate carries its time part URL-encoded, %20 for the space.
            var list = Get("Bill/GetRetailPendAccountList", "szBeginDate=2024-05-01&szEndDate=2024-05-01%2023:59:59&szNumber=&szBtypeID=00002&szEtypeID=00001&szMenID=1&limit=10&page=0");
            Assert.Equal("LS-2024-05-01-0007", Host.Row(list, "lists").GetValue<string>("Number"));

            long mark = host.JournalMark();
            // Two accounts pay 10 + 2.5 = 12.5 against the pending 20.00, and the answer's
            // retailtotal is 7.5, i.e. 20.00 − 12.5.
            var ret = Post("Bill/RetailPendAccountSave", new
            {
                getSelectNumbers = "LS-2024-05-01-0007", vchcode = 7107, fbtypeid = "00002", operatorid = "00001", dpendtotal = "20.00", depid = "",
                atypeList = new[] { new { szatypeid = "000040000300007", money = 10.0 }, new { szatypeid = "000040000300008", money = 2.5 } }
            });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Equal(7.5m, ret.GetValue<decimal>("retailtotal"));
            string journal = host.JournalSince(mark);
            // The gathering bill number uses today's date, not the bill date, with serial 0008 and
            // vchtype 4, and its summary names the settled retail number.
            Assert.Contains("@Number=SK-" + DateTime.Now.ToString("yyyy-MM-dd") + "-0008 @VchType=4 @Summary=pos挂账回款，结算单号为：LS-2024-05-01-0007", journal);
            // The backup gathering is booked for unit 00002 under the new vchcode 7301 with the
            // summed 12.5, and 7301 is then posted with Z_CreateDly.
            Assert.Contains("PROC p_hh_SaveToBakGathering @szBTypeID=00002 @nVchCode=7107 @nGatheringVchCode=7301 @dTotal=12.5 ", journal);
            Assert.Contains("PROC Z_CreateDly @nVchcode=7301", journal);
        }

        /// <summary>
        /// The voucher and apply-bill steps run on Proc classes, which bind the parameters that the
        /// procedure's syscolumns rows list.
        /// </summary>
        [Fact]
        public void AVoucherIsSavedCheckedUpToTheFirstWarningPostedAndItsDraftCleared()
        {
            long mark = host.JournalMark();
            // vchcode 0 with billopenstate 0 saves a new voucher, and the answer carries its
            // assigned vchcode 7201.
            var bill = new
            {
                vchtype = 11, vchcode = 0, billopenstate = 0, draft = 3, date = "2024-05-01", number = "XS-2024-05-01-0001", btypeid = "00001", etypeid = "00001", ktypeid = "00001",
                inputno = "00001", guid = "6f1c7a1e-7201-4c1b-9a7e-2d3c4b5a7201", total = 20, details = new[] { new { colrowno = 1, ptypeid = "00001", qty = 2, price = 10, total = 20 } }
            };
            var ret = Post("PassVchBill/SaveBill", new { billData = Host.Json(bill) });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Equal(7201, ret.GetValue<int>("vchcode"));
            // Checking only mode 509 stops at its warning: errorcode is the mode itself, warnType
            // is 1 and the table row shows qty -3.
            ret = Post("PassVchBill/CheckVchDataNew", new { billData = Host.Json(new { vchtype = 11, vchcode = 7202, draft = 3, checkmodes = "509" }) });
            Assert.Equal(509, ret.GetValue<int>("errorcode"));
            Assert.Equal(1, ret.GetValue<int>("warnType"));
            Assert.Equal("-3", Host.Row(ret, "table").GetValue<string>("qty"));
            // PassVch posts 7201 from draft 3 and DeleteSaveDraft then clears its saved draft;
            // both answer 0.
            Assert.Equal(0, Post("PassVchBill/PassVch", new { billData = Host.Json(new { vchtype = 11, vchcode = 7201, oldvchcode = 0, draft = 3 }) }).GetValue<int>("errorcode"));
            Assert.Equal(0, Post("PassVchBill/DeleteSaveDraft", new { billData = Host.Json(new { vchtype = 11, vchcode = 7201 }) }).GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            // Parameter names here are spelt as the procedure's syscolumns rows give them, so they
            // are lower-case unlike the Bill actions' calls.
            Assert.Contains("PROC Z_Insertdlyndx @date=2024-05-01 @number=XS-2024-05-01-0001 @vchtype=11", journal);
            Assert.Contains("PROC Z_InsertBakdly @szrowid=", journal);
            Assert.Contains("PROC p_hh_CheckMutuBakDly @modidly=0 @checkmode=509", journal);
            Assert.Contains("PROC Z_createDraftDly @modidly=0 @nadraft=3 @oldvchcode=0 @newvchcode=7201", journal);
            Assert.Contains("PROC Z_CreateDly @nvchcode=7201", journal);
            Assert.Contains("PROC p_hh_DeleteSaveDraftDly @product_trade=0 @nmodi=0 @vchtype=11 @newvchcode=7201", journal);
        }

        [Fact]
        public void AModifiedVoucherIsSavedWithTheCustomFieldsOfItsLines()
        {
            long mark = host.JournalMark();
            var bill = new
            {
                vchtype = 11, vchcode = 7201, billopenstate = 4, draft = 3, date = "2024-05-01", number = "XS-2024-05-01-0001", btypeid = "00001", etypeid = "00001", ktypeid = "00001",
                inputno = "00001", guid = "6f1c7a1e-7201-4c1b-9a7e-2d3c4b5a7201", total = 25,
                details = new object[] { new { colrowno = 1, ptypeid = "00001", qty = 2, price = 10, total = 20, dlyorder = 1, dsfdata = new { xw_dsf1 = "红" } }, new { colrowno = 2, ptypeid = "00002", qty = 1, price = 5, total = 5, dlyorder = 2 } }
            };
            var ret = Post("PassVchBill/SaveBill", new { billData = Host.Json(bill) });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            Assert.Contains("PROC Z_Insertdlyndx @date=2024-05-01 @number=XS-2024-05-01-0001 @vchtype=11", journal);
            Assert.Contains("PROC XW_BS_UpdateXwDsf @szrowid=" + S + "1 @nmodi=1 @nvchcode=7201 @nvchtype=11 @ndlyorder=" + S + "1 @xwdsf1=" + S + "红", journal);
        }

        [Fact]
        public void ApplyBillsAreListedWithTheirLinesAndStocked()
        {
            long mark = host.JournalMark();
            // For May the apply-bill list holds QG-2024-05-02-0001, vchcode 7501, whose line has
            // qty 24.
            var ndx = Post("PassVchBill/LoadApplyBillNdx", new { page = 0, limit = 10, posmenid = 1, operatorid = "00001", begindate = "2024-05-01", enddate = "2024-05-31", number = "", mode = 0 });
            Assert.Equal("QG-2024-05-02-0001", Host.Row(ndx, "lists").GetValue<string>("number"));
            Assert.Equal("24", Host.Row(Post("PassVchBill/LoadApplyBillDly", new { page = 0, limit = 10, operatorid = "00001", vchcode = 7501, mode = 0 }), "lists").GetValue<string>("qty"));
            // One accepted line of 6 for line order 1; details goes as a JSON string of an array.
            var line = new { mode = 1, dlyorder = 1, acceptqty = 6, assacceptqty = 6, acceptsideqty = 0, acceptpgholqty = 0, acceptpgholinqty = 0 };
            Assert.Equal(0, Post("PassVchBill/UpdateDlyRation", new { operatorid = "00001", vchcode = 7501, details = Host.Json(new[] { line }) }).GetValue<int>("errorcode"));
            // vchtype 147 answers an audit flow of level 2 with ismultauding true; vchtype 11
            // answers level 0 and false.
            var flow = Get("PassVchBill/IsMultAudingBill", "vchtype=147");
            Assert.Equal(0, flow.GetValue<int>("errorcode"));
            Assert.Equal(2, flow.GetValue<int>("level"));
            Assert.True(flow.GetValue<bool>("ismultauding"));
            var noFlow = Get("PassVchBill/IsMultAudingBill", "vchtype=11");
            Assert.Equal(0, noFlow.GetValue<int>("level"));
            Assert.False(noFlow.GetValue<bool>("ismultauding"));
            string journal = host.JournalSince(mark);
            // Only the procedure names and their leading parameters are checked.
            foreach (string proc in new[] { "p_hh_RationManage @mode=0", "p_hh_GetRationManage", "p_hh_UpdateDlyRation @mode=1 @vchcode=7501", "z_GetFlowName @nmode=1 @nvchtype=147" })
                Assert.Contains("PROC " + proc, journal);
        }

        [Fact]
        public void AStockCountGetsItsTagAndSavesTheCountedLinesWithTheBookStock()
        {
            // AddOneCheckTag answers tag 12 for store 00001, and the save below must carry that
            // updateTag.
            Assert.Equal("12", Post("StockCheck/AddOneCheckTag", new { ktypeid = "00001", operatorid = "00001" }).GetValue<string>("updatetag"));
            long mark = host.JournalMark();
            // Each counted line is its own JSON string inside the checkdata array.
            string line = Host.Json(new { prec = "101", ptypeid = "00001", goodsid = "00001", checkednumber = 18, costmode = "0" });
            var ret = Post("StockCheck/SaveCheckData", new { krec = "1", erec = "1", enddate = "2024-05-01", ktypeid = "00001", etypeid = "00001", operatorid = "00001", checkdata = new[] { line } });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            // Before saving, P_HH_QueryOneGoodsStocks is called for the product with an empty
            // cMode, SLTypeID and KWTypeID.
            Assert.Contains("PROC P_HH_QueryOneGoodsStocks @cMode= @szKTypeID=00001 @szSLTypeID= @szKWTypeID= @szPTypeID=00001", journal);
            // Here values are followed by S (101ǒǜ) rather than preceded; goodsid is bound in
            // @value4 and @value2 is S alone, the counted 18 is @value3 and @value7 is 20.
            Assert.Contains("@value1=101ǒǜ @value2=ǒǜ @value3=18ǒǜ @value4=00001ǒǜ", journal);
            Assert.Contains("@value7=20", journal);
            // The count header is written with checkedmode 1 and the tag 12 from AddOneCheckTag.
            Assert.Contains("@szKtypeid=00001 @szetypeid=00001 @szDate=2024-05-01 @checkedmode=1 @updateTag=12", journal);
        }

        [Fact]
        public void AnOfflineUploadPassesShiftsBillsLinesAndCountsOn()
        {
            const string guid = "3f8a9c2e-7401-4e55-8d21-0c6b5a4f7401";
            // The shift, the retail bill and its line share one dealguid; the line points at its
            // bill by ndx_uniqueid, equal to the bill's uniqueid.
            var bills = new
            {
                dealtype = "1", dealguid = guid,
                leowork = new[] { new { operid = "00001", id = 7401, pos = "POS1", onwork = "2024-05-01 08:00:00", menid = 1, uniqueid = "a1e0c7d2-7401-4b7e-9a55-7d0f3c2b7401" } },
                dlyndxretail = new[] { new { vchcode = 7402, date = "2024-05-01", number = "LS-2024-05-01-0402", vchtype = 12, total = 20, uniqueid = "b2f1d8e3-7402-4c8f-8b66-8e1a4d3c7402" } },
                dlyretail = new[] { new { ndx_uniqueid = "b2f1d8e3-7402-4c8f-8b66-8e1a4d3c7402", vchcode = 7402, ptypeid = "00001", qty = 2, total = 20 } }
            };
            // Counts nest their lines in ptypelist per store, unlike SaveCheckData's JSON string
            // per line.
            var counts = new[] { new { krec = "1", enddate = "2024-05-01", ktypeid = "00001", etypeid = "00001", operatorid = "00001", ptypelist = new[] { new { prec = "101", ptypeid = "00001", checkednumber = 18 } } } };
            long mark = host.JournalMark();
            var ret = Post("TranData/DataUp", new { billdata = Host.Json(bills), checkdata = Host.Json(counts) });
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            // The count result is nested: the answer's checkdata row holds a checkdata object with
            // its own errorcode.
            Assert.Equal(0, Host.Row(ret, "checkdata").GetValue<IHashObject>("checkdata").GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            // Each table goes row by row to its own procedure with DealType and DealGUID,
            // P_HH_DealTmpDlyNdxRetail is called for the deal, and the count writes tag 12.
            Assert.Contains("PROC p_hh_PosTranLEOWORK @DealType=1 @DealGUID=" + guid + " @OPERID=00001 @ID=7401", journal);
            Assert.Contains("PROC p_hh_PosTranDlyNdxRetail @DealType=1 @DealGUID=" + guid + " @Vchcode=7402", journal);
            Assert.Contains("PROC p_hh_PosTranDlyRetail @DealType=1 @DealGUID=" + guid + " @NDX_uniqueID=b2f1d8e3-7402-4c8f-8b66-8e1a4d3c7402", journal);
            Assert.Contains("PROC P_HH_DealTmpDlyNdxRetail @DealType=1 @DealGUID=" + guid, journal);
            Assert.Contains("@checkedmode=1 @updateTag=12", journal);
        }

        [Fact]
        public void AFutureOrMalformedDateIsRefusedWithTheErrorCodeMembersBeforeAnyQuery()
        {
            long mark = host.JournalMark();
            // later and malformed hold the two ErrorCode members' numeric values, so the test
            // follows any change to them.
            int later = (int)ErrorCode.时间大于当前时间, malformed = (int)ErrorCode.时间转换失败;
            // bdate 2024-05-02 after edate 2024-05-01 gets the later code; month 13 with day 45
            // gets the malformed code.
            Assert.Equal(later, Get("Bill/GetRetailVch", Vch.Replace("bdate=2024-05-01", "bdate=2024-05-02") + "&type=0&page=0").GetValue<int>("errorcode"));
            Assert.Equal(malformed, Get("Bill/GetRetailVch", Vch.Replace("bdate=2024-05-01", "bdate=2024-13-45") + "&type=0&page=0").GetValue<int>("errorcode"));
            string pend = "szNumber=&szBtypeID=00002&szEtypeID=00001&szMenID=1&limit=10&page=0";
            // A begin date after the end date gets the later code here too, and day xx the
            // malformed code.
            Assert.Equal(later, Get("Bill/GetRetailPendAccountList", "szBeginDate=2024-05-03&szEndDate=2024-05-01&" + pend).GetValue<int>("errorcode"));
            Assert.Equal(malformed, Get("Bill/GetRetailPendAccountList", "szBeginDate=2024-05-01&szEndDate=2024-05-xx&" + pend).GetValue<int>("errorcode"));
            // An empty vchcode for GetRetailVchDetail also gets the later code.
            Assert.Equal(later, Get("Bill/GetRetailVchDetail", "vchcode=").GetValue<int>("errorcode"));
            // None of these calls reaches a procedure: the journal since the mark has no PROC
            // line.
            Assert.DoesNotContain("PROC", host.JournalSince(mark));
        }

        [Fact]
        public void AnEmptyUnknownOrRefusedBillStopsBeforeTheNextWrite()
        {
            long mark = host.JournalMark();
            // vchcode 0 is answered 5 with "invalid vchcode" before any procedure runs.
            var ret = Post("Bill/CheckMutuRetailData", new { saveOption = 0, vctype = 12, vchcode = 0 });
            Assert.Equal(5, ret.GetValue<int>("errorcode"));
            Assert.Equal("invalid vchcode", ret.GetValue<string>("errormsg"));
            Assert.DoesNotContain("PROC", host.JournalSince(mark));

            // Unknown unit 99999 fails the header save with -133 and its message, and
            // p_hh_SaveRetailDly for the lines is never called.
            ret = Post("Bill/SaveBill", new { saveMode = 0, billData = Host.Json(RetailBill("99999")) });
            Assert.Equal(-133, ret.GetValue<int>("errorcode"));
            Assert.Equal("单位不存在或被分类！", ret.GetValue<string>("errormsg"));
            // Bill 7103 fails check mode 505: errorcode is the negated mode and checkmode names
            // it, and mode 506 never runs for it, so checking stops at the first failure.
            ret = Post("Bill/CheckMutuRetailData", new { saveOption = 0, vctype = 12, vchcode = 7103 });
            Assert.Equal(-505, ret.GetValue<int>("errorcode"));
            Assert.Equal(505, ret.GetValue<int>("checkmode"));
            // Vchcode 7199 cannot be found after posting, and no gathering is booked under it.
            ret = Post("Bill/CreateDly", new { vchcode = 7199, oldVchcode = 0, btypeid = "00001", total = 20, retailvchcode = 7101 });
            Assert.Equal("过账后无法找到该单据！", ret.GetValue<string>("errormsg"));
            // Store 00002 gets no count tag and is answered -1054.
            ret = Post("StockCheck/AddOneCheckTag", new { ktypeid = "00002", operatorid = "00001" });
            Assert.Equal(-1054, ret.GetValue<int>("errorcode"));
            string journal = host.JournalSince(mark);
            Assert.DoesNotContain("PROC p_hh_SaveRetailDly", journal);
            Assert.DoesNotContain("@CheckMode=506 @SaveOption=0 @VCHCODE=7103", journal);
            Assert.DoesNotContain("@nGatheringVchCode=7199", journal);
        }

        [Fact]
        public void EachListTypeKeepsItsOwnBillsEvenWhenNoneMatch()
        {
            // Type 1 is empty, type 2 holds 7107 and type 3 holds 7101; number 0007 matches no
            // type-3 bill, and the list stays empty instead of taking 7107 from type 2.
            Assert.Empty(Get("Bill/GetRetailVch", Vch + "&type=1&page=-1").GetValue<object[]>("lists"));
            Assert.Equal("7107", Host.Row(Get("Bill/GetRetailVch", Vch + "&type=2&page=-1"), "lists").GetValue<string>("vchcode"));
            Assert.Equal("7101", Host.Row(Get("Bill/GetRetailVch", Vch + "&type=3&page=-1"), "lists").GetValue<string>("vchcode"));
            Assert.Empty(Get("Bill/GetRetailVch", Vch.Replace("number=", "number=0007") + "&type=3&page=-1").GetValue<object[]>("lists"));
        }

        [Fact]
        public void MalformedBillJsonIsAnswered555()
        {
            // A truncated or non-JSON bill string is answered 555 by each action, and
            // PassVchBill/SaveBill's message starts with "json parse failed:".
            Assert.Equal(555, Post("Bill/SaveBill", new { saveMode = 0, billData = "{\"btypeid\":" }).GetValue<int>("errorcode"));
            Assert.Equal(555, Post("Bill/SaveBillDlyA", new { retailVchcode = "7101", bakVchcode = "7102", billData = "not json" }).GetValue<int>("errorcode"));
            Assert.StartsWith("json parse failed:", Post("PassVchBill/SaveBill", new { billData = "{\"vchtype\":" }).GetValue<string>("errormsg"));
            Assert.Equal(555, Post("PassVchBill/UpdateDlyRation", new { operatorid = "00001", vchcode = 7501, details = "[{\"mode\":" }).GetValue<int>("errorcode"));
            Assert.Equal(555, Post("TranData/DataUp", new { billdata = "{\"dealtype\":", checkdata = "[]" }).GetValue<int>("errorcode"));
        }
    }
}
