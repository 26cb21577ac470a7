using System.ComponentModel;
using Newtonsoft.Json;

namespace Slogan.CommManager.JsonMedol
{
    /// <summary>
    /// The JSON envelope of a message between PC and phone ({"msg_type":"cmd","msg_body":{...},
    /// "src_role":"pc","category":"synergy","timestamp":...}); this one carries a command.
    /// </summary>
    public class CmdDataJson
    {
        public string msg_type { get; set; }

        public CmdDevData msg_body { get; set; }

        public string src_role { get; set; }

        public string category { get; set; }

        public string timestamp { get; set; }
    }

    /// <summary>
    /// A command: its name, its body (text, often JSON in a string) and, where it concerns one
    /// display or port, cmd_value (-1 when the message has none).
    /// </summary>
    public class CmdDevData
    {
        public string cmd_type { get; set; }

        public string cmd_body { get; set; }

        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int cmd_value { get; set; } = -1;

        public string reason { get; set; }
    }

    /// <summary>
    /// Just the kind of a message ("cmd" or "info"), read first to pick how the rest is read.
    /// </summary>
    public class DataJson
    {
        public string msg_type { get; set; }
    }

    /// <summary>
    /// The envelope of an information message from the phone.
    /// </summary>
    public class InfoDataJson
    {
        public InfoDevData msg_body { get; set; }
    }

    /// <summary>
    /// One piece of information from the phone: its kind, its body (any JSON value) and, where it
    /// concerns one display, info_value (-1 when the message has none).
    /// </summary>
    public class InfoDevData
    {
        public string info_type { get; set; }

        public object info_body { get; set; }

        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int info_value { get; set; } = -1;
    }

    /// <summary>
    /// A key event sent to the phone in a "key_events" command (type, the key's name, the display).
    /// </summary>
    public class KeyInfoData
    {
        public int type { get; set; }

        public string keyname { get; set; }

        public int displayid { get; set; }
    }
}
