/*
 * Calls the settings, basic data, promotion and report actions of the running app through the
 * shared Host, signed with the seeded operator's token. Rows checks that an answer has errorcode 0
 * before casting its list. Several tests take a journal mark, make one call, and then check the
 * exact procedure call or SQL and parameters the app wrote. Expected values are the seeded goods,
 * prices, stock, shop, POS and promotion rows.
 */
using System;
using System.Linq;
using Carpa.Web.Script;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Jobs 7-10 and 22-24 (settings, store lists, basic data, goods, promotions, reports) through
    /// the started app, on the seeded goods 0000100001-3 and promotion 1001.
    /// </summary>
    [Collection("host")]
    public class SettingsBasicPromoReportTests
    {
        /// <summary>
        /// Ends at the second row's quantity, so callers append it: appending 5 passes
        /// CheckFullLimits, and appending 50 is refused on row 2.
        /// </summary>
        private const string FullLimits = "billdate=2024-06-01&aRowids=1|2&aPromoVchcodes=1001|1001&aPromoDlyOrders=1|1&aPtypeids=0000100001|0000100002&aKwtypeids=00001|00001&aUcodes=1|1&aQtys=1|";
        private readonly Host host;

        public SettingsBasicPromoReportTests(Host host)
        {
            this.host = host;
        }

        private IHashObject Get(string action, string query = "")
        {
            // Every call is signed with the shared token from the fixture's login.
            return host.Get(action, query, host.Token);
        }

        /// <summary>
        /// The rows under key of an answer that must be errorcode 0.
        /// </summary>
        private static IHashObject[] Rows(IHashObject ret, string key)
        {
            // Checking errorcode first makes a failed call show its code instead of a cast error
            // on a missing key.
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            return ((object[])ret[key]).Cast<IHashObject>().ToArray();
        }

        [Fact]
        public void Job7SettingsReadSysDataSysConRetailConfigAndFormats()
        {
            Assert.Contains(Rows(Get("Manage/GetAllSysData"), "sysdata"), r => r.GetValue<string>("subName") == "versionno");
            Assert.Contains(Rows(Get("Manage/GetAllSysCon"), "sysdata"), r => r.GetValue<string>("subName") == "ShowStockQty");
            // The mark is taken just before the call, so the journal text read next covers only
            // this request.
            long mark = host.JournalMark();
            var config = Get("Manage/GetRetailConfig", "cmode=0&retailTypeid=00001&operatoID=00001");
            Assert.Equal(0, config.GetValue<int>("errorcode"));
            var cfg = config.GetValue<IHashObject>("config");
            Assert.Equal("00001", cfg.GetValue<string>("typeid"));
            Assert.Equal("零售客户", cfg.GetValue<string>("typename"));
            Assert.Equal("0.8", cfg.GetValue<string>("lowlimitdiscount"));
            // Journal lines for procedures read "PROC name" followed by each parameter as
            // @name=value.
            Assert.Contains("PROC p_hh_GetRetailConfig @cmode=0 @szRETAILTYPEID=00001 @OperatorID=00001", host.JournalSince(mark));
            Assert.Equal(new[] { "qtydigit", "pricedigit" }, Rows(Get("Manage/GetDitDefFomat"), "lists").Select(r => r.GetValue<string>("DitDefName")));
        }

        [Fact]
        public void SetSysDataIsReadBackByGetSysDaya()
        {
            // A random suffix keeps a value left by an earlier run from passing the read-back.
            string title = "小票" + Guid.NewGuid().ToString("N").Substring(0, 6);
            long mark = host.JournalMark();
            Assert.Equal(0, host.Post("Manage/SetSysData", "{\"subName\":\"RetailBillTitle\",\"subValue\":\"" + title + "\"}", host.Token).GetValue<int>("errorcode"));
            // Journal lines for SQL carry the statement, a bar, then the bound parameters, which
            // shows the value goes in as a parameter.
            Assert.Contains("update sysdata set subValue = @subvalue where subName = @subname | @subvalue=" + title + " @subname=RetailBillTitle", host.JournalSince(mark));
            Assert.Equal(title, Get("Manage/GetSysDaya", "subName=RetailBillTitle").GetValue<string>("subvalue"));
        }

        [Fact]
        public void Job8StoreListsAndRightsOfTheLoggedInStore()
        {
            var user = Get("Manage/GetLoginUser");
            Assert.Contains(Rows(user, "loginuser"), r => r.GetValue<string>("etypeid") == "00001");
            Assert.Contains(Rows(user, "loginlimit"), r => r.GetValue<string>("etypeid") == "00001");
            Assert.Contains(Rows(Get("Manage/GetMenInfo"), "lists"), r => r.GetValue<string>("menname") == "总店");
            Assert.Contains(Rows(Get("Manage/GetPosInfo"), "lists"), r => r.GetValue<string>("posname") == "POS1");
            // POS1 must be bound to exactly one database, POSDB.
            Assert.Equal("POSDB", Rows(Get("Manage/GetPosBingdingInfo", "posName=POS1"), "lists").Single().GetValue<string>("DBName"));
            // The store's rights hold exactly one goods row, one customer row and one row in the
            // third list.
            var rights = Get("Manage/GetMDRight", "menID=1");
            Assert.Equal("0000100001", Rows(rights, "md_pright").Single().GetValue<string>("ptypeid"));
            Assert.Equal("00001", Rows(rights, "md_bright").Single().GetValue<string>("btypeid"));
            Assert.Single(Rows(rights, "md_aright"));
            // Operator 00001 may open menu 11.
            Assert.Equal(0, Get("Manage/CheckLimit", "operatorid=00001&vchtype=11").GetValue<int>("errorcode"));
        }

        [Fact]
        public void CheckLimitRefusesAMenuOutsideTheLimitString()
        {
            // Both a menu missing from the operator's limits and an unknown operator are refused
            // with 10008.
            Assert.Equal(10008, Get("Manage/CheckLimit", "operatorid=00001&vchtype=13").GetValue<int>("errorcode"));
            Assert.Equal(10008, Get("Manage/CheckLimit", "operatorid=00009&vchtype=11").GetValue<int>("errorcode"));
        }

        [Fact]
        public void Job9BasicDataDownload()
        {
            var goods = Get("BasicInfo/GetBaseInfo", "cMOde=p&nUpdateTag=0&page=0&limit=50");
            // Subset allows more goods than the three seeded ones.
            Assert.Subset(Rows(goods, "lists").Select(r => r.GetValue<string>("ptypeid")).ToHashSet(), new[] { "0000100001", "0000100002", "0000100003" }.ToHashSet());
            // With limit 50 all goods fit on page 0, so there is no next page.
            Assert.False(goods.GetValue<bool>("hasnext"));
            // Units come in this order, the base unit before the larger one.
            Assert.Equal(new[] { "听", "箱" }, Rows(Get("BasicInfo/GetPtypeUnit", "nUpdateTag=0&page=0&limit=50"), "lists").Select(r => r.GetValue<string>("UName")));
            Assert.Contains(Rows(Get("BasicInfo/GetPtypeBarCode", "nUpdateTag=0&page=0&limit=50"), "lists"), r => r.GetValue<string>("BarCode") == "6901234500028");
            Assert.Contains(Rows(Get("BasicInfo/GetPtypePrice", "nUpdateTag=0&page=0&limit=50"), "lists"), r => r.GetValue<string>("Price") == "80");
            // Exactly one row has a price of 3.3.
            Assert.Equal("3.3", Rows(Get("BasicInfo/GetPtypeKPrice", "nUpdateTag=0&page=0&limit=50"), "lists").Single().GetValue<string>("Price"));
            // only customers the operator may use, without the 99999 system rows
            var customers = Get("BasicInfo/GetBasicData", "cMOde=b&nUpdateTag=0&etypeid=00001");
            // Single also proves that the system rows are left out.
            Assert.Equal("00001", Rows(customers, "lists").Single().GetValue<string>("btypeid"));
            // The answer's updatetag must equal the seeded value.
            Assert.Equal(12, customers.GetValue<int>("updatetag"));
        }

        [Fact]
        public void PagedDownloadsGiveHasnextUntilTheLastPageThenResultEmpty()
        {
            // pages of total - 1 goods: a full first page, a last page of one, then past the end
            int total = Get("BasicInfo/GetBaseInfo", "cMOde=p&nUpdateTag=0&page=0&limit=50").GetValue<int>("totalcount");
            // The page size is one less than the total; with a total of 4, page 0 holds 3 goods
            // and has a next page, page 1 holds 1, and page 2 is past the end.
            string goods = "cMOde=p&nUpdateTag=0&limit=" + (total - 1) + "&page=";
            Assert.True(Get("BasicInfo/GetBaseInfo", goods + "0").GetValue<bool>("hasnext"));
            Assert.False(Get("BasicInfo/GetBaseInfo", goods + "1").GetValue<bool>("hasnext"));
            var past = Get("BasicInfo/GetBaseInfo", goods + "2");
            // Past the end the answer carries "result empty" and no lists key, and is not an empty
            // list.
            Assert.Equal("result empty", past.GetValue<string>("errormsg"));
            Assert.False(past.ContainsKey("lists"));

            // Limit 2 over the three goods the operator can see gives pages of 2, 1 and none.
            string list = "sztypeid=&operatorid=00001&menid=1&cusMode=1&leveal=0&ktypeid=00001&limit=2&page=";
            var page0 = Get("BasicInfo/GetPosList", list + "0");
            Assert.Equal(new[] { "0000100001", "0000100002" }, Rows(page0, "lists").Select(r => r.GetValue<string>("ptypeid")));
            Assert.True(page0.GetValue<bool>("hasnext"));
            var page1 = Get("BasicInfo/GetPosList", list + "1");
            Assert.Equal("0000100003", Rows(page1, "lists").Single().GetValue<string>("ptypeid"));
            // totalcount counts all matching goods and not only those on the page.
            Assert.Equal(3, page1.GetValue<int>("totalcount"));
            Assert.False(page1.GetValue<bool>("hasnext"));
            Assert.Equal("result empty", Get("BasicInfo/GetPosList", list + "2").GetValue<string>("errormsg"));
        }

        [Fact]
        public void Job10GoodsLookupAndPrice()
        {
            // Only goods 0000100001 match this lookup.
            Assert.Equal("0000100001", Rows(Get("BasicInfo/LoadbaseInfo", "lttype=0&mode=2&qty=0&ktypeid=00001&operatorid=00001&menid=1&date=2024-06-01&vipcardid=0"), "lists").Single().GetValue<string>("ptypeid"));
            // ucode 2 selects the larger unit of the goods and its price.
            var price = Rows(Get("BasicInfo/GetOnePriceValue", "ptypeid=0000100001&ktypeid=00001&date=2024-06-01&ucode=2"), "lists").Single();
            Assert.Equal("箱", price.GetValue<string>("uname"));
            Assert.Equal("80", price.GetValue<string>("price"));
            long mark = host.JournalMark();
            Assert.Equal(3, Get("BasicInfo/GetPosList", "sztypeid=&operatorid=00001&menid=1&cusMode=1&leveal=0&ktypeid=00001&page=0&limit=20").GetValue<int>("totalcount"));
            string journal = host.JournalSince(mark);
            // An empty sztypeid reaches the procedure as the wildcard %, and cusMode 1 as P.
            Assert.Contains("PROC p_hh_GetPOSList @cMode=P @szTypeid=% @Ktypeid=00001", journal);
            // The query also filters on P.psonnum = 0.
            Assert.Contains("and P.psonnum = 0", journal);
            // Stock of goods 0000100001 in warehouse 00001 is 120.
            Assert.Equal("120", Rows(Get("BasicInfo/GetGoodsStocks", "ptypeid=0000100001&ktypeid=00001&page=0&limit=20"), "lists").Single().GetValue<string>("qty"));
        }

        [Fact]
        public void Job22PromotionDownload()
        {
            // The promotion lists are all returned under the key isalone.
            Assert.Contains(Rows(Get("Promo/GetPromoNdx", "enddate=2024-06-01"), "isalone"), r => r.GetValue<string>("PromoName") == "饮料周末特价");
            // Each of these nine lists must contain a row of promotion 1001.
            foreach (string action in new[] { "GetPromoDly", "GetPromoPlan", "GetPromoPtype", "GetPromoCon", "GetDummyNdx", "GetPromoPtypeDetail", "GetPromoFull", "GetPromoMesz", "GetPromoRole" })
                Assert.Contains(Rows(Get("Promo/" + action, "enddate=2024-06-01"), "isalone"), r => r.GetValue<string>("vchcode") == "1001");
            // The promotion price of the listed goods is 2.9.
            Assert.Contains(Rows(Get("Promo/GetDumyPtype", "nUpdateTag=0"), "isalone"), r => r.GetValue<string>("Promoprice") == "2.9");
        }

        [Fact]
        public void Job23PromotionChecks()
        {
            // Promotion 1001 is flagged as alone.
            Assert.Equal(1, Get("Promo/GetIsAlone", "promoVchcode=1001").GetValue<int>("isalone"));
            string item = "ptypeid=0000100001&btypeid=00001&ktypeid=00001&vipcardid=0&ucode=1&billdate=2024-06-01";
            // A direct discount of 0.9 applies to goods 0000100001 for customer 00001.
            Assert.Equal("0.9", Rows(Get("Promo/GetOnePromoDirectDiscount", item), "lists").Single().GetValue<string>("discount"));
            // A line of quantity 20 and total 70 earns a reduction of 5.
            Assert.Equal("5", Rows(Get("Promo/GetOnePromoFull", item + "&qty=20&total=70&isSaleBillUsable=1&vchcode=0"), "lists").Single().GetValue<string>("lesstotal"));
            // The bound promotion prices the line at 2.9 instead of 3.5.
            Assert.Equal("2.9", Rows(Get("Promo/GetBindPromoFull", item + "&cmode=1&rowid=1&qty=2&total=7&price=3.5&isSaleBillUsable=1&promoVchcode=1001"), "lists").Single().GetValue<string>("promoprice"));
            // CheckPromoGift carries no verb attribute, so Web API serves it by POST (arguments in the query)
            Assert.Equal("1", Rows(host.Post("Promo/CheckPromoGift?" + item + "&rowid=1&qty=2&total=7&price=3.5", "", host.Token), "lists").Single().GetValue<string>("giftqty"));
            Assert.Equal(0, Get("Promo/CheckFullLimits", FullLimits + "5").GetValue<int>("errorcode"));
            long mark = host.JournalMark();
            // The same rows as FullLimits with row 2 at quantity 5, sent as JSON with vchtype 12.
            string save = "{\"billdate\":\"2024-06-01\",\"aRowids\":\"1|2\",\"aPromoVchcodes\":\"1001|1001\",\"aPromoDlyOrders\":\"1|1\",\"aPtypeids\":\"0000100001|0000100002\",\"aKwtypeids\":\"00001|00001\",\"aUcodes\":\"1|1\",\"aQtys\":\"1|5\",\"vchtype\":12}";
            Assert.Equal(0, host.Post("Promo/SaveFullLimits", save, host.Token).GetValue<int>("errorcode"));
            // For this vchtype 12 save, the journaled call carries @direction=1 after the row
            // lists.
            Assert.Contains("PROC p_hh_SaveFullLimits @szBillDate=2024-06-01 @szRowid=1|2 @PromoVchcode=1001|1001 @PromoDlyOrder=1|1 @szPtypeid=0000100001|0000100002 @szKwtypeid=00001|00001 @szUCode=1|1 @szQty=1|5 @direction=1", host.JournalSince(mark));
        }

        [Fact]
        public void CheckFullLimitsRefusesTheRowOverTheLimit()
        {
            var ret = Get("Promo/CheckFullLimits", FullLimits + "50");
            // Refused with -10000, and exceedfulllimitrow names the second row, the one with
            // quantity 50.
            Assert.Equal(-10000, ret.GetValue<int>("errorcode"));
            Assert.Equal(2, ret.GetValue<int>("exceedfulllimitrow"));
        }

        [Fact]
        public void Job24Reports()
        {
            // The cashier day columns include account x00001 with its seeded name.
            Assert.Contains(Rows(Get("Report/CashierDayColumnSet"), "lists"), r => r.GetValue<string>("id") == "x00001" && r.GetValue<string>("afullname") == "工商银行");
            // One cashier row with a total of 356.5 for the day.
            Assert.Equal("356.5", Rows(Get("Report/GetCashierDay", "beginDate=2024-06-01&endDate=2024-06-01&syEId=00001&menid=1&topmode=0&operatorid=00001&page=0&limit=20"), "lists").Single().GetValue<string>("total"));
            long mark = host.JournalMark();
            Assert.Equal("LS-20240601-0001", Rows(Get("Report/GetTurnover", "beginDate=2024-06-01&endDate=2024-06-01&syEId=&yyEId=&number=&ptypeid=&vchtype=&menid=1&operatorid=00001&page=0&limit=20"), "lists").Single().GetValue<string>("BillNumber"));
            // The journaled @EndDate is one day after the endDate in the query.
            Assert.Contains("PROC P_HH_POSLiuShuiQuery @OperatorID=00001 @BeginDate=2024-06-01 @EndDate=2024-06-02", host.JournalSince(mark));
            // Card 1 consumed 7 in the day.
            Assert.Equal("7", Rows(Get("Report/GetPOSVipCardConsumesDetail", "cardid=1&begindate=2024-06-01&enddate=2024-06-01&operatorid=00001&ptypeid=&menid=1&etypeid=&page=0&limit=20"), "lists").Single().GetValue<string>("total"));
            // The stock report lists goods 0000100002 with quantity 36.
            Assert.Contains(Rows(Get("Report/GetStock", "page=0&limit=20"), "lists"), r => r.GetValue<string>("ptypeid") == "0000100002" && r.GetValue<string>("qty") == "36");
        }
    }
}
