namespace DLL.Utils
{
    /// <summary>
    /// 单位换算
    /// </summary>
    public static class CalcRunner
    {
        /// <summary>
        /// 数量换算成基本单位数量：数量×单位系数
        /// </summary>
        /// <param name="qty">数量</param>
        /// <param name="urate">单位系数</param>
        /// <returns></returns>
        public static decimal CalcBaseQty(decimal qty, decimal urate)
        {
            return qty * urate;
        }

        /// <summary>
        /// 单价换算成基本单位单价：单价÷单位系数
        /// </summary>
        /// <param name="price">单价</param>
        /// <param name="urate">单位系数</param>
        /// <returns></returns>
        public static decimal CalcBasePrice(decimal price, decimal urate)
        {
            return price / urate;
        }
    }
}
