/*
 * Defines the JSON sent in the cipherInfo request header. CipherConfig carries a client public
 * key, certificate version, timestamp, random salt and info under the "dsf" key, while CertConfig
 * carries only the certificate version.
 */
using App.Utils;
using System.Text.Json.Serialization;

namespace App.Cloud.Common
{
    class CipherConfig
    {
        public const int SALT_LEN = 32;

        [JsonPropertyName("dsf")]
        public CipherConfigScene? Scene { get; set; }

        public class CipherConfigScene
        {
            [JsonPropertyName("tmpPublicKey")]
            public string? PublicKey { get; set; }
            [JsonPropertyName("certVersion")]
            public long CertVersion { get; set; }
            [JsonPropertyName("version")]
            public long Version { get; set; } = TimeUtil.Current();
            [JsonPropertyName("salt")]
            public string Salt { get; set; } = RndUtil.GenRandom(SALT_LEN).ToBase64();
            [JsonPropertyName("info")]
            public string Info { get; set; } = "";
        }
    }

    class CertConfig
    {
        [JsonPropertyName("dsf")]
        public CertConfigScene? Scene { get; set; }

        public class CertConfigScene
        {
            [JsonPropertyName("certVersion")]
            public long CertVersion { get; set; }
        }
    }
}
