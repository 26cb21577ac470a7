/*
 * Holds per-session negotiation state: the peer account type (DifferentAccount by default), two
 * salts, peer key id and version, session key, ECDH instance and a timestamp.
 */
using System;
using App.Pipe.Protocol;
using App.Utils;

namespace App.Service.Negotiate {
    class CacheInfo
    {
        public AccountType PeerAccountType { get; set; } = AccountType.DifferentAccount;
        public String? SaltC { get; set; }
        public String? SaltS { get; set; }
        public String? PeerKeyId { get; set; }
        public Int64 PeerKeyVer { get; set; }
        public byte[]? SessionKey { get; set; }
        public IEcdh? Ecdh { get; set; }
        public Int64 Timestamp { get; set; }
    }

}
