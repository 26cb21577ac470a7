/*
 * Decides whether the machine is online by combining the WinINet connected-state flags with a ping
 * of a host that waits at most 3 seconds. The result is a code from 0 to 5, where 1, 4 and 5 mean
 * offline. Both StartNetWork overloads poll once a second on a background task until the machine
 * is online. The first overload then uses ConstDefine's static session fields: when the session
 * token has expired it renews it, rewrites the encrypted cookie file and fetches user info.
 * IsNetWork and GetIsNetWork run a single check, and state is shared through the static isOnline
 * flag.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Slogan.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Commonlib;

namespace Slogan
{
    /// <summary>
    /// 检测网络是否异常类
    /// </summary>
    public class GetInternetConStatus
    {
        /// <summary>
        /// InternetGetConnectedState:该函数用于分析本机的网络状态。但Windows98第二版以后和WindowsMe才支持此函数。
        /// </summary>
        /// <param name="dwFlag"></param>
        /// <param name="dwReserved"></param>
        /// <returns></returns>
        /// 

        [DllImport("winInet.dll")]

        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        private const int INTERNET_CONNECTION_MODEM = 1;

        private const int INTERNET_CONNECTION_LAN = 2;
        /// <summary>
        /// 网络是否在线
        /// </summary>
        public static bool isOnline { get; set; }
        /// <summary>
        /// 开启检测网络线程
        /// </summary>
        public static void StartNetWork()
        {
            // Resetting the flag makes the loop below run at least once; each call starts its own
            // polling task.
            isOnline = false;
          
            Task.Run(() =>
            {
                
                    // The loop ends after the first pass that finds the network online, so the
                    // session work below runs at most once per call.
                    while (!isOnline)
                    {
                        int Re = GetNetConStatus("baidu.com");
                        // Codes 0, 2 and 3 count as online; for example, a connected state with
                        // neither the modem nor the LAN bit set leaves code 0 and still counts as
                        // online.
                        if (Re == 1 || Re == 4 || Re == 5)
                            isOnline = false;
                        else
                            isOnline = true;

                        //在线状态(并且SessionId已经获取)
                        if (isOnline && !string.IsNullOrEmpty(ConstDefine.SessionId))
                        {
                            //session 过期
                            if (ConstDefine.TokenExpires != null && ConstDefine.TokenExpires < DateTime.Now)
                            {
                                // The token is only renewed if a second connectivity check
                                // (another ping) also succeeds.
                                if (GetInternetConStatus.GetIsNetWork())
                                {
                                    //重新获取session
                                    var newToken = ConstDefine.renewAccessToken(ConstDefine.SessionId);
                                    // The renewal response is parsed as JSON, and only a "code"
                                    // value whose string form is "200" is taken as success.
                                    JObject jsonObj = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(newToken);
                                    if (jsonObj["code"].ToString().Equals("200"))
                                    {
                                        ConstDefine.SessionId = jsonObj["data"]["accessToken"].ToString();
                                        ConstDefine.TokenExpires = DateTime.Now.AddMinutes(29);
                                        //修改cookie
                                        if (File.Exists(ConstDefine.CookiePath))
                                        {
                                            //读取原来的信息
                                            FileStream existFileStream = new FileStream(ConstDefine.CookiePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                                            // The whole encrypted cookie text is read with
                                            // Encoding.Default; the open sharing flags let other
                                            // handles read, write or delete the file meanwhile.
                                            StreamReader existStreamReader = new StreamReader(existFileStream, Encoding.Default);
                                            string enJson = existStreamReader.ReadToEnd();
                                            existStreamReader.Close();
                                            existFileStream.Close();
                                            // Decryption needs the IV saved by the previous write,
                                            // so the file and the stored IV must stay paired.
                                            string deStr = EncryptionMethod.AesDecrypt(enJson, EncryptionMethod.cookieKey, ConfigDataInfoHelper.GetCookieIV());

                                            List<CookieData> data = JsonHelper.DeserializeJsonToList<CookieData>(deStr);
                                            //更新登录信息
                                            CookieData pcConnectKey = data.Find(x => x.name.Equals("pcconnectkey"));
                                            // The matching entry is changed in place in the list,
                                            // so the serialized list below carries the new token
                                            // and expiry.
                                            pcConnectKey.value = ConstDefine.SessionId;
                                            pcConnectKey.expires = ConstDefine.TokenExpires.Value.DataTimeToUnix();
                                            string result = JsonHelper.SerializeObject1(data);
                                            string IV = "";
                                            // AesEncrypt returns a fresh IV through the ref
                                            // parameter; it is saved before the file is written,
                                            // keeping it paired with the new ciphertext for the
                                            // next decryption.
                                            string enStr = EncryptionMethod.AesEncrypt(result, EncryptionMethod.cookieKey, ref IV);
                                            ConfigDataInfoHelper.SaveCookieIV(IV);
                                            File.WriteAllText(ConstDefine.CookiePath, enStr);
                                        }
                                        else
                                        {
                                            // With no cookie file the task ends here, so
                                            // GetUserInfo is skipped and polling stops.
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // A failed renewal clears the account info and ends the
                                        // task without fetching user info.
                                        ConstDefine.DeleteAccountInfo();
                                        return;
                                    }
                                }
                            }
                            //获取用户信息
                            ConstDefine.GetUserInfo(ConstDefine.SessionId, ConstDefine.ssoId, ConstDefine.domain, 1);
                        }
                        // Waits one second between polls while still offline.
                        Thread.Sleep(1000);
                    }
                
            });
            
            
        }
        /// <summary>
        /// 开启检测网络线程
        /// </summary>
        public static void StartNetWork(Action action)
        {
            isOnline = false;

            Task.Run(() =>
            {

                while (!isOnline)
                {
                    int Re = GetNetConStatus("baidu.com");
                    if (Re == 1 || Re == 4 || Re == 5)
                        isOnline = false;
                    else
                    {
                        isOnline = true;
                        // The callback runs once, on the pass that first sees the network online,
                        // because the loop then exits.
                        action?.Invoke();
                    }
                       
                    Thread.Sleep(1000);
                }

            });
        }

        public static void StopNetWork()
        {
        }

        /// <summary>
        /// 检测网络是否畅通
        /// </summary>
        /// <param name="strNetAddress"></param>
        /// <returns></returns>
        /// 
        public static int GetNetConStatus(string strNetAddress = "baidu.com")
        {
            // Stays 0 when the state call succeeds but neither the modem nor the LAN flag bit is
            // set.
            int Result = 0;
            int Description = 0;
            // WinINet fills Description with connection flag bits; a false return means code 1.
            if (!InternetGetConnectedState(ref Description, 0))
            {
                Result = 1; //本地系统未启动拨号网络。
            }
            else
            {
                // The modem bit is tested first, so Description = 3 (both bits) takes this branch
                // and yields 2 or 4, never 3 or 5.
                if ((Description & INTERNET_CONNECTION_MODEM) != 0)
                {
                    if (PingNetAddress(strNetAddress))
                    {
                        Result = 2; //网络拨号连接，地址可达
                    }
                    else
                    {
                        Result = 4; //网络拨号连接不可用，地址不可达
                    }


                }
                else if ((Description & INTERNET_CONNECTION_LAN) != 0)
                {
                    if (PingNetAddress(strNetAddress))
                    {
                        Result = 3; //网络局域网连接方式，地址可达
                    }
                    else
                    {
                        Result = 5; //网络局域网连接方式不可用，地址不可达
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Ping 网址
        /// </summary>
        /// <param name="strNetAdd"></param>
        /// <returns></returns>
        private static bool PingNetAddress(string strNetAdd)
        {
            bool PingStatus = false;
            var objPingSender = new Ping();
            try
            {
                // Waits at most 3000 ms; any exception from Send, such as a name that cannot be
                // resolved, is caught below and gives false.
                var objPingReply = objPingSender.Send(strNetAdd, 3000);
                if (objPingReply.Status == IPStatus.TimedOut)
                {
                    PingStatus = false;
                }


                // Only IPStatus.Success yields true; every other status, including TimedOut,
                // leaves false.
                if (objPingReply.Status == IPStatus.Success)
                {
                    PingStatus = true;
                }
                else
                {
                    PingStatus = false;
                }
            }
            catch
            {
                PingStatus = false;
            }

            return PingStatus;
        }

        public static async Task<bool> IsNetWork()
        {
           // Runs the blocking check on the thread pool so the caller can await it without
           // blocking.
           return await Task.Run(() =>
           {
               int Re = GetNetConStatus("baidu.com");
               // Adds a fixed 100 ms delay after the check and before the result is returned.
               System.Threading.Thread.Sleep(100);
               if (Re == 1 || Re == 4 || Re == 5)
                   return false;
               else
                   return true;
           });
        }
        /// <summary>
        /// Synchronous form of IsNetWork; it blocks the caller for up to the 3-second ping timeout
        /// and uses the same offline codes 1, 4 and 5.
        /// </summary>
        public static bool GetIsNetWork()
        {
            int Re = GetNetConStatus("baidu.com");
            if (Re == 1 || Re == 4 || Re == 5)
                return false;
            else
                return true;
        }
    }
}
