using System;
using log4net;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace DLL.Utils
{
    /// <summary>
    /// 日志（log4net，配置见Web.config）
    /// </summary>
    public static class LoggerHelper
    {
        /// <summary>
        /// 记录错误
        /// </summary>
        /// <param name="msg">信息</param>
        /// <param name="ex">异常，可为null</param>
        public static void Error(string msg, Exception ex)
        {
            LogManager.GetLogger("DalvoNia").Error(msg, ex);
        }

        /// <summary>
        /// 按类型记录日志
        /// </summary>
        /// <param name="type">记录日志的类型</param>
        /// <param name="msg">信息</param>
        /// <param name="isError">是否错误</param>
        public static void WriteLog(Type type, string msg, bool isError)
        {
            ILog log = LogManager.GetLogger(type);
            if (isError)
                log.Error(msg);
            else
                log.Info(msg);
        }
    }
}
