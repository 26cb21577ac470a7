/*
 * Defines the key/value envelope for data-bus messages, the string constants used as its keys, and
 * two payload types. JsonProperty maps Key and Value to lower-case "key" and "value" in JSON. Each
 * constant's value equals its own identifier, so a received Key can be compared directly with
 * these constants.
 */
using Newtonsoft.Json;
using System;

namespace Slogan.Model.Notice
{
    public class DataBusMessage
    {
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("value")]
        public string Value { get; set; }

        //---------DataBus Key-----------//
        public const string ScreenRecordAuthorize = "ScreenRecordAuthorize";
        public const string VerificationCode = "VerificationCode";
        public const string WifiAndApStatus = "WifiAndApStatus";
        public const string MaterialFlow = "MaterialFlow";
        public const string MaterialFlow_InitIcdf = "MaterialFlow_InitIcdf";
        public const string IcdfStatus = "IcdfStatus";
        public const string Notice_AppRelay = "Notice_AppRelay";
        public const string Notice_CrossDevice = "Notice_CrossDevice";
        public const string Notice_MaterialFlow = "Notice_MaterialFlow";
        public const string Notice_ClipBoard = "Notice_ClipBoard";
        public const string QueryPcVersion = "QueryPcVersion";
        public const string ResPcVersion = "ResPcVersion";
		public const string OneSpacePcStartMirror = "OneSpacePcStartMirror";
        public const string OneSpacePcStopRelay = "OneSpacePcStopRelay";
        public const string ResP2pOccupyStatus= "ResP2pOccupyStatus";
        public const string ResScreenOperationStatus= "ResScreenOperationStatus";

    }

    /// <summary>
    /// The property names are already snake_case, so under default Newtonsoft settings they match
    /// the JSON field names without attributes.
    /// </summary>
    public class MsgCheckCode
    {
        public string verification_code { get; set; }
        public string message_title { get; set; }
        public string sms_content { get; set; }
        public string app_name { get; set; }
    }

    /// <summary>
    /// FileSize is a long, so file sizes above Int32.MaxValue fit; Thumbnail and FileUri are plain
    /// strings with no format enforced here.
    /// </summary>
    [Serializable]
    public class MaterialCirculation
    {
        public string Type { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string Thumbnail { get; set; }
        public string FileUri { get; set; }
    }
}
