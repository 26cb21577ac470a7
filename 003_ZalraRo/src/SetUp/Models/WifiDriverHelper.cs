/*
 * Finds wireless network adapters through WMI and judges their drivers from Win32_PnPSignedDriver
 * records. MulGetHardwareInfo builds DevicdeInfo entries for adapters whose names look wireless,
 * or whose GUID matches a wireless interface seen by .NET. The result is cached in wifiDevices so
 * that GetWifiDevicesList, IsIntelDevice and CheckDriver share one scan. GetDriverDataInfo turns
 * each entry into a WQL query that returns the driver date and, when a flag list is passed,
 * records whether the driver version is below the minimum for the adapter family; CheckDriver then
 * compares that date with DefaultMinDate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using Commonlib;
using CALVIRA_Rpc.Models;
using Slogan.Dll;

namespace SetUp.Models
{
    /// <summary>
    /// One adapter found by MulGetHardwareInfo. GetDriverDataInfo matches driver records against
    /// all three fields, and PNPDeviceID and Description may be null when WMI lacks them.
    /// </summary>
    public class DevicdeInfo
    {
        public string devicename;//设备名称
        public string PNPDeviceID;//PNPDeviceID
        public string Description;//设备描述
    }

    public partial class WifiDriverHelper
    {
        /// <summary>
        /// CheckDriver reports an outdated driver when a driver's date is earlier than this value.
        /// </summary>
        public static DateTime DefaultMinDate;//AC8265最低驱动版本

        //wifi6, 9 intel驱动地址最低版本
        public static System.Collections.Generic.List<string> IntelWifi6DriverList;
        /// <summary>
        /// Both lists hold exact lower-cased adapter names; in IsIntelDevice the first list marks
        /// wifitype 1 and this one marks wifitype 2.
        /// </summary>
        public static System.Collections.Generic.List<string> IntelWifi6DriverList9;
        public static Version IntelDrvierVersion;
        public static Version IntelDrvier9Version;
        /// <summary>
        /// Stays null until the first successful scan; a failed scan leaves it null, so the next
        /// caller scans again.
        /// </summary>
        public static List<DevicdeInfo> wifiDevices;

        static WifiDriverHelper()
        {
            DefaultMinDate = DateTime.ParseExact("20181001", "yyyyMMdd", CultureInfo.InvariantCulture);

            wifiDevices = null;
            IntelWifi6DriverList = new System.Collections.Generic.List<string>();
            IntelWifi6DriverList.Add("Intel(R) Wi-Fi 6 AX200 160MHz".ToLower());
            IntelWifi6DriverList.Add("Intel(R) Wi-Fi 6 AX201 160MHz".ToLower());
            IntelWifi6DriverList9 = new System.Collections.Generic.List<string>();
            IntelWifi6DriverList9.Add("Intel(R) Wireless-AC 9560 160MHz".ToLower());
            IntelWifi6DriverList9.Add("Intel(R) Wireless-AC 9560".ToLower());
            IntelDrvierVersion = new Version(22, 30, 0, 0);
            IntelDrvier9Version = new Version(21, 40, 0, 0);

        }

        /// <summary>
        /// 获取wifi网卡列表
        /// </summary>
        /// <returns></returns>
        public static List<string> GetWifiDevicesList()
        {
            if (wifiDevices == null)
            {
                wifiDevices = MulGetHardwareInfo(HardwareEnum.Win32_NetworkAdapter, "Name");
            }
            // Always returns a list, which is empty when the scan failed or found nothing.
            List<string> wifidevicelist = new List<string>();
            if (wifiDevices != null)
            {
                foreach (DevicdeInfo device in wifiDevices)
                {
                    wifidevicelist.Add(device.devicename);
                }
            }
            return wifidevicelist;
        }

        /// <summary>
        /// 判断是否是英特尔wifi6, 9 网卡
        /// </summary>
        /// <param name="wifitype"> 1代表wifi6, 2代表wifi9</param>
        /// <returns></returns>
        public static bool IsIntelDevice(out int wifitype)
        {
            // Compares whole lower-cased names, not substrings, and for each adapter checks the
            // wifitype 1 list before the wifitype 2 list. The first adapter that matches either
            // list decides; no match leaves wifitype at 0.
            wifitype = 0;
            List<string> wifilist = GetWifiDevicesList();
            foreach (string device in wifilist)
            {
                if (IntelWifi6DriverList.Contains(device.ToLower()))
                {
                    wifitype = 1;
                    return true;
                }
                if (IntelWifi6DriverList9.Contains(device.ToLower()))
                {
                    wifitype = 2;
                    return true;

                }
            }
            return false;
        }


        /// <summary>
        /// 检查AC8265版本
        /// </summary>
        /// <param name="NeedUpdateDriver"> 是否要升级到兼容模式(Intel wifi6,9)时判断驱动版本</param>
        /// <returns></returns>
        public static bool CheckDriver(List<bool> NeedUpdateDriver = null, int wifitype = 0)
        {
            // Walks the adapters in scan order and stops at the first whose driver is judged fine:
            // no driver record found (empty date), an unparseable date, or a date on or after
            // DefaultMinDate. An older date sets false and moves on, and a date shorter than eight
            // characters is skipped without changing the verdict. No adapters, a failed scan or
            // any other exception gives true.
            try
            {
                if (wifiDevices == null)
                {
                    wifiDevices = MulGetHardwareInfo(HardwareEnum.Win32_NetworkAdapter, "Name");
                }
                int index = 0;
                if (wifiDevices != null && wifiDevices.Count > 0)
                {
                    bool bok = false;
                    while (index < wifiDevices.Count && !bok)
                    {
                        // When NeedUpdateDriver is passed, each adapter visited can append its own
                        // flag to it.
                        string DateStr = GetDriverDataInfo(wifiDevices[index], NeedUpdateDriver, wifitype);
                        if (string.IsNullOrEmpty(DateStr))
                        {
                            bok = true;
                        }
                        else
                        {
                            if (DateStr.Length < 8)
                            {
                                index++;
                                continue;
                            }
                            try
                            {
                                // WMI DriverDate is a CIM datetime such as
                                // yyyyMMddHHmmss.ffffff+zzz, so its leading eight characters are
                                // the calendar date.
                                DateTime CurDate = DateTime.ParseExact(
                                    (DateStr.Substring(0, 8)),
                                    "yyyyMMdd",
                                    System.Globalization.CultureInfo.InvariantCulture);
                                if (CurDate >= DefaultMinDate)
                                {
                                    bok = true;
                                }
                                else
                                {
                                    bok = false;
                                }
                            }
                            catch
                            {
                                bok = true;
                            }
                        }
                        index++;
                    }
                    return bok;
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// 获取设备驱动版本
        /// </summary>
        /// <param name="device"></param>
        /// <param name="NeedUpdateDriver"> 需要升级驱动时, 获取驱动版本</param>
        /// <param name="wifitype"> 升级驱动时判断驱动版本</param>
        /// <returns></returns>
        public static string GetDriverDataInfo(DevicdeInfo device, List<bool> NeedUpdateDriver, int wifitype)
        {
            // Matches a driver record by the adapter name, and also by PNP device ID and
            // description when these are present, OR-ing the conditions into one WQL filter; each
            // value is escaped first.
            string strWhere = "SELECT * FROM Win32_PnPSignedDriver where DeviceName ='" + EscapeWql(device.devicename) + "'";
            if (!String.IsNullOrEmpty(device.PNPDeviceID))
            {
                strWhere += " or DeviceID='" + EscapeWql(device.PNPDeviceID) + "' ";
            }
            if (!String.IsNullOrEmpty(device.Description))
            {
                strWhere += " or DeviceName ='" + EscapeWql(device.Description) + "' or Description ='" + EscapeWql(device.Description) + "'";
            }

            SelectQuery Query = new SelectQuery(strWhere);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(Query);

            string DriverDate = "";
            // Takes the first record that has a HardwareID and a readable DriverDate, and skips
            // any record whose DriverDate read throws. Returns empty when no record qualifies.
            foreach (ManagementObject mo in searcher.Get())
            {
                var HardWareID = mo["HardwareID"];
                if (HardWareID != null)
                {
                    try
                    {
                        DriverDate = mo.Properties["DriverDate"].Value.ToString();
                        if (NeedUpdateDriver != null)
                        {
                            try
                            {
                                // The version is compared only when a flag list is given. A
                                // wifitype of 0 or any other value appends false, and an
                                // unparseable version appends nothing, though the loop still stops
                                // at this record.
                                Version VerVersion = new Version(mo.Properties["DriverVersion"].Value.ToString());
                                if (wifitype == 1 && VerVersion < IntelDrvierVersion)
                                {
                                    NeedUpdateDriver.Add(true);
                                }
                                else if (wifitype == 2 && VerVersion < IntelDrvier9Version)
                                {
                                    NeedUpdateDriver.Add(true);
                                }
                                else
                                {
                                    NeedUpdateDriver.Add(false);
                                }
                            }
                            catch
                            {
                            }
                        }
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return DriverDate;
        }

        /// <summary>
        /// Doubles each backslash and puts a backslash before each single quote, so the value stays
        /// inside its quoted WQL literal; for example, a'b becomes a\'b. Null passes through
        /// unchanged.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// 获取硬件信息
        /// </summary>
        /// <param name="hardType"></param>
        /// <param name="propKey"></param>
        /// <returns></returns>
        public static List<DevicdeInfo> MulGetHardwareInfo(HardwareEnum hardType, string propKey)
        {
            List<DevicdeInfo> devices = new List<DevicdeInfo>();
            try
            {
                // Holds the Ids of 802.11 interfaces reported by .NET; a failure while collecting
                // them only removes the GUID fallback below.
                List<string> usbGuidList = new List<string>();
                try
                {
                    NetworkInterface[] allNetWorks = NetworkInterface.GetAllNetworkInterfaces();
                    if (allNetWorks != null && allNetWorks.Length > 0)
                    {
                        foreach (NetworkInterface eth in allNetWorks)
                        {
                            if (eth.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && !string.IsNullOrEmpty(eth.Id))
                            {
                                usbGuidList.Add(eth.Id);
                            }
                        }
                    }
                }
                catch
                {

                }
                // The enum name of hardType is used as the WMI class name.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + hardType))
                {
                    var hardInfos = searcher.Get();
                    DevicdeInfo devicedetail = null;
                    foreach (var hardInfo in hardInfos)
                    {

                        string name;
                        TryGetProperty(hardInfo, propKey, out name);
                        // Any name containing "virtual" is dropped before either of the tests
                        // below.
                        if (name.ToLower().Contains("virtual"))
                        {
                            continue;
                        }
                        //网卡过滤更严谨，没有wireless字段有的没有，驱动无法向下兼容
                        if (name.ToLower().Contains("wireless") || name.ToLower().Contains("wifi")
                            || name.ToLower().Contains("wi-fi"))
                        {
                            devicedetail = new DevicdeInfo();
                            devicedetail.devicename = name;
                            TryGetProperty(hardInfo, "PNPDeviceID", out devicedetail.PNPDeviceID);
                            TryGetProperty(hardInfo, "Description", out devicedetail.Description);
                            devices.Add(devicedetail);
                        }
                        else if (usbGuidList.Count > 0)
                        {
                            string guid = "";
                            TryGetProperty(hardInfo, "GUID", out guid);
                            if (usbGuidList.Contains(guid))
                            {
                                devicedetail = new DevicdeInfo();
                                devicedetail.devicename = name;
                                TryGetProperty(hardInfo, "PNPDeviceID", out devicedetail.PNPDeviceID);
                                TryGetProperty(hardInfo, "Description", out devicedetail.Description);
                                devices.Add(devicedetail);
                            }
                        }
                    }
                }
                return devices;
            }
            catch (Exception)
            {
                // Any exception in the WMI walk returns null instead of a partial list, which
                // makes GetWifiDevicesList and CheckDriver scan again on their next call.
                return null;
            }
        }

        /// <summary>
        /// TryGetProperty
        /// </summary>
        /// <param name="baseObject"></param>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        private static bool TryGetProperty(ManagementBaseObject baseObject, string propName, out string propValue)
        {
            // When the property is absent, the indexer throws and the method returns false with a
            // null value; otherwise it returns true with a value that may still be null.
            propValue = null;
            try
            {
                if (baseObject.Properties[propName] != null)
                {
                    propValue = baseObject.Properties[propName].Value?.ToString();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
