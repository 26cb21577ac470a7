/*
 * JSON body carrying the client's Base64 ECDH public key with its signature, plus the trust ring
 * key data used to verify that signature. The server checks only the agreement key and its
 * signature for presence.
 */
using System.Text.Json.Serialization;
using App.Negotiate.Common;
using static App.Negotiate.Common.OpCode;

namespace App.Service.Negotiate.V0200.Protocol
{
    internal class ClientKeyExchange
    {
        [JsonPropertyName("op")]
        public OpCode Op { get; set; } = ClientKeyExchangeV0200;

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
