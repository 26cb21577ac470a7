/*
 * Singleton that answers the account calls: the account id and hash data, login and logout, peer
 * account type checks, and session negotiation passed through to Negotiator. Login checks the
 * token synchronously in DoWorkLogin. One background task then runs DoWorkAfterLogin to build the
 * own trust-ring key and save an AccountCache. The static s_isWorking flag and the _workEvent gate
 * make IsReady and Process wait for that task. When nobody is logged in, the saved AccountCache
 * stands in for the live account.
 */
using App.Service.Interface;
using App.Storage;
using DigestUtil = App.Utils.DigestUtil;
using System.Text.Json;
using System;
using System.Linq;
using System.Threading;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Cloud.Common;
using App.Service.Negotiate;
using App.Service.Negotiate.Common;
using static App.Utils.Ext;
using System.Threading.Tasks;
using AccountType = App.Pipe.Protocol.AccountType;
using App.WorkerFlow;
using OpCode = App.Negotiate.Common.OpCode;
using UserInfo = App.Service.Pipe.Protocol.UserInfo;
using App.Utils;

namespace App.Service {
    /// <summary>
    /// 账号信息
    /// </summary>
    internal partial class AccountService : IAccountService {
        /// <summary>
        /// Volatile so the unlocked null check in GetInstance sees an instance only after another
        /// thread has fully published it.
        /// </summary>
        private static volatile AccountService? instance = null;
        private static readonly object s_lockObj = new();
        /// <summary>
        /// Gate for the post-login task: it is reset just before the task starts and set when the
        /// task ends. IsReady and Process wait on it only while s_isWorking reads 1.
        /// </summary>
        private readonly ManualResetEvent _workEvent = new(false);
        /// <summary>
        /// 0 when idle and 1 while DoWorkAfterLogin runs. It is changed only through Interlocked,
        /// so at most one post-login task holds it at a time.
        /// </summary>
        private static int s_isWorking = 0;

        private AccountService() {

        }

        /// <summary>
        /// Double-checked creation: the outer check skips the lock once the instance exists, and
        /// the inner check stops two threads that both saw null from each creating one.
        /// </summary>
        public static AccountService GetInstance() {
            if (instance == null) {
                lock (s_lockObj) {
                    instance = instance != null ? instance : new();
                }
            }
            return instance;
        }

        /// <summary>
        /// 构建客户端版本
        /// Call: A
        /// </summary>
        /// <returns>序列化后的字节数组</returns>
        public byte[] Build(string sessionId) {
            return Negotiator.BuildClientVersion();
        }

        /// <summary>
        /// 获取SsoId
        /// Call: C
        /// </summary>
        /// <returns>SsoId</returns>
        public string GetAccountId() {
            Logger<AccountService>.D("Call GetAccountId");
            return AccountUtil.SsoId;
        }

        /// <summary>
        /// 获取哈希数据
        /// Call: D
        /// </summary>
        /// <param name="length">所需数据长度</param>
        /// <returns>哈希数据</returns>
        public byte[]? GetAccountHashData(int length) {
            Logger<AccountService>.D($"Call GetAccountHashData, length = {length}");
            // When logged in, the data comes from the live account, so no id is passed. Otherwise
            // the SsoId of the saved cache is used, and with no cache the result is null.
            if (AccountUtil.IsLoggedIn()) {
                return AccountUtil.GetBroadcastData(length, "");
            } else {
                return IAccountCacheDao.GetProvider()!.Load() is not AccountCache cache ? null : AccountUtil.GetBroadcastData(length, cache.SsoId);
            }
        }

        /// <summary>
        /// SOLVONO 客户端是否已就绪
        /// Call: E1
        /// </summary>
        /// <returns>是否已就绪</returns>
        public bool IsReady() {
            bool ret;
            if (AccountUtil.IsLoggedIn()) {
                // 若通过ipc小于ref，会引发一次网络访问，此时API仍然返回true，客户端会显示未登录。此处做时序控制尽量避免这种情况
                if (Interlocked.CompareExchange(ref s_isWorking, 1, 1) != 0) {
                    // CompareExchange(ref s_isWorking, 1, 1) only ever writes 1 over 1, so it acts
                    // as an atomic read. Nonzero means the post-login task is running, and the
                    // caller blocks until that task sets _workEvent.
                    Logger<AccountService>.D("IsReady called, waiting for works after login done ...");
                    _workEvent.WaitOne();
                }
                // While logged in, readiness needs only the own trust-ring key. When logged out,
                // it also needs a saved account cache.
                ret = ITrustRingKeyInfoDao.GetProvider()!.GetMyKeyInfo() != null;
            } else {
                ret = ITrustRingKeyInfoDao.GetProvider()!.GetMyKeyInfo() != null && IAccountCacheDao.GetProvider()!.Load() != null;
            }
            Logger<AccountService>.D($"IsReady = {ret}");
            return ret;
        }

        private static string MaskPhoneNumber(string phoneNumber) {
            if (string.IsNullOrEmpty(phoneNumber) || phoneNumber.Length < 4) {
                return phoneNumber;
            }
            string lastFour = phoneNumber.Substring(phoneNumber.Length - 4);
            return new string('*', phoneNumber.Length - 4) + lastFour;
        }

        /// <summary>
        /// Checks the token by fetching user info and, on success, clears all session keys and
        /// adopts the new token, SsoId and domain. On an exception it clears the live account and
        /// lets the saved cache decide the result, so it returns a UserInfo instead of throwing.
        /// </summary>
        private UserInfo DoWorkLogin(string accessToken, string ssoId, string domain) {
            try {
                // 获取全局下载链接
                if (IGlobalUrlDao.GetProvider()!.Count() == 0) {
                    new GlobalUrlWorker().RunWorker();
                }

                // 获取用户信息
                var userInfo = IAccountController.GetProvider()!.GetUserInfo(accessToken, domain);
                if (userInfo.Valid) {
                    // 清空session key
                    ISessionCacheDao.GetProvider()!.DelKey();
                    // A change in token, SsoId or domain drops the own trust-ring key, so
                    // LoginAndGetUserInfo finds no key and starts the trust-ring work again.
                    if (!accessToken.Equals(AccountUtil.AccessToken) || !userInfo.SsoId.Equals(AccountUtil.SsoId) || !domain.Equals(AccountUtil.Domain)) {
                        ITrustRingKeyInfoDao.GetProvider()!.SetMyKeyInfo(null);

                        AccountUtil.Domain = domain;
                        AccountUtil.SsoId = userInfo.SsoId;
                        AccountUtil.AccessToken = accessToken;
                        // An empty country keeps the previous Origin, which DoWorkAfterLogin uses
                        // to pick the certificate.
                        if (!string.IsNullOrEmpty(userInfo.Country)) {
                            AccountUtil.Origin = userInfo.Country;
                        }
                    }
                }
                Logger<AccountService>.D($"GetUserInfo called, access token valid={userInfo.Valid}");
                return userInfo;
            } catch (Exception e) {
                Logger<AccountService>.E($"Login exception : message={e.ToLoggingString()}");
                AccountUtil.Clear();
                // Offline fallback: ssoId and domain must both be non-empty and match the cache
                // exactly, and then the result is marked valid with ErrorMsg "CacheHit". Otherwise
                // the cache is deleted and the exception message is returned.
                if (IAccountCacheDao.GetProvider()!.Load() is AccountCache cache && !string.IsNullOrEmpty(ssoId) && ssoId.SequenceEqual(cache.SsoId)
                    && !string.IsNullOrEmpty(domain) && domain.SequenceEqual(cache.Domain)) {
                        Logger<AccountService>.D($"Login SSO id hits cache");
                    return new() {
                        Valid = true,
                        ErrorMsg = "CacheHit",
                    };
                }
                else {
                    IAccountCacheDao.GetProvider()!.Del();
                    return new() {
                        ErrorMsg = e.Message,
                    };
                }
            }
        }

        // 登陆成功后触发Trust ring, 成功后存储key 用于后续通讯
        private void DoWorkAfterLogin() {
            try {
                // 查找本地TrustRing中存储的PK
                new TrustRingWorker().RunWorker();
                // 进行token登记, 只有在TrustRing成功执行后，logger才是成功的
                if (ITrustRingKeyInfoDao.GetProvider()!.GetMyKeyInfo() is TrustRingKeyInfo selfKeyInfo
                    && ICertDao.GetProvider()!.Get(AccountUtil.Origin) is CertInfo cert) {
                    // The cache is written only when both the own key and a certificate for the
                    // current Origin exist. If either is missing, nothing is saved and any earlier
                    // cache stays.
                    var newCache = new AccountCache {
                        KeyId = selfKeyInfo.KeyId,
                        Domain = AccountUtil.Domain,
                        SsoId = AccountUtil.SsoId,
                        Region = AccountUtil.Origin,
                        CertForVerification = cert.CertForVerification,
                    };
                    if (IAccountCacheDao.GetProvider()!.Save(newCache)) {
                        Logger<AccountService>.D($"Login session cached");
                    }
                }
            } catch (Exception e) {
                // Errors are logged and swallowed so the task always goes on to clear s_isWorking
                // and set _workEvent; without this, waiters in IsReady and Process would block
                // forever.
                Logger<AccountService>.E($"After login exception : message={e.ToLoggingString()}");
            }
        }

        /// <summary>
        /// SOLVONO 客户端登录
        /// Call: E2
        /// </summary>
        /// <returns>用户信息</returns>
        public string LoginAndGetUserInfo(string accessToken, string ssoId, string domain) {
            // Trust-ring work starts in the background unless the login failed, the work is
            // already done for this token and domain, or another thread holds s_isWorking. The
            // JSON is returned without waiting for that work.
            var userInfo = DoWorkLogin(accessToken, ssoId, domain);
            if (!userInfo.Valid) {
                Logger<AccountService>.D($"Skip doing SOLVONO works after login cause access token invalid");
            } else if (accessToken.Equals(AccountUtil.AccessToken)
                && domain.Equals(AccountUtil.Domain)
                && ITrustRingKeyInfoDao.GetProvider()!.GetMyKeyInfo() != null) {
                Logger<AccountService>.D($"Skip doing SOLVONO works after login cause already been done");
            } else if (Interlocked.CompareExchange(ref s_isWorking, 1, 0) != 0) {
                // CompareExchange(1, 0) claims the flag only when it is 0. A second concurrent
                // login sees 1 and skips, leaving the running task to finish.
                Logger<AccountService>.D($"Skip doing SOLVONO works after login cause there is a thread woking");
            }
            else {
                _workEvent.Reset();
                Task.Run(() => {
                    DoWorkAfterLogin();
                    Interlocked.CompareExchange(ref s_isWorking, 0, 1);
                    _workEvent.Set();
                    Logger<AccountService>.D($"Works in other thread after login have been done");
                });
            }
            return JSON.ToJson(userInfo);
        }

        /// <summary>
        /// 登出
        /// Call: E3
        /// </summary>
        public void Logout() {
            Logger<AccountService>.D("Call Logout");
            // Clears the live account, the saved cache, all session keys and the own trust-ring
            // key. Peer keys stay, since SetMyKeyInfo(null) deletes only the own key's row.
            AccountUtil.Clear();
            IAccountCacheDao.GetProvider()!.Del();
            ISessionCacheDao.GetProvider()!.DelKey();
            ITrustRingKeyInfoDao.GetProvider()!.SetMyKeyInfo(null);
        }

        /// <summary>
        /// 解析WhosYourDaddy数据
        /// Call: E4
        /// </summary>
        /// <param name="data">WhosYourDaddy数据</param>
        /// <returns>账号类型</returns>
        public int ParsePeerAccountTypeByData(byte[] data) {
            AccountType accountType;
            // Null or empty data is invalid. When logged out, data matching the cached account's
            // broadcast data of the same length means the same account, and with no cache every
            // peer counts as a different account. When logged in, same account is checked before
            // same group.
            if (data == null || data.Length == 0) {
                accountType = AccountType.InvalidAccount;
            } else if (!AccountUtil.IsLoggedIn()) {
                if (IAccountCacheDao.GetProvider()!.Load() is AccountCache cache && data.SequenceEqual(AccountUtil.GetBroadcastData(data.Length, cache.SsoId))) {
                    accountType = AccountType.SameAccount;
                } else {
                    accountType = AccountType.DifferentAccount;
                }
            } else if (AccountUtil.IsSameAccount(data)) {
                accountType = AccountType.SameAccount;
            } else if (AccountUtil.IsSameGroup(data)) {
                accountType = AccountType.SameGoupAccount;
            } else {
                accountType = AccountType.DifferentAccount;
            }
            Logger<AccountService>.D($"ParsePeerAccountTypeByData return peer type = {accountType}");
            return (int)accountType;
        }

        /// <summary>
        /// 解析账号类型
        /// Call: E5
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <returns>账号类型</returns>
        public int ParsePeerAccountTypeById(string sessionId) {
            return Negotiator.GetPeerAccountType(sessionId);
        }

        /// <summary>
        /// 处理数据
        /// Call: F1
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <param name="data">待处理数据</param>
        /// <returns>处理结果及数据</returns>
        public Tuple<Status, byte[]> Process(string sessionId, byte[] data) {
            // 若通过ipc小于ref，会引发一次网络访问，此时API仍然返回true，客户端会显示未登录。此处做时序控制尽量避免这种情况
            if (Interlocked.CompareExchange(ref s_isWorking, 1, 1) != 0) {
                // Same atomic read and wait as in IsReady.
                Logger<AccountService>.D("Process called, waiting for works after login done ...");
                _workEvent.WaitOne();
            }
            var json_obj = JSON.FromJson<JsonElement>(data);
            // Fails unless the message is an object whose "op" is a number that fits an int; for
            // example, 2.5 or 5000000000 fail here. The raw bytes, not the parsed JSON, go on to
            // Negotiator.
            if (json_obj.ValueKind != JsonValueKind.Object || !json_obj.TryGetProperty("op", out JsonElement opElement)
                || opElement.ValueKind != JsonValueKind.Number || !opElement.TryGetInt32(out int op)) {
                return BuildFailure($"Bad message on session {sessionId} (no 'op' field)");
            }
            if (!typeof(OpCode).HasValue(op)) {
                return BuildFailure($"Unknown opcode {op} on session {sessionId}");
            }
            Logger<AccountService>.D($"Data received on session {sessionId}");
            OpCode c = (OpCode)op;
            var ret = Negotiator.HandlePeerMessage(sessionId, c, data) ?? BuildFailure($"Data unhandled on session {sessionId} op={c}");
            return ret;
        }

        /// <summary>
        /// 获取sessionKey
        /// Call: F2
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        /// <returns>会话密钥</returns>
        public byte[]? GetSessionKey(string sessionId) {
            return Negotiator.GetSessionKey(sessionId);
        }

        /// <summary>
        /// 清空会话信息
        /// Call: F3
        /// </summary>
        /// <param name="sessionId">会话ID</param>
        public void ClearSessionInfo(string sessionId) {
            Negotiator.RemoveNegotiator(sessionId);
        }

        /// <summary>
        /// 注册账号管道
        /// Call: G
        /// </summary>
        /// <param name="pipeName">管道名称</param>
        /// <returns>成功时为true, 失败时为false</returns>
        public bool RegisterAccountCallback(string pipeName) {
            return AccountUtil.AddCallbackPipe(pipeName);
        }

        /// <summary>
        /// 获取未登录情况下的哈希数据
        /// Call: H
        /// </summary>
        /// <param name="length">所需数据长度</param>
        /// <returns>哈希数据</returns>
        public byte[] GetNoneAccountHashData(int length) {
            // Reuses the stored random account, or generates and saves one on the first call. The
            // lock keeps two first calls from each saving a different account. The digest of the
            // requested length comes from that account.
            Logger<AccountService>.D($"Call GetNoneAccountHashData, length = {length}");
            string account;
            lock (s_lockObj) {
                if (IRandomAccountDao.GetProvider()!.GetRandomAccount() is RandomAccountInfo info) {
                    account = info.RandomAccount;
                } else {
                    account = AccountUtil.GetRandomAccount();
                    IRandomAccountDao.GetProvider()!.SaveRandomAccount(account);
                }
            }
            Logger<AccountService>.D($"Random account = {account}");
            return DigestUtil.GetDigest(length, account);
        }
    }
}
