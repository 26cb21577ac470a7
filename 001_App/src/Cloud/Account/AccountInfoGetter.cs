/*
 * Defines the JSON shapes for fetching account information from a cloud service. A GetInfoRequest
 * is serialized with the camelCase names given in its attributes. The reply is read into a
 * GetInfoResponse, whose nested ResponseData holds the user identity, an Avatar and the masked
 * contact fields. These types carry no behaviour, and nothing in this file sends a request.
 */
namespace App.Cloud.Account
{
    using System.Net.Http;

    using App.Cloud.Common;

    using Serilog;

    internal class GetInfoRequest
    {
        [System.Text.Json.Serialization.JsonPropertyName("accessToken")]
        public string AccessToken { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// Defaults to an empty string, so a request built without a session serializes "sessionId"
        /// as "" rather than null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("sessionId")]
        public string SessionId { get; set; } = "";
    }

    internal class GetInfoResponse
    {
        /// <summary>
        /// System.Text.Json leaves this null when the reply has no "data" key, so read it only
        /// after a null check.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public ResponseData Data { get; set; }

        public class Avatar
        {
            [System.Text.Json.Serialization.JsonPropertyName("personalizationDefault")]
            public string PersonalizationDefault { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("default")]
            public string Default { get; set; }
        }

        public class ResponseData
        {
            [System.Text.Json.Serialization.JsonPropertyName("userId")]
            public string UserId { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("userName")]
            public string UserName { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("accountName")]
            public string AccountName { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("avatar")]
            public Avatar Avatar { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("country")]
            public string Country { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("maskMobile")]
            public string MaskMobile { get; set; }

            [System.Text.Json.Serialization.JsonPropertyName("maskEmail")]
            public string MaskEmail { get; set; }
        }
    }
}
