using System;
using System.Runtime.InteropServices;

namespace Slogan.Model.JsonMedol
{
    /// <summary>
    /// A phone as the OAF/ONet library describes it in its pairing callbacks. The name arrives
    /// as UTF-8 bytes read through a wide-character field (the callers re-decode it);
    /// oafPeerDevType points to a wide string. verStatus: 0 paired over P2P, 1 over Bluetooth.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct oafPeerInfo_t
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string oafPeerDevName;

        public IntPtr oafPeerDevType;

        public int verStatus;

        public oafBtInfo_t btInfo;

        public oafBleInfo_t bleInfo;

        public oafWifiInfo_t wifiInfo;

        public oafChannelInfo_t channelInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct oafBtInfo_t
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool paired;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] mac;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct oafBleInfo_t
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool paired;

        public ulong addr;
    }

    /// <summary>
    /// ip holds the phone's IPv4 address in network order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct oafWifiInfo_t
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool paired;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ip;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] mac;

        public ushort port;
    }

    /// <summary>
    /// The Wi-Fi channels of the phone's hotspot, the PC's hotspot and the P2P link.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct oafChannelInfo_t
    {
        public int phoneApChannel;

        public int pcApChannel;

        public int p2pChannel;
    }
}
