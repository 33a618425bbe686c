using System;

namespace DLL.Utils
{
    /// <summary>
    /// 登录令牌（对应master..POSAPiData一行）
    /// </summary>
    public class Token
    {
        /// <summary>
        /// 令牌
        /// </summary>
        public string SignToken { get; set; }
        /// <summary>
        /// 操作员id
        /// </summary>
        public string Etypeid { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpireTime { get; set; }
        /// <summary>
        /// 账套名
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 门店id
        /// </summary>
        public string MenID { get; set; }
        /// <summary>
        /// POS机名称
        /// </summary>
        public string PosName { get; set; }
    }
}
