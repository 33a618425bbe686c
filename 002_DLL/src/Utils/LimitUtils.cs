/*
 * Wraps one permission string and answers whether a menu number is allowed by reading the
 * character at that position.
 */
namespace DLL.Utils
{
    /// <summary>
    /// 操作员权限（LoginLimit.loginlimit：每一位对应一个菜单，'1'为有权限）
    /// </summary>
    public class LimitUtils
    {
        private string limitStr;

        private LimitUtils(string limitstr)
        {
            limitStr = limitstr;
        }

        /// <summary>
        /// 取操作员的权限对象
        /// </summary>
        /// <param name="operatorid">操作员id（权限串已按操作员取出）</param>
        /// <param name="limitstr">权限串（LoginLimit.loginlimit）</param>
        /// <returns></returns>
        public static LimitUtils GetInstance(string operatorid, string limitstr)
        {
            return new LimitUtils(limitstr);
        }

        /// <summary>
        /// 菜单权限：权限串第menuid位（从1数起）为'1'时有权限，权限串不够长时无权限
        /// </summary>
        /// <param name="menuid">菜单号（单据类型）</param>
        /// <returns></returns>
        public bool CheckMenuLimit(int menuid)
        {
            // Positions count from 1. With permission string 0110, menus 2 and 3 are allowed,
            // while menus 0, 1 and 5 are not.
            return menuid > 0 && menuid <= limitStr.Length && limitStr[menuid - 1] == '1';
        }
    }
}
