/*
 * Exercises shifts, payment records, Alipay and WeChat Pay through the running app, except for one
 * test that calls the DAL classes in this process. Shift tests open shifts with InitLeoWork, look
 * them up by unique id, close them and sum a seeded shift. Payment record tests insert with
 * Pay/Insert*Pay and read back with Pay/Check*. The last test turns on the static AnswerPaid flags
 * so trades succeed, then follows a trade to its record, fee and refund.
 */
using Aop.Api;
using DAL.Utils;
using DLL.AliPay;
using DLL.Manage;
using DLL.WxPay;
using WxPayService;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Jobs 18-21 (shifts, payment records, Alipay, WeChat Pay) through the started app; the payment
    /// services answer "not paid" there. One test sets them to answer paid in this process.
    /// </summary>
    [Collection("host")]
    public class ShiftPaymentTests
    {
        private const string Shift801 = "5B0E7D8C-18A1-4C6E-9F00-000000000801";
        /// <summary>
        /// The seeded shift 802 that GetWorkNumInfo sums.
        /// </summary>
        private const string Shift802 = "5B0E7D8C-18A1-4C6E-9F00-000000000802";
        private readonly Host host;

        public ShiftPaymentTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void ShiftIsOpenedFoundClosedAndSummed()
        {
            long mark = host.JournalMark();
            // Dates go as plain strings, and the journal shows them passed through unchanged.
            var first = host.Post("LeoWork/InitLeoWork", "{\"menid\":\"1\",\"menname\":\"总店\",\"posno\":\"POS2\",\"operatorid\":\"00001\",\"onworkdate\":\"2024-05-07 08:30:00\"}", host.Token);
            Assert.Equal(0, first.GetValue<int>("errorcode"));
            Assert.Contains("INSERT INTO LEOWORK(MenID, MEN, POS, OPERID, ONWORK, OFFWORK, isPos, PettyCash)", host.JournalSince(mark));
            Assert.Contains("@pos=POS2 @operid=00001 @ONWORK=2024-05-07 08:30:00", host.JournalSince(mark));
            var second = host.Post("LeoWork/InitLeoWork", "{\"menid\":\"1\",\"menname\":\"总店\",\"posno\":\"POS1\",\"operatorid\":\"00001\",\"onworkdate\":\"2024-05-07 09:00:00\"}", host.Token);
            // New shift numbers come after the seeded 802 and rise with each opening.
            Assert.True(first.GetValue<int>("worknum") > 802 && second.GetValue<int>("worknum") > first.GetValue<int>("worknum"));
            Assert.NotEqual(first.GetValue<string>("uniqueid"), second.GetValue<string>("uniqueid"));
            // GetWorkNum finds each new shift again by its unique id; the numbers are compared as
            // strings.
            foreach (var shift in new[] { first, second })
                Assert.Equal(shift.GetValue<string>("worknum"), host.Get("LeoWork/GetWorkNum", "uniqueID=" + shift.GetValue<string>("uniqueid"), host.Token).GetValue<string>("worknum"));

            mark = host.JournalMark();
            var close = host.Post("LeoWork/UpdateLeoWork", "{\"offwork\":\"2024-05-07 18:00:00\",\"uniqueid\":\"" + first.GetValue<string>("uniqueid") + "\"}", host.Token);
            // Closing an existing shift answers retrunvalue 1.
            Assert.Equal(1, close.GetValue<int>("retrunvalue"));
            Assert.Contains("UPDATE LEOWORK SET OFFWORK = @offwork WHERE uniqueID = @uniqueid | @offwork=2024-05-07 18:00:00 @uniqueid=" + first.GetValue<string>("uniqueid"), host.JournalSince(mark));

            // The summing uses the seeded shift's number, times and unique id; the spaces in the
            // times are URL-escaped.
            var info = host.Get("LeoWork/GetWorkNumInfo", "worknum=802&onwork=2024-05-05%2008:00:00&offwork=2024-05-05%2018:00:00&workuniqueid=" + Shift802 + "&operatorid=00001", host.Token);
            Assert.Equal("2024-05-05 08:00:00", info.GetValue<string>("onwork"));
            // The seeded shift sums to quantity 3 and total 27.00, with the total formatted to two
            // decimals.
            Assert.Equal("3", info.GetValue<string>("qty"));
            Assert.Equal("27.00", info.GetValue<string>("total"));
            Assert.True(info.ContainsKey("ywbillcount") && info.ContainsKey("hypaytotal"));
            // The first row of atypedata is account 000010000300001.
            Assert.Equal("000010000300001", Host.Row(info, "atypedata").GetValue<string>("atypeid"));
        }

        [Fact]
        public void UnknownShiftFindsNothingClosesNothingAndSumsNothing()
        {
            // An unknown unique id gives an empty worknum and no error.
            Assert.Equal("", host.Get("LeoWork/GetWorkNum", "uniqueID=no-such-shift", host.Token).GetValue<string>("worknum"));
            // Closing an unknown shift answers retrunvalue 0.
            Assert.Equal(0, host.Post("LeoWork/UpdateLeoWork", "{\"offwork\":\"2024-05-06 18:00:00\",\"uniqueid\":\"no-such-shift\"}", host.Token).GetValue<int>("retrunvalue"));
            var info = host.Get("LeoWork/GetWorkNumInfo", "worknum=899&onwork=&offwork=&workuniqueid=no-such-shift&operatorid=00001", host.Token);
            // Summing an unknown shift answers with neither figures nor an errorcode.
            Assert.False(info.ContainsKey("onwork") || info.ContainsKey("errorcode"));
        }

        [Fact]
        public void PaymentRecordedOnOneDeviceIsSeenByTheNext()
        {
            long mark = host.JournalMark();
            // The payment of bill 8111 is recorded through the API, and the journal shows its
            // vchcode, vchtype and both trade ids bound as parameters.
            Assert.Equal(0, host.Post("Pay/InsertAliPay", "{\"vchtype\":12,\"vchcode\":8111,\"ndx_uniqueid\":\"g-8111\",\"tradeid\":\"HH-ZFPOSDB20240507093000111\",\"paytradeid\":\"2024050722001400008111\",\"paytotal\":12.5,\"atypeid\":\"0000100002\",\"paytype\":\"zfb\"}", host.Token).GetValue<int>("errorcode"));
            Assert.Contains("@vchcode=8111 @vchtype=12 @tradeid=HH-ZFPOSDB20240507093000111 @alitradeid=2024050722001400008111", host.JournalSince(mark));
            var ali = host.Get("Pay/CheckAlipay", "oldvchcode=8111&vchType=12", host.Token);
            Assert.Equal(0, ali.GetValue<int>("errorcode"));
            Assert.Equal("2024050722001400008111", ali.GetValue<string>("alitradeid"));
            // paytotal reads back as the 12.5 that was inserted.
            Assert.Equal(12.5m, ali.GetValue<decimal>("paytotal"));

            mark = host.JournalMark();
            // paytotal 8 is in the same units as the Alipay record above, not in cents.
            Assert.Equal(0, host.Post("Pay/InsertWxPay", "{\"vchtype\":12,\"vchcode\":8112,\"ndx_uniqueid\":\"g-8112\",\"wxmchid\":\"1900000109\",\"tradeid\":\"HH-ZFPOSDB20240507093500112\",\"paytradeid\":\"4200002024050700008112\",\"paytotal\":8,\"atypeid\":\"0000100002\",\"paytype\":\"wx\"}", host.Token).GetValue<int>("errorcode"));
            Assert.Contains("INSERT INTO dbo.WxPayInfo", host.JournalSince(mark));
            var wx = host.Get("Pay/CheckWxpay", "oldvchcode=8112&vchType=12", host.Token);
            Assert.Equal("4200002024050700008112", wx.GetValue<string>("wxtradeid"));
            Assert.Equal("1900000109", wx.GetValue<string>("wxmchid"));
        }

        [Fact]
        public void BillWithoutPaymentOrWithOnlyARefundRecordCannotBeRefunded()
        {
            // Bill 8199 has no payment record, so both checks answer errorcode 4.
            Assert.Equal(4, host.Get("Pay/CheckAlipay", "oldvchcode=8199&vchType=12", host.Token).GetValue<int>("errorcode"));
            Assert.Equal(4, host.Get("Pay/CheckWxpay", "oldvchcode=8199&vchType=12", host.Token).GetValue<int>("errorcode"));

            long mark = host.JournalMark();
            // isrepay true with vchtype 13 writes the refund columns instead of the payment ones.
            host.Post("Pay/InsertAliPay", "{\"vchtype\":13,\"vchcode\":8113,\"ndx_uniqueid\":\"g-8113\",\"tradeid\":\"HH-TKPOSDB20240507100000113\",\"paytradeid\":\"2024050722001400008113\",\"paytotal\":5,\"atypeid\":\"0000100002\",\"isrepay\":true,\"paytype\":\"zfb\"}", host.Token);
            Assert.Contains("RefundTradeId,AliRefundTradeId", host.JournalSince(mark));
            var ali = host.Get("Pay/CheckAlipay", "oldvchcode=8113&vchType=13", host.Token);
            // A bill that has only a refund record also answers errorcode 4, with a fixed message.
            Assert.Equal(4, ali.GetValue<int>("errorcode"));
            Assert.Equal("缺少支付宝订单查询必要参数，无法退款！", ali.GetValue<string>("errormsg"));
        }

        [Fact]
        public void AlipayUnpaidAnswersFailAndRecordsNothing()
        {
            // The seeded paid bill 8101 is found with its Alipay trade id.
            var check = host.Get("AliPay/CheckAlipay", "oldvchcode=8101&vchType=12", host.Token);
            Assert.True(check.GetValue<bool>("result"));
            Assert.Equal("2024050622001400001234567890", check.GetValue<string>("alitradeid"));
            // The seeded bill 8102 has no Alipay payment.
            Assert.False(host.Get("AliPay/CheckAlipay", "oldvchcode=8102&vchType=12", host.Token).GetValue<bool>("result"));

            long mark = host.JournalMark();
            // authcode and totalfee are taken here as the app receives them, with totalfee in
            // yuan.
            var pay = host.Post("AliPay/MicroPay", "{\"vchtype\":12,\"vchcode\":\"8121\",\"body\":\"门店消费\",\"guid\":\"g-8121\",\"goods\":[],\"authcode\":\"284567890123458121\",\"totalfee\":10.5}", host.Token);
            Assert.False(pay.GetValue<bool>("result"));
            Assert.Equal("交易失败，如有退款已成功退款！", pay.GetValue<string>("errmsg"));
            // A failed pay still returns the merchant trade number it generated.
            Assert.StartsWith("HH-ZFPOSDB", pay.GetValue<string>("outtradeno"));
            // The fee query for that failed trade also answers false.
            Assert.False(host.Get("AliPay/GetAliTotalFee", "tradeid=" + pay.GetValue<string>("outtradeno") + "&alitradeid=", host.Token).GetValue<bool>("result"));
            var refund = host.Post("AliPay/RefundPay", "{\"vchtype\":13,\"vchcode\":8122,\"guid\":\"g-8122\",\"alitradeid\":\"2024050622001400001234567890\",\"tradeid\":\"HH-ZFPOSDB20240506101500123\",\"total\":5,\"alltotal\":36.5}", host.Token);
            Assert.False(refund.GetValue<bool>("result"));
            // None of the failed calls wrote an AliPayInfo statement to the journal.
            Assert.DoesNotContain("AliPayInfo", host.JournalSince(mark));
        }

        [Fact]
        public void WeChatPayUnpaidAnswersFailAndRecordsNothing()
        {
            long mark = host.JournalMark();
            // totalfee is in cents here: 1050 is the 10.5 paid by Alipay above.
            var pay = host.Post("WxPay/WxPay", "{\"vchtype\":12,\"vchcode\":8131,\"body\":\"门店消费\",\"guid\":\"g-8131\",\"wxmchid\":\"1900000109\",\"authcode\":\"134567890123458131\",\"totalfee\":1050}", host.Token);
            Assert.Equal(4, pay.GetValue<int>("errorcode"));
            Assert.StartsWith("HH-ZFPOSDB", pay.GetValue<string>("outtradeno"));
            var refund = host.Post("WxPay/WxRefundPay", "{\"vchtype\":13,\"vchcode\":8132,\"guid\":\"g-8132\",\"wxmchid\":\"1900000109\",\"wxtradeid\":\"4200002024050612345678901234\",\"tradeid\":\"HH-ZFPOSDB20240506103000456\",\"total\":\"500\",\"alltotal\":\"1800\"}", host.Token);
            // Both WeChat Pay calls answer errorcode 4.
            Assert.Equal(4, refund.GetValue<int>("errorcode"));
            // Neither failed call wrote a WxPayInfo statement to the journal.
            Assert.DoesNotContain("WxPayInfo", host.JournalSince(mark));

            // The record of seeded bill 8102 holds the WeChat trade that the queries below use.
            var check = host.Get("WxPay/CheckWxpay", "oldvchcode=8102&vchType=12", host.Token);
            Assert.Equal("HH-ZFPOSDB20240506103000456", check.GetValue<string>("tradeid"));
            string query = "tradeid=HH-ZFPOSDB20240506103000456&wxtradeid=4200002024050612345678901234&wxmchid=1900000109";
            // The fee and refund queries for that trade answer errorcode 4.
            Assert.Equal(4, host.Get("WxPay/GetWxTotalFee", query, host.Token).GetValue<int>("errorcode"));
            Assert.Equal(4, host.Get("WxPay/GetRefundData", query, host.Token).GetValue<int>("errorcode"));
        }

        /// <summary>
        /// In this process, on its own stand-in: only here do the payment services answer paid.
        /// </summary>
        [Fact]
        public void PaidAnswerIsRecordedAndTheRecordLeadsBackToTheTrade()
        {
            // The flags are static, so they change the answers for every caller in this process
            // until the finally block clears them.
            DefaultAopClient.AnswerPaid = true;
            WxPayServer.AnswerPaid = true;
            try
            {
                // Calls the DAL directly on POSDB, without the HTTP pipeline or a token.
                var ali = AliPayDLL.MicroPay("POSDB", 12, "8141", "g-8141", "门店消费", 10.5, "284567890123458141", null);
                Assert.True(ali.GetValue<bool>("result"));
                var record = PayDLL.CheckAlipay("POSDB", 8141, 12);
                // The successful pay wrote a record whose tradeid is the outtradeno it answered.
                Assert.Equal(ali.GetValue<string>("outtradeno"), record.GetValue<string>("tradeid"));
                Assert.Equal(10.5m, record.GetValue<decimal>("paytotal"));
                var fee = AliPayDLL.GetAliTotalFee("POSDB", record.GetValue<string>("tradeid"), record.GetValue<string>("alitradeid"));
                // The fee query using the recorded trade ids returns the full 10.5.
                Assert.Equal(10.5, fee.GetValue<double>("alltotal"));
                // Refunds 5 of the 10.5 on a refund bill of vchtype 13 and vchcode 8143.
                var refund = AliPayDLL.RefundPay("POSDB", 13, 8143, "g-8143", record.GetValue<string>("tradeid"), record.GetValue<string>("alitradeid"), 5, 10.5);
                Assert.True(refund.GetValue<bool>("result"));
                using (var db = new GraspDBHelper("POSDB"))
                {
                    db.AddParameter("@vchcode", "8143");
                    // The refund's outtradeno is stored as RefundTradeId on the row for vchcode
                    // 8143.
                    Assert.Equal(refund.GetValue<string>("outtradeno"), db.ExecuteFirstRowSQL("SELECT RefundTradeId FROM AliPayInfo WHERE Vchcode = @vchcode")["RefundTradeId"]);
                }

                // 1050 is sent in cents and read back below as 10.5, that is 1050 / 100.
                var wx = WxPayDLL.WxPay("POSDB", 12, 8142, "门店消费", "g-8142", "1900000109", "134567890123458142", 1050);
                Assert.Equal(0, wx.GetValue<int>("errorcode"));
                var wxRecord = PayDLL.CheckWxpay("POSDB", 8142, 12);
                Assert.Equal(wx.GetValue<string>("outtradeno"), wxRecord.GetValue<string>("tradeid"));
                Assert.Equal(10.5m, wxRecord.GetValue<decimal>("paytotal"));
            }
            finally
            {
                // Cleared even when an assertion fails, so later tests in this process get the
                // unpaid answers again.
                DefaultAopClient.AnswerPaid = false;
                WxPayServer.AnswerPaid = false;
            }
        }
    }
}
