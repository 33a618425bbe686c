/*
 * Fixed values for building the Alipay client, and the result codes and trade statuses that
 * AliMicroPay compares responses against. The comparisons use exact string equality, so each value
 * must match Alipay's text character for character.
 */
namespace DLL.Alipay.AlipayBase
{
    /// <summary>
    /// 常规设置类
    /// </summary>
    public class AlipayConfig
    {
        /// <summary>
        /// 支付网关
        /// </summary>
        public const string serverUrl = "https://openapi.alipay.com/gateway.do";

        /// <summary>
        /// 网关
        /// </summary>
        public const string mapiUrl = "https://mapi.alipay.com/gateway.do";

        /// <summary>
        /// 文件编码
        /// </summary>
        public const string charset = "utf-8";

        /// <summary>
        /// 接口版本
        /// </summary>
        public const string version = "1.0";
    }

    /// <summary>
    /// 支付宝响应码
    /// </summary>
    public class AlipayResultCode
    {
        public const string SUCCESS = "10000";      //交易成功

        public const string INRROCESS = "10003";    //交易可能成功，需要进行查询

        public const string FAIL = "40004";         //交易未成功，需重入交易

        /// <summary>
        /// AliMicroPay assigns this code itself to mark a missing query or cancel response.
        /// </summary>
        public const string UNKNOWNFAIL = "404";    //发生未知错误
    }

    /// <summary>
    /// LoopQuery treats CLOSED, SUCCES and FINISHED as final and keeps polling while the status is
    /// WAIT.
    /// </summary>
    public class AlipayTradeStatus
    {
        public const string WAIT = "WAIT_BUYER_PAY";
        public const string CLOSED = "TRADE_CLOSED";
        public const string SUCCES = "TRADE_SUCCESS";
        public const string FINISHED = "TRADE_FINISHED";
    }
}
