/*
 * JSON shape of the server key exchange message in version 0200, using short wire names. It
 * carries the signed agreement key plus the server's trust-ring key, version and signature. Op
 * defaults to the ServerKeyExchangeV0200 opcode.
 */
namespace App.Service.Negotiate.V0200.Protocol {
    using App.Negotiate.Common;
    using System.Text.Json.Serialization;

    internal class ServerKeyExchange {
        [JsonPropertyName("op")]
        public OpCode Op { get; set; } = OpCode.ServerKeyExchangeV0200;

        [JsonPropertyName("tpk")]
        public string AgreementPublicKey { get; set; }

        [JsonPropertyName("tpks")]
        public string AgreementPublicKeySignature { get; set; }

        [JsonPropertyName("pk")]
        public string TrustRingPublicKey { get; set; }

        [JsonPropertyName("pkv")]
        public long TrustRingPublicKeyVersion { get; set; }

        [JsonPropertyName("pks")]
        public string TrustRingPublicKeySignature { get; set; }
    }
}
