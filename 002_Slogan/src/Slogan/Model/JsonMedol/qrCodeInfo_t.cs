/*
 * Defines a fixed-layout struct for passing to unmanaged code: fields in sequential order, ANSI
 * strings in fixed-size inline buffers, and byte arrays of fixed length. The constructor fills the
 * four strings and allocates every array at exactly its SizeConst, so the arrays match the lengths
 * the layout declares. The two numeric fields start at 0.
 */
using Newtonsoft.Json;

using System.Runtime.InteropServices;

namespace Slogan.Model.JsonMedol
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct qrCodeInfo_t
    {
        /// <summary>
        /// ByValTStr reserves 64 bytes inline, including the terminating null, so at most 63
        /// characters reach native code and longer strings are cut off; localIp's buffer allows 19.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)(64))]
        public string mac;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)(64))]
        public string ssid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)(64))]
        public string pwd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)(20))]
        public string localIp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(6))]
        public byte[] deviceId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(16))]
        public byte[] ksc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(6))]
        public byte[] alias;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)(3))]
        public byte[] modelid;
        public byte advChannel;
        public int advFreq;
        public qrCodeInfo_t(string m1, string m2, string m3, string m4)
        {
            this.mac = m1;
            this.ssid = m2;
            this.pwd = m3;
            this.localIp = m4;
            this.deviceId = new byte[6];
            this.ksc = new byte[16];
            this.alias = new byte[6];
            this.modelid = new byte[3];
            this.advChannel = 0;
            this.advFreq = 0;
        }
    }
}
