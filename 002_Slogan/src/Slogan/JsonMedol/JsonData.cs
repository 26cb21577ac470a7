/*
 * Defines the JSON payload shapes that are read and written with Newtonsoft.Json. Each of the two
 * wrapper classes holds a single data object under the HeySynergy property. QcodeApData and
 * QcodePtpData are field-backed property bags with identical members, except that QcodeApData also
 * carries Ssid and Pwd. In both, Ksc and AdvChannel are marked [JsonIgnore], so Json.NET never
 * writes them and never fills them when reading. Those two values exist only in memory and must be
 * set by code after deserialization.
 */
using System;
using Newtonsoft.Json;

namespace Slogan.JsonMedol
{
    /// <summary>
    /// Root object of the variant that carries network credentials. With default Json.NET settings
    /// the nested object sits under the key "HeySynergy", and HeySynergy stays null if the key is
    /// absent.
    /// </summary>
    public class QcodeApJson
    {
        private QcodeApData heySynergy;

        public QcodeApData HeySynergy { get => heySynergy; set => heySynergy = value; }
    }

    /// <summary>
    /// Root object of the variant whose data has no Ssid or Pwd, otherwise shaped the same as
    /// QcodeApJson.
    /// </summary>
    public class QcodePtpJson
    {
        private QcodePtpData heySynergy;

        public QcodePtpData HeySynergy { get => heySynergy; set => heySynergy = value; }
    }

    /// <summary>
    /// Ssid and Pwd are the only members that QcodePtpData lacks, so a field added here usually
    /// needs adding there too.
    /// </summary>
    public class QcodeApData
    {
        private string bluetoothmac;
        private string mac;
        private string ssid;
        private string pwd;
        private string serverIp;
        private string serverPort;
        private string deviceId;
        private string kscAlias;
        private string ksc;
        private string type;
        private string name;
        private string modelid;

        private int advChannel;
        private int advFreq;
        private string _language;

        public string BtMac { get => bluetoothmac; set => bluetoothmac = value; }
        public string Mac { get => mac; set => mac = value; }
        public string Ssid { get => ssid; set => ssid = value; }
        public string Pwd { get => pwd; set => pwd = value; }
        public string ServerIp { get => serverIp; set => serverIp = value; }
        public string ServerPort { get => serverPort; set => serverPort = value; }
        public string DeviceId { get => deviceId; set => deviceId = value; }
        public string KscAlias { get => kscAlias; set => kscAlias = value; }
        /// <summary>
        /// Ignored by Json.NET, so Ksc stays null after deserializing and never appears in output,
        /// while KscAlias is serialized.
        /// </summary>
        [JsonIgnore]
        public string Ksc { get => ksc; set => ksc = value; }
        public string Type { get => type; set => type = value; }
        public string Name { get => name; set => name = value; }
        public string ModelId { get => modelid; set => modelid = value; }
        /// <summary>
        /// AdvChannel is ignored but AdvFreq on the next line is serialized. A missing AdvFreq in
        /// input leaves it at 0.
        /// </summary>
        [JsonIgnore]
        public int AdvChannel { get => advChannel; set => advChannel = value; }
        public int AdvFreq { get => advFreq; set => advFreq = value; }

        /// <summary>
        /// The property name is lowercase, so default serialization emits the key "lang" as
        /// written.
        /// </summary>
        public string lang { get => _language; set => _language = value; }
    }

    public class QcodePtpData
    {
        private string bluetoothmac;
        private string mac;
        private string serverIp;
        private string serverPort;
        private string deviceId;
        private string kscAlias;
        private string ksc;
        private string type;
        private string name;
        private string modelid;

        private int advChannel;
        private int advFreq;
        private string _language;

        public string BtMac { get => bluetoothmac; set => bluetoothmac = value; }
        public string Mac { get => mac; set => mac = value; }
        public string ServerIp { get => serverIp; set => serverIp = value; }
        public string ServerPort { get => serverPort; set => serverPort = value; }
        public string DeviceId { get => deviceId; set => deviceId = value; }
        public string KscAlias { get => kscAlias; set => kscAlias = value; }
        [JsonIgnore]
        public string Ksc { get => ksc; set => ksc = value; }
        public string Type { get => type; set => type = value; }
        public string Name { get => name; set => name = value; }
        public string ModelId { get => modelid; set => modelid = value; }
        /// <summary>
        /// Same split as in QcodeApData: AdvChannel is kept out of JSON and AdvFreq is included.
        /// </summary>
        [JsonIgnore]
        public int AdvChannel { get => advChannel; set => advChannel = value; }
        public int AdvFreq { get => advFreq; set => advFreq = value; }

        public string lang { get => _language; set => _language = value; }

    }

}
