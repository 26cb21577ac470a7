/*
 * JSON shape of a user's account details: a validity flag, names, an SSO id, an avatar, a masked
 * mobile number and email, a country and an optional error message.
 */
using System.Text.Json.Serialization;

namespace App.Service.Pipe.Protocol {
    class UserInfo {
        [JsonPropertyName("valid")]
        public bool Valid { get; set; }

        [JsonPropertyName("userName")]
        public string UserName { get; set; } = string.Empty;

        [JsonPropertyName("accountName")]
        public string AccountName { get; set; } = string.Empty;

        [JsonPropertyName("ssoId")]
        public string SsoId { get; set; } = string.Empty;

        [JsonPropertyName("avatar")]
        public string Avatar { get; set; } = string.Empty;

        [JsonPropertyName("maskMobile")]
        public string MaskMobile { get; set; } = string.Empty;

        [JsonPropertyName("maskEmail")]
        public string MaskEmail { get; set; } = string.Empty;

        [JsonPropertyName("country")]
        public string Country { get; set; } = string.Empty;

        /// <summary>
        /// The only nullable member; the other string fields start as empty strings when JSON omits
        /// them.
        /// </summary>
        [JsonPropertyName("errorMsg")]
        public string? ErrorMsg { get; set; }
    }
}
