/*
 * JSON reply to ClientHello carrying the server's salted id hash, key id, key list version and
 * Base64 salt. EncTimeStamp is empty unless a cached session key was found; in that case it holds
 * the timestamp encrypted with that key.
 */
using System.Text.Json.Serialization;
using App.Pipe.Protocol;
using App.Negotiate.Common;
using static App.Negotiate.Common.OpCode;

namespace App.Service.Negotiate.V0200.Protocol
{
    internal class ServerHello
    {
        [JsonPropertyName("op")]
        public OpCode Op { get; set; } = ServerHelloV0200;

        [JsonPropertyName("type")]
        public AccountType Type { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("keyId")]
        public string KeyId { get; set; }

        [JsonPropertyName("keyListVer")]
        public long KeyListVersion { get; set; }

        [JsonPropertyName("salt")]
        public string Salt { get; set; }

        [JsonPropertyName("ets")]
        public string EncTimeStamp { get; set; }
    }
}
