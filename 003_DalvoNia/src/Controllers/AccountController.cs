/*
 * Serves the account-level POS endpoints: finding an account set by dog number, reading the server
 * version, listing operators, binding, checking and unbinding a POS device, and logging in. Each
 * action passes its input straight to AccountDLL and wraps the returned hash with
 * ResultToJson.toJson, without reading CurrentDB; only Login passes true as the second argument.
 * Login alone issues a token, and only when AccountDLL.Login reports errorcode 0.
 */
using System;
using System.Net.Http;
using System.Web.Http;
using Carpa.Web.Ajax;
using DLL.Manage;
using DLL.Utils;
using DalvoNia.Utils;
using log4net;
using Carpa.Web.Script;


namespace DalvoNia.Controllers
{
    public class AccountController : BaseApiController
    {
        /// <summary>卡狗狗号获取账套信息[√ 已测试]</summary>
        /// <param name="dogNo">账套狗狗号，为空时读取服务器第一个可提供POS服务的账套信息</param>
        public HttpResponseMessage GetZt(string dogNo)
        {
            // Null and empty both reach AccountDLL.GetZt as the empty string, so a caller that
            // omits the query value gets the same result as one that sends it blank.
            if (string.IsNullOrEmpty(dogNo))
            {
                dogNo = string.Empty;
            }
            
            return ResultToJson.toJson(AccountDLL.GetZt(dogNo), false);
        }

        /// <summary>读取网络服务器的版本信息</summary>
        public HttpResponseMessage GetVer()
        {
            return ResultToJson.toJson(AccountDLL.GetVer(), false);
        }

        /// <summary>获取即时管理帐套中所有操作员列表【DB-1】</summary>
        /// <param name="dbName">帐套名称</param>
        public HttpResponseMessage GetMen(string dbName)
        {
            return ResultToJson.toJson(AccountDLL.GetMen(dbName), false);
        }

        /// <summary>绑定pos</summary>
        [HttpPost]
        public HttpResponseMessage Bingding(BingdingRequest bingdingRequest)
        {
            // Copies the request fields into a hash under the keys AccountDLL.Bingding receives;
            // PosCheck builds the identical hash, so a key added or renamed here must be mirrored
            // there.
            IHashObject request = new HashObject();
            request["dbname"] = bingdingRequest.DbName;
            request["menid"] = bingdingRequest.MenID;
            request["menname"] =bingdingRequest.MenName;
            request["posname"] = bingdingRequest.PosName;
            request["dogno"] = bingdingRequest.Dogno;
            request["guid"] = bingdingRequest.GUID;
            request["public_test"] = bingdingRequest.PUBLIC_TEST;
            request["checkdate"] = bingdingRequest.CheckDate;
            request["isnew"] = bingdingRequest.IsNew;
            request["onlylocalcheck"] = bingdingRequest.OnlyLocalCheck;
            // Both device names get a "PAD" prefix; a null Computer becomes just "PAD" because C#
            // string concatenation treats null as empty.
            request["Computer"] = "PAD" + bingdingRequest.Computer;
            request["OldComputer"] = "PAD" + bingdingRequest.OldComputer;

            return ResultToJson.toJson(AccountDLL.Bingding(request), false);
        }

        /// <summary>解绑pos</summary>
        [HttpPost]
        public HttpResponseMessage UnBingding(UnBingdingRequest unbingdingRequest)
        {
            return ResultToJson.toJson(AccountDLL.UnBingding(unbingdingRequest.DbName,unbingdingRequest.PosName,unbingdingRequest.MenID),false);
        }

        /// <summary>比较pos机有没有变化</summary>
        [HttpPost]
        public HttpResponseMessage PosCheck(BingdingRequest bingdingRequest)
        {
            // Same twelve keys and the same "PAD" prefixing as Bingding, so AccountDLL.PosCheck
            // sees device names in the same form Bingding sends them.
            IHashObject request = new HashObject();
            request["dbname"] = bingdingRequest.DbName;
            request["menid"] = bingdingRequest.MenID;
            request["menname"] = bingdingRequest.MenName;
            request["posname"] = bingdingRequest.PosName;
            request["dogno"] = bingdingRequest.Dogno;
            request["guid"] = bingdingRequest.GUID;
            request["public_test"] = bingdingRequest.PUBLIC_TEST;
            request["checkdate"] = bingdingRequest.CheckDate;
            request["isnew"] = bingdingRequest.IsNew;
            request["onlylocalcheck"] = bingdingRequest.OnlyLocalCheck;
            request["Computer"] = "PAD" + bingdingRequest.Computer;
            request["OldComputer"] = "PAD" + bingdingRequest.OldComputer;

          
            return ResultToJson.toJson(AccountDLL.PosCheck(request), false);
        }

        [HttpPost]
        public HttpResponseMessage SavePosDog(BingdingRequest bingdingRequest)
        {
            // Only Dogno is read from the BingdingRequest body; every other field it carries is
            // ignored here.
            return ResultToJson.toJson(AccountDLL.SavePosDog(bingdingRequest.Dogno), false);
        }
        
        /// <summary>登录
        /// [修改密码会导致服务器的token和设备存本地的token不一致,需要重新登录刷新token]
        /// </summary>
        /// <param name="dbName">帐套名 为空时至少请求一次login</param>
        /// <param name="etypeid">操作员id</param>
        /// <param name="password">操作员密码</param>
        /// <param name="posName">POS机名称</param>
        /// <param name="menID">POS机Men</param>
        /// <returns></returns>
        [HttpPost]
        public HttpResponseMessage Login(LoginRequest loginRequest)
        {
            IHashObject response = AccountDLL.Login(loginRequest.DbName, loginRequest.Etypeid, loginRequest.Password,
                                                    loginRequest.PosName, loginRequest.MenID);
            // A nonzero errorcode skips token creation, and the AccountDLL response goes back
            // unchanged.
            if (response.GetValue<int>("errorcode") == 0)
            {
                Token staToken = null;
                staToken = new Token();
                staToken.Etypeid = loginRequest.Etypeid;
                // The new token is a fresh GUID string, unrelated to the SignToken the client
                // sent; both are handed to UpdateToken.
                staToken.SignToken = System.Guid.NewGuid().ToString();
                // Expiry is local time plus one day; UpdateToken receives it as a local
                // "yyyy-MM-dd HH:mm:ss" string while the client gets UTC-based seconds, and both
                // describe the same instant.
                staToken.ExpireTime = System.DateTime.Now.AddDays(1);
                staToken.DbName = loginRequest.DbName;
                staToken.MenID = loginRequest.MenID;
                staToken.PosName = loginRequest.PosName;
                AccountDLL.UpdateToken(staToken.SignToken, loginRequest.SignToken, staToken.Etypeid,staToken.ExpireTime.ToString("yyyy-MM-dd HH:mm:ss"), staToken.DbName,
                    staToken.MenID,staToken.PosName);
                response["token"] = staToken.SignToken;
                response["expiretime"] = GetTimeStamp(staToken.ExpireTime.ToUniversalTime());
            }
            return ResultToJson.toJson(response, true);
       
        }

        /// <summary>获取时间戳
        /// 时间转换为时间戳
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private static string GetTimeStamp(DateTime date)
        {
            // Counts seconds from the epoch using the UTC value passed in; Convert.ToInt64 rounds
            // fractional seconds to the nearest whole second (ties to even) rather than
            // truncating. Example: one day and 0.6 s past the epoch gives 86400.6, returned as
            // "86401".
            long ts = Convert.ToInt64((date - new System.DateTime(1970, 1, 1, 0, 0, 0, 0))
                            .TotalSeconds);
            return ts.ToString();
        }
    }
}
