/*
 * JSON body of the client's opening message, serialized under short property names. The server
 * requires id, key id, salt and region to be non-empty, checks id and region against its own
 * account, and keeps salt, key id and timestamp for the later steps.
 */
using System.Text.Json.Serialization;
using App.Pipe.Protocol;
using App.Negotiate.Common;
using static App.Negotiate.Common.OpCode;

namespace App.Service.Negotiate.V0200.Protocol
{
    internal class ClientHello
    {
        [JsonPropertyName("op")]
        public OpCode Op { get; set; } = ClientHelloV0200;

        [JsonPropertyName("type")]
        public AccountType Type { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("keyId")]
        public string KeyId { get; set; }

        [JsonPropertyName("keyListVer")]
        public long KeyListVersion { get; set; }

        [JsonPropertyName("region")]
        public string Region { get; set; }

        [JsonPropertyName("salt")]
        public string Salt { get; set; }

        [JsonPropertyName("ts")]
        public long TimeStamp { get; set; }
    }
}
