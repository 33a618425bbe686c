using Carpa.Web.Ajax;

namespace DLL
{
    #region 【会员卡别枚举】
    /// <summary>
    /// 会员卡别枚举
    /// </summary>
    [WebType]
    public enum VipCardKind
    {
        /// <summary>
        /// 会员自动打折
        /// </summary>
        VIPCardAutoDiscounts = 0,
        /// <summary>
        /// 会员积分调价
        /// </summary>
        PtypeIntegral = 1,
        /// <summary>
        /// 积分兑换
        /// </summary>
        IntegralPremium = 2,
    }
    #endregion

    #region 【水印状态枚举】
    /// <summary>
    /// 水印状态枚举
    /// </summary>
    [WebType]
    public enum WatermarkState
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 草稿
        /// </summary>
        Draft = 1,
        /// <summary>
        /// 通过
        /// </summary>
        Pass = 2,
        /// <summary>
        /// 已审核
        /// </summary>
        Audited = 3,
        /// <summary>
        /// 审核中
        /// </summary>
        Auditing = 4,
        /// <summary>
        /// 红字
        /// </summary>
        RedWord = 5,
    }
    #endregion
}
