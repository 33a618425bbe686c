/*
 * Drives the account actions and the request filter through the shared Host: version, account-set
 * and store lists, binding, login and unbinding are each judged by the answer's errorcode and
 * fields. Tests that change data compare the SQL journal after a JournalMark, so only the action's
 * own lines count. The filter test spoils one header of an otherwise valid signed request at a
 * time to see which check refuses it.
 */
using System;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// Jobs 1-6 and the security filter, through the started app.
    /// </summary>
    [Collection("host")]
    public class AccountTests
    {
        /// <summary>
        /// The Host shared by the "host" collection; xUnit injects it, and tests in one collection
        /// do not run in parallel, so journal marks and data changes are seen in order.
        /// </summary>
        private readonly Host host;

        public AccountTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void GetVerAnswersTheVersions()
        {
            var ret = host.Get("Account/GetVer");
            Assert.Equal(DLL.Utils.AppUtils.Ver_App, ret.GetValue<string>("appver"));
            Assert.Equal(DLL.Utils.AppUtils.Ver_Detail, ret.GetValue<string>("serverver"));
        }

        [Fact]
        public void GetZtListsTheAccountSetsOfADongleAndAsksForANumber()
        {
            var ret = host.Get("Account/GetZt", "dogNo=8888");
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Contains("POSDB", Host.Json(ret));
            // An empty dogNo is answered with ERROR_BIND_DOG_NO rather than with an empty list.
            Assert.Equal(DLL.Utils.Numeric.ERROR_BIND_DOG_NO, host.Get("Account/GetZt", "dogNo=").GetValue<int>("errorcode"));
        }

        [Fact]
        public void GetMenListsTheStores()
        {
            var ret = host.Get("Account/GetMen", "dbName=POSDB");
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.Contains("总店", Host.Json(ret));
        }

        [Fact]
        public void BindingIsRefusedByTheLicenceAndBindsNothing()
        {
            // Only journal lines written after this mark are searched, so SQL from earlier tests
            // does not count.
            long mark = host.JournalMark();
            string pos = "{\"DbName\":\"POSDB\",\"MenID\":1,\"MenName\":\"总店\",\"PosName\":\"POS9\",\"Dogno\":\"8888\"}";
            // Binding and the check only have to answer a negative errorcode; the exact value is
            // not asserted.
            Assert.True(host.Post("Account/Bingding", pos, null).GetValue<int>("errorcode") < 0);
            Assert.True(host.Post("Account/PosCheck", pos, null).GetValue<int>("errorcode") < 0);
            // The refusal must leave master..GrasPOS untouched, and the unbound POS9 then cannot
            // log in (-909).
            Assert.DoesNotContain("INSERT  INTO master..GrasPOS", host.JournalSince(mark));
            Assert.Equal(-909, host.Login("POS9", "123").GetValue<int>("errorcode"));
            // Saving the dongle is not refused like binding: it answers 0 and writes GraspDog SQL.
            Assert.Equal(0, host.Post("Account/SavePosDog", pos, null).GetValue<int>("errorcode"));
            Assert.Contains("GraspDog", host.JournalSince(mark));
        }

        [Fact]
        public void LoginGivesATokenThatOpensTheOtherActions()
        {
            var login = host.Login("POS1", "123");
            Assert.Equal(0, login.GetValue<int>("errorcode"));
            Assert.True(login.GetValue<long>("expiretime") > 0);
            // A wrong password answers 4, a different code from the -909 an unbound POS gets.
            Assert.Equal(4, host.Login("POS1", "wrong").GetValue<int>("errorcode"));
            // The fresh token alone must get a Manage action past the filter.
            var ret = host.Get("Manage/GetSysDaya", "subName=versionno", login.GetValue<string>("token"));
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            Assert.StartsWith("GRASP2HH", ret.GetValue<string>("subvalue"));
        }

        [Fact]
        public void UnbindingRemovesThePosAndItsTokenIsRefused()
        {
            string token = host.Login("POS2", "123").GetValue<string>("token");
            var ret = host.Post("Account/UnBingding", "{\"DbName\":\"POSDB\",\"MenID\":1,\"PosName\":\"POS2\"}", token);
            Assert.Equal(0, ret.GetValue<int>("errorcode"));
            // The token issued before unbinding is now answered -909, the same code as a login
            // from an unbound POS.
            Assert.Equal(-909, host.Get("Manage/GetSysDaya", "subName=versionno", token).GetValue<int>("errorcode"));
        }

        [Fact]
        public void TheFilterRefusesStaleWrongVersionUnknownTokenAndBadSignature()
        {
            // Each call spoils one part of the request: timestamp 1000 gets 400, version 0.0.1
            // gets 408, an unknown token 403 and a wrong signature 406.
            Assert.Equal(400, host.Get("Manage/GetSysDaya", "subName=versionno", host.Token, r => Replace(r, "timestamp", "1000")).GetValue<int>("errorcode"));
            Assert.Equal(408, host.Get("Manage/GetSysDaya", "subName=versionno", host.Token, r => Replace(r, "version", "0.0.1")).GetValue<int>("errorcode"));
            Assert.Equal(403, host.Get("Manage/GetSysDaya", "subName=versionno", "no-such-token").GetValue<int>("errorcode"));
            Assert.Equal(406, host.Get("Manage/GetSysDaya", "subName=versionno", host.Token, r => Replace(r, "signature", "0")).GetValue<int>("errorcode"));
            // A changed nonce on a POST also gets 406, so the nonce takes part in the signature
            // check.
            Assert.Equal(406, host.Post("Manage/SetSysData", "{\"SubName\":\"x\",\"SubValue\":\"1\"}", host.Token, r => Replace(r, "nonce", "other")).GetValue<int>("errorcode"));
        }

        private static void Replace(System.Net.Http.HttpRequestMessage request, string header, string value)
        {
            // Remove comes first because HttpHeaders.Add appends a second value to an existing
            // header instead of replacing it.
            request.Headers.Remove(header);
            request.Headers.Add(header, value);
        }
    }
}
