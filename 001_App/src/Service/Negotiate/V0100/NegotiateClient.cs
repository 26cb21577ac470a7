/*
 * Runs the client side of a version 0100 key negotiation as a message-driven state machine: each
 * server message (version, hello, key exchange, alert) is handled and answered with the next
 * client message plus a status. The _session object carries state between steps. ClientHello
 * stores the client salt, ServerHello adds the peer key id and server salt, ClientKeyExchange
 * creates the ECDH key pair, and ServerKeyExchange verifies the server's signed agreement key and
 * derives the session key. Steps must arrive in that order, because each handler rejects the
 * message when earlier salts are missing. Logged-in and offline (cached account) paths differ only
 * in how identities and trust-ring keys are checked.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using App.Negotiate.Common;
using App.Pipe.Protocol;
using App.Service.Negotiate.Common;
using App.Service.Negotiate.Protocol;
using App.Service.Negotiate.V0100.Protocol;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;
using Length = App.Negotiate.Protocol.Common.Length;

namespace App.Service.Negotiate.V0100
{
    internal class NegotiateClient : App.Service.Negotiate.Negotiator
    {
        /// <summary>
        /// Passed to the base constructor as this negotiator's protocol version.
        /// </summary>
        private static readonly short s_version = 256;

        /// <summary>
        /// Per-session state shared by every handler; replies depend on values stored by earlier
        /// steps.
        /// </summary>
        private readonly CacheInfo _session;

        /// <summary>
        /// Constructing a client also queues the background login check in
        /// Negotiator.CheckNorrotorSessionId for this session id.
        /// </summary>
        private NegotiateClient(string sessionId) : base(sessionId, s_version) {
            _session = new CacheInfo();
            Negotiator.CheckNorrotorSessionId(GetSessionId());
        }

        /// <summary>
        /// Returns null, and stores nothing, when no own trust-ring key info exists. Otherwise it
        /// stores the account type and base64 client salt in _session for later steps.
        /// </summary>
        private byte[] BuildClientHelloAccount(AccountType type) {
            TrustRingKeyInfo myKeyInfo = ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo();
            if (myKeyInfo == null) {
                Logger<NegotiateClient>.E($"ClientHello not built: my key info is null", nameof(BuildClientHelloAccount));
                return null;
            }

            // A fresh random salt per hello makes the hashed Id differ on every negotiation.
            byte[] salt = RndUtil.GenRandom(Length.SaltLen);
            long latestVersion = ITrustRingKeyInfoDao.GetProvider().GetLatestPkVersion();
            _session.PeerAccountType = type;
            _session.SaltC = salt.ToBase64();
            ClientHello clientHello = new ClientHello
            {
                Type = type,
                Id = AccountUtil.EncodeIdHash(salt, ""),
                KeyId = myKeyInfo.KeyId,
                KeyListVersion = latestVersion,
                Region = AccountUtil.Origin,
                Salt = _session.SaltC
            };
            Logger<NegotiateClient>.D($"ClientHello built: keyId={clientHello.KeyId}, keyListVer={clientHello.KeyListVersion}");
            return GetBytes(JSON.ToJson(clientHello));
        }

        /// <summary>
        /// Offline variant: identity, key id and region come from the cached account, and the key
        /// list version is sent as 0.
        /// </summary>
        private byte[] BuildClientHelloAccountFromCache(AccountType type) {
            AccountCache cache = IAccountCacheDao.GetProvider().Load();
            if (cache == null) {
                Logger<NegotiateClient>.E($"ClientHello not built: my key info is null in cache", nameof(BuildClientHelloAccountFromCache));
                return null;
            }

            byte[] salt = RndUtil.GenRandom(Length.SaltLen);
            int version = 0;
            _session.PeerAccountType = type;
            _session.SaltC = salt.ToBase64();
            ClientHello clientHello = new ClientHello
            {
                Type = type,
                Id = AccountUtil.EncodeIdHash(salt, cache.SsoId),
                KeyId = cache.KeyId,
                KeyListVersion = version,
                Region = cache.Region,
                Salt = _session.SaltC
            };
            Logger<NegotiateClient>.D($"ClientHello built from cache: keyId={clientHello.KeyId}, keyListVer={clientHello.KeyListVersion}");
            return GetBytes(JSON.ToJson(clientHello));
        }

        /// <summary>
        /// Chooses the online or cached hello by login state. A null hello becomes a failure
        /// instead of a reply.
        /// </summary>
        private Tuple<App.Service.Negotiate.Common.Status, byte[]> HandleServerVersion() {
            Logger<NegotiateClient>.D("<- ServerVersion");
            if (AccountUtil.IsLoggedIn()) {
                Logger<NegotiateClient>.D("-> ClientHello");
                return BuildClientHelloAccount(AccountType.SameAccount).Take(out var hello) is null ? BuildFailure() : Tuple.Create(App.Service.Negotiate.Common.Status.Continuing, hello);
            }
            Logger<NegotiateClient>.D("-> ClientHello (offline)");
            return BuildClientHelloAccountFromCache(AccountType.SameAccount).Take(out var cachedHello) is null ? BuildFailure() : Tuple.Create(App.Service.Negotiate.Common.Status.Continuing, cachedHello);
        }

        /// <summary>
        /// Fields are checked before any state change, so a rejected ServerHello leaves _session
        /// untouched. An empty SaltC means no ClientHello was built in this session, so the message
        /// is out of order.
        /// </summary>
        private Tuple<App.Service.Negotiate.Common.Status, byte[]> HandleServerHello(ServerHello message) {
            Logger<NegotiateClient>.D("<- ServerHello");
            if (message == null)
                return BuildFailure("Bad message as ServerHello ignored", null);

            if (string.IsNullOrEmpty(message.KeyId))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.KeyId is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));

            if (string.IsNullOrEmpty(message.Id))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.Id is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));

            if (string.IsNullOrEmpty(message.Salt))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerHello.Salt is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));

            if (string.IsNullOrEmpty(_session.SaltC))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (invalid session state for ServerHello)", BuildClientAlert(ErrorCode.NegotiationFailure));

            // Offline, only a same-account server whose Id equals the hash of its own salt with
            // the cached SsoId is accepted. Anything else is answered with AccountNotLoggedIn.
            if (!AccountUtil.IsLoggedIn()) {
                AccountCache cache;
                if (message.Type == AccountType.SameAccount && (cache = IAccountCacheDao.GetProvider().Load()) != null && message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), cache.SsoId))) {
                    _session.PeerKeyId = message.KeyId;
                    _session.SaltS = message.Salt;
                    Logger<NegotiateClient>.D("-> ClientKeyExchange (offline)");
                    return Tuple.Create(App.Service.Negotiate.Common.Status.Continuing, BuildClientKeyExchange());
                }
                return BuildFailure($"-> ClientAlert: {ErrorCode.AccountNotLoggedIn}", BuildClientAlert(ErrorCode.AccountNotLoggedIn));
            }

            if (message.Type == AccountType.SameAccount) {
                Logger<NegotiateClient>.D($"Server auth PK: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");
                // The server's Id must hash from its salt exactly as our own logged-in Id does,
                // which shows both sides use the same account.
                if (!message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), "")))
                    return BuildFailure($"-> ClientAlert: {ErrorCode.AccountTypeMismatch} (different account hash)", BuildClientAlert(ErrorCode.AccountTypeMismatch));

                _session.PeerKeyId = message.KeyId;
                _session.SaltS = message.Salt;
                byte[] data = BuildClientKeyExchange();
                // A missing own key info yields failure without an alert to the server.
                if (data == null)
                    return BuildFailure(null, null);

                Logger<NegotiateClient>.D("-> ClientKeyExchange");
                return Tuple.Create(App.Service.Negotiate.Common.Status.Continuing, data);
            }
            return BuildFailure($"-> ClientAlert: {ErrorCode.AccountTypeMismatch}", BuildClientAlert(ErrorCode.AccountTypeMismatch));
        }

        /// <summary>
        /// Creates a new secp256r1 ECDH pair on each call and keeps it in _session for key
        /// derivation. Returns null if own key info is missing.
        /// </summary>
        private byte[] BuildClientKeyExchange() {
            TrustRingKeyInfo myKeyInfo = ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo();
            if (myKeyInfo == null) {
                Logger<NegotiateClient>.E($"ClientKeyExchange not built: my key info is null", nameof(BuildClientKeyExchange));
                return null;
            }

            _session.Ecdh = IEcdh.Create("secp256r1");
            string publicKey = _session.Ecdh.EncodeDsfPublicKey().ToBase64();
            // The signature covers the base64 public key followed by SaltC then SaltS, tying it to
            // this session's salts. The server's key is checked in the reverse salt order.
            byte[] publicKeySignature = IEcdsa.MySigner.Sign(HashAlgorithmName.SHA256, GetBytes(publicKey), GetBytes(_session.SaltC), GetBytes(_session.SaltS));
            ClientKeyExchange clientKeyExchange = new ClientKeyExchange
            {
                AgreementPublicKey = publicKey,
                AgreementPublicKeySignature = publicKeySignature.ToBase64(),
                TrustRingPublicKey = myKeyInfo.PublicKey,
                TrustRingPublicKeyVersion = myKeyInfo.PublicKeyVersion,
                TrustRingPublicKeySignature = myKeyInfo.PublicKeySignature
            };
            return GetBytes(JSON.ToJson(clientKeyExchange));
        }

        /// <summary>
        /// Returns false when no usable peer trust-ring key can be resolved. Otherwise it checks
        /// the server's signature over its agreement key with salts ordered SaltS, SaltC.
        /// </summary>
        private bool VerifyAgreementPublicKey(string agreementPublicKey, string agreementPublicKeySignature, string trustRingPublicKey, long trustRingPublicKeyVersion, string trustRingPublicKeySignature) {
            string peerTrustRingPk = Negotiator.GetPeerTrustRingPk(_session.PeerKeyId, trustRingPublicKey, trustRingPublicKeyVersion, trustRingPublicKeySignature);
            if (string.IsNullOrEmpty(peerTrustRingPk)) {
                Logger<NegotiateClient>.E($"No way to verify server agreement public key", nameof(VerifyAgreementPublicKey));
                return false;
            }
            using (IEcdsa ecdsa = IEcdsa.Import("secp256r1", peerTrustRingPk.FromBase64()))
                return ecdsa.Verify(HashAlgorithmName.SHA256, agreementPublicKeySignature.FromBase64(), GetBytes(agreementPublicKey), GetBytes(_session.SaltS), GetBytes(_session.SaltC));
        }

        private Tuple<App.Service.Negotiate.Common.Status, byte[]> HandleServerKeyExchange(ServerKeyExchange message) {
            Logger<NegotiateClient>.D("<- ServerKeyExchange");
            if (message == null)
                return BuildFailure("Bad message as ServerKeyExchange ignored", null);

            if (string.IsNullOrEmpty(message.AgreementPublicKey))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange.PublicKey is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));

            if (string.IsNullOrEmpty(message.AgreementPublicKeySignature))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange.Signature is empty)", BuildClientAlert(ErrorCode.NegotiationFailure));

            // Both salts must be present, meaning ClientHello and ServerHello were already
            // processed.
            if (string.IsNullOrEmpty(_session.SaltC) || string.IsNullOrEmpty(_session.SaltS))
                return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (invalid session state for ServerKeyExchange)", BuildClientAlert(ErrorCode.NegotiationFailure));

            // Offline, a missing cache, a failed verification or an unbuildable finished message
            // all end in the same AccountNotLoggedIn alert. The trust ring is not updated.
            if (!AccountUtil.IsLoggedIn()) {
                if (IAccountCacheDao.GetProvider().Load() != null && VerifyAgreementPublicKey(message.AgreementPublicKey, message.AgreementPublicKeySignature, message.TrustRingPublicKey, message.TrustRingPublicKeyVersion, message.TrustRingPublicKeySignature)) {
                    _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                    // Key derivation combines our ECDH key with the server's key, the client salt
                    // bytes followed by the server salt bytes, and the UTF-8 text of SaltS +
                    // SaltC. The length is AesKeyBitLen / 8 bytes, so a 256-bit setting gives 32
                    // bytes.
                    _session.SessionKey = _session.Ecdh.DeriveKeyWithDsfPublicKey(message.AgreementPublicKey.FromBase64(), ArrayUtil.Combine(GetBytes(_session.SaltC), GetBytes(_session.SaltS)), Encoding.UTF8.GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8);
                    byte[] offlineData = BuildClientHandshakeFinished();
                    if (offlineData != null) {
                        Logger<NegotiateClient>.D("-> ClientHandshakeFinished (offline): agreed on session key");
                        return Tuple.Create(App.Service.Negotiate.Common.Status.Succeed, offlineData);
                    }
                }
                return BuildFailure($"-> ClientAlert: {ErrorCode.AccountNotLoggedIn}", BuildClientAlert(ErrorCode.AccountNotLoggedIn));
            }

            if (VerifyAgreementPublicKey(message.AgreementPublicKey, message.AgreementPublicKeySignature, message.TrustRingPublicKey, message.TrustRingPublicKeyVersion, message.TrustRingPublicKeySignature)) {
                _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                _session.SessionKey = _session.Ecdh.DeriveKeyWithDsfPublicKey(message.AgreementPublicKey.FromBase64(), ArrayUtil.Combine(GetBytes(_session.SaltC), GetBytes(_session.SaltS)), Encoding.UTF8.GetBytes(_session.SaltS + _session.SaltC), Length.AesKeyBitLen / 8);
                // Once the server is authenticated, its key id and version are queued for a
                // background trust-ring update.
                Negotiator.UpdateTrustRingForKeyId(_session.PeerKeyId, _session.PeerKeyVer);
                byte[] data = BuildClientHandshakeFinished();
                if (data == null)
                    return BuildFailure(null, null);

                Logger<NegotiateClient>.D("-> ClientHandshakeFinished: agreed on session key");
                return Tuple.Create(App.Service.Negotiate.Common.Status.Succeed, data);
            }

            return BuildFailure($"-> ClientAlert: {ErrorCode.NegotiationFailure} (ServerKeyExchange not authenticated, keyId={_session.PeerKeyId})", BuildClientAlert(ErrorCode.NegotiationFailure));
        }

        /// <summary>
        /// Needs the derived session key and returns null without it. The payload is SaltC + SaltS
        /// encrypted with AES-GCM under that key, which can only be produced with the same session
        /// key.
        /// </summary>
        private byte[] BuildClientHandshakeFinished() {
            if (_session.SessionKey == null) {
                Logger<NegotiateClient>.E($"ClientHandshakeFinished not built: session key is not present", nameof(BuildClientHandshakeFinished));
                return null;
            }
            ClientHandshakeFinished handshakeFinished = new ClientHandshakeFinished
            {
                Data = Convert.ToBase64String(AesUtil.EncryptGcm(_session.SessionKey, Encoding.UTF8.GetBytes(_session.SaltC + _session.SaltS), null))
            };
            return GetBytes(JSON.ToJson(handshakeFinished));
        }

        /// <summary>
        /// Every ServerAlert ends the negotiation with no reply payload. A parse failure is only
        /// logged differently.
        /// </summary>
        private Tuple<App.Service.Negotiate.Common.Status, byte[]> HandleServerAlert(ServerAlert message) {
            Logger<NegotiateClient>.D("<- ServerAlert");
            return message == null
                ? BuildFailure("Bad message as ServerAlert ignored", null)
                : BuildFailure($"Negotiation session {GetSessionId()} terminated with error {message.Error}", null);
        }

        internal override AccountType GetPeerAccountType() {
            return _session.PeerAccountType;
        }

        /// <summary>
        /// Null until a ServerKeyExchange has been verified and the key derived.
        /// </summary>
        internal override byte[] GetSessionKey() {
            return _session.SessionKey;
        }

        /// <summary>
        /// Dispatches on opcode and parses the JSON payload for each handler. ServerVersion ignores
        /// its payload, and unknown opcodes return null rather than a status tuple.
        /// </summary>
        protected override Tuple<App.Service.Negotiate.Common.Status, byte[]> HandlePeerMessage(OpCode opcode, byte[] message) {
            switch (opcode) {
                case OpCode.ServerVersion:
                    return HandleServerVersion();
                case OpCode.ServerHello:
                    return HandleServerHello(JSON.FromJson<ServerHello>(message));
                case OpCode.ServerKeyExchange:
                    return HandleServerKeyExchange(JSON.FromJson<ServerKeyExchange>(message));
                case OpCode.ServerAlert:
                    return HandleServerAlert(JSON.FromJson<ServerAlert>(message));
                default:
                    Logger<NegotiateClient>.E($"Unhandled message on session {GetSessionId()}, len={message?.Length}", nameof(HandlePeerMessage));
                    return null;
            }
        }

        /// <summary>
        /// Releases the ECDH key pair if a key exchange created one.
        /// </summary>
        public override void Dispose() {
            _session?.Ecdh?.Dispose();
        }
    }
}
