/*
 * Normalizes date text to yyyy-MM-dd, returning the caller's default whenever the text cannot be
 * parsed as a date.
 */
using System;

namespace DLL.Utils
{
    /// <summary>
    /// 数据格式转换
    /// </summary>
    public static class FormatData
    {
        /// <summary>
        /// 字符串转日期（yyyy-MM-dd），为空或不是日期时返回默认值
        /// </summary>
        /// <param name="value">日期字符串</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns></returns>
        public static string StringToDate(string value, string defaultValue)
        {
            DateTime date;
            // TryParse follows the current culture and fails on null or empty input; any time part
            // is dropped by the format.
            if (DateTime.TryParse(value, out date))
                return date.ToString("yyyy-MM-dd");
            return defaultValue;
        }
    }
}
