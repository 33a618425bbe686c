/*
 * Writes payment log lines through LoggerHelper under the PayLog type. Each message is prefixed
 * with a bracketed category or number, and the title and content are joined with a full-width
 * colon.
 */
using DLL.Utils;

namespace DLL.WxPay.Libs
{
    /// <summary>
    /// 支付日志类别
    /// </summary>
    public enum PayCategory
    {
        Pay,
        Refund
    }

    /// <summary>
    /// 支付日志（经LoggerHelper写入log4net）
    /// </summary>
    public class PayLog
    {
        /// <summary>
        /// 按类别记录支付日志
        /// </summary>
        public static void WriteLog(PayCategory category, string title, string content)
        {
            // An enum argument prints by its name, so (Refund, "x", "y") gives "[Refund]x：y".
            LoggerHelper.WriteLog(typeof(PayLog), string.Format("[{0}]{1}：{2}", category, title, content), false);
        }

        /// <summary>
        /// 按编号记录支付日志
        /// </summary>
        public static void WriteLog(int type, string title, string content)
        {
            LoggerHelper.WriteLog(typeof(PayLog), string.Format("[{0}]{1}：{2}", type, title, content), false);
        }
    }
}
