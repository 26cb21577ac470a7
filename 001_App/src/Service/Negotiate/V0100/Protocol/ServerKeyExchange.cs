/*
 * JSON shape of the server's key exchange. It pairs the new ECDH public key and its signature over
 * both salts with this device's trust ring public key, version and signature. The property names
 * match ClientKeyExchange.
 */
using System.Text.Json.Serialization;

namespace App.Service.Negotiate.V0100.Protocol;

internal class ServerKeyExchange
{
    [JsonPropertyName("op")] public App.Negotiate.Common.OpCode Op { get; set; } =
        App.Negotiate.Common.OpCode.ServerKeyExchange;

    [JsonPropertyName("tpk")] public string AgreementPublicKey { get; set; }

    [JsonPropertyName("tpks")] public string AgreementPublicKeySignature { get; set; }

    [JsonPropertyName("pk")] public string? TrustRingPublicKey { get; set; }

    [JsonPropertyName("pkv")] public long TrustRingPublicKeyVersion { get; set; }

    [JsonPropertyName("pks")] public string? TrustRingPublicKeySignature { get; set; }
}
