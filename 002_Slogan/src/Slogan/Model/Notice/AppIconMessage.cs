/*
 * Message classes sharing a base of package name, app id and message type. AppIconMessage adds
 * icon bytes, a hidden-icon flag, a relay type and key/val extras, and ClickConfirmMessage adds a
 * relay type. With Newtonsoft's default settings, these property names are used as the JSON keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing.Imaging;

namespace Slogan.Model.Notice
{
    /*
     * 消息基类
     */
    public class Message
    {
        public string mPkgName { get; set; }
        public int mAppId { get; set; }
        public int mMessageType { get; set; }
    }

    // Android应用Icon、Name等信息
    public class AppIconMessage : Message
    {
        public int mRelayType { get; set; }
        public bool mIsHidenIcon { get; set; }
        public byte[] mIconData { get; set; }
        public List<CustomMessage> mExtraMessage { get; set; }

        public class CustomMessage
        {
            public string key { get; set; }
            public string val { get; set; }
        }
    }

    // 确认消息
    public class ClickConfirmMessage : Message
    {
        public int relayType { get; set; }
    }
}
