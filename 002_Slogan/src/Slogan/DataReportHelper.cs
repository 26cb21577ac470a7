/*
 * Sends usage events to a remote collector. The static constructor gathers a machine description
 * once (vendor and model over WMI, a native device id with the MAC address as fallback, the user's
 * country name, OS version and installed client version), and it runs before any static member is
 * used, so every report sees whatever it managed to fill. Most ReportXXX methods follow one path:
 * BaseBuildData picks the event subclass from a type code, the method sets eventID and subclass
 * fields, RebuildEventData stamps the shared machine fields, ObjectToString makes JSON, and
 * HttpRequestByPost queues the native upload on the thread pool.
 */
using log4net;
using Microsoft.Win32;
using Slogan.CommManager;
using Slogan.Model.JsonMedol;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Slogan
{
    /// <summary>
    /// Holds only static members. The machine fields below are shared by every report and are
    /// filled once by the static constructor, while PhoneID and ReqURL are public and can also be
    /// assigned from outside.
    /// </summary>
    public class DataReportHelper
    {
        /// <summary>
        /// One logger for the class. The report methods log caught exceptions at Debug level, so
        /// those failures only appear when that level is enabled.
        /// </summary>
        protected static ILog log = LogManager.GetLogger(typeof(DataReportHelper));

        ///<summary>根据国家码（角色码）获取信息
        ///@param geoType所属地区信息枚举
        ///@return 国家码（角色码）
        ///</summary>
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        ///GetUserGeoID(国家码): http://msdn.microsoft.com/zh-cn/library/windows/desktop/dd318134.aspx
        ///GetUserDefaultLCID(语言码) ：http://msdn.microsoft.com/zh-cn/library/windows/desktop/dd318124.aspx
        ///GetGeoInfo（国家名）：http://msdn.microsoft.com/zh-cn/library/windows/desktop/dd318086.aspx
        private static extern int GetUserGeoID(GeoClass geoClass);

        /// <summary>
        /// Returns the current user's default locale id; GetMachineCurrentLocation passes it as the
        /// language in which GetGeoInfoW should write the country name.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetUserDefaultLCID();

        /// <summary>
        /// Writes the requested geo property as a UTF-16 string into lpGeoData, whose size cchData
        /// is counted in characters, and returns the number of characters written including the
        /// terminating null, or 0 when it fails.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetGeoInfoW(int geoid, int geoType, IntPtr lpGeoData, int cchData, int langid);

        ///<summary>枚举类型，获取所属地区信息key设置值</summary>
        private enum GeoClass
        {
            /// <summary>
            /// Values of the Win32 geo class passed to GetUserGeoID; only Nation is used here, so
            /// the id asked for is the user's country rather than a wider region.
            /// </summary>
            Region = 14,
            Nation = 16
        }

        /// <summary>
        /// Win32 geo type that asks GetGeoInfoW for the display name of a location rather than a
        /// code.
        /// </summary>
        private const int GEO_FRIENDLYNAME = 0x00000008;

        // 设备厂商
        public static string PCVendor;
        // 设备机型
        public static string PCVersion;
        // 设备机型
        public static string PCName;
        // 设备id
        public static string PCID;
        // 客户端所在地区
        public static string PCRegion;

        /// <summary>
        /// Raw geo id of the user's country, stored as a side effect of GetMachineCurrentLocation
        /// before the name lookup, so it is set even when the name lookup fails.
        /// </summary>
        public static int PCRegionCode;
        // 系统版本信息
        public static string OSVersion;

        /// <summary>
        /// Collector address used by every report; the static constructor replaces this default
        /// when ConstDefine returns a non-empty address.
        /// </summary>
        public static string ReqURL = "https://event.dc.example/stat/event";

        // 客户端版本号
        private static string ClientVerion;
        /// <summary>
        /// Copied into the phoneId of every event by RebuildEventData. It starts empty and this
        /// class never assigns it, so a caller has to set it before reporting for events to carry a
        /// phone id.
        /// </summary>
        public static string PhoneID = "";

        /// <summary>
        /// Returns the country name for the current user in the user's default language, or an
        /// empty string when the lookup fails; PCRegionCode is updated first either way.
        /// </summary>
        public static string GetMachineCurrentLocation()
        {
            // GetUserGeoID with Nation returns the country geo id, which is stored before the name
            // lookup so PCRegionCode changes even if that lookup fails.
            int GeoID = GetUserGeoID(GeoClass.Nation);
            PCRegionCode = GeoID;
            // The default locale id chooses the language of the returned name, so the same machine
            // can produce different region strings under different user locales.
            int LID = GetUserDefaultLCID();

            // 256 characters of UTF-16 take 512 bytes, which matches the cchData of 256 passed
            // below, so the API is told exactly how much room the block has.
            IntPtr ptr = Marshal.AllocHGlobal(256 * sizeof(char));
            if (ptr != IntPtr.Zero)
            {
                try
                {
                    //返回值 >0 
                    int len = GetGeoInfoW(GeoID, GEO_FRIENDLYNAME, ptr, 256, LID);
                    // A positive length means the name was written with its null terminator;
                    // PtrToStringUni reads up to that terminator, so the count itself is not
                    // needed.
                    if (len > 0)
                    {
                        // PtrToStringUni builds a managed string from the buffer, so the finally
                        // block can free the unmanaged memory after this return value has been
                        // produced.
                        return Marshal.PtrToStringUni(ptr);
                    }
                    else
                    {
                        // On a 0 result nothing is read from the buffer; the Win32 error code is
                        // logged and control falls through to the empty-string return.
                        log.Error("GetMachineCurrentLocation GetGeoInfoW return 0 ,errorcode:" + Marshal.GetLastWin32Error());
                    }
                }
                catch (Exception error)
                {
                    log.Error("GetMachineCurrentLocation error:" + error.ToString());
                }
                finally
                {
                    // Runs on every path through the try, including the early return above, so the
                    // 512-byte block is released once whichever way the lookup ends.
                    Marshal.FreeHGlobal(ptr);
                }
            }

            // Reached whenever no name was produced, so callers get an empty string rather than
            // null.
            return string.Empty;
        }

        /// <summary>
        /// Returns the MAC address of the first network adapter configuration that WMI reports as
        /// IP-enabled, in the text form WMI gives it, or an empty string when none is enabled. The
        /// static constructor uses it only as a last-resort identity.
        /// </summary>
        public static string GetMacAddress()
        {
            string macAddress = "";
            // Win32_NetworkAdapterConfiguration has one instance per adapter configuration; the
            // using disposes the class object when the scan ends.
            using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // IPEnabled skips configurations with no IP enabled, and the break keeps the
                    // first match in the order WMI enumerates them.
                    if ((bool)mo["IPEnabled"])
                    {
                        macAddress = mo["MacAddress"].ToString();
                        break;
                    }
                }
            }
            return macAddress;
        }

        /// <summary>
        /// Runs once, before the first use of any static member, and fills the shared machine
        /// fields in a fixed order: collector URL, hardware vendor and model, device id, the MAC
        /// fallback, region, OS version and client version. Every block has its own catch, so one
        /// failing source leaves its field null or at its default while the rest still run. The
        /// fallback step inspects the results of the two blocks before it, so those must stay ahead
        /// of it.
        /// </summary>
        static DataReportHelper()
        {
            try
            {
                // ConstDefine chooses the collector address; a null or empty answer, or an
                // exception, keeps the default ReqURL.
                string url = ConstDefine.GetReportURLByLoactionR();
                if (!String.IsNullOrEmpty(url))
                {
                    ReqURL = url;
                }
            }
            catch { }

            try
            {
                // Win32_ComputerSystemProduct exposes the machine's vendor, name and version; both
                // the class and the instance collection are disposed after the loop.
                using (ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct"))
                {
                    using (ManagementObjectCollection moc = mc.GetInstances())
                    {
                        foreach (ManagementObject mo in moc)
                        {
                            // If WMI returns several product instances, each pass overwrites the
                            // three fields so the last instance wins; a null property becomes an
                            // empty string instead of throwing.
                            PCVendor = mo["Vendor"] == null ? "" : mo["Vendor"].ToString();
                            PCName = mo["Name"] == null ? "" : mo["Name"].ToString();
                            PCVersion = mo["Version"] == null ? "" : mo["Version"].ToString();
                            // PCVersion ends up as version, space, name, for example Version "1.0"
                            // and Name "X1" give "1.0 X1". Because of the space it is never empty
                            // once this line runs, even when both properties are null.
                            PCVersion += " " + PCName;
                        }
                    }
                }
            }
            catch { }

            try
            {
                // The device id struct is filled by the native library through the ref argument;
                // if loading the library or the call throws, PCID stays null.
                oafDeviceIdInfo_t oafDeviceId = new oafDeviceIdInfo_t(true);
                var DeviceManager = LoadDll.GetInstance();
                DeviceManager.GetDeviceId(ref oafDeviceId);
                // The device id bytes become lowercase hex with the dashes removed, for example
                // bytes 0xAB, 0x01 give "AB-01" from BitConverter and then "ab01".
                PCID = System.BitConverter.ToString(oafDeviceId.localDeviceId).ToLower().Replace("-", "");
            }
            catch { }

            // The MAC fallback applies only when all four identity fields are empty. Since a
            // completed WMI pass leaves PCVersion at least one space long, this holds only when
            // the WMI loop never reached the PCVersion step and no device id was produced.
            if (String.IsNullOrEmpty(PCVendor) && String.IsNullOrEmpty(PCName) && String.IsNullOrEmpty(PCVersion) && String.IsNullOrEmpty(PCID))
            {
                try
                {
                    // The same MAC string becomes vendor, name, version and device id, so every
                    // identity field carries one value; if GetMacAddress throws, the four fields
                    // stay as they were.
                    PCVendor = DataReportHelper.GetMacAddress();
                    PCName = PCVendor;
                    PCVersion = PCVendor;
                    PCID = PCVendor;
                }
                catch { }
            }

            try
            {
                // An empty string here means the country name lookup failed; PCRegionCode is still
                // set by the call.
                PCRegion = GetMachineCurrentLocation();
            }
            catch { }

            // Starts from the .NET description of the OS and then appends the Version property of
            // each win32_OperatingSystem instance in parentheses, for example a base of "B" and a
            // WMI version of "10.0.1" give "B(10.0.1)"; if the query throws, the base string is
            // kept.
            OSVersion = System.Environment.OSVersion.VersionString;
            try
            {
                // The query selects every property although only Version is read; the searcher
                // yields one object per operating system instance WMI reports.
                string sql = "select * from win32_OperatingSystem"; //  选择全部 
                SelectQuery sqlQuery = new SelectQuery(sql);
                ManagementObjectSearcher search = new ManagementObjectSearcher(sqlQuery);
                foreach (var item in search.Get())
                {
                    if (item["Version"] != null) OSVersion += "(" + item["Version"].ToString() + ")";
                }
            }
            catch { }

            try
            {
                using (Microsoft.Win32.RegistryKey lm = Microsoft.Win32.Registry.LocalMachine)
                {
                    // Reads from the application's uninstall entry under HKLM. If that key is
                    // absent OpenSubKey returns null, the next call throws into the empty catch,
                    // and ClientVerion stays null, which RebuildEventData then copies into every
                    // event.
                    using (Microsoft.Win32.RegistryKey software = lm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PC Connect"))
                    {
                        // GetValue returns null when DisplayVersion is missing, in which case
                        // ClientVerion keeps its null default.
                        object displayVersion = software.GetValue("DisplayVersion");
                        if (displayVersion != null)
                        {
                            ClientVerion = displayVersion.ToString();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Each request header carries the build time as local DateTime ticks, which count
        /// 100-nanosecond intervals, so the value depends on the machine's clock and time zone.
        /// </summary>
        private static Reqhead BuildReqHeade()
        {
            Reqhead reqHead = new Reqhead();
            reqHead.postTime = DateTime.Now.Ticks;
            return reqHead;
        }

        /// <summary>
        /// Creates the header and a body holding exactly one event, and fills the fields every
        /// event shares. The type code selects the concrete event class; 0, the default, and any
        /// code without a case (negative, 12 to 18, 20, above 30) give a plain Reqevent. Callers
        /// then cast _event[0] with as to the class matching their code, so a mismatched code
        /// yields null and a NullReferenceException inside the caller's try, which drops the event.
        /// </summary>
        private static void BaseBuildData(ReqData reqDat, int eventtype = 0)
        {
            reqDat.head = DataReportHelper.BuildReqHeade();
            try
            {
                // Phone_Model is read in its own try so that an exception from ConstDefine leaves
                // head.model unset without losing the event.
                reqDat.head.model = ConstDefine.Phone_Model;
            }
            catch { }

            // A fresh body replaces any body already on reqDat, so each call starts from an empty
            // event list.
            reqDat.body = new ReqBody();
            // Each array is created with the concrete element type, so _event[0] can later hold
            // only that type or a subclass of it; storing any other Reqevent subclass in it would
            // throw ArrayTypeMismatchException.
            switch (eventtype)
            {
                case 1:
                    reqDat.body._event = new SubReqEvent01[1];
                    reqDat.body._event[0] = new SubReqEvent01();
                    break;
                case 2:
                    reqDat.body._event = new SubReqEvent02[1];
                    reqDat.body._event[0] = new SubReqEvent02();
                    break;
                case 3:
                    reqDat.body._event = new SubReqEvent03[1];
                    reqDat.body._event[0] = new SubReqEvent03();
                    break;
                case 4:
                    reqDat.body._event = new SubReqEvent04[1];
                    reqDat.body._event[0] = new SubReqEvent04();
                    break;
                case 5:
                    reqDat.body._event = new SubReqEvent05[1];
                    reqDat.body._event[0] = new SubReqEvent05();
                    break;
                case 6:
                    reqDat.body._event = new SubReqEvent06[1];
                    reqDat.body._event[0] = new SubReqEvent06();
                    break;
                case 7:
                    reqDat.body._event = new SubReqEvent07[1];
                    reqDat.body._event[0] = new SubReqEvent07();
                    break;
                case 8:
                    reqDat.body._event = new SubReqEvent08[1];
                    reqDat.body._event[0] = new SubReqEvent08();
                    break;
                case 9:
                    reqDat.body._event = new SubReqEvent09[1];
                    reqDat.body._event[0] = new SubReqEvent09();
                    break;
                case 10:
                    reqDat.body._event = new SubReqEvent10[1];
                    reqDat.body._event[0] = new SubReqEvent10();
                    break;
                case 11:
                    reqDat.body._event = new SubReqEvent11[1];
                    reqDat.body._event[0] = new SubReqEvent11();
                    break;
                case 19:
                    reqDat.body._event = new SubReqEvent19[1];
                    reqDat.body._event[0] = new SubReqEvent19();
                    break;
                case 21:
                    reqDat.body._event = new SubReqEvent21[1];
                    reqDat.body._event[0] = new SubReqEvent21();
                    break;
                case 22:
                    reqDat.body._event = new SubReqEvent22[1];
                    reqDat.body._event[0] = new SubReqEvent22();
                    break;
                case 23:
                    reqDat.body._event = new SubReqEvent23[1];
                    reqDat.body._event[0] = new SubReqEvent23();
                    break;
                case 24:
                    reqDat.body._event = new SubReqEvent24[1];
                    reqDat.body._event[0] = new SubReqEvent24();
                    break;
                case 25:
                    reqDat.body._event = new SubReqEvent25[1];
                    reqDat.body._event[0] = new SubReqEvent25();
                    break;
                case 26:
                    reqDat.body._event = new SubReqEvent26[1];
                    reqDat.body._event[0] = new SubReqEvent26();
                    break;
                case 27:
                    reqDat.body._event = new SubReqEvent27[1];
                    reqDat.body._event[0] = new SubReqEvent27();
                    break;
                case 28:
                    reqDat.body._event = new SubReqEvent28[1];
                    reqDat.body._event[0] = new SubReqEvent28();
                    break;
                case 29:
                    reqDat.body._event = new SubReqEvent29[1];
                    reqDat.body._event[0] = new SubReqEvent29();
                    break;
                case 30:
                    reqDat.body._event = new SubReqEvent30[1];
                    reqDat.body._event[0] = new SubReqEvent30();
                    break;
                // This branch makes a Reqevent[] array, which is why ReportS017 and ReportS018 can
                // replace the element with a SubTypeEvent after building with the default code.
                default:
                    reqDat.body._event = new Reqevent[1];
                    reqDat.body._event[0] = new Reqevent();
                    break;
            }
            // Event time is local time as year-month-day and 24-hour hour:minute:second, taken by
            // a separate DateTime.Now read from the header's ticks.
            reqDat.body._event[0].eventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Phone_Pc_Channel is read outside a try, so an exception here propagates to the
            // calling report's catch and the event is dropped, unlike the model reads around it.
            reqDat.body._event[0].phone_pc_channel = ConstDefine.Phone_Pc_Channel;
            try
            {
                // phonemodel on the event repeats head.model and is guarded the same way.
                reqDat.body._event[0].phonemodel = ConstDefine.Phone_Model;
            }
            catch { }
        }

        #region A
        public static void ReportA001(string deviceId = "")
        {
        }

        public static void ReportA002(string phoneId)
        {
        }

        public static void ReportA003(string pcvendor = "")
        {
        }

        public static void ReportA004(string PCOsVersion = "")
        {
        }

        public static void ReportA005(string region = "")
        {
        }

        public static void ReportA006(string clientVerion = "")
        {
        }

        public static void ReportA007()
        {
        }
        #endregion

        #region B
        /// <summary>
        /// Reports B001 on a plain Reqevent. The catch covers building and serializing only,
        /// because the upload itself runs later on a thread-pool task.
        /// </summary>
        public static void ReportB001(string phoneId)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // No type code, so the event is a plain Reqevent with only the base fields.
                BaseBuildData(reqDat);

                reqDat.body._event[0].eventID = "B001";
                reqDat.body._event[0].phoneId = phoneId;
                RebuildEventData(reqDat.body._event[0]);

                // Serialization happens on the caller's thread; only the upload is deferred.
                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is logged at Debug, not the message, so these entries do
                // not record the exception type.
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportB002(string deviceId = "")
        {
            try
            {
                // A null or empty argument falls back to the device id gathered by the static
                // constructor.
                if (String.IsNullOrEmpty(deviceId))
                {
                    deviceId = PCID;
                }

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);

                reqDat.body._event[0].eventID = "B002";
                reqDat.body._event[0].PC_deviceId = deviceId;
                RebuildEventData((Reqevent)reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region C
        /// <summary>
        /// Same result as ReportCommonById with "C001", built inline; the event carries only the
        /// shared fields.
        /// </summary>
        public static void ReportC001()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);

                reqDat.body._event[0].eventID = "C001";

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Inline build of a base event tagged C002, identical in shape to ReportC001.
        /// </summary>
        public static void ReportC002()
        {
            try
            {

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);

                reqDat.body._event[0].eventID = "C002";

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Delegates to ReportCommonById, which has its own catch, so this outer catch is reached
        /// only by exceptions that escape that handler, such as one thrown while logging.
        /// </summary>
        public static void ReportC003()
        {
            try
            {
                ReportCommonById("C003");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportC004()
        {
            try
            {
                ReportCommonById("C004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportC005()
        {
            try
            {
                ReportCommonById("C005");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region D
        /// <summary>
        /// Type code 1 pairs with SubReqEvent01, the class that has usedTime; the long is sent as
        /// its decimal string, for example 1500 becomes "1500".
        /// </summary>
        public static void ReportD001(long usedTime)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type code 1 must match the SubReqEvent01 cast below; with any other code the as
                // cast gives null and the assignment throws into the catch, dropping the event.
                BaseBuildData(reqDat, 1);

                reqDat.body._event[0].eventID = "D001";
                (reqDat.body._event[0] as SubReqEvent01).usedTime = usedTime.ToString();

                // RebuildEventData runs after the event-specific field is set and leaves usedTime
                // untouched.
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// D002 and D003 carry no payload beyond the shared fields and go through ReportCommonById.
        /// </summary>
        public static void ReportD002()
        {
            try
            {
                ReportCommonById("D002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportD003()
        {
            try
            {
                ReportCommonById("D003");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region E
        /// <summary>
        /// This and the other argument-less E reports are thin wrappers over ReportCommonById that
        /// send only the shared fields under their own event id.
        /// </summary>
        public static void ReportE001()
        {
            try
            {
                ReportCommonById("E001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE002()
        {
            try
            {
                ReportCommonById("E002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE003()
        {
            try
            {
                ReportCommonById("E003");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE004()
        {
            try
            {
                ReportCommonById("E004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE005()
        {
            try
            {
                ReportCommonById("E005");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE006()
        {
            try
            {
                ReportCommonById("E006");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// The bool is sent in ConState of a SubReqEvent02 as the lowercase string "true" or
        /// "false"; bool.ToString would give "True" or "False", so the branches spell the values
        /// out.
        /// </summary>
        public static void ReportE007(bool deviceId)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 2 must match the SubReqEvent02 casts in both branches.
                BaseBuildData(reqDat, 2);

                reqDat.body._event[0].eventID = "E007";
                if (deviceId)
                {
                    (reqDat.body._event[0] as SubReqEvent02).ConState = "true";
                }
                else
                {
                    (reqDat.body._event[0] as SubReqEvent02).ConState = "false";
                }

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportE008()
        {
            try
            {
                ReportCommonById("E008");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE009()
        {
            try
            {
                ReportCommonById("E009");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE010()
        {
            try
            {
                ReportCommonById("E010");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE011()
        {
            try
            {
                ReportCommonById("E011");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE012()
        {
            try
            {
                ReportCommonById("E012");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE013()
        {
            try
            {
                ReportCommonById("E013");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE014()
        {
            try
            {
                ReportCommonById("E014");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE015()
        {
            try
            {
                ReportCommonById("E015");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        /// <summary>
        /// Type 19 gives SubReqEvent19; the three strings are copied unchanged, so callers format
        /// the start and end times and the seconds difference themselves.
        /// </summary>
        public static void ReportE016(string startTime, string endTime, string diffSecond)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 19 must match the three SubReqEvent19 casts below.
                BaseBuildData(reqDat, 19);

                reqDat.body._event[0].eventID = "E016";
                (reqDat.body._event[0] as SubReqEvent19).connect_starttime = startTime;
                (reqDat.body._event[0] as SubReqEvent19).connect_endtime = endTime;
                (reqDat.body._event[0] as SubReqEvent19).coast_time = diffSecond;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportE017()
        {
            try
            {
                ReportCommonById("E017");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// 连接方式上报
        /// </summary>
        /// <param name="actionType">1：无线连接  2：有线连接  3：有线无线连接失败后转为蓝牙连接</param>
        public static void ReportE018(int actionType, int connResult)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 30 gives SubReqEvent30; unlike the status and count fields of other events,
                // actionType and connResult are assigned without a ToString conversion.
                BaseBuildData(reqDat, 30);

                reqDat.body._event[0].eventID = "E018";
                (reqDat.body._event[0] as SubReqEvent30).actionType = actionType;
                (reqDat.body._event[0] as SubReqEvent30).connResult = connResult;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region F
        /// <summary>
        /// F, G, T and U reports have no payload beyond the shared fields and go through
        /// ReportCommonById.
        /// </summary>
        public static void ReportF001()
        {
            try
            {
                ReportCommonById("F001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportF002()
        {
            try
            {
                ReportCommonById("F002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportF003()
        {
            try
            {
                ReportCommonById("F003");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportF004()
        {
            try
            {
                ReportCommonById("F004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region G
        public static void ReportG001()
        {
            try
            {
                ReportCommonById("G001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportG002()
        {
            try
            {
                ReportCommonById("G002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportG003()
        {
            try
            {
                ReportCommonById("G003");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportG004()
        {
            try
            {
                ReportCommonById("G004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region H
        public static void ReportH001()
        {
            try
            {
                ReportCommonById("H001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH002()
        {
            try
            {
                ReportCommonById("H002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// The default "-" is sent when no value is passed; type 3 gives SubReqEvent03, the class
        /// with the durition field.
        /// </summary>
        public static void ReportH003(string durition = "-")
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 3 must match the SubReqEvent03 cast below.
                BaseBuildData(reqDat, 3);

                reqDat.body._event[0].eventID = "H003";
                (reqDat.body._event[0] as SubReqEvent03).durition = durition;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// H004 to H021 carry no payload beyond the shared fields and go through ReportCommonById.
        /// </summary>
        public static void ReportH004()
        {
            try
            {
                ReportCommonById("H004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH005()
        {
            try
            {
                ReportCommonById("H005");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH006()
        {
            try
            {
                ReportCommonById("H006");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH007()
        {
            try
            {
                ReportCommonById("H007");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH008()
        {
            try
            {
                ReportCommonById("H008");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH009()
        {
            try
            {
                ReportCommonById("H009");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH010()
        {
            try
            {
                ReportCommonById("H010");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH011()
        {
            try
            {
                ReportCommonById("H011");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH012()
        {
            try
            {
                ReportCommonById("H012");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH013()
        {
            try
            {
                ReportCommonById("H013");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        public static void ReportH014()
        {
            try
            {
                ReportCommonById("H014");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH015()
        {
            try
            {
                ReportCommonById("H015");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH016()
        {
            try
            {
                ReportCommonById("H016");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH017()
        {
            try
            {
                ReportCommonById("H017");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH018()
        {
            try
            {
                ReportCommonById("H018");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH019()
        {
            try
            {
                ReportCommonById("H019");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH020()
        {
            try
            {
                ReportCommonById("H020");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportH021()
        {
            try
            {
                ReportCommonById("H021");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region I
        /// <summary>
        /// I001 sends only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportI001()
        {
            try
            {
                ReportCommonById("I001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        /// <summary>
        /// Unlike the other reports, the whole build runs on a new background thread, so the caller
        /// returns at once; because background threads do not keep the process alive, a report
        /// started just before exit can be lost. The two arguments travel as an object array and
        /// are unboxed inside.
        /// </summary>
        public static void ReportI002(int filecount, string filetype = "unknowtype")
        {
            Thread thread = new Thread((object arg) =>
            {
                try
                {

                    // The array order must match the one built at Start: index 0 is the count and
                    // index 1 the extension.
                    int count = Convert.ToInt32(((object[])arg)[0]);
                    string type = Convert.ToString(((object[])arg)[1]);

                    // Building happens on the new thread, so the event time is taken when that
                    // thread runs, slightly after the call.
                    ReqData reqDat = new ReqData();
                    BaseBuildData(reqDat, 4);

                    // The extension is mapped to a category code by GetFileType before sending,
                    // for example ".mp4" becomes "2".
                    reqDat.body._event[0].eventID = "I002";

                    var extra = new System.Collections.Generic.Dictionary<string, string>();
                    (reqDat.body._event[0] as SubReqEvent04).filecount = count.ToString();
                    (reqDat.body._event[0] as SubReqEvent04).filetype = GetFileType(filetype);

                    // RebuildEventData runs on this background thread too and reads the static
                    // machine fields the static constructor filled.
                    RebuildEventData(reqDat.body._event[0]);

                    string strParameter = ObjectToString(reqDat);
                    {
                        HttpRequestByPost(ReqURL, strParameter);
                    }
                }
                catch (Exception e)
                {
                    // Exceptions on this thread are caught here; an unhandled exception on any
                    // thread, background or not, would end the process.
                    log.Debug(e.StackTrace);
                }
            });

            // IsBackground lets the process exit without waiting for this thread to finish the
            // upload.
            thread.IsBackground = true;
            // This object array is the arg the lambda receives; adding a parameter means updating
            // both the array and the unpacking above.
            thread.Start(new object[] { filecount, filetype });
        }

        /// <summary>
        /// Maps a file extension to a category code string: "1" documents, "2" video, "3" images,
        /// "4" audio, "5" archives, and "7" for anything else; no branch yields "6". Matching is
        /// exact and case-sensitive and needs the leading dot, so ".pdf" gives "1" but ".PDF" and
        /// "pdf" give "7"; a null ext also gives "7", since Contains compares it without throwing.
        /// </summary>
        public static string GetFileType(string ext)
        {
            // 未知类型文件
            string fileType = "7";

            // 文档files/doc
            string[] fileExtsText = { ".xls", ".xlsx", ".xlm", ".doc", ".docx", ".lrc", ".txt", ".pdf", ".ppt", ".pptx", ".htm", ".html" };

            // 视频files/video
            string[] fileExtsVideo = { ".mp4", ".avi", ".3gp", ".wmv", ".mkv", ".asf", ".ts", ".flv", ".mov" };

            // 图片files/image
            string[] fileExtsImage = { ".jpg", ".png", ".jpeg", ".bmp", ".heif", ".wbmp", ".gif", ".dng" };

            // 音乐files/audio
            string[] fileExtsAudio = { ".mp3", ".m4a", ".amr", ".ogg", ".aac" };

            // 压缩包files/zip
            string[] fileExtsZip = { ".rar", ".zip" };

            // The five lists share no extension, so the order of these checks does not change the
            // result.
            if (fileExtsText.Contains(ext))
            {
                fileType = "1";
            }
            else if (fileExtsVideo.Contains(ext))
            {
                fileType = "2";
            }
            else if (fileExtsImage.Contains(ext))
            {
                fileType = "3";
            }
            else if (fileExtsAudio.Contains(ext))
            {
                fileType = "4";
            }
            else if (fileExtsZip.Contains(ext))
            {
                fileType = "5";
            }

            return fileType;
        }

        /// <summary>
        /// I004 and I005 send only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportI004()
        {
            try
            {
                ReportCommonById("I004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportI005()
        {
            try
            {
                ReportCommonById("I005");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region J
        /// <summary>
        /// J001 and J004 to J008 send only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportJ001()
        {
            try
            {
                ReportCommonById("J001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Unlike ReportI002 this sends filetype exactly as given, without GetFileType, and runs on
        /// the caller's thread up to the queued upload; type 4 gives SubReqEvent04.
        /// </summary>
        public static void ReportJ002(int filecount, string filetype = "")
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 4 must match the SubReqEvent04 casts below.
                BaseBuildData(reqDat, 4);

                reqDat.body._event[0].eventID = "J002";
                (reqDat.body._event[0] as SubReqEvent04).filecount = filecount.ToString();
                (reqDat.body._event[0] as SubReqEvent04).filetype = filetype;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportJ004()
        {
            try
            {
                ReportCommonById("J004");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportJ005()
        {
            try
            {
                ReportCommonById("J005");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportJ006()
        {
            try
            {
                ReportCommonById("J006");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportJ007()
        {
            try
            {
                ReportCommonById("J007");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportJ008()
        {
            try
            {
                ReportCommonById("J008");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region K
        /// <summary>
        /// Type 5 gives SubReqEvent05, whose status is the integer as a decimal string, for example
        /// 2 becomes "2"; L001, S007 and S019 to S023 build the same shape under their own ids.
        /// </summary>
        public static void ReportK001(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "K001";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Type 6 gives SubReqEvent06 carrying the appid and type strings as passed.
        /// </summary>
        public static void ReportK002(string appid, string type)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 6);

                reqDat.body._event[0].eventID = "K002";
                (reqDat.body._event[0] as SubReqEvent06).appid = appid;
                (reqDat.body._event[0] as SubReqEvent06).type = type;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region L
        public static void ReportL001(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "L001";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// L002 sends only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportL002()
        {
            try
            {
                ReportCommonById("L002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region M
        /// <summary>
        /// M001 to M005 all use type 7 and send the file type string as given, without GetFileType.
        /// </summary>
        public static void ReportM001(string filetype)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 7);

                reqDat.body._event[0].eventID = "M001";
                (reqDat.body._event[0] as SubReqEvent07).filetype = filetype;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportM002(string filetype)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 7);

                reqDat.body._event[0].eventID = "M002";
                (reqDat.body._event[0] as SubReqEvent07).filetype = filetype;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportM003(string filetype, string result)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 7);

                // M003 is the only M report that also sets result.
                reqDat.body._event[0].eventID = "M003";
                (reqDat.body._event[0] as SubReqEvent07).filetype = filetype;
                (reqDat.body._event[0] as SubReqEvent07).result = result;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportM004(string filetype)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 7);

                reqDat.body._event[0].eventID = "M004";
                (reqDat.body._event[0] as SubReqEvent07).filetype = filetype;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportM005(string filetype)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 7);

                reqDat.body._event[0].eventID = "M005";
                (reqDat.body._event[0] as SubReqEvent07).filetype = filetype;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region N
        /// <summary>
        /// Type 8 gives SubReqEvent08 with the application name as passed; N002 has the same shape.
        /// </summary>
        public static void ReportN001(string appname)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 8);
                reqDat.body._event[0].eventID = "N001";
                (reqDat.body._event[0] as SubReqEvent08).appname = appname;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportN002(string appname)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 8);

                reqDat.body._event[0].eventID = "N002";
                (reqDat.body._event[0] as SubReqEvent08).appname = appname;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region O
        /// <summary>
        /// O001 to O005 build a SubReqEvent09 with no extra fields, the same shape ReportByEventId
        /// produces.
        /// </summary>
        public static void ReportO001()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 9);

                reqDat.body._event[0].eventID = "O001";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportO002()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 9);

                reqDat.body._event[0].eventID = "O002";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportO003()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 9);

                reqDat.body._event[0].eventID = "O003";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportO004()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 9);

                reqDat.body._event[0].eventID = "O004";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportO005()
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 9);

                reqDat.body._event[0].eventID = "O005";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region P
        /// <summary>
        /// Type 10; both longs are sent as decimal strings, for example a count of 3 and a duration
        /// of 120 give "3" and "120".
        /// </summary>
        public static void ReportP001(long eventcount, long eventdurition)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 10);

                reqDat.body._event[0].eventID = "P001";
                (reqDat.body._event[0] as SubReqEvent10).eventcount = eventcount.ToString();
                (reqDat.body._event[0] as SubReqEvent10).eventdurition = eventdurition.ToString();

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region Q
        /// <summary>
        /// Q001 to Q003 share SubReqEvent11 (type 11); Q001 and Q003 fill totalcount while Q002
        /// fills only actiontype.
        /// </summary>
        public static void ReportQ001(long totalcount)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 11);

                reqDat.body._event[0].eventID = "Q001";
                (reqDat.body._event[0] as SubReqEvent11).totalcount = totalcount.ToString();

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportQ002(long actiontype)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 11);

                // Only actiontype is set, so totalcount is sent with whatever default
                // SubReqEvent11 gives it.
                reqDat.body._event[0].eventID = "Q002";
                (reqDat.body._event[0] as SubReqEvent11).actiontype = actiontype.ToString();

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportQ003(long totalcount)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 11);

                reqDat.body._event[0].eventID = "Q003";
                (reqDat.body._event[0] as SubReqEvent11).totalcount = totalcount.ToString();

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Type 27 gives SubReqEvent27 with the sound card, network card and driver date strings as
        /// passed.
        /// </summary>
        public static void ReportQ004(string soundCardType, string networkCardType, string driveDate) {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 27);

                reqDat.body._event[0].eventID = "Q004";
                (reqDat.body._event[0] as SubReqEvent27).SoundCardType = soundCardType;
                (reqDat.body._event[0] as SubReqEvent27).NetworkCardType = networkCardType;
                (reqDat.body._event[0] as SubReqEvent27).DriveDate = driveDate;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region S
        /// <summary>
        /// Type 21; login_result is assigned the bool directly and defaults to true.
        /// </summary>
        public static void ReportS001(bool loginResult = true)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 21);

                reqDat.body._event[0].eventID = "S001";
                (reqDat.body._event[0] as SubReqEvent21).login_result = loginResult;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Type 22 gives SubReqEvent22 with the connection result, the duration in seconds and the
        /// same-user flag; both flags default to true.
        /// </summary>
        public static void ReportS002(long duringSeconds, bool isSameUser = true, bool connectResult = true)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 22);

                reqDat.body._event[0].eventID = "S002";
                (reqDat.body._event[0] as SubReqEvent22).connect_result = connectResult;
                (reqDat.body._event[0] as SubReqEvent22).during_seconds = duringSeconds;
                (reqDat.body._event[0] as SubReqEvent22).same_user = isSameUser;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Type 23 gives SubReqEvent23 with the notify type as an integer.
        /// </summary>
        public static void ReportS003(int notifyType)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 23);

                reqDat.body._event[0].eventID = "S003";
                (reqDat.body._event[0] as SubReqEvent23).type = notifyType;

                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// S004, S005 and S006 use types 24, 25 and 26, each with its count fixed at 1, so every
        /// call reports a single occurrence along with the type and application name.
        /// </summary>
        public static void ReportS004(int type, string appname)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 24);

                reqDat.body._event[0].eventID = "S004";
                (reqDat.body._event[0] as SubReqEvent24).toastCount = 1;
                (reqDat.body._event[0] as SubReqEvent24).type = type;
                (reqDat.body._event[0] as SubReqEvent24).appname = appname;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportS005(int type, string appname)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 25);

                reqDat.body._event[0].eventID = "S005";
                (reqDat.body._event[0] as SubReqEvent25).MirrorRelayCount = 1;
                (reqDat.body._event[0] as SubReqEvent25).type = type;
                (reqDat.body._event[0] as SubReqEvent25).appname = appname;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportS006(int type, string appname)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 26);

                reqDat.body._event[0].eventID = "S006";
                (reqDat.body._event[0] as SubReqEvent26).MirrorRelayFaildCount = 1;
                (reqDat.body._event[0] as SubReqEvent26).type = type;
                (reqDat.body._event[0] as SubReqEvent26).appname = appname;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);
                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        /// <summary>
        /// Same status shape as K001 (type 5) under event id S007.
        /// </summary>
        public static void ReportS007(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S007";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                // Logs message and stack trace under the ReportByEventId label, so searches for
                // that label also find S007 and the other S reports that use it.
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        /// <summary>
        /// S008 to S014, S024 and S025 go through ReportByEventId, which has its own catch, so
        /// these need no try.
        /// </summary>
        public static void ReportS008()
        {
            ReportByEventId("S008");
        }

        public static void ReportS009()
        {
            ReportByEventId("S009");
        }

        public static void ReportS010()
        {
            ReportByEventId("S010");
        }

        public static void ReportS011()
        {
            ReportByEventId("S011");
        }

        public static void ReportS012()
        {
            ReportByEventId("S012");
        }

        public static void ReportS013()
        {
            ReportByEventId("S013");
        }

        public static void ReportS014()
        {
            ReportByEventId("S014");
        }

        /// <summary>
        /// Type 28 gives SubReqEvent28. actionType is set after RebuildEventData, which leaves that
        /// field alone, but it must still come before ObjectToString to be sent.
        /// </summary>
        public static void ReportS015(int actionType)
        {
            // S015
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 28);
                reqDat.body._event[0].eventID = "S015";
                RebuildEventData(reqDat.body._event[0]);
                (reqDat.body._event[0] as SubReqEvent28).actionType = actionType;

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        /// <summary>
        /// Sends an event with no fields of its own, like ReportCommonById, but as a SubReqEvent09
        /// and with the exception message included in the log.
        /// </summary>
        private static void ReportByEventId(string eventId)
        {
            try
            {
                ReqData reqDat = new ReqData();
                // Type 9 fixes the event class to SubReqEvent09 for every id sent this way.
                BaseBuildData(reqDat, 9);
                reqDat.body._event[0].eventID = eventId;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        /// <summary>
        /// Reports a cast session once per parameter object: IsReported is checked and then set
        /// before anything is built, so a failure later in this method still leaves the object
        /// marked as reported and a second call returns at once.
        /// </summary>
        public static void ReportS016(SubReqEvent29CastParam param)
        {
            try
            {

                if (param.IsReported)
                {
                    return;
                }
                param.IsReported = true;

                ReqData reqDat = new ReqData();
                // Type 29 must match the SubReqEvent29 casts below.
                BaseBuildData(reqDat, 29);
                // startTime is formatted with milliseconds, unlike the second-resolution eventTime
                // set by BaseBuildData.
                reqDat.body._event[0].eventID = "S016";
                
                (reqDat.body._event[0] as SubReqEvent29).castType = param.castType;
                (reqDat.body._event[0] as SubReqEvent29).startTime = param.startTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
                (reqDat.body._event[0] as SubReqEvent29).p2pNegoTime = param.p2pNegoTime;
                (reqDat.body._event[0] as SubReqEvent29).castTime = param.castTime;
                (reqDat.body._event[0] as SubReqEvent29).result = param.result;
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        /// <summary>
        /// Builds a default event, then swaps in a SubTypeEvent carrying the location type; the
        /// swap works only because the default code produces a Reqevent[] array. The report is sent
        /// synchronously through ReportByCppSdk on the caller's thread, and failures go to the
        /// console rather than the log.
        /// </summary>
        public static void ReportS017(int locationType)
        {           
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                // The initializer copies the three values BaseBuildData put on the plain Reqevent,
                // since the new SubTypeEvent is created without them.
                var eventData = new SubTypeEvent()
                {
                    eventTime = reqDat.body._event[0].eventTime,
                    phone_pc_channel = reqDat.body._event[0].phone_pc_channel,
                    phonemodel = reqDat.body._event[0].phonemodel
                };
                eventData.type = locationType;
                // Replacing the element discards the original Reqevent; eventID is set afterwards
                // so it lands on the new object.
                reqDat.body._event[0] = eventData;
                reqDat.body._event[0].eventID = "S017";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = DataReportHelper.ObjectToString(reqDat);
                // Calls the uploader directly rather than through HttpRequestByPost, so this
                // method returns only after the native call does.
                DataReportHelper.ReportByCppSdk(DataReportHelper.ReqURL, strParameter);

            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same construction and synchronous send as ReportS017, under event id S018.
        /// </summary>
        public static void ReportS018(int locationType)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                var eventData = new SubTypeEvent()
                {
                    eventTime = reqDat.body._event[0].eventTime,
                    phone_pc_channel = reqDat.body._event[0].phone_pc_channel,
                    phonemodel = reqDat.body._event[0].phonemodel
                };
                eventData.type = locationType;
                reqDat.body._event[0] = eventData;
                reqDat.body._event[0].eventID = "S018";
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = DataReportHelper.ObjectToString(reqDat);
                DataReportHelper.ReportByCppSdk(DataReportHelper.ReqURL, strParameter);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same status shape as K001 (type 5); S020 to S023 repeat it under their own ids.
        /// </summary>
        public static void ReportS019(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S019";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        public static void ReportS020(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S020";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        public static void ReportS021(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S021";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        public static void ReportS022(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S022";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        public static void ReportS023(int statue = 0)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat, 5);

                reqDat.body._event[0].eventID = "S023";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);

                string strParameter = ObjectToString(reqDat);

                {
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug("ReportByEventId:" + e.Message + "=>" + e.StackTrace);
            }
        }

        public static void ReportS024()
        {
            ReportByEventId("S024");
        }

        public static void ReportS025()
        {
            ReportByEventId("S025");
        }

        #endregion

        #region T
        /// <summary>
        /// T001 and T002 send only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportT001()
        {
            try
            {
                ReportCommonById("T001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportT002()
        {
            try
            {
                ReportCommonById("T002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        #region U
        /// <summary>
        /// U001 and U002 send only the shared fields through ReportCommonById.
        /// </summary>
        public static void ReportU001()
        {
            try
            {
                ReportCommonById("U001");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }

        public static void ReportU002()
        {
            try
            {
                ReportCommonById("U002");
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// Public building block for events that carry only the shared fields: a plain Reqevent
        /// with the given id. It catches its own exceptions, so wrappers around it see none from
        /// building or serializing.
        /// </summary>
        public static void ReportCommonById(string eventID)
        {
            try
            {
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);

                reqDat.body._event[0].eventID = eventID;
                RebuildEventData(reqDat.body._event[0]);
                string strParameter = ObjectToString(reqDat);
                {
                    // Queues the upload and returns; the try above cannot observe its outcome.
                    HttpRequestByPost(ReqURL, strParameter);
                }
            }
            catch (Exception e)
            {
                log.Debug(e.StackTrace);
            }
        }


        /// <summary>
        /// Queues ReportByCppSdk on the thread pool and returns immediately; the URL and JSON are
        /// captured by the lambda. Nothing awaits the task, so an exception from the native upload
        /// is not seen by any report method's catch.
        /// </summary>
        public static void HttpRequestByPost(string strUrl, string strParameter)
        {
            Task.Run(() =>
            {
                ReportByCppSdk(strUrl, strParameter);
            });
        }

        /// <summary>
        /// Encodes the JSON as UTF-8 bytes and passes them with the collector URL to the native
        /// uploader behind LoadDll. It runs on whichever thread calls it and has no catch, so
        /// exceptions go to that caller.
        /// </summary>
        public static void ReportByCppSdk(string strUrl, string strParameter)
        {
            // UTF-8 keeps non-ASCII values, such as localized region names, intact in the byte
            // payload.
            byte[] parameter = Encoding.UTF8.GetBytes(strParameter);
            LoadDll.GetInstance().CS_API_UploadEventTrack(parameter, strUrl);
        }

        /// <summary>
        /// Managed upload path: POSTs the JSON as UTF-8 with a JSON content type, reads the reply
        /// and logs request and reply at Debug. Exceptions while sending or reading are swallowed,
        /// but creating the request happens before the try, so a malformed URL throws to the
        /// caller.
        /// </summary>
        public static void ReportByCsHttp(string strUrl, string strParameter)
        {
            string url = strUrl;
            // WebRequest.Create returns an HttpWebRequest for http and https addresses, which is
            // what makes this cast hold.
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Method = "post";
            request.ContentType = "application/json; charset=utf-8";
            byte[] data = Encoding.UTF8.GetBytes(strParameter);
            // ContentLength uses the byte count, not the string length, because multi-byte UTF-8
            // characters make them differ, for example "é" is one char but two bytes; it must be
            // set before GetRequestStream.
            request.ContentLength = data.Length;
            try
            {
                // The body is written and the stream closed before GetResponse, which sends the
                // request and waits for the reply.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                string responseInfo = "";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader MyResponseStream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        // The reply is trimmed and logged together with the request, so Debug logs
                        // hold the full JSON payload.
                        responseInfo = MyResponseStream.ReadToEnd().Trim();
                        log.Debug("req:" + strParameter + ";res:" + responseInfo);
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Serializes the whole ReqData, header and single event, with a DataContractJsonSerializer
        /// created per call; the serializer writes UTF-8 into the memory stream, and the bytes are
        /// read back as a string.
        /// </summary>
        public static string ObjectToString(ReqData reqData)
        {
            string strRes = "";
            //序列化
            DataContractJsonSerializer ds = new DataContractJsonSerializer(typeof(ReqData));
            using (MemoryStream ms = new MemoryStream())
            {
                //对象序列化为流
                ds.WriteObject(ms, reqData);
                //重置初始位置，否则读出来的头会是空
                ms.Position = 0;
                using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                {
                    // ReadToEnd decodes the UTF-8 written by the serializer from the rewound start
                    // of the stream.
                    strRes = reader.ReadToEnd();
                }
            }
            return strRes;
        }

        /// <summary>
        /// Copies the shared machine description into an event: device id, vendor, OS version,
        /// client version, region, phone id, version string and network card type. Any value
        /// already in these eight fields is replaced, so event-specific data belongs in other
        /// fields, and fields the static constructor left null are copied as null.
        /// </summary>
        public static void RebuildEventData(Reqevent eventdata)
        {
            try
            {
                eventdata.PC_deviceId = PCID;
                eventdata.pcvendor = PCVendor;
                eventdata.PCOsVersion = OSVersion;
                eventdata.clientVerion = ClientVerion;
                eventdata.region = PCRegion;
                eventdata.phoneId = PhoneID;
                eventdata.pcversion = PCVersion;
                // ConstDefine is read last and inside the try, so if it throws, the seven fields
                // above are already set and the event is still sent.
                eventdata.NetworkCardType = ConstDefine.NetworkCardType;
            }
            catch { }
        }
    }
}
