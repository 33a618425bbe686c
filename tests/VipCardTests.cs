/*
 * Drives the VIP card endpoints through the shared started host and checks both the answer hash
 * and the database statements journaled during each call. Saved takes a journal mark before
 * posting and returns only what came after it, so each assertion sees a single call's SQL.
 * Host.Row and Lists read rows out of the answer's "lists" entry. Some tests call the business
 * layer or the database directly to set up a case the endpoints alone cannot reach.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using DAL.Utils;
using DLL.VipCard;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Jobs 27-32 (VIP cards) through the started app, on the seed's cards V001 (any store) and
    /// V002 (only store 2), and the rules they rest on.
    /// </summary>
    [Collection("host")]
    public class VipCardTests
    {
        /// <summary>
        /// Fixture shared by every class in the "host" collection; it supplies the token, the HTTP
        /// helpers and the statement journal.
        /// </summary>
        private readonly Host host;

        public VipCardTests(Host host)
        {
            this.host = host;
        }

        private static object[] Lists(IHashObject ret)
        {
            return ret.GetValue<object[]>("lists");
        }

        /// <summary>
        /// Reads one string column of one row of the answer's "lists", by row index and key.
        /// </summary>
        private static string Field(IHashObject ret, int row, string key)
        {
            return Host.Row(ret, "lists", row).GetValue<string>(key);
        }

        /// <summary>
        /// The mark is taken before the post, so the returned journal holds only statements from
        /// this action. The answer itself comes back through ret.
        /// </summary>
        private string Saved(string action, string json, out IHashObject ret)
        {
            long mark = host.JournalMark();
            ret = host.Post("VipCard/" + action, json, host.Token);
            return host.JournalSince(mark);
        }

        [Fact]
        public void Job27LookupFindsTypesCardsAndOneCardsDetail()
        {
            Assert.Equal(2, host.Get("VipCard/GetCardType", "operatorid=00001&page=0&limit=10", host.Token).GetValue<int>("totalcount"));
            // With menid=1 the "V00" search finds only V001, because V002 is limited to store 2.
            // Without menid, the next line counts both cards.
            var atStore = host.Get("VipCard/SelectVipData", "cardno=V00&operatorid=00001&menid=1&page=0&limit=10", host.Token);
            Assert.Equal("V001", Field(atStore, 0, "CardNo"));
            Assert.Single(Lists(atStore));
            Assert.Equal(2, host.Get("VipCard/SelectVipData", "cardno=V00&operatorid=00001&page=0&limit=10", host.Token).GetValue<int>("totalcount"));
            long mark = host.JournalMark();
            var detail = host.Get("VipCard/GetVipDataDetail", "cardid=1&operatorid=00001", host.Token);
            Assert.Equal("王芳", Field(detail, 0, "HolderName"));
            // The detail comes from the load procedure run in mode S with the operator and card id
            // passed straight through.
            Assert.Contains("PROC P_HH_VipCardLoadInfo @cmode=S @OperatorID=00001 @CardID=1", host.JournalSince(mark));
            Assert.Equal(0, host.Get("VipCard/CheckVipAdaptMen", "menid=1&carid=1", host.Token).GetValue<int>("errorcode"));
            // An empty query string still returns both configured entries.
            Assert.Equal(2, Lists(host.Get("VipCard/GetVipCardTypeConfig", "", host.Token)).Length);
        }

        [Fact]
        public void Job28CreateSavesTheCardAndAnswersItsId()
        {
            // CMode 0 creates a card that names V001 as its sponsor, so the sponsor limit is
            // checked in the same call.
            string journal = Saved("Create", "{\"CMode\":\"0\",\"CardID\":\"0\",\"CardNo\":\"V003\",\"HandOutDate\":\"2024-05-01\",\"ValidDate\":\"2027-05-01\",\"CardTypeID\":2,\"HolderName\":\"孙丽\",\"SavePass\":\"8888\",\"SaveMenID\":1,\"SponorCarNo\":\"V001\",\"MenIDIssuer\":1,\"EtypeidIssuer\":\"00001\",\"Operatorid\":\"00001\"}", out IHashObject ret);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            // The new card is answered with id 3, the next one after the two seeded cards.
            Assert.Equal(3, ret.GetValue<int>("cardid"));
            // The sponsor check runs with a count of 1 for V001; the next assertion shows the
            // insert following it with EditType 0.
            Assert.Contains("PROC P_HH_CheckRewardPersonLimit @CarNO=V001 @PLCount=1", journal);
            Assert.Contains("PROC P_HH_VipCardInsertInfo @EditType=0 @CardNo=V003", journal);
            Assert.Contains("@CardTypeID=2", journal);
        }

        [Fact]
        public void Job29PayFeeAnswersTheVoucherOfTheRecharge()
        {
            // A payment of 100 plus a largess of 10 makes the summary total of 110.
            string journal = Saved("VipCardPayFee", "{\"workuniqueid\":\"W27\",\"menid\":1,\"cardid\":1,\"etypeid\":\"00001\",\"operatorid\":\"00001\",\"atypeid\":\"0000100001\",\"paytotal\":100,\"paydate\":\"2024-05-01\",\"largesstypeid\":\"\",\"largesstotal\":10,\"summarytotal\":110,\"SaveMenid\":1}", out IHashObject ret);
            // The voucher code and its unique id both come from the procedure's result, not from
            // the request.
            Assert.Equal(5001, ret.GetValue<int>("vchcode"));
            Assert.Equal("VPF-5001", ret.GetValue<string>("uniqueid"));
            Assert.Contains("PROC P_HH_VipCardPayFee @WorkUniqueID=W27 @MenID=1 @PayType=0 @szPayDate=2024-05-01 @nCardID=1", journal);
            // An empty largesstypeid is passed on as an empty parameter rather than being dropped.
            Assert.Contains("@dPayTotal=100 @LargessTypeID= @LargessTotal=10", journal);
        }

        [Fact]
        public void Job30PointsAreDealtExchangedAndReckoned()
        {
            // A 50-point adjustment goes to the integral detail procedure with the card and input
            // number taken from the request.
            Assert.Contains("PROC P_HH_VIPIntegral_Detail @CardID=1 @DealIntegral=50 @InputNO=00001", Saved("VipOperate", "{\"cardid\":\"1\",\"dealintegral\":\"50\",\"inputno\":\"00001\",\"dealdate\":\"2024-05-01\",\"dealwhat\":\"积分调整\"}", out IHashObject ret));
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            string journal = Saved("SaveDealIntegral", Exchange("1", "V001"), out ret);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Equal(9001, ret.GetValue<int>("vchcode"));
            // The exchange passes its draft number 3 and the 200 points of its single line to the
            // procedure.
            Assert.Contains("@CardID=1 @DealIntegral=200 @draft=3", journal);
            // The summary is built from the card number and the points exchanged.
            Assert.Contains("@Summary=V001号会员卡，200积分兑换商品。", journal);
            // The detail lines are then created under voucher 9001, the one the header step
            // answered.
            Assert.Contains("PROC Z_CreateDly @nVchcode=9001", journal);
            string line = "{\"ptypeid\":\"P002\",\"qty\":1,\"urate\":1,\"integral_deal\":200}";
            journal = Saved("SaveDealIntegral", Exchange("1", "V001").Replace(line, string.Join(",", Enumerable.Repeat(line, 51))), out ret);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            // The 51 staged lines reach Z_InsertBakdly in two calls, and the second call starts at
            // row 51.
            Assert.Equal(2, Regex.Matches(journal, "PROC Z_InsertBakdly").Count);
            Assert.Contains("PROC Z_InsertBakdly @szRowId=ǒǜ51 ", journal);
            // Voucher code and type are handed to the reckon procedure unchanged.
            Assert.Contains("PROC P_HH_IntegralReckon @vchcode=77 @vchtype=12", Saved("ModifyIntegralReckon", "{\"vchcode\":77,\"vchtype\":12}", out ret));
        }

        [Fact]
        public void AnExchangeWhoseHeaderIsNotCreatedSavesNoLines()
        {
            using (var db = new GraspDBHelper("POSDB"))
            {
                // Deleting first leaves exactly one row for VchType 139, whose RETURN_VALUE of 0
                // the test treats as a header that was not created.
                db.ExecuteNonQuerySQL("DELETE FROM Z_Insertdlyndx WHERE VchType = 139");
                db.ExecuteNonQuerySQL("INSERT INTO Z_Insertdlyndx(VchType, RETURN_VALUE) VALUES(139, 0)");
            }
            // Calls the business layer directly, bypassing HTTP, with draft 3 and the same
            // exchange body the endpoint tests use.
            var ret = IntegrationChangePtypeBLL.SaveDraftData("POSDB", 3, "", JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(Exchange("1", "V001")));
            // Errorcode 5 with no backvchcode means the save stopped before any detail line was
            // written.
            Assert.Equal(5, ret.GetValue<int>("errorcode"));
            Assert.False(ret.ContainsKey("backvchcode"));
        }

        private static string Exchange(string cardid, string cardno)
        {
            return "{\"draft\":3,\"dealdate\":\"2024-05-01\",\"operatorid\":\"00001\",\"btypeid\":\"00001\",\"etypeid\":\"00001\",\"ktypeid\":\"00001\",\"atypeid\":\"0000100001\",\"dtypeid\":\"\",\"cardid\":\"" + cardid
                + "\",\"cardno\":\"" + cardno + "\",\"dealintegral\":200,\"comment\":\"\",\"ismodify\":0,\"vchcode\":0,\"date\":\"2024-05-01\",\"qty\":1,\"details\":[{\"ptypeid\":\"P002\",\"qty\":1,\"urate\":1,\"integral_deal\":200}]}";
        }

        [Fact]
        public void Job31SaleChangesTheBalanceTheTotalsAndUsesTheVoucher()
        {
            // With hasvipsinglepay set, the 50 is taken from card 1 directly, and the answer
            // reports a current balance of 450.
            Assert.Contains("PROC ModifyDbfVIPSave @LSRETAIL=0 @nVipCardID=1 @dTotal=50", Saved("ModifyVipSaveTotal", "{\"retailvchcode\":0,\"savecardid\":1,\"total\":50,\"hasvipsinglepay\":true}", out IHashObject ret));
            Assert.Equal(450m, ret.GetValue<decimal>("cursave"));
            // Sale type 12 adds savetotal to the card's running total and then sets the card
            // reward for voucher 9302.
            string journal = Saved("UpdateVipSale", "{\"vipcardid\":1,\"vchcode\":9302,\"vchtype\":12,\"operatorid\":\"00001\",\"savetotal\":30,\"lastrate\":0.9,\"lastdiscounttotal\":3}", out ret);
            Assert.Contains("NowTotal= NowTotal + @savetotal", journal);
            Assert.Contains("PROC P_HH_SetCardReward @Mode=2 @CardID=1 @svchcode=9302 @svchtype=12", journal);
            // The xjjdata value arrives already quoted and is passed on as the voucher list, next
            // to a bill total of 100.
            journal = Saved("UseXjj", "{\"number\":\"LS-VIP-0001\",\"menid\":1,\"savecardid\":1,\"payTotal\":100,\"ptypeidStr\":\"P001\",\"ptypetotalStr\":\"100\",\"xjjdata\":\"'Q0001'\"}", out ret);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Contains("PROC P_HH_UseXJJ @BillNumber=LS-VIP-0001 @XJJNo='Q0001' @PayTotal=100", journal);
            // The voucher amount of 20 applied to the bill is not part of the request.
            Assert.Contains("@XJJPayTotal=20 @XJJMenId=1 @XJJCardId=1", journal);
            // An empty voucher list is refused with a message before the use procedure is called.
            journal = Saved("UseXjj", "{\"number\":\"LS-VIP-0001\",\"menid\":1,\"savecardid\":1,\"payTotal\":100,\"xjjdata\":\"\"}", out ret);
            Assert.Equal("购物券不存在或已使用！", ret.GetValue<string>("errormsg"));
            Assert.DoesNotContain("P_HH_UseXJJ", journal);
        }

        [Fact]
        public void Job32DownloadsAnswerEachTablePaged()
        {
            // Pairs each download action with a value that must appear somewhere in the JSON of
            // its first page.
            var expected = new[]
            {
                ("GetVIPCardTypes", "银卡"), ("GetCradTypeCTF", "身份证"), ("GetVipcardAutoDiscounts", "0.88"), ("GetPtypeIntegral", "P001"),
                ("GetIntegralPremium", "P002"), ("GetCardtypeDiscount", "0.85"), ("CardTypeCZYH", "500"), ("GetVipCard", "V002"),
                ("VipIntegralPInfoM", "积分换购"), ("VipIntegralPInfodly", "200"),
            };
            foreach (var (action, value) in expected)
            {
                var ret = host.Get("VipCard/" + action, "page=0&limit=10", host.Token);
                Assert.Equal(0, ret.GetValue<int>("errorcode"));
                Assert.Contains(value, Host.Json(Lists(ret)));
            }
        }

        [Fact]
        public void PagingAnswersOnePageAndNothingPastTheLast()
        {
            // With limit 1 the two card types come one per page, and hasnext turns false on the
            // second page.
            var first = host.Get("VipCard/GetCardType", "operatorid=00001&page=0&limit=1", host.Token);
            Assert.Equal("金卡", Field(first, 0, "TypeName"));
            Assert.True(first.GetValue<bool>("hasnext"));
            var last = host.Get("VipCard/GetCardType", "operatorid=00001&page=1&limit=1", host.Token);
            Assert.Equal("银卡", Field(last, 0, "TypeName"));
            Assert.False(last.GetValue<bool>("hasnext"));
            // Page 2 with limit 1 lies past both seeded cards, so the answer is "result empty"
            // with no "lists".
            var past = host.Get("VipCard/GetVipCard", "page=2&limit=1", host.Token);
            Assert.Equal("result empty", past.GetValue<string>("errormsg"));
            Assert.False(past.ContainsKey("lists"));
        }

        [Fact]
        public void CheckVipAdaptMenRefusesACardOfAnotherStoreAndAnUnknownCard()
        {
            // Card 2 asked for at store 1 is refused with -10000; the next line accepts it at its
            // own store 2.
            var other = host.Get("VipCard/CheckVipAdaptMen", "menid=1&carid=2", host.Token);
            Assert.Equal(-10000, other.GetValue<int>("errorcode"));
            Assert.Equal("该会员卡不适用于本门店！", other.GetValue<string>("errormsg"));
            Assert.Equal(0, host.Get("VipCard/CheckVipAdaptMen", "menid=2&carid=2", host.Token).GetValue<int>("errorcode"));
            // Card id 99 matches no card and gets a different message from the wrong-store case.
            Assert.Equal("会员卡不存在！", host.Get("VipCard/CheckVipAdaptMen", "menid=1&carid=99", host.Token).GetValue<string>("errormsg"));
        }

        [Fact]
        public void CreateRefusesASponsorAtItsLimitBeforeSavingAndADuplicateNumber()
        {
            // NO and SP are placeholders for card number and sponsor. Both are upper case, so
            // Replace does not touch the mixed-case field names around them.
            string card = "{\"CMode\":\"0\",\"CardID\":\"0\",\"CardNo\":\"NO\",\"CardTypeID\":1,\"HolderName\":\"孙丽\",\"SponorCarNo\":\"SP\",\"Operatorid\":\"00001\"}";
            // Sponsor V002 is at its limit, so the call returns -1 and the insert procedure never
            // runs.
            string journal = Saved("Create", card.Replace("NO", "V004").Replace("SP", "V002"), out IHashObject ret);
            Assert.Equal(-1, ret.GetValue<int>("errorcode"));
            Assert.Equal("介绍人的介绍人数已达上限！", ret.GetValue<string>("errormsg"));
            Assert.DoesNotContain("P_HH_VipCardInsertInfo", journal);
            // V001 already exists, so the insert is attempted and its failure is answered with -1.
            Saved("Create", card.Replace("NO", "V001").Replace("SP", ""), out ret);
            Assert.Equal(-1, ret.GetValue<int>("errorcode"));
            Assert.Equal("保存会员卡失败！", ret.GetValue<string>("errormsg"));
        }

        [Fact]
        public void ARefusingProcedureGivesItsReturnValueAsTheErrorcode()
        {
            // Card 2 is refused by the payment procedure, and its return value of -1 becomes the
            // errorcode.
            Saved("VipCardPayFee", "{\"workuniqueid\":\"W27\",\"menid\":1,\"cardid\":2,\"operatorid\":\"00001\",\"paytotal\":100,\"paydate\":\"2024-05-01\"}", out IHashObject ret);
            Assert.Equal("会员卡缴费失败！", ret.GetValue<string>("errormsg"));
            Assert.Equal(-1, ret.GetValue<int>("errorcode"));
            // A deduction of 5000 points is refused with the integral failure message.
            Saved("VipOperate", "{\"cardid\":\"1\",\"dealintegral\":\"-5000\",\"inputno\":\"00001\",\"dealdate\":\"2024-05-01\",\"dealwhat\":\"积分扣减\"}", out ret);
            Assert.Equal("会员卡积分处理失败！", ret.GetValue<string>("errormsg"));
            // A stored-value deduction of 800 on card 1 is refused by the save-total procedure.
            Saved("ModifyVipSaveTotal", "{\"retailvchcode\":0,\"savecardid\":1,\"total\":800,\"hasvipsinglepay\":true}", out ret);
            Assert.Equal("会员卡储值修改失败！", ret.GetValue<string>("errormsg"));
        }

        [Fact]
        public void ARefusedExchangeAnswersTheProcedureMessageAndDropsTheStagedRows()
        {
            // Card 2 lacks the points for a 200-point exchange; the procedure's code 10005 and its
            // message are answered as given.
            string journal = Saved("SaveDealIntegral", Exchange("2", "V002"), out IHashObject ret);
            Assert.Equal(10005, ret.GetValue<int>("errorcode"));
            Assert.Equal("积分不足，不能兑换！", ret.GetValue<string>("errormsg"));
            // The rows staged under the request's FGUID are deleted, and no header step runs.
            Assert.Contains("DELETE FROM VipIntegralExchangeM WHERE FGUID = @fguid", journal);
            Assert.DoesNotContain("Z_Insertdlyndx", journal);
        }

        [Fact]
        public void SaveTotalWithoutSinglePayDealsEachStoredValueLineOfTheBill()
        {
            // Without single pay, card and total are zero and the stored-value lines of retail
            // voucher 9302 are dealt instead. One multi-pay call runs per line, here card 1 for 30
            // at row 1.
            string journal = Saved("ModifyVipSaveTotal", "{\"retailvchcode\":9302,\"savecardid\":0,\"total\":0,\"hasvipsinglepay\":false}", out IHashObject ret);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Contains("PROC P_HH_VipMultiPay_Deal @NDX_uniqueID=LS-VIP-0002 @NDX_vchtype=12 @NDX_vchcode=9302 @VipCardID=1 @Total=30 @ColRowNo=1", journal);
        }

        [Fact]
        public void AReturnTakesBackTheTotalsWithoutReward()
        {
            // Type 13 subtracts savetotal from the running total and sets no reward.
            string journal = Saved("UpdateVipSale", "{\"vipcardid\":1,\"vchcode\":9303,\"vchtype\":13,\"operatorid\":\"00001\",\"savetotal\":30,\"lastrate\":0.9,\"lastdiscounttotal\":3}", out IHashObject ret);
            Assert.Contains("NowTotal= NowTotal - @savetotal", journal);
            Assert.DoesNotContain("P_HH_SetCardReward", journal);
        }

        [Fact]
        public void UseXjjRefusesABillWithoutVoucherPayment()
        {
            // Bill LS-NONE has no voucher payment, so the call is refused with code 4 before the
            // use procedure runs.
            string journal = Saved("UseXjj", "{\"number\":\"LS-NONE\",\"menid\":1,\"savecardid\":1,\"payTotal\":100,\"xjjdata\":\"'Q0001'\"}", out IHashObject ret);
            Assert.Equal(4, ret.GetValue<int>("errorcode"));
            Assert.Equal("该单据没有购物券付款！", ret.GetValue<string>("errormsg"));
            Assert.DoesNotContain("P_HH_UseXJJ", journal);
        }
    }
}
