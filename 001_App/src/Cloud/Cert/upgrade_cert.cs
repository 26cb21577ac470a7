/*
 * Wire format for the certificate upgrade POST. The request carries the stored version and a
 * business string from config. The reply carries a status code plus the new version with its
 * signing and encryption certificates.
 */
using App.Cloud.Common;
using System.Text.Json.Serialization;

namespace App.Cloud.Cert
{
    internal class UpgradeCertRequest
    {
        [JsonPropertyName("version")]
        public long Version { get; set; }

        /// <summary>
        /// Filled from config when the request is constructed.
        /// </summary>
        [JsonPropertyName("biz")]
        public string Business { get; set; } = SolvonoConfig.GetApiConfig().BizString;
    }

    internal class UpgradeCertResponse
    {
        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonPropertyName("data")]
        public UpgradeCertResponseData Data { get; set; }

        public class UpgradeCertResponseData
        {
            [JsonPropertyName("version")]
            public long Version { get; set; }

            [JsonPropertyName("cert4Sign")]
            public string CertForVerification { get; set; }

            [JsonPropertyName("cert4Encrypt")]
            public string CertForEncryption { get; set; }
        }
    }
}
