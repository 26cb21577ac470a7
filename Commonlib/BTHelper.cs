using System;
using System.Runtime.InteropServices;

namespace Commonlib
{
    /// <summary>
    /// The PC's Bluetooth radio: whether it is on, switching it, and the notice of a radio that
    /// comes or goes.
    /// </summary>
    public static class BTHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct BLUETOOTH_FIND_RADIO_PARAMS
        {
            public int dwSize;
        }

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern IntPtr BluetoothFindFirstRadio(ref BLUETOOTH_FIND_RADIO_PARAMS findParams, out IntPtr radio);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothFindRadioClose(IntPtr find);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothIsConnectable(IntPtr radio);

        [DllImport("bthprops.cpl", SetLastError = true)]
        private static extern bool BluetoothEnableIncomingConnections(IntPtr radio, bool enabled);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, ref DEV_BROADCAST_DEVICEINTERFACE filter, int flags);

        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// GUID_BTHPORT_DEVICE_INTERFACE: the interface of a Bluetooth radio.
        /// </summary>
        private static readonly Guid BluetoothRadioInterface = new Guid("0850302A-B344-4fda-9BE9-90576B8D46F0");

        /// <summary>
        /// Runs action with the handle of the first radio; false when there is none.
        /// </summary>
        private static bool WithFirstRadio(Func<IntPtr, bool> action)
        {
            BLUETOOTH_FIND_RADIO_PARAMS findParams = new BLUETOOTH_FIND_RADIO_PARAMS { dwSize = Marshal.SizeOf(typeof(BLUETOOTH_FIND_RADIO_PARAMS)) };
            IntPtr radio;
            IntPtr find = BluetoothFindFirstRadio(ref findParams, out radio);
            if (find == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                return action(radio);
            }
            finally
            {
                CloseHandle(radio);
                BluetoothFindRadioClose(find);
            }
        }

        /// <summary>
        /// True when the PC has a radio that is on (accepts connections).
        /// </summary>
        public static bool IsBtOn()
        {
            try
            {
                return WithFirstRadio(BluetoothIsConnectable);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lets the radio accept connections (on) or not (off); false when there is no radio or it
        /// refused.
        /// </summary>
        public static bool ChangeRadioState(bool on)
        {
            try
            {
                return WithFirstRadio(radio => BluetoothEnableIncomingConnections(radio, on));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Has Windows send the window WM_DEVICECHANGE (DBT_DEVICEARRIVAL, DBT_DEVICEREMOVECOMPLETE)
        /// when a Bluetooth radio is added or removed. Returns the notification handle, IntPtr.Zero
        /// on failure.
        /// </summary>
        public static IntPtr RegisterBtDeviceNotification(IntPtr windowHandle)
        {
            DEV_BROADCAST_DEVICEINTERFACE filter = new DEV_BROADCAST_DEVICEINTERFACE
            {
                dbcc_size = Marshal.SizeOf(typeof(DEV_BROADCAST_DEVICEINTERFACE)),
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_classguid = BluetoothRadioInterface
            };
            return RegisterDeviceNotification(windowHandle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }
    }
}
