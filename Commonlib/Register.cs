using Microsoft.Win32;

namespace Commonlib
{
    /// <summary>
    /// The registry hives the product uses.
    /// </summary>
    public enum RegDomain
    {
        CurrentUser,
        LocalMachine,
        /// <summary>
        /// The current user's settings on this machine (HKEY_CURRENT_USER), where the installer
        /// writes the per-user values such as DataFileName.
        /// </summary>
        CurrentLocalMachine
    }

    /// <summary>
    /// Reads and writes the values of one key (SubKey under Domain). The product installs as a
    /// 32-bit program (Program Files (x86)), so its keys are in the 32-bit registry view (View): an
    /// earlier install's Uninstall entry under WOW6432Node is found, and no second entry is written.
    /// </summary>
    public class Register
    {
        public Register()
        {
        }

        public Register(string subKey, RegDomain domain)
        {
            SubKey = subKey;
            Domain = domain;
        }

        public string SubKey { get; set; }

        public RegDomain Domain { get; set; }

        /// <summary>
        /// Registry64 for a key of Windows' own settings, which Windows reads in its native view (on
        /// 32-bit Windows that is the 32-bit view).
        /// </summary>
        public RegistryView View { get; set; } = RegistryView.Registry32;

        /// <summary>
        /// Null when the key or the value does not exist.
        /// </summary>
        public object ReadRegeditKey(string name)
        {
            using (RegistryKey root = OpenBase(Domain))
            using (RegistryKey key = root.OpenSubKey(SubKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// The (Default) value of the key, null when the key or the value does not exist.
        /// </summary>
        public object ReadDefaultRegeditKey()
        {
            return ReadRegeditKey("");
        }

        public bool IsSubKeyExist()
        {
            using (RegistryKey root = OpenBase(Domain))
            using (RegistryKey key = root.OpenSubKey(SubKey))
            {
                return key != null;
            }
        }

        /// <summary>
        /// A string is written as REG_SZ and an int as REG_DWORD. The key is created if missing.
        /// </summary>
        public void WriteRegeditKey(string name, object value)
        {
            using (RegistryKey root = OpenBase(Domain))
            using (RegistryKey key = root.CreateSubKey(SubKey))
            {
                key.SetValue(name, value);
            }
        }

        public void CreateSubKey(string subKey, RegDomain domain)
        {
            using (RegistryKey root = OpenBase(domain))
            using (root.CreateSubKey(subKey))
            {
            }
        }

        private RegistryKey OpenBase(RegDomain domain)
        {
            RegistryHive hive = domain == RegDomain.LocalMachine ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
            return RegistryKey.OpenBaseKey(hive, View);
        }
    }
}
