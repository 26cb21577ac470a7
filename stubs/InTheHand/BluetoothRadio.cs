// Stand-in for 32feet.NET's InTheHand.Net.Bluetooth.BluetoothRadio (not served): the PC's first Bluetooth radio, read through the Windows Bluetooth API (bthprops.cpl).
using System;
using System.Runtime.InteropServices;

namespace InTheHand.Net.Bluetooth
{
    public enum RadioMode
    {
        PowerOff,
        Connectable,
        Discoverable
    }

    public class BluetoothRadio
    {
        private BluetoothRadio(BluetoothAddress localAddress, RadioMode mode)
        {
            LocalAddress = localAddress;
            Mode = mode;
        }

        public BluetoothAddress LocalAddress { get; }

        /// <summary>
        /// In this stub Mode is read once, when PrimaryRadio is fetched, and has no setter, unlike
        /// 32feet.NET, where setting Mode switches the radio's connectable and discoverable state.
        /// </summary>
        public RadioMode Mode { get; }

        /// <summary>
        /// The first radio Windows reports, or null when the PC has none (or it is switched off
        /// in a way that hides it).
        /// </summary>
        public static BluetoothRadio PrimaryRadio
        {
            get
            {
                BLUETOOTH_FIND_RADIO_PARAMS param = new BLUETOOTH_FIND_RADIO_PARAMS { dwSize = Marshal.SizeOf<BLUETOOTH_FIND_RADIO_PARAMS>() };
                IntPtr radio;
                IntPtr find = BluetoothFindFirstRadio(ref param, out radio);
                if (find == IntPtr.Zero)
                {
                    return null;
                }
                try
                {
                    BLUETOOTH_RADIO_INFO info = new BLUETOOTH_RADIO_INFO { dwSize = Marshal.SizeOf<BLUETOOTH_RADIO_INFO>() };
                    if (BluetoothGetRadioInfo(radio, ref info) != 0)
                    {
                        return null;
                    }
                    RadioMode mode = BluetoothIsDiscoverable(radio) ? RadioMode.Discoverable
                        : BluetoothIsConnectable(radio) ? RadioMode.Connectable : RadioMode.PowerOff;
                    // Only the address is kept from the radio info; 32feet.NET's BluetoothRadio
                    // also exposes the name, class of device and manufacturer that Windows returns
                    // here.
                    return new BluetoothRadio(new BluetoothAddress(info.address), mode);
                }
                finally
                {
                    CloseHandle(radio);
                    BluetoothFindRadioClose(find);
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            public int dwSize;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BLUETOOTH_RADIO_INFO
        {
            public int dwSize;
            public ulong address;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 248)]
            public string szName;
            public uint ulClassofDevice;
            public ushort lmpSubversion;
            public ushort manufacturer;
        }

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS pbtfrp, out IntPtr phRadio);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr hFind);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern int BluetoothGetRadioInfo(IntPtr hRadio, ref BLUETOOTH_RADIO_INFO pRadioInfo);

        [DllImport("bthprops.cpl")]
        private static extern bool BluetoothIsConnectable(IntPtr hRadio);

        [DllImport("bthprops.cpl")]
        private static extern bool BluetoothIsDiscoverable(IntPtr hRadio);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
