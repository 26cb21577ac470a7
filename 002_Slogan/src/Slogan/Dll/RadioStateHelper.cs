/*
 * Reports whether the system radio state says airplane mode and tells listeners when it changes.
 * IsAirplaneMode reads the default value of the SystemRadioState key under HKEY_LOCAL_MACHINE and
 * treats an integer 1 as on. StartAirplaneModeWatcher subscribes to WMI registry change events for
 * that key, and each event triggers a fresh read.
 */
using Commonlib;
using GalaSoft.MvvmLight.Messaging;
using System.Management;
using System.Threading.Tasks;

namespace Slogan.Dll
{
    public static class RadioStateHelper
    {
        private static readonly string REG_AIRPLANE_MODE_SETTINGS = @"SYSTEM\CurrentControlSet\Control\RadioManagement\SystemRadioState";

        private static ManagementEventWatcher watcher;

        public delegate void AirplaneModeChangedEvent(bool isAirplaneMode);

        public static event AirplaneModeChangedEvent AirplaneModeChanged;

        public static bool IsAirplaneMode()
        {
            Register registerHelper = new Register(REG_AIRPLANE_MODE_SETTINGS, RegDomain.LocalMachine);
            object value = registerHelper.ReadDefaultRegeditKey();
            return value is int && (int)value == 1;
        }

        public static void StartAirplaneModeWatcher()
        {
            string query = @"SELECT * FROM RegistryKeyChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' AND KeyPath = 'SYSTEM\\CurrentControlSet\\Control\\RadioManagement\\SystemRadioState'";
            watcher = new ManagementEventWatcher(new WqlEventQuery(query));
            watcher.EventArrived += Watcher_EventArrived;
            watcher.Start();
        }

        /// <summary>
        /// WMI监听回调
        /// </summary>
        private static void Watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The event is raised on a thread-pool task with its own registry read. The
            // "ShowONetMsg" status text is sent from the WMI callback thread using a second read.
            Task.Run(() =>
            {
                AirplaneModeChanged?.Invoke(IsAirplaneMode());
            });

            Messenger.Default.Send(string.Format("IsAirplaneMode -> [{0}]", IsAirplaneMode()), "ShowONetMsg");
        }

        public static void StopAirplaneModeWatcher()
        {
            watcher?.Stop();
        }
    }
}
