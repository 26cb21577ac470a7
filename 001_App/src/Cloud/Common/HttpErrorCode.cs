namespace App.Cloud.Common
{
    /// <summary>
    /// Ok is zero; every nonzero value names one failure kind for an HTTP call.
    /// </summary>
    enum HttpErrorCode
    {
        Ok = 0,                 // OK
        BadHttpStatus = 1,      // 错误HTTP请求结果
        BadBodyFormat = 2,      // 正文不是指定的格式 - 例如，当一个JSON回复来临，而我们期待一个FORM回复时.
        BadJsonFormat = 3,      // JSON Encoding 格式不对
        ErrorResponse = 4,      // 服务端返回错误应答
        InvalidCertificate = 5, // 服务证书无效
        InternetUnavailable = 6, //网络不可用
        AuthLoginTokenInvalid = 7, //客户端登录信息过期
    }
}
