/*
 * JSON request and response shapes for the access-token check POST, whose request pairs the token
 * with a timestamp.
 */
using System.Text.Json.Serialization;

namespace App.Cloud.Account
{
    internal class AuthAccessTokenRequest
    {
        [JsonPropertyName("accessToken")]
        public string AccessToken { get; set; }

        [JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }
    }

    internal class AuthAccessTokenResponse
    {
        [JsonPropertyName("data")]
        public object Data { get; set; }
    }
}
