/*
 * Holds the version constants compared against clients and account sets, plus small helpers for
 * converting request data.
 */
using Carpa.Web.Ajax;
using Carpa.Web.Script;

namespace DLL.Utils
{
    /// <summary>
    /// 版本号及通用转换
    /// </summary>
    public static class AppUtils
    {
        /// <summary>
        /// 客户端须在请求头version中带上的版本号
        /// </summary>
        public const string Ver_App = "1.0.0";
        /// <summary>
        /// 服务端完整版本号；末7位须与账套versionno的末尾相同
        /// </summary>
        public const string Ver_Detail = "1.0.0.0";

        /// <summary>
        /// 把请求中的对象数组（JObject或HashObject）转成HashObjectList
        /// </summary>
        /// <param name="items">对象数组</param>
        /// <returns></returns>
        public static IHashObjectList JObjectArrayToHashObjectList(object[] items)
        {
            IHashObjectList list = new HashObjectList();
            foreach (object item in items)
            {
                // Items that already implement IHashObject are kept as they are. Anything else is
                // turned into text with ToString and parsed as JSON, so one null item throws and
                // stops the whole conversion.
                list.Add(item as IHashObject ?? JavaScriptSerializer.CreateInstance().Deserialize<IHashObject>(item.ToString()));
            }
            return list;
        }

        /// <summary>
        /// 隐藏字符串的解密：不做解码，原样返回
        /// </summary>
        /// <param name="text">密文</param>
        /// <returns></returns>
        public static string TalteLioDecrypt(string text)
        {
            return text;
        }
    }
}
