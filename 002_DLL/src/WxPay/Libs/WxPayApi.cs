/*
 * Generates merchant order numbers from local time plus a random suffix.
 */
using System;

namespace DLL.WxPay.Libs
{
    /// <summary>
    /// 支付接口公用方法
    /// </summary>
    public class WxPayApi
    {
        private static Random random = new Random();

        /// <summary>
        /// 生成商户订单号：时间(14位)+3位随机数
        /// </summary>
        public static string GenerateOutTradeNo()
        {
            // Next(1000) yields 0 to 999, which {1:000} pads, so 7 becomes 007; the result is
            // always 17 digits.
            return string.Format("{0}{1:000}", DateTime.Now.ToString("yyyyMMddHHmmss"), random.Next(1000));
        }
    }
}
