namespace DalvoNia.Enum
{
    /// <summary>
    /// 接口请求的状态码
    /// </summary>
    public enum StatusCodeEnum
    {
        /// <summary>
        /// 请求参数错误
        /// </summary>
        [Text("请求参数错误")]
        ParameterError = 400,
        /// <summary>
        /// 无效的Token
        /// </summary>
        [Text("Token无效，请重新登录")]
        TokenInvalid = 403,
        /// <summary>
        /// 请求方式错误
        /// </summary>
        [Text("请求方式错误")]
        HttpMehtodError = 405,
        /// <summary>
        /// 请求被篡改（签名不符）
        /// </summary>
        [Text("请求签名错误")]
        HttpRequestError = 406,
        /// <summary>
        /// 版本不一致
        /// </summary>
        [Text("版本不一致，请更新程序")]
        VersionError = 408
    }
}
