/*
 * JSON shape of the timestamp reply: a data object holding the timestamp and the server's
 * signature, read from the keys timestamp and sign.
 */
using System.Text.Json.Serialization;

namespace App.Cloud.Timestamp
{
    internal class TimestampResponse
    {
        public class TimestampResponseData
        {
            [JsonPropertyName("timestamp")]
            public long Timestamp { get; set; }

            [JsonPropertyName("sign")]
            public string? Signature { get; set; }
        }

        [JsonPropertyName("data")]
        public TimestampResponseData Data { get; set; }
    }
}
