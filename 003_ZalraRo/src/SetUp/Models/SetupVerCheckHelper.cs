/*
 * Answers setup-time hardware questions from WMI queries, driver records and a shell command. It
 * checks whether the machine's vendor matches the one IsBradaviaPC looks for, which region code
 * its first OEM string carries, whether its model or wireless adapter is on a whitelist, and
 * whether a wireless adapter and its driver are current enough. The region code is read once and
 * cached in BradaviaPCLoactionTag, and the two URL getters branch on it only after IsBradaviaPC
 * passes. The adapter and driver checks delegate to WifiDriverHelper, which caches the scanned
 * adapter list so later calls reuse it. Several checks swallow exceptions and return a fixed
 * fallback value instead.
 */
using Commonlib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Slogan.Dll;

namespace SetUp.Models
{
    public partial class SetupVerCheckHelper
    {
        /// <summary>
        /// CheckMachineSupport compares this list, by exact and case-sensitive match, against the
        /// WMI product name, version and upper-cased vendor; the static constructor leaves it
        /// empty.
        /// </summary>
        public static List<string> SuppotedList;//机型白名单

        /// <summary>
        /// Entries are lower-cased so CheckWifiDeviceSupport can substring-match them against
        /// lower-cased adapter names.
        /// </summary>
        public static List<string> SupportWifiList;//WIFI白名单

        /// <summary>
        /// Cache for GetBradaviaPCLoaction; empty means it has not been read yet or the read
        /// failed, so the next call queries WMI again.
        /// </summary>
        public static String BradaviaPCLoactionTag = "";
        static SetupVerCheckHelper()
        {
            SuppotedList = new List<string>();
            SupportWifiList = new List<string>();
            //INTEL
            SupportWifiList.Add("Intel(R) Dual Band Wireless-AC 7265".ToLower());
            SupportWifiList.Add("Intel(R) Dual Band Wireless-AC 8260".ToLower());
            SupportWifiList.Add("Intel(R) Dual Band Wireless-AC 8265".ToLower());
            SupportWifiList.Add("Intel(R) Dual Band Wireless-AC 3168".ToLower());
            SupportWifiList.Add("Intel(R) Wireless-AC 9260".ToLower());
            SupportWifiList.Add("Intel(R) Wireless-AC 9461".ToLower());
            SupportWifiList.Add("Intel(R) Wireless-AC 9462".ToLower());
            SupportWifiList.Add("Intel(R) Wireless-AC 9560".ToLower());
            SupportWifiList.Add("Intel(R) Wireless-AC AC3165".ToLower());
            SupportWifiList.Add("Intel(R) Wi-Fi 6E AX210".ToLower());
            SupportWifiList.Add("Intel(R) Wi-Fi 6 AX200".ToLower());
            SupportWifiList.Add("Intel(R) Wi-Fi 6 AX201".ToLower());
            SupportWifiList.Add("Intel(R) Wi-Fi 6 AX1650".ToLower());
            // Realtek
            SupportWifiList.Add("RTL8821AE".ToLower());
            SupportWifiList.Add("RTL8821CE".ToLower());
            SupportWifiList.Add("RTL8822CE".ToLower());
            SupportWifiList.Add("RTL8822BE".ToLower());
            SupportWifiList.Add("RTL8188EE".ToLower());
            SupportWifiList.Add("RTL8192ee".ToLower());
            SupportWifiList.Add("RTL8723BE".ToLower());
            SupportWifiList.Add("RTL8723DE".ToLower());
            SupportWifiList.Add("QCA9377-5".ToLower());
        }

        /// <summary>
        /// Reads Vendor from every Win32_ComputerSystemProduct instance, keeping the last one. A
        /// missing vendor or a failed query leaves the empty string, which gives false.
        /// </summary>
        public static bool IsBradaviaPC()
        {
            string vendor = "";
            try
            {
                using (ManagementClass managementClass = new ManagementClass("Win32_ComputerSystemProduct"))
                {
                    using (ManagementObjectCollection managementObjects = managementClass.GetInstances())
                    {
                        foreach (ManagementObject managementObject in managementObjects)
                        {
                            vendor = managementObject["Vendor"] == null ? "" : managementObject["Vendor"].ToString().ToUpper();
                        }
                    }
                }
            }
            catch { }
            // The vendor is upper-cased when read and lower-cased here, so any casing of the
            // expected name matches.
            if ("bradavia".Equals(vendor.ToLower()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the cached tag when it is non-empty; otherwise it queries Win32_ComputerSystem
        /// and stores what it finds, so a successful read happens only once.
        /// </summary>
        public static string GetBradaviaPCLoaction()
        {
            if (!String.IsNullOrEmpty(BradaviaPCLoactionTag))
            {
                return BradaviaPCLoactionTag;
            }
            try
            {
                using (ManagementObjectSearcher driveID = new ManagementObjectSearcher("select * from win32_computersystem"))
                {
                    ManagementObjectCollection driveIDs = driveID.Get();
                    foreach (ManagementBaseObject drive in driveIDs)
                    {
                        // Takes the first OEM string and keeps its two characters at offsets 7 and
                        // 8 as the region code; for example, a first string of "ABCDEFGINxyz"
                        // gives "IN". A missing or empty array, or a string shorter than nine
                        // characters, throws; the catch then keeps the tag empty and the method
                        // returns empty.
                        string[] oemstr = (string[])drive["oemstringarray"];
                        string regionTag = oemstr[0];
                        BradaviaPCLoactionTag = regionTag.Substring(7, 2);
                    }
                    driveID.Dispose();
                }
            }
            catch { }
            return BradaviaPCLoactionTag;
        }

        /// <summary>
        /// Machines that fail IsBradaviaPC use the localized help text. Otherwise the region picks
        /// the branch, and an empty or unknown code, including a failed OEM read, takes the
        /// default.
        /// </summary>
        public static string GetUrlByLoactionR()
        {
            if (!IsBradaviaPC())
            {
                return LANBETECMethod.GetLanguageText("HELP_HOME_PAGE");
            }
            string url = "";
            var loao = GetBradaviaPCLoaction();
            // The code is upper-cased before the switch, so a lower-case tag still selects its
            // branch.
            switch (loao.ToUpper())
            {
                case "CN":
                    url = "https://connect.vendor.example";
                    break;
                case "IN":
                    url = "https://connect.vendor.example";
                    break;
                case "PH":
                case "ID":
                case "TH":
                case "MY":
                    url = "https://connect.vendor.example";
                    break;
                default:
                    url = "https://connect.vendor.example";
                    break;
            }
            return url;
        }

        /// <summary>
        /// Branches on the region the same way GetUrlByLoactionR does, with the localized
        /// REPORT_URL text as the fallback. CN and any unknown or empty code share one endpoint, IN
        /// has its own, and PH, ID, TH and MY share a third.
        /// </summary>
        public static string GetReportURLByLoactionR()
        {
            if (!IsBradaviaPC())
            {
                return LANBETECMethod.GetLanguageText("REPORT_URL");
            }
            string url = "";
            var loao = GetBradaviaPCLoaction();
            switch (loao.ToUpper())
            {
                case "CN":
                    url = "https://event.stats.example/stat/event";
                    break;
                case "IN":
                    url = "https://stat-in.stats.example/stat/event";
                    break;
                case "PH":
                case "ID":
                case "TH":
                case "MY":
                    url = "https://stat-sg.stats.example/stat/event";
                    break;
                default:
                    url = "https://event.stats.example/stat/event";
                    break;
            }
            return url;
        }

        /// <summary>
        /// Loads Name, Version and Vendor from Win32_ComputerSystemProduct, where the last instance
        /// wins. It returns true if any non-empty one of them is in SuppotedList, checked in that
        /// order; a failed query leaves all three empty and yields false.
        /// </summary>
        public static bool CheckMachineSupport()
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "CheckMachineSupport start");
            string strName = "";
            string strversion = "";
            string vendor = "";
            try
            {
                using (ManagementClass managementClass = new ManagementClass("Win32_ComputerSystemProduct"))
                {
                    using (ManagementObjectCollection managementObjects = managementClass.GetInstances())
                    {
                        foreach (ManagementObject managementObject in managementObjects)
                        {
                            strName = managementObject["Name"] == null ? "" : managementObject["Name"].ToString();
                            strversion = managementObject["Version"] == null ? "" : managementObject["Version"].ToString();
                            // Vendor is upper-cased, so a whitelist entry must be upper-case to
                            // match it; Name and Version are compared exactly as read.
                            vendor = managementObject["Vendor"] == null ? "" : managementObject["Vendor"].ToString().ToUpper();
                        }
                    }
                }
            }
            catch { }
            if (!String.IsNullOrEmpty(strName))
            {
                if (SuppotedList.Contains(strName))
                {
                    return true;
                }
            }

            if (!String.IsNullOrEmpty(strversion))
            {
                if (SuppotedList.Contains(strversion))
                {
                    return true;
                }
            }

            if (!String.IsNullOrEmpty(vendor))
            {
                if (SuppotedList.Contains(vendor))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true as soon as any lower-cased adapter name contains any whitelist entry. For
        /// example, "Foo RTL8822BE Adapter" becomes "foo rtl8822be adapter" and matches
        /// "rtl8822be". No adapters gives false.
        /// </summary>
        public static bool CheckWifiDeviceSupport()
        {
            // The first call triggers the WMI adapter scan; later calls reuse
            // WifiDriverHelper.wifiDevices.
            List<string> wifiDevices = WifiDriverHelper.GetWifiDevicesList();
            if (wifiDevices != null)
            {
                foreach (string device in wifiDevices)
                {
                    foreach (var support in SupportWifiList)
                    {
                        if (device.ToLower().Contains(support))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Defers to WifiHelper.ExistWifi and treats any exception as true, so a failed probe
        /// reports Wi-Fi as present.
        /// </summary>
        public static bool CheckWifi()
        {
            try
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "CheckWifi start");
                return WifiHelper.ExistWifi();
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Only the adapter found by IsIntelDevice is version-checked. The verdict is the one its driver
        /// record gave. If it gave none, or anything throws, the answer is false.
        /// </summary>
        public static bool NeedUpdateDriver()
        {
            try
            {
                int wifitype = 0;
                if (WifiDriverHelper.IsIntelDevice(out wifitype))
                {
                    List<bool> NeedUpdateDriver = new List<bool>();
                    // IsIntelDevice has just filled wifiDevices through GetWifiDevicesList, and
                    // First tests the same exact-name lists in the same device order, so it picks
                    // the adapter IsIntelDevice matched. The wifitype value then selects which
                    // minimum version GetDriverDataInfo applies.
                    DevicdeInfo intelDevice = WifiDriverHelper.wifiDevices.First(d => WifiDriverHelper.IntelWifi6DriverList.Contains(d.devicename.ToLower()) || WifiDriverHelper.IntelWifi6DriverList9.Contains(d.devicename.ToLower()));
                    WifiDriverHelper.GetDriverDataInfo(intelDevice, NeedUpdateDriver, wifitype);
                    // GetDriverDataInfo appends at most one flag, taken from the first qualifying
                    // driver record, and appends none if that record's version does not parse.
                    if (NeedUpdateDriver.Count > 0)
                    {
                        return NeedUpdateDriver[0];
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs CheckDriver with no flag list, so only the driver-date test applies; an exception
        /// is read as drivers being OK.
        /// </summary>
        public static bool CheckWifiDriverOK()
        {
            try
            {
                var wifidriveresult = WifiDriverHelper.CheckDriver();
                return wifidriveresult;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Looks for the 802.11ax token in the netsh wireless driver report; empty output or a
        /// report without the token gives false.
        /// </summary>
        public static bool SuportWifi6()
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "SuportWifi6 start");
            string str = executeCmd("netsh wlan show driver", "cmd.exe");
            if (String.IsNullOrEmpty(str) || !str.Contains("802.11ax"))
            {
                Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "SuportWifi6 end");
                return false;
            }
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "SuportWifi6 end");
            return true;
        }

        /// <summary>
        /// Starts the given executable hidden with redirected standard input and output, types the
        /// command into it, and returns everything written to standard output.
        /// </summary>
        public static string executeCmd(string Command, string exename, bool wait = false)
        {
            Process p = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = exename,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };
            p.Start();
            p.StandardInput.WriteLine(Command);
            // Sending exit ends the shell after the command, so its output stream closes and
            // ReadToEnd can finish.
            p.StandardInput.WriteLine("exit");
            // Without wait, the process gets at most 3000 ms before reading starts; ReadToEnd
            // still blocks until the shell closes its output.
            if (wait)
                p.WaitForExit();
            else
                p.WaitForExit(3000);
            string output = p.StandardOutput.ReadToEnd();
            p.Close();
            return output;
        }
    }
}
