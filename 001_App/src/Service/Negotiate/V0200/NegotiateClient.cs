/*
 * Runs the client side of a version-specific key negotiation as a state machine. HandlePeerMessage
 * dispatches each server opcode to a handler, and each handler returns a status plus the bytes of
 * the next client message. ServerVersion leads to a ClientHello, built from trust-ring key data
 * when logged in or from the account cache when not. ServerHello either resumes with a cached
 * session key or starts an ECDH key exchange, and ServerKeyExchange completes the new key. Every
 * step reads and writes the one CacheInfo in _session, so the calls must arrive in this order:
 * SaltC is set first, then SaltS and PeerKeyId, then Ecdh.
 */
using System;
using System.Security.Cryptography;

using App.Negotiate.Common;
using App.Negotiate.Protocol.Common;
using App.Pipe.Protocol;
using App.Service.Negotiate.Common;
using App.Utils;
using App.Service.Negotiate.Protocol;
using App.Storage.Entity;
using App.Storage.Dao;
using App.Service.Negotiate.V0200.Protocol;
using static App.Service.Negotiate.V0200.Negotiator;

namespace App.Service.Negotiate.V0200
{
    internal partial class NegotiateClient : App.Service.Negotiate.Negotiator
    {
        /// <summary>
        /// Protocol version passed to the base Negotiator in the constructor.
        /// </summary>
        private readonly static short s_version = 512;

        /// <summary>
        /// Per-negotiation state shared by every handler: salts, peer key id and version, the ECDH
        /// instance and the resulting session key.
        /// </summary>
        private readonly CacheInfo _session;

        /// <summary>
        /// Timestamp is fixed once here, in Unix milliseconds. The same value goes into ClientHello
        /// and into both timestamp proofs, so it must not change during the session.
        /// </summary>
        private NegotiateClient(String sessionId) : base(sessionId, s_version)
        {
            _session = new CacheInfo
            {
                Timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds()
            };

            CheckNorrotorSessionId(GetSessionId());
        }

        /// <summary>
        /// Returns null when no own trust-ring key info exists, which HandleServerVersion turns
        /// into a failure.
        /// </summary>
        private Byte[] BuildClientHelloAccount(AccountType type)
        {
            if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out TrustRingKeyInfo myKeyInfo) == null)
            {
                Logger<NegotiateClient>.E("ClientHello not built: my key info is null");
                return null;
            }

            // The fresh client salt feeds the account-id hash, key derivation and signatures. It
            // is stored base64-encoded in the session, and that encoded form is later concatenated
            // with SaltS.
            Byte[] saltC = RndUtil.GenRandom(Length.SaltLen);
            Int64 keyListVer = ITrustRingKeyInfoDao.GetProvider().GetLatestPkVersion();

            _session.PeerAccountType = type;
            _session.SaltC           = saltC.ToBase64();

            ClientHello message = new ClientHello
            {
                Type = type,

                Id            = AccountUtil.EncodeIdHash(saltC),
                KeyId         = myKeyInfo.KeyId,
                KeyListVersion = keyListVer,
                Region        = AccountUtil.Origin,
                Salt          = _session.SaltC,
                TimeStamp     = _session.Timestamp
            };

            Logger<NegotiateClient>.D($"ClientHello built: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");
            return GetBytes(message.ToJson());
        }

        /// <summary>
        /// Offline variant for when no account is logged in. The account identity (SsoId, KeyId,
        /// Region) comes from the cached account record instead of live account state.
        /// </summary>
        private Byte[] BuildClientHelloAccountFromCache(AccountType type)
        {
            if (IAccountCacheDao.GetProvider().Load().Take(out AccountCache myKeyInfo) == null)
            {
                Logger<NegotiateClient>.E("ClientHello not built: my key info is null in cache");
                return null;
            }

            Byte[] saltC = RndUtil.GenRandom(Length.SaltLen);

            // There is no live key-list version offline, so the message always reports 0.
            Int64 OfflineKeyListVer = 0;

            _session.PeerAccountType = type;
            _session.SaltC           = saltC.ToBase64();

            ClientHello message = new ClientHello
            {
                Type = type,

                Id            = AccountUtil.EncodeIdHash(saltC, myKeyInfo.SsoId),
                KeyId         = myKeyInfo.KeyId,
                KeyListVersion = OfflineKeyListVer,
                Region        = myKeyInfo.Region,
                Salt          = _session.SaltC,
                TimeStamp     = _session.Timestamp
            };

            Logger<NegotiateClient>.D($"ClientHello built from cache: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");
            return GetBytes(message.ToJson());
        }

        /// <summary>
        /// Picks the online or offline ClientHello from login state. Both claim SameAccount, and a
        /// null build becomes a failure with no message to send.
        /// </summary>
        private Tuple<Status, Byte[]> HandleServerVersion()
        {
            Logger<NegotiateClient>.D("<- ServerVersion");

            if (AccountUtil.IsLoggedIn())
            {
                Logger<NegotiateClient>.D("-> ClientHello");
                return BuildClientHelloAccount(AccountType.SameAccount).Take(out var hello) is null ? BuildFailure() : Tuple.Create(Status.Continuing, hello);
            }

            Logger<NegotiateClient>.D("-> ClientHello (offline)");
            return BuildClientHelloAccountFromCache(AccountType.SameAccount).Take(out var cachedHello) is null ? BuildFailure() : Tuple.Create(Status.Continuing, cachedHello);
        }

        /// <summary>
        /// Checks the server's reply and either finishes at once using the cached session key
        /// (Succeed) or continues with a ClientKeyExchange (Continuing). Missing fields produce a
        /// NegotiationFailure alert.
        /// </summary>
        private Tuple<Status, Byte[]> HandleServerHello(ServerHello message)
        {
            Logger<NegotiateClient>.D("<- ServerHello");

            if (message == null)
                return BuildFailure("Bad message as ServerHello ignored");

            if (String.IsNullOrEmpty(message.KeyId))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.KeyId is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));
            if (String.IsNullOrEmpty(message.Id))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.Id is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));
            if (String.IsNullOrEmpty(message.Salt))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.Salt is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));
            // An empty SaltC means ServerHello arrived before this client sent a ClientHello.
            if (String.IsNullOrEmpty(_session.SaltC))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (invalid session state for ServerHello)", BuildClientAlert(ErrorCode.NegotiationFailure));

            // When not logged in, the only accepted route is SameAccount matched against the
            // cached SsoId. Anything else is answered with AccountNotLoggedIn.
            if (!AccountUtil.IsLoggedIn())
            {
                if (message.Type != AccountType.SameAccount)
                    return BuildFailure($"-> ClientAlert: {ErrorCode.AccountNotLoggedIn}", BuildClientAlert(ErrorCode.AccountNotLoggedIn));

                // The server's Id must equal the hash of the server salt combined with the cached
                // SsoId, compared ordinally. If the cache is absent or the hash differs, the
                // request is refused.
                if (IAccountCacheDao.GetProvider().Load().Take(out AccountCache cache) != null && String.Equals(message.Id, 
                    AccountUtil.EncodeIdHash(message.Salt.FromBase64(), cache.SsoId), StringComparison.Ordinal))
                {
                    _session.PeerKeyId = message.KeyId;
                    _session.SaltS     = message.Salt;

                    // The cached key is looked up by an alias derived from the server's key id, so
                    // each peer key id has its own cache slot.
                    String sessionKeyInfo = DeriveSessionKeyAlias(_session.PeerKeyId);
                    Byte[] cachedKey      = ISessionCacheDao.GetProvider().LoadKey(sessionKeyInfo);

                    // Verify the time stamp with the cached session key.
                    if (VerifyTimestamp(message.EncTimeStamp.FromBase64(), cachedKey, _session.SaltC, _session.SaltS, _session.Timestamp, 1))
                    {
                        // The current session uses the cached key as is, while the cache is
                        // overwritten with an HKDF derivation of it keyed by both salt orders. The
                        // next resumption therefore needs that newly derived key.
                        _session.SessionKey = cachedKey;
                        ISessionCacheDao.GetProvider().SaveKey(sessionKeyInfo, HkdfUtil.Hkdf(_session.SessionKey, 
                            GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8));

                        Logger<NegotiateClient>.D("-> ClientHandshakeFinished (offline): cached session key applied");
                        return Tuple.Create(Status.Succeed, BuildClientHandshakeFinished());
                    }

                    // The server's timestamp proof did not verify, so the stale cached key is
                    // deleted before falling back to a full ECDH exchange.
                    Logger<NegotiateClient>.D("-> ClientKeyExchange (offline)");
                    ISessionCacheDao.GetProvider().DelKey(sessionKeyInfo);
                    if (BuildClientKeyExchange().Take(out Byte[] keyExchange) == null)
                        return BuildFailure(null);
                    return Tuple.Create(Status.Continuing, keyExchange);
                }

                return BuildFailure($"-> ClientAlert: {ErrorCode.AccountNotLoggedIn}", BuildClientAlert(ErrorCode.AccountNotLoggedIn));
            }

            // The logged-in path accepts only SameAccount. Any other type ends with the
            // AccountTypeMismatch alert at the bottom of this method.
            if (message.Type == AccountType.SameAccount)
            {
                Logger<NegotiateClient>.D($"Server auth PK: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");

                // The live account's hash of the server salt must match the server's Id, otherwise
                // the peer is treated as a different account.
                if (!message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64())))
                    return BuildFailure($"-> ClientAlert: {ErrorCode.AccountTypeMismatch} (different account hash)", BuildClientAlert(ErrorCode.AccountTypeMismatch));

                _session.PeerKeyId = message.KeyId;
                _session.SaltS     = message.Salt;

                String sessionKeyInfo = DeriveSessionKeyAlias(_session.PeerKeyId);
                Byte[] cachedKey      = ISessionCacheDao.GetProvider().LoadKey(sessionKeyInfo);

                // Verify the time stamp with the cached session key.
                if (VerifyTimestamp(message.EncTimeStamp.FromBase64(), cachedKey, _session.SaltC, _session.SaltS, _session.Timestamp, 1))
                {
                    _session.SessionKey = cachedKey;
                    ISessionCacheDao.GetProvider().SaveKey(sessionKeyInfo, HkdfUtil.Hkdf(_session.SessionKey, 
                        GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8));

                    Logger<NegotiateClient>.D("-> ClientHandshakeFinished: cached session key applied");
                    return Tuple.Create(Status.Succeed, BuildClientHandshakeFinished());
                }

                // Same fallback as offline: drop the unusable cached key and start a fresh key
                // exchange. A null ClientKeyExchange fails without an alert.
                ISessionCacheDao.GetProvider().DelKey(sessionKeyInfo);
                if (BuildClientKeyExchange().Take(out Byte[] keyExchange) == null)
                    return BuildFailure(null);

                Logger<NegotiateClient>.D("-> ClientKeyExchange");
                return Tuple.Create(Status.Continuing, keyExchange);
            }

            return BuildFailure($"-> ClientAlert: {ErrorCode.AccountTypeMismatch}", BuildClientAlert(ErrorCode.AccountTypeMismatch));
        }

        /// <summary>
        /// Creates the session's ECDH key pair, which HandleServerKeyExchange later needs. Calling
        /// it again would replace _session.Ecdh.
        /// </summary>
        private Byte[] BuildClientKeyExchange()
        {
            if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out TrustRingKeyInfo myKeyInfo) == null)
            {
                Logger<NegotiateClient>.E("ClientKeyExchange not built: my key info is null");
                return null;
            }

            _session.Ecdh        = IEcdh.Create("secp256r1");
            String agreementPublicKey     = _session.Ecdh.EncodeDsfPublicKey().ToBase64();
            // The client signs its agreement public key together with SaltC then SaltS, binding
            // the key to this session's salts.
            Byte[] agreementPublicKeySignature = IEcdsa.MySigner.Sign(HashAlgorithmName.SHA256, GetBytes(agreementPublicKey), GetBytes(_session.SaltC), GetBytes(_session.SaltS));

            ClientKeyExchange message = new ClientKeyExchange
            {
                AgreementPublicKey          = agreementPublicKey,
                AgreementPublicKeySignature = agreementPublicKeySignature.ToBase64(),
                TrustRingPublicKey          = myKeyInfo.PublicKey,
                TrustRingPublicKeyVersion   = myKeyInfo.PublicKeyVersion,
                TrustRingPublicKeySignature = myKeyInfo.PublicKeySignature
            };
            return GetBytes(message.ToJson());
        }

        /// <summary>
        /// Resolves the peer's trust-ring public key from the stored PeerKeyId and the key fields
        /// in the message. It then checks the server's signature over its agreement key and the
        /// salts. An empty resolved key means verification cannot happen and returns false.
        /// </summary>
        private Boolean VerifyAgreementPublicKey(String agreementPublicKey, String agreementPublicKeySignature,
            string trustRingPublicKey, long trustRingPublicKeyVersion, string trustRingPublicKeySignature)
        {
            String peerTrustRingPk = GetPeerTrustRingPk(_session.PeerKeyId,
                trustRingPublicKey, trustRingPublicKeyVersion, trustRingPublicKeySignature);

            if (String.IsNullOrEmpty(peerTrustRingPk))
            {
                Logger<NegotiateClient>.E($"No way to verify server agreement public key");
                return false;
            }

            // Salts are passed server-first (SaltS, SaltC), the reverse of the order the client
            // uses when signing its own key.
            using (IEcdsa peerVerifier = IEcdsa.Import("secp256r1", peerTrustRingPk.FromBase64()))
                return peerVerifier.Verify(HashAlgorithmName.SHA256, agreementPublicKeySignature.FromBase64(), GetBytes(agreementPublicKey), GetBytes(_session.SaltS), GetBytes(_session.SaltC));
        }

        /// <summary>
        /// Finishes a full exchange: it authenticates the server's agreement key, derives the
        /// session key via ECDH, caches an HKDF-derived copy for later resumption and returns
        /// ClientHandshakeFinished with Succeed.
        /// </summary>
        private Tuple<Status, Byte[]> HandleServerKeyExchange(ServerKeyExchange message)
        {
            Logger<NegotiateClient>.D("<- ServerKeyExchange");

            if (message == null)
                return BuildFailure("Bad message as ServerKeyExchange ignored");

            if (String.IsNullOrEmpty(message.AgreementPublicKey))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange.PublicKey is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));
            if (String.IsNullOrEmpty(message.AgreementPublicKeySignature))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange.Signature is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));
            // Both salts must already be set, which means ClientHello and ServerHello came first.
            // Ecdh is only created once a ClientKeyExchange has been sent.
            if (String.IsNullOrEmpty(_session.SaltC) || String.IsNullOrEmpty(_session.SaltS))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (invalid session state for ServerKeyExchange)", BuildClientAlert(ErrorCode.NegotiationFailure));

            if (!AccountUtil.IsLoggedIn())
            {
                // Offline completion needs an account cache record and a verified agreement key.
                // Any failure here, including a null finished message, ends in AccountNotLoggedIn.
                if (IAccountCacheDao.GetProvider().Load() is AccountCache cache && VerifyAgreementPublicKey(
                    message.AgreementPublicKey, message.AgreementPublicKeySignature,
                    message.TrustRingPublicKey, message.TrustRingPublicKeyVersion, message.TrustRingPublicKeySignature))
                {
                    _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                    // The ECDH shared secret is expanded with both salt orderings into a key of
                    // AesKeyBitLen / 8 bytes. A bit length of 256, for example, would give 32
                    // bytes.
                    _session.SessionKey  = _session.Ecdh.DeriveKeyWithDsfPublicKey( message.AgreementPublicKey.FromBase64(),
                            GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8);

                    // The cache stores a further HKDF derivation of the new key, not the session
                    // key itself. HandleServerHello later loads and uses this value.
                    ISessionCacheDao.GetProvider().SaveKey(DeriveSessionKeyAlias(_session.PeerKeyId), HkdfUtil.Hkdf(_session.SessionKey,
                            GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8));

                    if (BuildClientHandshakeFinished().Take(out Byte[] handshakeFinished) != null)
                    {
                        Logger<NegotiateClient>.D("-> ClientHandshakeFinished (offline): agreed on session key");
                        return Tuple.Create(Status.Succeed, handshakeFinished);
                    }
                }

                // Reached when offline verification or message building fails, and also when no
                // account cache record exists.
                return BuildFailure($"-> ClientAlert: {ErrorCode.AccountNotLoggedIn}", BuildClientAlert(ErrorCode.AccountNotLoggedIn));
            }

            if (VerifyAgreementPublicKey(message.AgreementPublicKey, message.AgreementPublicKeySignature,
                message.TrustRingPublicKey, message.TrustRingPublicKeyVersion, message.TrustRingPublicKeySignature))
            {
                _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                _session.SessionKey  = _session.Ecdh.DeriveKeyWithDsfPublicKey( message.AgreementPublicKey.FromBase64(),
                        GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8);

                ISessionCacheDao.GetProvider().SaveKey(DeriveSessionKeyAlias(_session.PeerKeyId), HkdfUtil.Hkdf(_session.SessionKey,
                        GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8));

                // Only the logged-in path records the server's key id and version in the trust
                // ring. The offline path skips this step.
                UpdateTrustRingForKeyId(_session.PeerKeyId, _session.PeerKeyVer);

                if (BuildClientHandshakeFinished().Take(out Byte[] handshakeFinished) == null)
                    return BuildFailure(null);

                Logger<NegotiateClient>.D("-> ClientHandshakeFinished: agreed on session key");
                return Tuple.Create(Status.Succeed, handshakeFinished);
            }

            return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange not authenticated, keyId={_session.PeerKeyId})",
                BuildClientAlert(ErrorCode.NegotiationFailure));
        }

        /// <summary>
        /// Proves possession of the session key by encrypting the session timestamp. It uses 2 as
        /// the final argument, whereas HandleServerHello verifies the server's proof with 1. It
        /// returns null if no session key has been established.
        /// </summary>
        private Byte[] BuildClientHandshakeFinished()
        {
            if (_session.SessionKey == null)
            {
                Logger<NegotiateClient>.E("ClientHandshakeFinished not built: session key is not present");
                return null;
            }

            ClientHandshakeFinished message = new ClientHandshakeFinished
            {
                EncTimeStamp = EncryptTimestamp(_session.SessionKey, _session.SaltC, _session.SaltS, _session.Timestamp, 2)
            };
            return GetBytes(message.ToJson());
        }

        /// <summary>
        /// A server alert always ends the negotiation as a failure and logs the error code. A null
        /// message is reported as a bad message instead.
        /// </summary>
        private Tuple<Status, Byte[]> HandleServerAlert(ServerAlert message)
        {
            Logger<NegotiateClient>.D("<- ServerAlert");

            if (message == null)
                return BuildFailure("Bad message as ServerAlert ignored");

            return BuildFailure($"Negotiation session {GetSessionId()} terminated with error {message.Error}");
        }

        /// <summary>
        /// Returns the account type the client claimed in ClientHello, which the ClientHello
        /// builders store.
        /// </summary>
        internal override AccountType GetPeerAccountType()
        {
            return _session.PeerAccountType;
        }

        /// <summary>
        /// Null until a cached key is accepted or a key exchange completes.
        /// </summary>
        internal override Byte[] GetSessionKey()
        {
            return _session.SessionKey;
        }

        /// <summary>
        /// Message bodies are JSON, deserialized per opcode. A null result from deserialization is
        /// handled inside each handler.
        /// </summary>
        protected override Tuple<Status, Byte[]> HandlePeerMessage(OpCode opcode, Byte[] message)
        {
            switch (opcode)
            {
                case OpCode.ServerVersion:
                    return HandleServerVersion();
                case OpCode.ServerHelloV0200:
                    return HandleServerHello(JSON.FromJson<ServerHello>(message));
                case OpCode.ServerKeyExchangeV0200:
                    return HandleServerKeyExchange(JSON.FromJson<ServerKeyExchange>(message));
                case OpCode.ServerAlert:
                    return HandleServerAlert(JSON.FromJson<ServerAlert>(message));
                // For any unrecognized opcode the method logs the body length and returns null
                // instead of a status tuple.
                default:
                    Logger<NegotiateClient>.E($"Unhandled message on session {GetSessionId()}, len={message?.Length}");
                    break;
            }
            return null;
        }

        /// <summary>
        /// Releases the ECDH instance if a key exchange created one. A resumed session never
        /// creates one.
        /// </summary>
        public override void Dispose()
        {
            _session?.Ecdh?.Dispose();
        }
    }
}
