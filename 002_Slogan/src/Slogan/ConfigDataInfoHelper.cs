/*
 * Persists user settings in two stores and reads them back with fallback defaults. INI values in
 * section pcconnect live in userdata.ini, inside a folder under local application data.
 * UserDataPath creates that folder on demand, each INI accessor resolves it again, and an empty
 * INI file is created first if it is missing. Registry values sit under a subkey of
 * HKEY_CURRENT_USER and are reached through Register. INI getters swallow errors and return a
 * default, and some setters compare with the stored value and report a change through
 * DataReportHelper before writing.
 */
using Commonlib;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Slogan
{
    /// <summary>
    /// All members are static and no values are cached, so each call goes back to the INI file or
    /// registry and sees whatever the previous call wrote.
    /// </summary>
    public class ConfigDataInfoHelper
    {
        /// <summary>
        /// Shared logger for registry write failures, the peer-name update and the timing of the
        /// last-device-name read.
        /// </summary>
        protected static ILog log = LogManager.GetLogger(typeof(ConfigDataInfoHelper));
        /// <summary>
        /// Builds the settings folder path by appending a fixed folder name to the local
        /// application data folder, and creates the folder when it is absent.
        /// </summary>
        public static string UserDataPath()
        {
            string UserFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Exceptions from the existence check or the creation are swallowed, so the path is
            // returned even when the folder could not be made, and the callers' own try blocks
            // absorb the file errors that follow.
            try
            {
                if (!Directory.Exists(UserFolder + "\\PC Connect"))
                {
                    Directory.CreateDirectory(UserFolder + "\\PC Connect");
                }
            }
            catch
            {

            }
            return UserFolder + "\\PC Connect";

        }

        /// <summary>
        /// Detects the first run with a marker file, used.tag, in the settings folder. If the file
        /// exists the result is false; otherwise the method creates it and returns true. The first
        /// call therefore returns true and later calls return false, but if creating the marker
        /// throws, the next call returns true again.
        /// </summary>
        public static bool IsFirst()
        {
            string dataFile = "used.tag";
            if (File.Exists(UserDataPath() + "\\" + dataFile))
            {
                return false;
            }
            else
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + dataFile);
                }
                catch
                {

                }
            }

            return true;
        }

        /// <summary>
        /// Reads key isremeber with default 0. Only the exact string 1 gives true, so a missing
        /// key, 0, text such as true, or any exception reads as false.
        /// </summary>
        public static bool IsRemeber()
        {
            string userdata = "userdata.ini";
            // Creates an empty userdata.ini before the INI call so that a fresh install has a file
            // to read; the same guard, with failures ignored, opens every INI getter and setter
            // below. Dispose closes the handle that File.Create returns, so the file is not left
            // open.
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                string isRemeberResult = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "isremeber", "0");
                return isRemeberResult == "1";
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the string exactly as passed, with no check, so callers must pass 1 for IsRemeber
        /// to read true later.
        /// </summary>
        public static void UpdateRemeber(string ismember)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "isremeber", ismember);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads key oafPeerDevName_New and decodes it from Base64 back into UTF-8 text, which
        /// reverses UpdateoafPeerDevName. A missing key yields the empty default, and that decodes
        /// to an empty string.
        /// </summary>
        public static string getoafPeerDevName()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }
           
            try
            {
                string oafPeerDevNameResult = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "oafPeerDevName_New", "");

                //oAF协议中传输的NickName为base64
                oafPeerDevNameResult = Encoding.UTF8.GetString(Convert.FromBase64String(oafPeerDevNameResult));

                return oafPeerDevNameResult;
            }
            catch
            {
                // A stored value that is not valid Base64 makes Convert.FromBase64String throw
                // FormatException, and that also ends here with an empty string.
                return "";
            }
        }

        /// <summary>
        /// Saves the peer device name as Base64 of its UTF-8 bytes; for example, AB is stored as
        /// QUI=. Non-ASCII text and characters such as = or line breaks therefore reach the INI
        /// file as plain Base64 characters.
        /// </summary>
        public static void UpdateoafPeerDevName(string oafPeerDevName)
        {
            // Logs the raw name through SensitiveService.FilterSensitive before any file work, so
            // the line appears even when the save later fails.
            log.Debug("UpdateoafPeerDevName:" + SensitiveService.FilterSensitive(oafPeerDevName));
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                // A null name makes Encoding.UTF8.GetBytes throw ArgumentNullException here; the
                // empty catch swallows it and nothing is written.
                oafPeerDevName = Convert.ToBase64String(Encoding.UTF8.GetBytes(oafPeerDevName));
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "oafPeerDevName_New", oafPeerDevName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the peer device type from key oafPeerDevType as plain, unencoded text, or an
        /// empty string when the key is missing or on error.
        /// </summary>
        public static string getoafPeerDevType()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }

            try
            {
                string oafPeerDevTypeResult = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "oafPeerDevType", "");
                return oafPeerDevTypeResult;
            }
            catch
            {
                return "";
            }
        }

        public static void UpdateoafPeerDevType(string oafPeerDevType)
        {
            // The Bradavia flag is updated before the write and stays updated even if the write
            // fails.
            ConstDefine.IsBradaviaPhone = ConstDefine.CheckIsBradaviaPhone(oafPeerDevType);
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                // Written as plain text, unlike the device names, so getoafPeerDevType returns it
                // without decoding.
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "oafPeerDevType", oafPeerDevType); 
            }        
            catch
            {
            }
        }     
        
        /// <summary>
        /// Reads key LastDevName_New and Base64-decodes it in the same way as getoafPeerDevName, so
        /// an empty or invalid stored value gives an empty string.
        /// </summary>
        public static string getLastDevName()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }

            try
            {
                // The stopwatch covers only the INI read, not the folder checks or the decoding,
                // and the elapsed time is logged at debug level.
                Stopwatch stopwatch = Stopwatch.StartNew();
                string devName = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "LastDevName_New", "");
                stopwatch.Stop();
                log.Debug(string.Format("[Performance], call {0} consume {1}", nameof(IniFileMethod.INIGetStringValue), stopwatch.Elapsed));
                // Logs the stored Base64 text, before it is decoded.
                log.Debug("last device name:" + devName);
                //LastDevName为base64
                devName = Encoding.UTF8.GetString(Convert.FromBase64String(devName));
                return devName;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the same Base64 encoding as UpdateoafPeerDevName but writes key LastDevName_New,
        /// which getLastDevName decodes.
        /// </summary>
        public static void UpdateLastDevName(string oafPeerDevName)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                oafPeerDevName = Convert.ToBase64String(Encoding.UTF8.GetBytes(oafPeerDevName));
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "LastDevName_New", oafPeerDevName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns key LastDevType as plain text, or an empty string when it is missing or on
        /// error.
        /// </summary>
        public static string getLastDevType()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }

            try
            {
                string oafPeerDevTypeResult = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "LastDevType", "");
                return oafPeerDevTypeResult;
            }
            catch
            {
                return "";
            }
        }

        public static void UpdateLastDevType(string oafPeerDevType)
        {
            // Sets the same ConstDefine flag as UpdateoafPeerDevType, so whichever of the two
            // setters ran last decides its value.
            ConstDefine.IsBradaviaPhone = ConstDefine.CheckIsBradaviaPhone(oafPeerDevType);
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "LastDevType", oafPeerDevType);
            }
            catch
            {
            }
        }

        /// <summary>
        /// NoTip defaults to an empty string, so the flag stays off until 1 has been stored.
        /// </summary>
        public static bool getNoTip()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }

            try
            {
                string notip = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "NoTip", "");

                return "1".Equals(notip);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the text as passed; only 1 reads back as true in getNoTip.
        /// </summary>
        public static void UpdateNoTip(string notip)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "NoTip", notip);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Follows the same rule as getNoTip: the default is empty and only 1 gives true.
        /// </summary>
        public static bool getDefaultClose()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }
            
            try
            {
                string defaultClose = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "DefaultClose", "");

                return "1".Equals(defaultClose);
            }
            catch
            {
                return false;
            }
        }

        public static void UpdateDefaultClose(string DefaultClose)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "DefaultClose", DefaultClose);
            }
            catch
            {

            }
        }

        /// <summary>
        /// AutoHide defaults to 1, so a fresh install reads as on, yet an exception during the read
        /// still returns false.
        /// </summary>
        public static bool getAutoHide()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {
                }
            }
            
            try
            {
                string autohide = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoHide", "1");

                return "1".Equals(autohide);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Compares with the stored value before writing, so only a real change is reported:
        /// ReportS022 receives 0 for on and 1 for off. For example, with 1 stored, passing 0
        /// reports 1 and then writes 0, and passing 0 again reports nothing. The read has to stay
        /// before the write, or the comparison would see the new value and report nothing.
        /// </summary>
        public static void UpdateAutoHide(string AutoHide)
        {
            // Anything other than exactly 1 counts as off, which matches how getAutoHide parses
            // the stored text.
            bool newValue = ("1" == AutoHide);
            if (getAutoHide() != newValue)
            {
                DataReportHelper.ReportS022(newValue ? 0 : 1);
            }

            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoHide", AutoHide);
            }
            catch
            {

            }
        }

        /// <summary>
        /// AutoTopmost also defaults to 1, so it reads as on until another value is stored.
        /// </summary>
        public static bool getAutoTopmost()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                string autotopmost = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoTopmost", "1");

                return "1".Equals(autotopmost);
            }
            catch
            {
                return false;
            }
        }

        public static void UpdateAutoTopmost(string autoTopmost)
        {
            // Follows the same compare-before-write order as UpdateAutoHide, but reports through
            // ReportS021, again with 0 for on and 1 for off.
            bool newValue = ("1" == autoTopmost);
            if (getAutoTopmost() != newValue)
            {
                DataReportHelper.ReportS021(newValue ? 0 : 1);
            }

            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoTopmost", autoTopmost);
            }
            catch
            {

            }
        }

        /// <summary>
        /// AutoReConnect defaults to 1, so it reads as on until 0 or other text is stored.
        /// </summary>
        public static bool getAutoReConnect()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                string autoReConnect = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoReConnect", "1");

                return "1".Equals(autoReConnect);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes without comparing or reporting, unlike the auto-hide and topmost setters.
        /// </summary>
        public static void UpdateAutoReConnect(string autoReConnectt)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
           
            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "AutoReConnect", autoReConnectt);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Parses Quality, whose default is 0, with Convert.ToInt32. Non-numeric text such as high
        /// throws FormatException, and 99999999999 throws OverflowException; both cases return 0.
        /// </summary>
        public static int getQuality()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }
            
            try
            {
                string quality = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "Quality", "0");

                return Convert.ToInt32(quality);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the decimal text of the integer, so a value such as -1 is stored as -1 and any
        /// int parses back through getQuality.
        /// </summary>
        public static void UpdateQuality(int Quality)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "Quality", Convert.ToString(Quality));
            }
            catch
            {

            }
        }
        
        /// <summary>
        /// This INI key IsFirst defaults to 1 and changes only when UpdateIsFirst stores another
        /// value. The marker-file check in IsFirst is separate and flips by itself.
        /// </summary>
        public static bool getIsFirst()
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                string isFirst = IniFileMethod.INIGetStringValue(UserDataPath() + "\\" + userdata, "pcconnect", "IsFirst", "1");

                return "1".Equals(isFirst);
            }
            catch
            {
                return false;
            }
        }

        public static void UpdateIsFirst(string IsFirst)
        {
            string userdata = "userdata.ini";
            if (!File.Exists(UserDataPath() + "\\" + userdata))
            {
                try
                {
                    File.Create(UserDataPath() + "\\" + userdata).Dispose();
                }
                catch
                {

                }
            }

            try
            {
                IniFileMethod.INIWriteValue(UserDataPath() + "\\" + userdata, "pcconnect", "IsFirst", IsFirst);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads DisableAutoBoot from the registry. A missing subkey gives true, an existing subkey
        /// with no value gives true, 1 gives true, and 0 or any other number gives false, so auto
        /// boot counts as disabled until a non-1 value is written. Convert.ToInt32 on a non-numeric
        /// value throws, and this method does not catch it.
        /// </summary>
        public static bool IsDisabledAutoBoot()
        {
            bool isDisabled = true;
            Register reg = new Register(@"SOFTWARE\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("DisableAutoBoot");
                if (obj != null)
                {
                    switch (Convert.ToInt32(obj))
                    {
                        case 0:
                            isDisabled = false;
                            break;
                        case 1:
                            isDisabled = true;
                            break;
                        default:
                            isDisabled = false;
                            break;
                    }
                }
                else
                {
                    isDisabled = true;
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// Writes DisableAutoBoot as the given int under a subkey named after ConstDefine.ExeName.
        /// An exception from the report or from the registry is logged and swallowed.
        /// </summary>
        public static void UpdateDisabledAutoBoot(int isDisabled)
        {
            try
            {
                // The stored state is read through IsDisabledAutoBoot before the write; ReportS023
                // receives 0 when isDisabled is 0 and 1 otherwise.
                bool newValue = (isDisabled == 0);
                if (IsDisabledAutoBoot() != newValue)
                {
                    DataReportHelper.ReportS023(newValue ? 0 : 1);
                }

                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                // CreateSubKey runs before WriteRegeditKey so that the write has a key to go into
                // on first use; the other setters built this way keep the same order.
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("DisableAutoBoot", isDisabled);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Defaults the opposite way to IsDisabledAutoBoot: a missing subkey or value, 0, or any
        /// number other than 1 gives false, and only 1 gives true.
        /// </summary>
        public static bool IsDisabledPowerNet24()
        {
            bool isDisabled = false;
            Register reg = new Register(@"SOFTWARE\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsDisabledPowerNet24");
                if (obj != null)
                {
                    switch (Convert.ToInt32(obj))
                    {
                        // Case 0 keeps the initial false.
                        case 0:
                            break;
                        case 1:
                            isDisabled = true;
                            break;
                        default:
                            isDisabled = false;
                            break;
                    }
                }
                else
                {
                    isDisabled = false;
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// Stores the int as passed; only 1 reads back as disabled.
        /// </summary>
        public static void UpdateDisabledPowerNet24(int isDisabled)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("IsDisabledPowerNet24", isDisabled);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Stores the flag as passed; IsPhoneCallPrivacyAskAgain turns 1 into false and anything
        /// else into true.
        /// </summary>
        public static void UpdatePhoneCallPrivacyAskAgain(int flag)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("IsPhoneCallPrivacyAskAgain", flag);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// The result is the inverse of the stored flag: 0, any other number, or a missing value
        /// gives true, and 1 gives false. A missing subkey gives false because the initial value is
        /// kept.
        /// </summary>
        public static bool IsPhoneCallPrivacyAskAgain()
        {
            bool isDisabled = false;
            Register reg = new Register(@"Software\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsPhoneCallPrivacyAskAgain");
                if (obj != null)
                {
                    switch (Convert.ToInt32(obj))
                    {
                        case 0:
                            isDisabled = true;
                            break;
                        case 1:
                            isDisabled = false;
                            break;
                        default:
                            isDisabled = true;
                            break;
                    }
                }
                else
                {
                    isDisabled = true;
                }
            }

            return isDisabled;
        }

        /// <summary>
        /// Returns the serverdomain value as text, or an empty string when the subkey or the value
        /// is missing.
        /// </summary>
        public static string GetDomainFromReg()
        {
            string domain = "";
            Register reg = new Register(@"SOFTWARE\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("serverdomain");
                if (obj != null)
                {
                    domain = Convert.ToString(obj);
                }
            }

            return domain;
        }

        /// <summary>
        /// Writes the string under serverdomain; an exception is logged rather than thrown.
        /// </summary>
        public static void SaveDomainFromReg(string ServerDomain)
        {
            try 
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("serverdomain", ServerDomain);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }

        }

        /// <summary>
        /// Returns QRURL as text, or an empty string when it is absent.
        /// </summary>
        public static string GetQRURLFromReg()
        {
            string qrurl = "";
            Register reg = new Register(@"SOFTWARE\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("QRURL");
                if (obj != null)
                {
                    qrurl = Convert.ToString(obj);
                }
            }

            return qrurl;
        }

        /// <summary>
        /// Stores the string under QRURL, which GetQRURLFromReg reads back.
        /// </summary>
        public static void SaveQRURLFromReg(string qrurl)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("QRURL", qrurl);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Returns the region value as text, or an empty string when it is absent.
        /// </summary>
        public static string GetRegionFromReg()
        {
            string domain = "";
            Register reg = new Register(@"SOFTWARE\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("region");
                if (obj != null)
                {
                    domain = Convert.ToString(obj);
                }
            }

            return domain;
        }

        /// <summary>
        /// Stores the passed string under the region value, which GetRegionFromReg reads back.
        /// </summary>
        public static void SaveRegionFromReg(string ServerDomain)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("region", ServerDomain);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        public static string GetOsharePCName()
        {
            // Comes straight from Environment.MachineName, not from the OsharePCName value that
            // SaveOsharePCName writes.
            return Environment.MachineName;
        }

        /// <summary>
        /// Writes the name under OsharePCName; failures are logged.
        /// </summary>
        public static void SaveOsharePCName(string name)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("OsharePCName", name);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Reads IsShareCut with Convert.ToBoolean, which accepts True and False in any case, as
        /// SaveIsShareCut writes them. Other text throws FormatException, which this getter does
        /// not catch. A missing subkey or value gives false.
        /// </summary>
        public static bool GetIsShareCut()
        {
            bool issharecut = false;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsShareCut");
                if (obj != null)
                {
                    issharecut = Convert.ToBoolean(obj);
                }
            }

            return issharecut;
        }

        /// <summary>
        /// Writes only when the new value differs from what GetIsShareCut returns, so saving false
        /// on a fresh profile leaves the registry untouched.
        /// </summary>
        public static void SaveIsShareCut(bool isshare)
        {
            try
            {
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                if (GetIsShareCut() != isshare)
                {
                    reg.CreateSubKey(regPath, domain);
                    // Stores bool.ToString(), which is True or False.
                    reg.WriteRegeditKey("IsShareCut", isshare.ToString());
                }
                
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// NeedClearWebCache follows the same pattern and defaults to false when it is absent.
        /// </summary>
        public static bool GetNeedClearWebCache()
        {
            bool isNeed = false;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("NeedClearWebCache");
                if (obj != null)
                {
                    isNeed = Convert.ToBoolean(obj);
                }
            }

            return isNeed;
        }

        public static void SaveNeedClearWebCache(bool isNeed)
        {
            try
            {
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                // Writes only on a change, so a repeated call with the same value does nothing.
                if (GetNeedClearWebCache() != isNeed)
                {
                    reg.CreateSubKey(regPath, domain);
                    reg.WriteRegeditKey("NeedClearWebCache", isNeed.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Defaults to true when the subkey or value is missing.
        /// </summary>
        public static bool GetIsAutoConnect()
        {
            bool issharecut = true;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsAutoConnect");
                if (obj != null)
                {
                    issharecut = Convert.ToBoolean(obj);
                }
            }

            return issharecut;
        }

        /// <summary>
        /// Reads the stored state twice, once to decide the report and once to decide the write.
        /// Both reads come before the write, so they agree unless the key changes in between.
        /// Saving true on a fresh profile neither reports nor writes, because the getter already
        /// returns true.
        /// </summary>
        public static void SaveIsAutoConnect(bool val)
        {
            try
            {
                if (GetIsAutoConnect() != val)
                {
                    DataReportHelper.ReportS019(val ? 0 : 1); // 0 开启、 1表示关闭
                }

                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                if (GetIsAutoConnect() != val)
                {
                    reg.CreateSubKey(regPath, domain);
                    reg.WriteRegeditKey("IsAutoConnect", val.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// IsAppRelay defaults to true when it is absent.
        /// </summary>
        public static bool GetIsAppRelay()
        {
            bool apprelay = true;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsAppRelay");
                if (obj != null)
                {
                    apprelay = Convert.ToBoolean(obj);
                }
            }

            return apprelay;
        }

        /// <summary>
        /// Uses the same two-read order as SaveIsAutoConnect, reporting through ReportS020 and
        /// writing only when the value changes.
        /// </summary>
        public static void SaveIsAppRelay(bool val)
        {
            try
            {
                if (GetIsAppRelay() != val)
                {
                    DataReportHelper.ReportS020(val ? 0 : 1); // 0 开启、 1表示关闭
                }

                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                if (GetIsAppRelay() != val)
                {
                    reg.CreateSubKey(regPath, domain);
                    reg.WriteRegeditKey("IsAppRelay", val.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// IsPhotoCircul defaults to true when it is absent.
        /// </summary>
        public static bool GetIsPhotoCircul()
        {
            bool photocircul = true;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsPhotoCircul");
                if (obj != null)
                {
                    photocircul = Convert.ToBoolean(obj);
                }
            }

            return photocircul;
        }

        /// <summary>
        /// Writes only on a change, and makes no report.
        /// </summary>
        public static void SaveIsPhotoCircul(bool val)
        {
            try
            {
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                if (GetIsPhotoCircul() != val)
                {
                    reg.CreateSubKey(regPath, domain);
                    reg.WriteRegeditKey("IsPhotoCircul", val.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Stores the given string under CookieIV; exceptions are logged.
        /// </summary>
        public static void SaveCookieIV(string value)
        {
            try
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("CookieIV", value);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Returns an empty string when the subkey or the value is missing.
        /// </summary>
        public static string GetCookieIV()
        {
            string cookieIV = string.Empty;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("CookieIV");
                if (obj != null)
                {
                    cookieIV = Convert.ToString(obj);
                }
            }

            return cookieIV;
        }

        /// <summary>
        /// Passes the bool itself to WriteRegeditKey, unlike the Save methods that pass its string
        /// form; the getter reads it back with Convert.ToBoolean.
        /// </summary>
        public static void SetTurnOnPcWLAN_NeedNotify(bool flag)
        {
            try 
            {
                Register reg = new Register();
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "Software\\" + ConstDefine.ExeName + "\\";
                reg.SubKey = regPath;
                reg.Domain = domain;
                reg.CreateSubKey(regPath, domain);
                reg.WriteRegeditKey("TurnOnPcWLAN_NeedNotify", flag);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Defaults to true for both a missing subkey and a missing value, so the notice stays on
        /// until false is stored.
        /// </summary>
        public static bool GetTurnOnPcWLAN_NeedNotify()
        {
            bool turnon = true;
            Register reg = new Register(@"Software\PC Connect\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("TurnOnPcWLAN_NeedNotify");
                if (obj != null)
                {
                    turnon = Convert.ToBoolean(obj);
                }
                else
                {
                    turnon = true;
                }
            }

            return turnon;
        }

        /// <summary>
        /// IsShowLog defaults to false and is parsed with Convert.ToBoolean like the other flags.
        /// </summary>
        public static bool GetIsShowLog()
        {
            bool isShow = false;
            Register reg = new Register(@"SOFTWARE\" + ConstDefine.ExeName + "\\", RegDomain.CurrentUser);
            if (reg.IsSubKeyExist())
            {
                Object obj = reg.ReadRegeditKey("IsShowLog");
                if (obj != null)
                {
                    isShow = Convert.ToBoolean(obj);
                }
            }

            return isShow;
        }

        /// <summary>
        /// Writes True or False only when the value changes.
        /// </summary>
        public static void SaveIsShowLog(bool val)
        {
            try
            {
                RegDomain domain = RegDomain.CurrentUser;
                string regPath = "SOFTWARE\\" + ConstDefine.ExeName + "\\";
                Register reg = new Register(regPath, domain);
                if (GetIsShowLog() != val)
                {
                    reg.CreateSubKey(regPath, domain);
                    reg.WriteRegeditKey("IsShowLog", val.ToString());
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }
    }
}
