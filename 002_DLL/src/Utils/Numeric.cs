/*
 * Shared key names and numeric codes for the result objects returned by the business layer.
 */
namespace DLL.Utils
{
    /// <summary>
    /// 返回结果的键名和常用数值
    /// </summary>
    public static class Numeric
    {
        /// <summary>
        /// 错误码键名
        /// </summary>
        public const string ERROR_CODE = "errorcode";
        /// <summary>
        /// 错误信息键名
        /// </summary>
        public const string ERROR_MSG = "errormsg";
        /// <summary>
        /// 未输入后台软件狗号
        /// </summary>
        public const int ERROR_BIND_DOG_NO = -1;
        public const int Const_0 = 0;
        public const int NUM0 = 0;
        public const int NUM2 = 2;
        /// <summary>
        /// VipCardDLL reports failed reads with this code.
        /// </summary>
        public const int NUM3 = 3;
        public const int NUM4 = 4;
        public const int NUM6 = 6;
        public const int NUM300 = 300;
        /// <summary>
        /// Code returned for caught exceptions. PosDog.UnBind returns its negative.
        /// </summary>
        public const int NUM500 = 500;
    }
}
