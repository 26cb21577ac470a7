/*
 * Keeps the signed-in account's id, origin, domain and access token in static fields shared by
 * every caller, and derives values from the id so peers can compare accounts without exchanging
 * it. GetBroadcastData produces a digest of the id at a requested length, and IsSameAccount and
 * IsSameGroup recompute that digest for a known id and compare it with received bytes.
 * EncodeIdHash gives a salted SHA-256 hash of the id in Base64. Named-pipe clients registered
 * through AddCallbackPipe stay connected and later each receive a one-byte notice from
 * SendAuthTokenFailedToClient. GetRandomAccount builds a throwaway account name.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace App.Utils {
    class AccountUtil {
        /// <summary>
        /// Volatile so a value set on one thread is seen by readers on others; each field is
        /// written on its own, so Clear is not atomic across the four.
        /// </summary>
        private static volatile string _ssoId = "";
        private static volatile string _origin = "";
        private static volatile string _domain = "";
        private static volatile string _accessToken = "";

        /// <summary>
        /// Number of digits GetRandomAccount appends after its two-character prefix.
        /// </summary>
        private static readonly int s_randomAccountLen = 12;
        /// <summary>
        /// Also serves as the lock object, so registering and notifying pipes never run at the same
        /// time.
        /// </summary>
        private static readonly List<NamedPipeClientStream> s_callbackPipeList
            = new List<NamedPipeClientStream>();
        /// <summary>
        /// GetBroadcastData rejects any length at or below this, so the shortest accepted length is
        /// 2.
        /// </summary>
        private static readonly int s_saltLen = 1;

        /// <summary>
        /// Registers a pipe only if it connects; a failed connection is logged and leaves the list
        /// unchanged.
        /// </summary>
        internal static bool AddCallbackPipe(string name) {
            lock (s_callbackPipeList) {
                // "." targets a pipe server on the local machine.
                var pipeClientStream = new NamedPipeClientStream(".", name, PipeDirection.InOut);
                try {
                    // Waits up to 3000 ms while holding the list lock, so a slow server also
                    // delays SendAuthTokenFailedToClient.
                    pipeClientStream.Connect(3000);
                    s_callbackPipeList.Add(pipeClientStream);
                    Logger<AccountUtil>.D($"Add pipe '{name}' to callback list");
                    return true;
                } catch (Exception e) {
                    Logger<AccountUtil>.E($"Pipe connect exception: message={e.ToLoggingString()}");
                    return false;
                }
            }
        }

        internal static string SsoId {
            get => _ssoId;
            set => _ssoId = value;
        }

        internal static string Origin {
            get => _origin;
            set => _origin = value;
        }

        /// <summary>
        /// Read from RegionUtil on every access rather than stored with the other account fields.
        /// </summary>
        internal static string Location => RegionUtil.GetUserHomeRegion();

        internal static string Domain {
            get => _domain;
            set => _domain = value;
        }

        internal static string AccessToken {
            get => _accessToken;
            set => _accessToken = value;
        }

        private static List<string> GetGroupMember() {
            return null;
        }

        /// <summary>
        /// Recomputes the GetBroadcastData digest for id at the received length and compares byte
        /// by byte; null or empty data is false, and an empty id falls back to the current SsoId.
        /// </summary>
        private static bool IsSameAccount(string id, byte[] data) {
            if (data == null || data.Length == 0) {
                Logger<AccountUtil>.E($"invalid parameter data={data}");
                return false;
            }
            if (string.IsNullOrEmpty(id)) {
                id = SsoId;
            }

            return data.SequenceEqual(DigestUtil.GetDigest(data.Length, id));
        }

        /// <summary>
        /// An empty ssoId means the current SsoId; the digest length must exceed s_saltLen,
        /// otherwise null is returned.
        /// </summary>
        public static byte[] GetBroadcastData(int len, string ssoId = "") {
            if (string.IsNullOrEmpty(ssoId)) {
                ssoId = SsoId;
            }
            if (len <= s_saltLen) {
                Logger<AccountUtil>.E($"invalid broadcast data length expected {len}");
                return null;
            }
            return DigestUtil.GetDigest(len, ssoId);
        }

        public static bool IsSameAccount(byte[] data) {
            return IsSameAccount(SsoId, data);
        }

        /// <summary>
        /// Tries each group member's id against the received digest and stops at the first match; a
        /// null or empty member list yields false.
        /// </summary>
        public static bool IsSameGroup(byte[] data) {
            var memberList = GetGroupMember();
            if (memberList == null || memberList.Count == 0) {
                Logger<AccountUtil>.D("isSameGroup no group member");
                return false;
            }

            foreach (var member in memberList) {
                if (IsSameAccount(member, data)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the id followed by the salt; a null salt hashes the id alone.
        /// The 32-byte SHA-256 digest always encodes to 44 Base64 characters.
        /// </summary>
        public static string EncodeIdHash(byte[] salt, string ssoId = "") {
            if (string.IsNullOrEmpty(ssoId)) {
                ssoId = SsoId;
            }
            using (SHA256 sha256Hash = SHA256.Create()) {
                if (salt == null) {
                    return sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(ssoId)).ToBase64();
                }
                return sha256Hash.ComputeHash(ArrayUtil.Combine(Encoding.UTF8.GetBytes(ssoId), salt)).ToBase64();
            }
        }

        /// <summary>
        /// Requires id, access token and domain to all be non-empty; Origin is not checked.
        /// </summary>
        public static bool IsLoggedIn() {
            return !string.IsNullOrEmpty(SsoId) && !string.IsNullOrEmpty(AccessToken) && !string.IsNullOrEmpty(Domain);
        }

        /// <summary>
        /// Only resets the account fields; registered callback pipes stay connected and listed.
        /// </summary>
        public static void Clear() {
            SsoId = "";
            Origin = "";
            AccessToken = "";
            Domain = "";
        }

        /// <summary>
        /// Writes a single byte with value 1 to each registered pipe; a failing write is logged and
        /// the loop moves on to the rest.
        /// </summary>
        public static void SendAuthTokenFailedToClient() {
            lock (s_callbackPipeList) {
                if (s_callbackPipeList.Count == 0) {
                    Logger<AccountUtil>.D("No callback pipe registed");
                    return;
                }
                foreach (var pipeClient in s_callbackPipeList) {
                    try {
                        pipeClient.WriteByte(Convert.ToByte(true));
                    } catch (Exception e) {
                        Logger<AccountUtil>.E($"Unhandled pipe write exception: message={e.ToLoggingString()}");
                    }
                }
                // The count includes pipes whose write failed, since failed pipes are not removed.
                Logger<AccountUtil>.D($"Noticed {s_callbackPipeList.Count} callback pipe clients");
            }
        }

        /// <summary>
        /// Result is "N_" plus 12 random decimal digits, 14 characters in all.
        /// </summary>
        public static string GetRandomAccount() {
            const string digit = "0123456789";
            var random = new Random();
            var sb = new StringBuilder("N_");
            for (var i = 0; i < s_randomAccountLen; ++i) {
                sb.Append(digit[random.Next(digit.Length)]);
            }
            return sb.ToString();
        }
    }
}
