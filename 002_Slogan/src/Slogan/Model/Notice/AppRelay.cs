/*
 * Payloads for app relay, one received and one sent, with every field held as a string except the
 * header bytes and the decoded logo. In AppRelayRev, JsonIgnore makes Newtonsoft skip MsgHeader
 * and the icon data in both directions, so those two stay null unless they are set directly.
 */
using Newtonsoft.Json;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace Slogan.Model.Notice
{
    //接收消息
    public class AppRelayRev
    {
        [JsonIgnore]
        public byte[] MsgHeader { get; set; }
        public string Relay_Base_Key_Pkg_Name { get; set; }
        public string Relay_Base_Key_APP_Name { get; set; }
        public string Relay_Base_Key_Payload_Type { get; set; }
        [JsonIgnore]
        public string Relay_Extend_Key_Icon_Data { get; set; }
        public string Relay_Extend_Key_Icon_Status { get; set; }
        public string Relay_Extend_Key_Relay_Type { get; set; }
        public string Relay_Base_Key_AppId { get; set; }
        /// <summary>
        /// 应用logo
        /// </summary>

        public BitmapImage AppLogo { get; set; }
    }

    //发送消息
    public class AppRelaySend
    {
        /// <summary>
        /// There is no JsonIgnore here, so Newtonsoft writes this byte array as a base64 string.
        /// </summary>
        public byte[] MsgHeader { get; set; }
        public string Relay_Base_Key_Pkg_Name { get; set; }
        public string Relay_Base_Key_AppId { get; set; }
        public string Relay_Base_Key_Payload_Type { get; set; }
        public string Relay_Extend_Key_Relay_Type { get; set; }


    }
}
