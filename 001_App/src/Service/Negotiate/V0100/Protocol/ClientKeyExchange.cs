/*
 * JSON shape of the client's key exchange. It carries the base64 ECDH public key and the signature
 * over it, plus the client's trust ring public key, version and signature. The server uses these
 * to find the key that checks that signature.
 */
using System.Text.Json.Serialization;
using App.Utils;

namespace App.Service.Negotiate.V0100.Protocol;

internal class ClientKeyExchange
{
    [JsonPropertyName("op")] public App.Negotiate.Common.OpCode Op { get; set; } =
        App.Negotiate.Common.OpCode.ClientKeyExchange;

    [JsonPropertyName("tpk")] public string? AgreementPublicKey { get; set; }

    [JsonPropertyName("tpks")] public string? AgreementPublicKeySignature { get; set; }

    [JsonPropertyName("pk")] public string? TrustRingPublicKey { get; set; }

    [JsonPropertyName("pkv")] public long TrustRingPublicKeyVersion { get; set; }

    [JsonPropertyName("pks")] public string? TrustRingPublicKeySignature { get; set; }
}
