/*
 * Authorizes Web API calls with a Forms authentication ticket passed in the "token" query
 * parameter. The ticket is decrypted, and its user data names a session entry that must hold the
 * same encrypted token. Requests without a token are let through only when the action or its
 * controller carries AllowAnonymous; everything else goes to HandleUnauthorizedRequest.
 */
using DLL.Manage;
using System;
using System.Linq;
using System.Web;

namespace DalvoNia.Filters
{
    public class SupportFilter : System.Web.Http.AuthorizeAttribute
    {
        /// <summary>
        /// 重载授权
        /// </summary>
        /// <param name="actionContext"></param>
        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
           
                string encryptToken =(actionContext.Request.Properties["MS_HttpContext"] as System.Web.HttpContextBase).Request.QueryString["token"];
                if (!string.IsNullOrEmpty(encryptToken))
                {
                    if (ValidateTicket(encryptToken))
                    {
                        // A valid ticket leaves the response unset, so the action goes on to run.
                        this.IsAuthorized(actionContext);
                    }
                    else
                    {
                        this.HandleUnauthorizedRequest(actionContext);
                    }
                }
            else if (actionContext.ActionDescriptor.GetCustomAttributes<System.Web.Http.AllowAnonymousAttribute>().OfType<System.Web.Http.AllowAnonymousAttribute>().Any(a => a != null)
                || actionContext.ActionDescriptor.ControllerDescriptor.GetCustomAttributes<System.Web.Http.AllowAnonymousAttribute>().Any())
                {
                    base.OnAuthorization(actionContext);
                    return;
                }
                else
                {
                    HandleUnauthorizedRequest(actionContext);
                }
        }
        /// <summary>
        /// 身份认证
        /// </summary>
        /// <param name="encryptToken"></param>
        /// <returns>如果为true，表示验证通过；反之false。</returns>
        private bool ValidateTicket(string encryptToken)
        {
            System.Web.Security.FormsAuthenticationTicket ticket;
            try
            {
                // Decrypt throws on malformed input, and that is treated as a failed check rather
                // than an error.
                ticket = System.Web.Security.FormsAuthentication.Decrypt(encryptToken);
            }
            catch (Exception)
            {
                return false;
            }
            if (ticket == null)
            {
                return false;
            }
            string userData = ticket.UserData;
            int index = userData.IndexOf("&");
            // User data is split at the first "&": for "abc&123" the session key is "abc" and the
            // remainder is "123".
            string guid = userData.Substring(0, index);//获取随机唯一ID
            string tokenValue = userData.Substring(index + 1);//获取值
            var u = System.Web.HttpContext.Current.Session[guid];//通过Session获取Token
            // A missing session entry fails; otherwise the entry must equal the exact encrypted
            // string the client sent.
            if (u == null)
            {
                return false;
            }
            else if (u.ToString() == encryptToken)
            {
                return true;
            }

            return false;
        }
    }
}
