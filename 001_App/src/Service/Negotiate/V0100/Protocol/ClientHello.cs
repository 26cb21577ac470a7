/*
 * JSON shape of the ClientHello: account type, salted id hash, key id, key list version, region
 * and base64 salt. Op defaults to the ClientHello opcode, and the server rejects the message if
 * KeyId, Id, Salt or Region is empty.
 */
using System;
using System.Text.Json.Serialization;
using App.Negotiate.Common;
using App.Pipe.Protocol;

namespace App.Service.Negotiate.V0100.Protocol;

internal class ClientHello
{
    [JsonPropertyName("op")] public OpCode Op { get; set; } = OpCode.ClientHello;
    [JsonPropertyName("type")] public AccountType Type { get; set; }
    [JsonPropertyName("id")] public string? Id { get; set; }
    [JsonPropertyName("keyId")] public string KeyId { get; set; }
    [JsonPropertyName("keyListVer")] public long KeyListVersion { get; set; }
    [JsonPropertyName("region")] public string? Region { get; set; }
    [JsonPropertyName("salt")] public string? Salt { get; set; }
}
