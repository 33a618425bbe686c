/*
 * Checks each Web API call it is applied to, before the action runs. It reads the signing and
 * version headers, rejects stale or wrong-version requests, and lets a few setup actions through
 * with just a timestamp and nonce. For other actions it looks up the token and binds the request
 * to that token's database through BaseApiController.CurrentDB. It then checks the account set,
 * the POS, the expiry and the version, and verifies the signature with SignExtension.Validate
 * against content rebuilt from the query or body. Each rejection sets actionContext.Response to a
 * JSON object with errorcode and errormsg, which stops the action from executing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.Http;
using DLL.Manage;
using System.Collections.Specialized;
using DLL.Utils;
using Carpa.Web.Script;
using System.Web.Http.Controllers;
using System.Web.UI.WebControls;
using System.Web.Http.Filters;
using DalvoNia.Enum;

namespace DalvoNia.Filters
{
    /// <summary>
    /// 资源处理
    /// </summary>
    public class ApiSecurityFilter : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {

            IHashObject value = null;
            HttpRequestMessage request = actionContext.Request;
            string method = request.Method.Method;
            string signToken = string.Empty;
            string time = string.Empty;
            string nonce = string.Empty;
            string sign = string.Empty;
            string version = string.Empty;
            int public_test = 0;


            // Each header value is URL-decoded, and only the first value is used when a header
            // repeats; missing headers stay empty.
            if (request.Headers.Contains("signtoken"))
            {
                signToken = HttpUtility.UrlDecode(request.Headers.GetValues("signtoken").FirstOrDefault());
            }
            if (request.Headers.Contains("timestamp"))
            {
                time = HttpUtility.UrlDecode(request.Headers.GetValues("timestamp").FirstOrDefault());
            }
            if (request.Headers.Contains("nonce"))
            {
                nonce = HttpUtility.UrlDecode(request.Headers.GetValues("nonce").FirstOrDefault());
            }

            if (request.Headers.Contains("signature"))
            {
                sign = HttpUtility.UrlDecode(request.Headers.GetValues("signature").FirstOrDefault());
            }
            if (request.Headers.Contains("public_test"))
            {
                string pub = HttpUtility.UrlDecode(request.Headers.GetValues("public_test").FirstOrDefault());
                // An empty public_test counts as 0, which later fails the header check for signed
                // actions; otherwise the value must parse as an integer. It also decides the
                // expiry check and is part of the signed string.
                public_test = string.IsNullOrEmpty(pub) ? 0 : Convert.ToInt32(pub);
            }
            if (request.Headers.Contains("version"))
            {
                version = HttpUtility.UrlDecode(request.Headers.GetValues("version").FirstOrDefault());
            }

            switch (actionContext.ActionDescriptor.ActionName)
            {
                // GetVer is let through before any check, including the timestamp and version
                // checks.
                case "GetVer":
                    base.OnActionExecuting(actionContext);
                    return;
                default:
                    break;
            }
            double outTime = 0;//时间戳毫秒
            // Current Unix time in milliseconds, the timestamp header's unit. If the header is T,
            // the request is rejected once server time exceeds T + 120000; a missing or
            // non-numeric header fails TryParse and is rejected the same way.
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            double timecha = ts.TotalMilliseconds;
            bool isOk = double.TryParse(time, out outTime);
            if ((timecha - outTime > 2 * 60 * 1000) || (!isOk))
            {
                LoggerHelper.Error("接口已超时，请检查时间或重新访问！", null);
                value = new HashObject();
                value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.ParameterError;
                value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.ParameterError.GetEnumText();
                // Setting Response before calling the base method is what short-circuits the
                // pipeline; the return then skips the remaining checks.
                actionContext.Response = ResultToJson.toJson(value, true);
                base.OnActionExecuting(actionContext);
                return;
            }
            // The version header must equal AppUtils.Ver_App exactly; an absent header compares as
            // an empty string.
            if (version != DLL.Utils.AppUtils.Ver_App)
            {
                value = new HashObject();
                value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.VersionError;
                value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.VersionError.GetEnumText();
                actionContext.Response = ResultToJson.toJson(value, true);
                base.OnActionExecuting(actionContext);
                return;
            }
            string actionName = actionContext.ActionDescriptor.ActionName;
            switch (actionName)
            {
                // These actions are accepted without a token or signature; beyond the timestamp
                // already checked, only a non-empty nonce is required.
                case "Login":
                case "GetZt":
                case "GetMen":
                case "Bingding":
                case "PosCheck":
                case "SavePosDog":
                    if (string.IsNullOrEmpty(time) || String.IsNullOrEmpty(nonce))
                    {
                        LoggerHelper.Error("==================222222==============",null);
                        value = new HashObject();
                        value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.ParameterError;
                        value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.ParameterError.GetEnumText();
                        actionContext.Response = ResultToJson.toJson(value, true);
                        base.OnActionExecuting(actionContext);
                        return;
                    }
                    base.OnActionExecuting(actionContext);
                    return;

                default:
                    break;

            }

            // Every other action needs all four signing headers, and public_test must be non-zero.
            if (string.IsNullOrEmpty(signToken) || string.IsNullOrEmpty(time) || String.IsNullOrEmpty(nonce) || string.IsNullOrEmpty(sign) || public_test==0)
            {
                LoggerHelper.Error(string.Format("缺少请求头参数！，signToken：{0},timestamp:{1},nonce:{2},signature:{3},public_test:{4}", signToken, time, nonce, sign,public_test), null);
                value = new HashObject();
                value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.ParameterError;
                value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.ParameterError.GetEnumText();
                actionContext.Response = ResultToJson.toJson(value, true);

                base.OnActionExecuting(actionContext);
            }
            else
            {
                // The token record supplies the signing secret, the database name and the POS name
                // used by the checks below.
                var model = AccountDLL.GetToken(signToken);
                string signtoken = string.Empty;
                if (model == null)
                {
                    LoggerHelper.Error("没有找到Token数据:" + signToken, null);
                    value = new HashObject();
                    value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.TokenInvalid;
                    value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.TokenInvalid.GetEnumText();
                    actionContext.Response = ResultToJson.toJson(value, true);
                    base.OnActionExecuting(actionContext);
                    return;
                }
                else
                {
                    signtoken = model.SignToken.ToString();
                    // CurrentDB is set before the remaining checks, so the database calls made
                    // later in this request go to the token's database.
                    DalvoNia.Controllers.BaseApiController.CurrentDB = model.DbName;
                    if (!AccountDLL.CheckZtExsist(model.DbName))
                    {
                        value = new HashObject();
                        value["errorcode"] = -908;
                        value["errormsg"] = "账套已删除，请重新配置！";
                        actionContext.Response = ResultToJson.toJson(value,true);
                        base.OnActionExecuting(actionContext);
                        return;
                    }
                    if (!AccountDLL.CheckPosExsist(model.DbName,model.PosName))
                    {
                        value = new HashObject();
                        value["errorcode"] = -909;
                        value["errormsg"] = "POS已经解绑，请重新配置！";
                        actionContext.Response = ResultToJson.toJson(value, true);
                        base.OnActionExecuting(actionContext);
                        return;
                    }
                    // Only public_test 3 triggers the expiry check; other non-zero values skip it.
                    if (public_test == 3)
                    {
                        if (!AccountDLL.CheckOutDate(model.DbName))
                        {
                            value = new HashObject();
                            value["errorcode"] = ErrorCode.SoftOutDate;
                            value["errormsg"] = "您使用的软件已经过期，请更换正版软件！";
                            actionContext.Response = ResultToJson.toJson(value, true);
                            base.OnActionExecuting(actionContext);
                            return;
                        }

                    }
                    // CheckVer returns the response object itself; any non-zero errorcode is sent
                    // back unchanged.
                    value = AccountDLL.CheckVer(model.DbName);
                    if (value.GetValue<int>("errorcode") != 0)
                    {
                        
                        actionContext.Response = ResultToJson.toJson(value, true);
                        base.OnActionExecuting(actionContext);
                        return;
                    }

                }


                //获取所有QueryString 的数据
                NameValueCollection queryStrings = HttpContext.Current.Request.QueryString;
                string content = string.Empty;

                switch (method)
                {
                    case "POST":
                        //post Data
                        var stream = HttpContext.Current.Request.InputStream;
                        // Web API parameter binding runs before action filters and may already
                        // have read the body, so the stream is rewound to read the raw text again.
                        stream.Position = 0;
                        // For POST the signed content is the raw body text exactly as sent; the
                        // query string is not included.
                        content = new System.IO.StreamReader(stream).ReadToEnd(); //得到请求参数信息

                        break;

                    case "GET":

                        var paramsDict = new Dictionary<string, string>();

                        for (var i = 0; i < queryStrings.Count; i++)
                        {
                            var key = queryStrings.Keys[i];
                            // A bare value (no "key=") has a null key; like an empty key it is
                            // not signed.
                            if (key != null)
                            {
                                paramsDict.Add(key, queryStrings[key]);
                            }
                        }

                        // Keys are ordered with the default string comparer, and each pair is
                        // joined as key then value with no separators, so ?b=2&a=1 gives "a1b2". A
                        // repeated key appears once, its values joined by commas by
                        // NameValueCollection, so ?a=1&a=2 contributes "a1,2".
                        var sortedParams = new SortedDictionary<string, string>(paramsDict);
                        var sortedParamsIT = sortedParams.GetEnumerator();
                        var paramStr = new StringBuilder();
                        while (sortedParamsIT.MoveNext())
                        {
                            string key = sortedParamsIT.Current.Key;
                            string paramValue = sortedParamsIT.Current.Value;
                            // Empty keys, as from "=5", are left out of the signed string.
                            if (!String.IsNullOrEmpty(key))
                            {
                                paramStr.Append(key).Append(paramValue);
                            }
                        }
                        content = paramStr.ToString();

                        break;
                    // Methods other than GET and POST are rejected outright.
                    default:
                        value = new HashObject();
                        value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.HttpMehtodError;
                        value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.HttpMehtodError.GetEnumText();
                        actionContext.Response = ResultToJson.toJson(value, true);

                        base.OnActionExecuting(actionContext);
                        return;

                }

                // The signature covers the timestamp, the nonce, the stored token's SignToken, the
                // content built above and public_test.
                if (!DalvoNia.Utils.SignExtension.Validate(time, nonce, signtoken, content, public_test, sign))
                {
                    value = new HashObject();
                    value["errorcode"] = (int)DalvoNia.Enum.StatusCodeEnum.HttpRequestError;
                    value["errormsg"] = DalvoNia.Enum.StatusCodeEnum.HttpRequestError.GetEnumText();
                    actionContext.Response = ResultToJson.toJson(value, true);

                    base.OnActionExecuting(actionContext);
                    return;
                }


            }

            // Reached for requests that passed every check; Response is still null, so the action
            // runs.
            base.OnActionExecuting(actionContext);
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            base.OnActionExecuted(actionExecutedContext);
        }
    }

}
