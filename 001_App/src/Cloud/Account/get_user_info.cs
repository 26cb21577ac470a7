/*
 * JSON shapes for the user-info POST: the token with a timestamp goes out, and the account details
 * come back under data.
 */
using System.Text.Json.Serialization;

namespace App.Cloud.Account
{
    internal class GetInfoRequest
    {
        [JsonPropertyName("accessToken")]
        public string AccessToken { get; set; }

        [JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }
    }

    internal class GetInfoResponse
    {
        [JsonPropertyName("data")]
        public AccountInfo Data { get; set; }
    }
}
