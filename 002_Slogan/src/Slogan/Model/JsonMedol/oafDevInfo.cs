/*
 * Data models for device and message information. They include a struct with two fixed-length
 * device IDs for marshalling, nested message and file bodies, app and call details, a display
 * entry compared by port, and two classes of peer-device fields. Property names are lower case or
 * snake case, matching the keys a name-based serializer would use. Apart from DisplayInfo's
 * equality members and the struct's constructor, each type only stores values.
 */
using System.Runtime.InteropServices;

namespace Slogan.Model.JsonMedol
{
    /// <summary>
    /// Both arrays are marshalled inline as exactly six bytes each.
    /// </summary>
    public struct oafDeviceIdInfo_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] localDeviceId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] remoteDeviceId;

        /// <summary>
        /// Allocates both six-byte arrays. A struct made with default(oafDeviceIdInfo_t) or new
        /// oafDeviceIdInfo_t() keeps them null, so code that fills or marshals the IDs should
        /// create it through this constructor.
        /// </summary>
        public oafDeviceIdInfo_t(bool initstatus)
        {
            localDeviceId = new byte[6];
            remoteDeviceId = new byte[6];
        }
    }

    /// <summary>
    /// Holds a type string and a body string. Used as the msg_body property of MsgDatabody, it
    /// nests one level deep; under name-based mapping the JSON looks like
    /// {"msg_body":{"info_type":..,"info_body":..}}.
    /// </summary>
    public class Msgbody
    {
       private  string _info_type;
       private string _info_body;

        public string info_type
        {
            get { return _info_type; }
            set { _info_type = value; }
        }

        public string info_body
        {
            get { return _info_body; }
            set { _info_body = value; }
        }
    }


    public class MsgDatabody
    {
        private Msgbody _msgbody;

        public Msgbody msg_body
        {
            get { return _msgbody; }
            set { _msgbody = value; }
        }

    }

    /// <summary>
    /// Describes one new file: type, name, size as a long, thumbnail and URI. Every value is stored
    /// as given.
    /// </summary>
    public class NewFileBody
    {
        string _type;
        string _filename;
        long _filesize;
        string _thumbnail;
        string _fileuri;

        public string fileuri
        {
            get { return _fileuri; }
            set { _fileuri = value; }
        }
        public string thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; }
        }
        public long filesize
        {
            get { return _filesize; }
            set { _filesize = value; }
        }
        public string filename
        {
            get { return _filename; }
            set { _filename = value; }
        }
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
    }

    public class SendFileBody
    {
        public string appname { get; set; }

        public int filenumber { get; set; }
    }

    /// <summary>
    /// AppInfo and AppInfoUpdate have the same four members, so the same data maps onto either
    /// type.
    /// </summary>
    public class AppInfo
    {
        public string packagename { get; set; }
        public string app_name { get; set; }
        public string icon { get; set; }
        public int displayid { get; set; }
    }

    public class AppInfoUpdate
    {
        public string packagename { get; set; }
        public string app_name { get; set; }
        public string icon { get; set; }
        public int displayid { get; set; }
    }


    /// <summary>
    /// All five values are strings stored as given, including the result and mode fields.
    /// </summary>
    public class AppCallInfo
    {
        public string vdc_change_result { get; set; }
        public string audio_mode { get;set ;}

        public string app_name { get;set ;}

        public string audio_device { get; set; }

        public string operation_from { get; set; }
    }

    public class VdcAudioDeviceInfo
    {
        public string set_device_info { get; set; }
        public string current_device_info { get; set; }
    }

    /// <summary>
    /// Wraps one DisplayInfo under the cmd_body name.
    /// </summary>
    public class DisplayBodyInfo
    {
        public DisplayInfo cmd_body { get; set; }
    }

    public class DisplayInfo
    {
        public int port { get; set; }
        public int displayId { get; set; }

        /// <summary>
        /// Equality checks port only, so {port 5000, displayId 1} equals {port 5000, displayId 2}.
        /// A null argument or a non-DisplayInfo argument returns false. A subclass instance passes
        /// the is check and is also compared by port.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is DisplayInfo)
            {
                return this.port == (obj as DisplayInfo).port;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Hashes on port alone, which keeps it consistent with Equals. Instances that are equal
        /// therefore share a hash when used in a HashSet or as Dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return port.GetHashCode();
        }
    }

    /// <summary>
    /// Holds pairing flags for Bluetooth, BLE and Wi-Fi, MAC addresses, the Wi-Fi IP and port, and
    /// the peer device's name and type. Every value starts false, null or 0.
    /// </summary>
    public class oafDevInfo
    {
    private bool _btpaired;
        private string _btmac;
        private bool _blepaired;
        private string _blemac;
        private bool _wifipaired;
        private string _wifiip;
        private string _wifimac;
        /// <summary>
        /// As a ushort, the port always lies between 0 and 65535.
        /// </summary>
        private ushort _wifiport;
        private string _oafPeerDevName;
        private string _oafPeerDevType;

        public bool Btpaired
        {
            get => _btpaired;
            set => _btpaired = value;
        }

        public string Btmac
        {
            get => _btmac;
            set => _btmac = value;
        }

        public bool Blepaired
        {
            get => _blepaired;
            set => _blepaired = value;
        }

        public string Blemac
        {
            get => _blemac;
            set => _blemac = value;
        }

        public bool Wifipaired
        {
            get => _wifipaired;
            set => _wifipaired = value;
        }


        public string Wifiip
        {
            get => _wifiip;
            set => _wifiip = value;
        }


        public string Wifimac
        {
            get => _wifimac;
            set => _wifimac = value;
        }


        public ushort Wifiport
        {
            get => _wifiport;
            set => _wifiport = value;
        }


        public string oafPeerDevName
        {
            get => _oafPeerDevName;
            set => _oafPeerDevName = value;
        }

        public string oafPeerDevType
        {
            get => _oafPeerDevType;
            set => _oafPeerDevType = value;
        }
    }

/// <summary>
/// Peer accessory fields with fixed integer widths. The transport type and padding length are bytes
/// (0 to 255), the SSDU and MXDU sizes are ushorts, and the APDU size is a uint. The ID is an int,
/// while the address, name, product, vendor and peer IDs are strings.
/// </summary>
public class PeerAccessory
    {
        private int _mId;

        private string _mAddress;

        private string _mName;

        private byte _mTransportType;

        private string _mProductId;

        private string _mVendorId;

        private uint _mApduSize;

        private ushort _mSsduSize;

        private ushort _mMxduSize;

        private byte _mEncryptionPaddingLength;

        private string _mPeerId;

        public int mId
        {
            get => _mId;
            set => _mId = value;
        }


        public string mAddress
        {
            get => _mAddress;
            set => _mAddress = value;
        }

        public string mName
        {
            get => _mName;
            set => _mName = value;
        }

        public byte mTransportType
        {
            get => _mTransportType;
            set => _mTransportType = value;
        }

        public string mProductId
        {
            get => _mProductId;
            set => _mProductId = value;
        }

        public string mVendorId
        {
            get => _mVendorId;
            set => _mVendorId = value;
        }

        public uint mApduSize
        {
            get => _mApduSize;
            set => _mApduSize = value;
        }

        public ushort mSsduSize
        {
            get => _mSsduSize;
            set => _mSsduSize = value;
        }

        public ushort mMxduSize
        {
            get => _mMxduSize;
            set => _mMxduSize = value;
        }

        public byte mEncryptionPaddingLength
        {
            get => _mEncryptionPaddingLength;
            set => _mEncryptionPaddingLength = value;
        }

        public string mPeerId
        {
            get => _mPeerId;
            set => _mPeerId = value;
        }
    }
}
