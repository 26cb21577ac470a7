/*
 * Collects facts about the machine once and sends them, with an event ID, as JSON to an HTTP
 * endpoint. The static constructor fills the shared static fields from WMI product and OS data,
 * kernel32 geo calls and the registry. Each lookup has its own try/catch, so a field may stay null
 * or empty. Each Report method then takes the same path: BaseBuildData makes a ReqData with a
 * header timestamp and one event of a subtype chosen by number, the caller sets the event ID and
 * any extra fields, RebuildEventData copies the static machine fields onto the event,
 * ObjectToString serializes it, and HttpRequestByPost sends it on a background thread. No Report
 * method returns a result or passes an exception to its caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Management;
using Microsoft.Win32;

namespace Slogan
{
    /// <summary>
    /// Every member is static. The private machine fields are written only by the static
    /// constructor. ReqURL and PhoneID are public, so callers can change them before a report is
    /// built.
    /// </summary>
    public class DataReportHelper
    {
        /// <summary>
        /// Default endpoint. Field initializers run before the static constructor body, so a
        /// non-empty URL found there replaces this value before any report can read it.
        /// </summary>
        public static string ReqURL = "https://event.telemetry.example/stat/event";
        /// <summary>
        /// These fields are filled by the static constructor and read by RebuildEventData. Any of
        /// them can still be null when its lookup failed.
        /// </summary>
        private static string PCVendor;
        private static string PCVersion;
        private static string PCName;
        private static string PCID;
        private static string PCRegion;
        private static string OSVersion;
        private static string ClientVerion;
        /// <summary>
        /// Starts as an empty string, not null. RebuildEventData copies whatever it holds into
        /// every event's phoneId, so it must be set before the reports that should carry it.
        /// </summary>
        public static string PhoneID = "";
        /// <summary>
        /// Values are passed unchanged to GetUserGeoID; only Nation is used in this class.
        /// </summary>
        enum GeoClass
        {
            Nation = 16,
            Region = 14
        };
        private const int GEO_FRIENDLYNAME = 8;
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern int GetUserGeoID(GeoClass geoClass);
        [DllImportAttribute("kernel32.dll")]
        private static extern int GetUserDefaultLCID();
        [DllImport("kernel32.dll")]
        private static extern int GetGeoInfo(int geoid, int geoType, StringBuilder lpGeoData, int cchData, int langid);
        /// <summary>
        /// Gets the user's nation-level geo ID and the default locale, then asks GetGeoInfo for
        /// that location's friendly name. The answer goes into a 100-character builder, and the
        /// builder's capacity is passed as the size limit. GetGeoInfo's return value is ignored, so
        /// the result is whatever text the builder holds, trimmed.
        /// </summary>
        public static string GetMachineCurrentLocation()
        {
            int geoid = GetUserGeoID(GeoClass.Nation);
            int lcid = GetUserDefaultLCID();
            StringBuilder lpGeoData = new StringBuilder(100);
            GetGeoInfo(geoid, GEO_FRIENDLYNAME, lpGeoData, lpGeoData.Capacity, lcid);
            return lpGeoData.ToString().Trim();
        }

        /// <summary>
        /// Walks the WMI network adapter configurations in enumeration order and returns the
        /// MacAddress of the first one whose IPEnabled is true. With no such adapter it returns an
        /// empty string. A null IPEnabled or MacAddress throws here, and the static constructor
        /// wraps its call in try/catch.
        /// </summary>
        public static string GetMacAddress()
        {
            string mac = "";
            using (ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"))
            {
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"]==true)
                    {
                        mac = mo["MacAddress"].ToString();
                        break;
                    }
                }
            }
            return mac;
        }

        /// <summary>
        /// Runs once, before the first use of any static member, so every report sees the values
        /// gathered here. Each source sits in its own try/catch: a failing lookup leaves its fields
        /// null or at earlier values and does not stop the lookups after it.
        /// </summary>
        static DataReportHelper()
        {
            try
            {
                try
                {
                    // A non-empty URL from this call replaces the default endpoint. An empty
                    // result or an exception keeps the default.
                    string fullurl = SetUp.Models.SetupVerCheckHelper.GetReportURLByLoactionR();
                    if (!string.IsNullOrEmpty(fullurl))
                    {
                        ReqURL = fullurl;
                    }
                }
                catch
                {

                }

            }
            catch
            {
            }
            try
            {
                using (ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct"))
                {
                    using (ManagementObjectCollection moc = mc.GetInstances())
                    {
                        // If WMI returns several product entries, the loop keeps the values of the
                        // last one. A null property becomes an empty string rather than null.
                        foreach (ManagementObject item in moc)
                        {
                            PCVendor = item["Vendor"] == null ? "" : item["Vendor"].ToString();
                            PCName = item["Name"] == null ? "" : item["Name"].ToString();
                            PCVersion = item["Version"] == null ? "" : item["Version"].ToString();
                            PCID = item["IdentifyingNumber"] == null ? "" : item["IdentifyingNumber"].ToString();
                        }

                    }
                }
            }
            catch
            {

            }

            // Fallback for when all four product fields are null or empty, for example when the
            // WMI query threw. The first IP-enabled adapter's MAC address is copied into all four,
            // so PCID still holds some identifier. If no adapter qualifies, all four become empty
            // strings.
            if (string.IsNullOrEmpty(PCVendor) && string.IsNullOrEmpty(PCName) && string.IsNullOrEmpty(PCVersion) && string.IsNullOrEmpty(PCID))
            {
                try
                {
                    // If GetMacAddress throws, the catch leaves the four fields as they were, null
                    // or empty.
                    PCVendor = GetMacAddress();
                    PCName = PCVendor;
                    PCVersion = PCVendor;
                    PCID = PCVendor;
                }
                catch
                {

                }
            }
            try
            {
                // Empty when the geo lookup yields no name; stays null if the call throws.
                PCRegion = GetMachineCurrentLocation();
            }
            catch
            {
            }

            // Base OS text from the runtime. The WMI query below appends the Win32_OperatingSystem
            // Version in parentheses, giving a form like "runtime string(WMI version)". If the
            // query throws, the runtime string stays on its own.
            OSVersion = Environment.OSVersion.VersionString;
            try
            {
                string sql = "select * from win32_OperatingSystem";
                SelectQuery sq = new SelectQuery(sql);
                ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(sq);
                // One parenthesised suffix is added for each returned instance whose Version is
                // not null, so several instances would add several suffixes.
                foreach (ManagementBaseObject mbo in moSearcher.Get())
                {
                    if (mbo["Version"] != null)
                    {
                        OSVersion = OSVersion + "(" + mbo["Version"].ToString() + ")";
                    }
                }
            }
            catch
            {
            }
            try
            {
                // Reads DisplayVersion from the uninstall entry named in the path under
                // HKEY_LOCAL_MACHINE. If the key is absent, OpenSubKey returns null, the GetValue
                // call throws, and the catch absorbs it, leaving ClientVerion null. A missing
                // value also leaves it null, without an exception.
                using (RegistryKey hkml = Registry.LocalMachine)
                {
                    using (RegistryKey pcconnectsetting = hkml.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PC Connect"))
                    {
                        object result = pcconnectsetting.GetValue("DisplayVersion");
                        if (result != null)
                        {
                            ClientVerion = result.ToString();
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Only postTime is set: the current local time in ticks, that is 100-nanosecond units
        /// counted from the start of DateTime's range. Every other header field keeps its
        /// empty-string default.
        /// </summary>
        private static Reqhead BuildReqHeade()
        {
            Reqhead reqdata = new Reqhead()
            {
                postTime = DateTime.Now.Ticks
            };
            return reqdata;
        }
        /// <summary>
        /// Replaces head and body on the given ReqData and gives the body a one-element event
        /// array. eventtype picks the element's type: 1 to 6 create SubReqEvent01 to SubReqEvent06,
        /// and any other value, including the default 0, creates a plain Reqevent. Callers must
        /// cast the element back to the type that matches the number they passed. On a mismatch the
        /// as-cast returns null and the next field assignment throws.
        /// </summary>
        private static void BaseBuildData(ReqData reqDat, int eventtype = 0)
        {
            reqDat.head = BuildReqHeade();
            reqDat.body = new ReqBody();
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
                default:
                    reqDat.body._event = new Reqevent[1];
                    reqDat.body._event[0] = new Reqevent();
                    break;
            }
            // Local time as 24-hour yyyy-MM-dd HH:mm:ss text. It is read from the clock separately
            // from the head's numeric postTime, so the two can differ slightly.
            reqDat.body._event[0].eventTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        public static void ReportA001(string deviceId = "")
        {
        }
        public static void ReportA002(string phoneId)
        {
        }

        #region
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

        public static void ReportB001(string phoneId)
        {
            try
            {

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                // eventID must be set before serialization, because eventTag is computed from its
                // first letter when the JSON is written.
                reqDat.body._event[0].eventID = "B001";
                reqDat.body._event[0].phoneId = phoneId;
                // Must run after BaseBuildData has created the event and before ObjectToString, or
                // the machine fields do not reach the JSON.
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                // Returns at once because the POST runs on its own thread. The catch below
                // therefore sees only failures in building and serializing, never network errors.
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }

        public static void ReportB002(string deviceId="")
        {
            try
            {
                // A null or empty argument falls back to the PCID gathered by the static
                // constructor.
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = PCID;
                }

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                reqDat.body._event[0].eventID = "B002";
                reqDat.body._event[0].PC_deviceId = deviceId;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }

        public static void ReportC001()
        {
            try
            {

                // Same steps as ReportCommonById, with a fixed event ID.
                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                reqDat.body._event[0].eventID = "C001";
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportC002()
        {
            try
            {

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                reqDat.body._event[0].eventID = "C002";
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportC003()
        {
            try
            {
                ReportCommonById("C003");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportC004()
        {
            try
            {
                ReportCommonById("C004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportC005()
        {
            try
            {
                ReportCommonById("C005");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }

        public static void ReportD001(long usedTime)
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 1 makes the element a SubReqEvent01, which the cast below depends on.
                // usedTime is sent as decimal text, so 1500 becomes "1500".
                BaseBuildData(reqDat, 1);
                reqDat.body._event[0].eventID = "D001";
                //SubReqEvent01
                (reqDat.body._event[0] as SubReqEvent01).usedTime = usedTime.ToString();
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportD002()
        {
            try
            {
                ReportCommonById("D002");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportD003()
        {
            try
            {
                ReportCommonById("D003");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE001()
        {
            try
            {
                ReportCommonById("E001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE002()
        {
            try
            {
                ReportCommonById("E002");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE003()
        {
            try
            {
                ReportCommonById("E003");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE004()
        {
            try
            {
                ReportCommonById("E004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE005()
        {
            try
            {
                ReportCommonById("E005");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE006()
        {
            try
            {
                ReportCommonById("E006");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE007(bool deviceId)
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 2 gives a SubReqEvent02. The bool parameter is written to ConState as the
                // text "true" or "false", not as a JSON boolean.
                BaseBuildData(reqDat, 2);
                reqDat.body._event[0].eventID = "E007";
                //SubReqEvent02
                if (deviceId)
                {
                    (reqDat.body._event[0] as SubReqEvent02).ConState = "true";
                }
                else
                {
                    (reqDat.body._event[0] as SubReqEvent02).ConState = "false";
                }
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE008()
        {
            try
            {
                ReportCommonById("E008");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportE009()
        {
            try
            {
                ReportCommonById("E009");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportF001()
        {
            try
            {
                ReportCommonById("F001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportF002()
        {
            try
            {
                ReportCommonById("F002");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportF003()
        {
            try
            {
                ReportCommonById("F003");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportF004()
        {
            try
            {
                ReportCommonById("F004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportG001()
        {
            try
            {
                ReportCommonById("G001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportG002()
        {
            try
            {
                ReportCommonById("G002");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportG003()
        {
            try
            {
                ReportCommonById("G003");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportG004()
        {
            try
            {
                ReportCommonById("G004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH001()
        {
            try
            {
                ReportCommonById("H001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH002()
        {
            try
            {
                ReportCommonById("H002");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH003(string durition="-")
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 3 gives the SubReqEvent03 that carries durition. When the caller passes
                // nothing, durition defaults to "-".
                BaseBuildData(reqDat, 3);
                reqDat.body._event[0].eventID = "H003";
                //SubReqEvent03
                (reqDat.body._event[0] as SubReqEvent03).durition = durition;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH004()
        {
            try
            {
                ReportCommonById("H004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH005()
        {
            try
            {
                ReportCommonById("H005");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH006()
        {
            try
            {
                ReportCommonById("H006");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH007()
        {
            try
            {
                ReportCommonById("H007");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH008()
        {
            try
            {
                ReportCommonById("H008");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH009()
        {
            try
            {
                ReportCommonById("H009");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH010()
        {
            try
            {
                ReportCommonById("H010");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH011()
        {
            try
            {
                ReportCommonById("H011");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH012()
        {
            try
            {
                ReportCommonById("H012");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH013()
        {
            try
            {
                ReportCommonById("H013");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH014()
        {
            try
            {
                ReportCommonById("H014");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH015()
        {
            try
            {
                ReportCommonById("H015");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH016()
        {
            try
            {
                ReportCommonById("H016");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH017()
        {
            try
            {
                ReportCommonById("H017");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH018()
        {
            try
            {
                ReportCommonById("H018");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH019()
        {
            try
            {
                ReportCommonById("H019");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH020()
        {
            try
            {
                ReportCommonById("H020");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportH021()
        {
            try
            {
                ReportCommonById("H021");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportI001()
        {
            try
            {
                ReportCommonById("I001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportI002(int filecount,string filetype = "")
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 4 gives an element with filecount and filetype. filecount is sent as
                // decimal text, and filetype defaults to an empty string.
                BaseBuildData(reqDat, 4);
                reqDat.body._event[0].eventID = "I002";
                (reqDat.body._event[0] as SubReqEvent04).filecount = filecount.ToString();
                (reqDat.body._event[0] as SubReqEvent04).filetype = filetype;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportI004()
        {
            try
            {
                ReportCommonById("I004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportI005()
        {
            try
            {
                ReportCommonById("I005");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ001()
        {
            try
            {
                ReportCommonById("J001");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ002(int filecount, string filetype = "")
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Same payload shape as ReportI002; only the event ID differs.
                BaseBuildData(reqDat, 4);
                reqDat.body._event[0].eventID = "J002";
                (reqDat.body._event[0] as SubReqEvent04).filecount = filecount.ToString();
                (reqDat.body._event[0] as SubReqEvent04).filetype = filetype;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ004()
        {
            try
            {
                ReportCommonById("J004");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ005()
        {
            try
            {
                ReportCommonById("J005");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ006()
        {
            try
            {
                ReportCommonById("J006");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ007()
        {
            try
            {
                ReportCommonById("J007");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportJ008()
        {
            try
            {
                ReportCommonById("J008");
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportK001(int statue = 0)
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 5 element. status carries the integer as text, "0" when the argument is
                // omitted.
                BaseBuildData(reqDat, 5);
                reqDat.body._event[0].eventID = "K001";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportK002(string appid, string type)
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Type 6 element. appid and type are copied exactly as passed, including null.
                BaseBuildData(reqDat, 6);
                reqDat.body._event[0].eventID = "K002";
                //SubReqEvent06
                (reqDat.body._event[0] as SubReqEvent06).appid = appid;
                (reqDat.body._event[0] as SubReqEvent06).type = type;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportL001(int statue = 0)
        {
            try
            {

                ReqData reqDat = new ReqData();
                // Same shape as ReportK001 under a different event ID.
                BaseBuildData(reqDat, 5);
                reqDat.body._event[0].eventID = "L001";
                (reqDat.body._event[0] as SubReqEvent05).status = statue.ToString();
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        public static void ReportL002()
        {
            try
            {

                ReportCommonById("L002");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
        #endregion
        /// <summary>
        /// Sends an event with no extra fields: a plain Reqevent carrying only the given ID, the
        /// timestamps and the machine fields. eventTag is derived from the ID's first character
        /// when the JSON is written, and an empty or null ID gives an empty tag. Its own try/catch
        /// writes any build or serialization failure's stack trace to the console.
        /// </summary>
        public static void ReportCommonById(string eventID)
        {
            try
            {

                ReqData reqDat = new ReqData();
                BaseBuildData(reqDat);
                reqDat.body._event[0].eventID = eventID;
                RebuildEventData(reqDat.body._event[0]);
                string strPara = ObjectToString(reqDat);
                HttpRequestByPost(ReqURL, strPara);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// Starts a new thread for each call and returns immediately. Calls do not wait for one
        /// another, so the order in which posts reach the server is not fixed. Exceptions from
        /// writing the body and from getting or reading the response are caught and discarded.
        /// </summary>
        public static void HttpRequestByPost(string strUrl, string strParameter)
        {

            Thread t = new Thread(() =>
            {
                string url = strUrl;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                //  这里设置了请求方式为POST  
                request.Method = "post";
                // 这里设置了传输的文本格式，若是字符串可以是如下格式：  
                request.ContentType = "application/json; charset=utf-8";
                // The body is the JSON text encoded as UTF-8, matching the charset declared in
                // ContentType.
                byte[] data = Encoding.UTF8.GetBytes(strParameter);
                // 设置参数的格式为字符串数组的长度  
                request.ContentLength = data.Length;
                try
                {
                    // 用以传递请求参数  
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        // 这个是以流的形式写入参数  
                        requestStream.Write(data, 0, data.Length);
                    }
                    // Getting the response completes the exchange. A non-success status makes
                    // GetResponse throw a WebException, which the catch below absorbs.
                    string err = "";
                    // 这两行代码是发送和接收相应  
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        // 这里获取了相应的信息  
                        using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        {
                            err = reader.ReadToEnd().Trim();
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            // A background thread does not keep the process running, so a post still in flight
            // when the application exits can be cut off.
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// Uses DataContractJsonSerializer, so only members marked DataMember appear, under their
        /// contract names; the event array, for example, appears as ekv. The serializer writes
        /// UTF-8 into the memory stream, which is then read back as UTF-8 text.
        /// </summary>
        public static string ObjectToString(ReqData reqData)
        {
            string result = "";
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ReqData));
            using (MemoryStream mstream = new MemoryStream())
            {
                ser.WriteObject(mstream, reqData);

                // Rewinds after writing. Without this, ReadToEnd would start at the end of the
                // stream and return an empty string.
                mstream.Position = 0;

                using (StreamReader sr = new StreamReader(mstream, Encoding.UTF8))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the six static machine fields onto the event, replacing what each held, including
        /// values a caller set earlier. Fields the constructor could not fill are sent as null. A
        /// null eventdata throws inside the try and is swallowed, so nothing is copied.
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
            }
            catch
            {

            }
        }
       
    }
}
