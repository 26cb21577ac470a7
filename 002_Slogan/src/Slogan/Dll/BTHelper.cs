using System;
using System.Management;
using System.Runtime.InteropServices;
using log4net;

namespace Slogan.Dll
{
    /// <summary>
    /// The PC's Bluetooth radio: whether it is on, switching it, and the window notification of
    /// it coming and going (WM_DEVICECHANGE with DBT_DEVICEARRIVAL/DBT_DEVICEREMOVECOMPLETE).
    /// </summary>
    public static class BTHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(BTHelper));

        [StructLayout(LayoutKind.Sequential)]
        private struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            public int dwSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS pbtfrp, out IntPtr phRadio);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr hFind);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// GUID_BTHPORT_DEVICE_INTERFACE: the interface of a working Bluetooth radio.
        /// </summary>
        private static readonly Guid GUID_BTHPORT_DEVICE_INTERFACE = new Guid("0850302A-B344-4fda-9BE9-90576B8D46F0");

        /// <summary>
        /// True when a Bluetooth radio is present and switched on (Windows lists no radio while it
        /// is off).
        /// </summary>
        public static bool IsBtOn()
        {
            try
            {
                BLUETOOTH_FIND_RADIO_PARAMS findParams = new BLUETOOTH_FIND_RADIO_PARAMS { dwSize = Marshal.SizeOf(typeof(BLUETOOTH_FIND_RADIO_PARAMS)) };
                IntPtr find = BluetoothFindFirstRadio(ref findParams, out IntPtr radio);
                if (find == IntPtr.Zero)
                {
                    return false;
                }
                CloseHandle(radio);
                BluetoothFindRadioClose(find);
                return true;
            }
            catch (Exception ex)
            {
                log.Error("IsBtOn error:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Enables (on) or disables the Bluetooth radio devices (WMI Win32_PnPEntity of class
        /// Bluetooth driven by BTHUSB); needs administrator rights. Failures leave them as they are.
        /// </summary>
        public static void ChangeRadioState(bool on)
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE PNPClass = 'Bluetooth' AND Service = 'BTHUSB'"))
                {
                    foreach (ManagementObject radio in searcher.Get())
                    {
                        using (radio)
                        {
                            radio.InvokeMethod(on ? "Enable" : "Disable", null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ChangeRadioState error:" + ex.Message);
            }
        }

        /// <summary>
        /// Has the window receive WM_DEVICECHANGE when the Bluetooth radio appears or goes away.
        /// </summary>
        public static IntPtr RegisterBtDeviceNotification(IntPtr hwnd)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE)),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = GUID_BTHPORT_DEVICE_INTERFACE
            };
            IntPtr handle = RegisterDeviceNotification(hwnd, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
            if (handle == IntPtr.Zero)
            {
                log.Error("RegisterDeviceNotification error:" + Marshal.GetLastWin32Error());
            }
            return handle;
        }
    }
}
