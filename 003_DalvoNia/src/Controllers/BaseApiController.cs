/*
 * Holds the name of the database that a request works against, kept per request rather than per
 * process.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using DalvoNia.Filters;
using DLL.Utils;
using Carpa.Web.Script;
using DLL.Manage;

namespace DalvoNia.Controllers
{
    public class BaseApiController : ApiController
    {
        private const string CurrentDBKey = "DalvoNia.CurrentDB";

        /// <summary>
        /// 当前连接的数据库名称
        /// </summary>
        public static string CurrentDB
        {
            // Stored in HttpContext.Items, so each request sees only its own value even though the
            // property is static; with no context, or nothing stored yet, the getter gives an
            // empty string.
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null)
                {
                    return "";
                }
                return (context.Items[CurrentDBKey] as string) ?? "";
            }
            set
            {
                HttpContext context = HttpContext.Current;
                // Outside a request there is nowhere to keep the value, so the assignment is
                // dropped.
                if (context != null)
                {
                    context.Items[CurrentDBKey] = value;
                }
            }
        }
    }
}
