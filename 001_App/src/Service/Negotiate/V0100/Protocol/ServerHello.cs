/*
 * JSON shape of the server's reply to ClientHello. It has the account type, id hash, key id, key
 * list version and the base64 server salt that later signatures and key derivation use.
 */
using System;
using System.Text.Json.Serialization;
using App.Negotiate.Common;
using App.Pipe.Protocol;

namespace App.Service.Negotiate.V0100.Protocol;

internal class ServerHello
{
    [JsonPropertyName("op")] public OpCode Op { get; set; } = OpCode.ServerHello;
    [JsonPropertyName("type")] public AccountType Type { get; set; }
    [JsonPropertyName("id")] public string? Id { get; set; }
    [JsonPropertyName("keyId")] public string KeyId { get; set; }
    [JsonPropertyName("keyListVer")] public long KeyListVersion { get; set; }
    [JsonPropertyName("salt")] public string Salt { get; set; }
}
