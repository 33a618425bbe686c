/*
 * Runs requests through the Web API pipeline in memory: each Send builds a configuration with
 * WebApiConfig.Register and an HttpServer, with no network involved. Request adds the POS headers
 * with a fixed nonce and signature. The tests seed a token and retail bills straight into the
 * database through GraspDBHelper, then check the error codes the pipeline answers with.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Ajax;
using Carpa.Web.Script;
using DAL.Utils;
using Xunit;

namespace DalvoNia.Tests
{
    /// <summary>
    /// The Web API pipeline as WebApiConfig registers it, in this process, on this process's own
    /// SQL Server stand-in.
    /// </summary>
    public class PipelineTests
    {
        private static IHashObject Send(HttpRequestMessage request)
        {
            // A fresh configuration per call, so no routes or filters carry over between requests.
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            using (var client = new HttpClient(new HttpServer(config)))
            {
                string body = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
                return JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(body);
            }
        }

        private static HttpRequestMessage Request(string url, string token, string publicTest)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/" + url);
            request.Headers.Add("timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString());
            request.Headers.Add("nonce", "n1");
            request.Headers.Add("version", DLL.Utils.AppUtils.Ver_App);
            request.Headers.Add("signtoken", token);
            request.Headers.Add("public_test", publicTest);
            // The signature is a fixed string and not one computed by Host.Sign.
            request.Headers.Add("signature", "s");
            return request;
        }

        [Fact]
        public void GetVerPassesAndAnUnsignedRequestIsRefused()
        {
            // GetVer answers without any signing headers.
            Assert.Equal(DLL.Utils.AppUtils.Ver_App, Send(new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/Account/GetVer")).GetValue<string>("appver"));
            var refused = Send(new HttpRequestMessage(HttpMethod.Get, "http://localhost/api/Manage/GetSysDaya?subName=versionno"));
            // The same request with no headers to another action is answered with errorcode 400.
            Assert.Equal(400, refused.GetValue<int>("errorcode"));
        }

        [Fact]
        public void PublicTestThreeIsRefusedPastThreeHundredRetailBills()
        {
            string token = Guid.NewGuid().ToString();
            using (var db = new GraspDBHelper())
            {
                db.AddParameter("@signtoken", token);
                // Registers the new token in master for POS1 on POSDB, with an expiry far in the
                // future.
                db.ExecuteNonQuerySQL("INSERT INTO master..POSAPiData(SignToken,etypeid,ExpireTime,DbName,MenID,PosName) VALUES(@signtoken,'00001','2099-01-01 00:00:00','POSDB','1','POS1')");
            }
            // The assertion only rules out SoftOutDate, so any other answer passes.
            Assert.NotEqual((int)DLL.Utils.ErrorCode.SoftOutDate, Send(Request("Manage/GetSysDaya?subName=versionno", token, "3")).GetValue<int>("errorcode"));
            using (var db = new GraspDBHelper("POSDB"))
            {
                // Inserts 301 rows (vchcode 0 through 300), one more than three hundred.
                for (int i = 0; i <= 300; i++)
                    db.ExecuteNonQuerySQL("INSERT INTO DlyNdxRetail(vchcode) VALUES(" + i + ")");
            }
            // After the 301 bills, public_test 3 is refused with SoftOutDate.
            Assert.Equal((int)DLL.Utils.ErrorCode.SoftOutDate, Send(Request("Manage/GetSysDaya?subName=versionno", token, "3")).GetValue<int>("errorcode"));
            // The same token and bills under public_test 1 do not get SoftOutDate.
            Assert.NotEqual((int)DLL.Utils.ErrorCode.SoftOutDate, Send(Request("Manage/GetSysDaya?subName=versionno", token, "1")).GetValue<int>("errorcode"));
        }
    }
}
