/*
 * Common reply envelope of the cloud APIs: success flag, code, trace id and an optional error with
 * its own code and message, the same shape HttpInterceptor synthesizes.
 */
using System.Text.Json.Serialization;

namespace App.Cloud.Common
{
    class Response
    {
        [JsonPropertyName("error")]
        public ResponseError? Error { get; set; }
        [JsonPropertyName("code")]
        public long Code { get; set; }
        [JsonPropertyName("success")]
        public bool Success { get; set; }
        [JsonPropertyName("traceId")]
        public string? TraceId { get; set; }

        public class ResponseError
        {
            [JsonPropertyName("code")]
            public int Code { get; set; }
            [JsonPropertyName("message")]
            public string? Message { get; set; }
        }
    }
}
