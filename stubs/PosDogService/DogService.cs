// Stand-in for the dongle / licence service (a device) that licenses a POS against the dongle,
// written from its only caller, DLL.Utils.PosDog. There is no dongle here: every request is
// refused with Refused and a message, and nothing is licensed.
namespace PosDogService
{
    /// <summary>
    /// 加密狗授权服务（替身：一律拒绝）
    /// </summary>
    public static class DogService
    {
        /// <summary>
        /// 拒绝授权的返回码
        /// </summary>
        public const int Refused = -2;

        /// <summary>
        /// 拒绝授权的提示
        /// </summary>
        public const string RefusedMsg = "未检测到加密狗，POS未获授权！";

        /// <summary>
        /// 为POS申请加密狗授权；返回值小于0为拒绝
        /// </summary>
        public static int Bind(string dogNo, string dbName, string posName, string uniqKey, out string msg)
        {
            msg = RefusedMsg;
            return Refused;
        }

        /// <summary>
        /// 检查POS的加密狗授权；返回值小于0为拒绝
        /// </summary>
        public static int Check(string dogNo, string dbName, string posName, string uniqKey, out string msg)
        {
            msg = RefusedMsg;
            return Refused;
        }
    }
}
