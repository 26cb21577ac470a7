/*
 * Runs the server side of a version 0x0200 negotiation. HandlePeerMessage decodes each client
 * message by its opcode and passes it to a handler, which checks the message against the
 * per-session CacheInfo and returns a status with the reply bytes. A session goes through
 * ClientVersion, then ClientHello (answered with ServerHello), then optionally ClientKeyExchange
 * (answered with ServerKeyExchange after an ECDH agreement), then ClientHandshakeFinished, which
 * confirms the key and stores a derived copy in the session cache. Salts, the peer key id, the
 * timestamp and the session key build up in _session, and each handler refuses to run until
 * earlier steps have filled the fields it needs. When no account is logged in, the account cache
 * stands in for the signed-in account.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using App.Negotiate.Common;
using App.Pipe.Protocol;
using App.Service.Negotiate.Common;
using App.Service.Negotiate.Protocol;
using App.Service.Negotiate.V0200.Protocol;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;

namespace App.Service.Negotiate.V0200
{
    internal class NegotiateServer : App.Service.Negotiate.Negotiator
    {
        /// <summary>
        /// Only the ECDH object needs releasing. It exists only once BuildServerKeyExchange has
        /// run, which is why the access is null-conditional.
        /// </summary>
        public override void Dispose()
        {
            _session?.Ecdh?.Dispose();
        }

        /// <summary>
        /// Per-negotiation state shared by every handler: both salts, the peer key id and version,
        /// the client timestamp, the ECDH instance and the agreed session key. Handlers enforce
        /// message order by checking which of these fields are already set.
        /// </summary>
        private readonly CacheInfo _session;

        private NegotiateServer(string sessionId) : base(sessionId, s_version)
        {
            _session = new CacheInfo();
            // The session id check is delegated to the V0100 rules and runs during construction,
            // before any message is handled.
            Negotiator.CheckNorrotorSessionId(GetSessionId());
        }

        /// <summary>
        /// Builds the logged-in ServerHello, or returns null when our own trust ring key info is
        /// missing; the caller turns null into a failure. It draws a fresh server salt and looks up
        /// a session key cached earlier under the client's key id. If that key is found, the
        /// timestamp encrypted with it (one-hour offset) lets the client confirm at once. Otherwise
        /// EncTimeStamp is empty and SessionKey stays unset until a key exchange.
        /// </summary>
        private byte[] BuildServerHelloAccount()
        {
            if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out var myRingKeyInfo) is null)
            {
                Logger<NegotiateServer>.E("ServerHello not built: my key info is null", nameof(BuildServerHelloAccount));
                return null;
            }

            var salt = RndUtil.GenRandom(App.Negotiate.Protocol.Common.Length.SaltLen);
            var pkVersion = ITrustRingKeyInfoDao.GetProvider().GetLatestPkVersion();
            // PeerKeyId was stored by HandleClientHello just before this call, so the alias
            // matches the one HandleClientHandshakeFinished saves under for this key id.
            var key = ISessionCacheDao.GetProvider().LoadKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId));

            _session.PeerAccountType = AccountType.SameAccount;
            // SaltS must be stored before the hello is built. EncryptTimestamp derives its nonce
            // from SaltC + SaltS, and the later key exchange signs with both salts and derives
            // keys from them.
            _session.SaltS = salt.ToBase64();

            var hello = new ServerHello
            {
                Type = AccountType.SameAccount,
                Id = AccountUtil.EncodeIdHash(salt, ""),
                KeyId = myRingKeyInfo.KeyId,
                KeyListVersion = pkVersion,
                Salt = _session.SaltS,
                EncTimeStamp = Negotiator.EncryptTimestamp(key, _session.SaltC, _session.SaltS, _session.Timestamp, 1)
            };

            if (!string.IsNullOrEmpty(hello.EncTimeStamp))
            {
                // If ciphertext is built successfully, it indicates that we have an available session key for client. And
                // server will wait for client confirmation.
                _session.PeerKeyVer = 0; // Remote key version not known yet. Will be determined when receiving keyList.
                // Keeping the loaded key as SessionKey is what lets HandleClientHandshakeFinished
                // pass its state check without a key exchange.
                _session.SessionKey = key;
            }

            Logger<NegotiateServer>.D($"ServerHello built: keyId={hello.KeyId}, keyListVer={hello.KeyListVersion}");
            return GetBytes(hello.ToJson());
        }

        /// <summary>
        /// Offline counterpart of BuildServerHelloAccount, used when no account is logged in. The
        /// key id and SsoId come from the account cache, the id hash is salted over the cached
        /// SsoId, and the key list version is sent as 0 because the trust ring provider is not
        /// consulted.
        /// </summary>
        private byte[] BuildServerHelloAccountFromCache()
        {
            if (IAccountCacheDao.GetProvider().Load().Take(out var cache) is null)
            {
                Logger<NegotiateServer>.E("ServerHello not built: my key info is null in cache", nameof(BuildServerHelloAccountFromCache));
                return null;
            }

            var salt = RndUtil.GenRandom(App.Negotiate.Protocol.Common.Length.SaltLen);
            // Sent as KeyListVersion, and kept as PeerKeyVer when a cached session key is found.
            var pkVersion = 0;
            var key = ISessionCacheDao.GetProvider().LoadKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId));

            _session.PeerAccountType = AccountType.SameAccount;
            _session.SaltS = salt.ToBase64();

            var hello = new ServerHello
            {
                Type = AccountType.SameAccount,
                Id = AccountUtil.EncodeIdHash(salt, cache.SsoId),
                KeyId = cache.KeyId,
                KeyListVersion = pkVersion,
                Salt = _session.SaltS,
                EncTimeStamp = Negotiator.EncryptTimestamp(key, _session.SaltC, _session.SaltS, _session.Timestamp, 1)
            };

            if (!string.IsNullOrEmpty(hello.EncTimeStamp))
            {
                // If ciphertext is built successfully, it indicates that we have an available session key for client. And
                // server will wait for client confirmation.
                _session.PeerKeyVer = pkVersion; // Remote key version not known yet. Will be determined when receiving keyList.
                _session.SessionKey = key;
            }

            Logger<NegotiateServer>.D($"ClientHello built from cache: keyId={hello.KeyId}, keyListVer={hello.KeyListVersion}");
            return GetBytes(hello.ToJson());
        }

        /// <summary>
        /// Replies with this server's protocol version. It reads and changes no session state, so
        /// it is answered whenever it arrives.
        /// </summary>
        private Tuple<Common.Status, byte[]> HandleClientVersion()
        {
            Logger<NegotiateServer>.D($"<- ClientVersion");

            var version = new ServerVersion { Ver = GetProtocolVersion() };

            Logger<NegotiateServer>.D($"-> ServerVersion");
            return Tuple.Create(Common.Status.Continuing, GetBytes(version.ToJson()));
        }

        /// <summary>
        /// Checks that the required fields are present and that no earlier ClientHello has filled
        /// the session, then takes the offline or the logged-in path. Both paths require
        /// AccountType.SameAccount, a matching salted id hash and a matching region before the
        /// client's timestamp, key id and salt are stored and a ServerHello is built. A null
        /// message fails without an alert, while missing fields or a bad state send
        /// NegotiationFailure.
        /// </summary>
        private Tuple<Common.Status, byte[]> HandleClientHello(ClientHello message)
        {
            Logger<NegotiateServer>.D($"<- ClientHello");
            if (null == message)
            {
                return BuildFailure("Bad message as ClientHello ignored", null);
            }
            if (string.IsNullOrEmpty(message.KeyId))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.KeyId is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            if (string.IsNullOrEmpty(message.Id))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Id is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            if (string.IsNullOrEmpty(message.Salt))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Salt is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            if (string.IsNullOrEmpty(message.Region))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Region is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            // PeerKeyId and SaltC are set only by a successful ClientHello, so a second
            // ClientHello in the same session is refused.
            if (!string.IsNullOrEmpty(_session.PeerKeyId) || !string.IsNullOrEmpty(_session.SaltC))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientHello)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }

            // Offline path: the client's id must equal the cached SsoId hashed with the client's
            // salt, and its region must equal the cached region. Any mismatch, any other account
            // type or a missing cache entry ends in AccountNotLoggedIn.
            if (!AccountUtil.IsLoggedIn())
            {
                if (message.Type == AccountType.SameAccount)
                {
                    if (IAccountCacheDao.GetProvider().Load().Take(out var accountCache) is not null)
                    {
                        // The client's salt is decoded and reused for the hash, so the comparison
                        // holds only when both sides hashed the same SsoId with that salt.
                        if (message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), accountCache.SsoId))
                            && message.Region.Equals(accountCache.Region))
                        {
                            // These fields must be stored before BuildServerHelloAccountFromCache
                            // runs. It reads PeerKeyId for the cache lookup, and SaltC and
                            // Timestamp for the encrypted timestamp.
                            _session.Timestamp = message.TimeStamp;
                            _session.PeerKeyId = message.KeyId;
                            _session.SaltC = message.Salt;

                            Logger<NegotiateServer>.D($"-> ServerHello (offline)");
                            // A null hello from the builder becomes a failure result instead of a
                            // Continuing reply.
                            return BuildServerHelloAccountFromCache().Take(out var cachedHello) is null ? BuildFailure() : Tuple.Create(Common.Status.Continuing, cachedHello);
                        }
                    }
                }
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                    BuildServerAlert(ErrorCode.AccountNotLoggedIn));
            }

            if (message.Type == AccountType.SameAccount)
            {
                Logger<NegotiateServer>.D($"Client auth PK: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");
                // Logged-in path: the id hash is recomputed with the client's salt, and the region
                // must equal AccountUtil.Origin. A mismatch is answered with AccountTypeMismatch
                // rather than NegotiationFailure.
                if (!message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), ""))
                    || !message.Region.Equals(AccountUtil.Origin))
                {
                    return BuildFailure(
                        $"-> ServerAlert: {ErrorCode.AccountTypeMismatch} (different account hash or region)",
                        BuildServerAlert(ErrorCode.AccountTypeMismatch));
                }

                // Stored before BuildServerHelloAccount for the same reason as on the offline
                // path: the builder reads these fields for the key lookup and the encrypted
                // timestamp.
                _session.Timestamp = message.TimeStamp;
                _session.PeerKeyId = message.KeyId;
                _session.SaltC = message.Salt;

                if (BuildServerHelloAccount().Take(out var serverHelloAccount) is null)
                {
                    return BuildFailure(null, null);
                }
                Logger<NegotiateServer>.D($"-> ServerHello");
                return Tuple.Create(Common.Status.Continuing, serverHelloAccount);
            }

            {
                // While logged in, any account type other than SameAccount is rejected.
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.AccountTypeMismatch}",
                    BuildServerAlert(ErrorCode.AccountTypeMismatch));
            }
        }

        /// <summary>
        /// Creates a fresh P-256 ECDH key pair and signs its encoded public key, together with both
        /// salts, with our own signer. Our trust ring public key, its version and its signature are
        /// sent alongside. Returns null, before any ECDH object is created, when our key info is
        /// missing.
        /// </summary>
        private byte[] BuildServerKeyExchange()
        {
            if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out var myRingKeyInfo) is null)
            {
                Logger<NegotiateServer>.E("ServerKeyExchange not built: my key info is null", nameof(BuildServerKeyExchange));
                return null;
            }

            // The ECDH instance is kept in _session so that HandleClientKeyExchange can derive the
            // shared key from it after this returns, and so that Dispose can release it.
            _session.Ecdh = IEcdh.Create("secp256r1");
            var myDsfPk = _session.Ecdh.EncodeDsfPublicKey().ToBase64();
            // The server signs SaltS before SaltC, the mirror of the SaltC-then-SaltS order that
            // VerifyAgreementPublicKey expects in the client's signature.
            var srvSignature = IEcdsa.MySigner.Sign(HashAlgorithmName.SHA256,
                GetBytes(myDsfPk),
                GetBytes(_session.SaltS),
                GetBytes(_session.SaltC));

            var skexMsg = new ServerKeyExchange
            {
                AgreementPublicKey = myDsfPk,
                AgreementPublicKeySignature = srvSignature.ToBase64(),
                TrustRingPublicKey = myRingKeyInfo.PublicKey,
                TrustRingPublicKeyVersion = myRingKeyInfo.PublicKeyVersion,
                TrustRingPublicKeySignature = myRingKeyInfo.PublicKeySignature
            };
            return GetBytes(skexMsg.ToJson());
        }

        /// <summary>
        /// Resolves the client's trust ring public key for PeerKeyId through GetPeerTrustRingPk,
        /// passing the key, version and signature taken from the message; an empty result means
        /// failure. It then checks the agreement key string, exactly as sent, against a P-256 ECDSA
        /// SHA-256 signature over that key followed by SaltC and then SaltS.
        /// </summary>
        private bool VerifyAgreementPublicKey(string agreementPublicKey, string agreementPublicKeySignature, string trustRingPublicKey, long trustRingPublicKeyVersion, string trustRingPublicKeySignature)
        {
            var peerTrustRingPk = Negotiator.GetPeerTrustRingPk(_session.PeerKeyId, trustRingPublicKey, trustRingPublicKeyVersion, trustRingPublicKeySignature);
            if (string.IsNullOrEmpty(peerTrustRingPk))
            {
                Logger<NegotiateServer>.E("No way to verify client agreement public key", nameof(VerifyAgreementPublicKey));
                return false;
            }
            using var ecdsa = IEcdsa.Import("secp256r1", peerTrustRingPk.FromBase64());
            return ecdsa.Verify(HashAlgorithmName.SHA256,
                agreementPublicKeySignature.FromBase64(),
                GetBytes(agreementPublicKey),
                GetBytes(_session.SaltC),
                GetBytes(_session.SaltS));
        }

        /// <summary>
        /// Requires both salts, so it can only follow a successful ClientHello. The client's
        /// agreement key must be signed by its trust ring key. Only then is our ServerKeyExchange
        /// built and the session key derived from the ECDH secret, the two salt concatenations and
        /// a length of AesKeyBitLen / 8 bytes. The derived key replaces any cached key that
        /// ServerHello set.
        /// </summary>
        private Tuple<Common.Status, byte[]> HandleClientKeyExchange(ClientKeyExchange message)
        {
            Logger<NegotiateServer>.D($"<- ClientKeyExchange");
            if (message is null)
            {
                return BuildFailure("Bad message as ClientKeyExchange ignored", null);
            }
            if (string.IsNullOrEmpty(message.AgreementPublicKey))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange.PublicKey is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            if (string.IsNullOrEmpty(message.AgreementPublicKeySignature))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange.Signature is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            if (string.IsNullOrEmpty(_session.SaltC) || string.IsNullOrEmpty(_session.SaltS))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientKeyExchange)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }

            // The offline path also needs an account cache entry. If any of the three checks
            // fails, SessionKey is cleared, so a key loaded at ServerHello can no longer be
            // confirmed, and the reply is AccountNotLoggedIn.
            if (!AccountUtil.IsLoggedIn())
            {
                if (IAccountCacheDao.GetProvider().Load() is not null
                    && VerifyAgreementPublicKey(message.AgreementPublicKey,
                                              message.AgreementPublicKeySignature,
                                              message.TrustRingPublicKey,
                                              message.TrustRingPublicKeyVersion,
                                              message.TrustRingPublicKeySignature)
                    && BuildServerKeyExchange().Take(out var serverKeyExchange) is not null)
                {
                    // send our keyExchange message and calculate session key
                    _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                    // This needs _session.Ecdh, which BuildServerKeyExchange creates inside the
                    // condition above. The && checks therefore have to stay in this order, since
                    // verification runs first and the build runs only after it succeeds.
                    _session.SessionKey = _session.Ecdh.DeriveKeyWithDsfPublicKey(
                        message.AgreementPublicKey.FromBase64(),
                        GetBytes(_session.SaltC + _session.SaltS),
                        GetBytes(_session.SaltS + _session.SaltC),
                        App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8);

                    Logger<NegotiateServer>.D($"-> ServerKeyExchange (offline): agreed on session key");
                    return Tuple.Create(Common.Status.Continuing, serverKeyExchange);
                }
                else
                {
                    _session.SessionKey = null;
                    return BuildFailure(
                        $"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                        BuildServerAlert(ErrorCode.AccountNotLoggedIn));
                }
            }

            if (VerifyAgreementPublicKey(message.AgreementPublicKey,
                                         message.AgreementPublicKeySignature,
                                         message.TrustRingPublicKey,
                                         message.TrustRingPublicKeyVersion,
                                         message.TrustRingPublicKeySignature))
            {
                // if ClientKeyExchange message is properly signed by trusted client, calculate session key and send
                // back with our own key exchange message

                if (BuildServerKeyExchange().Take(out var serverKeyExchange) is null)
                {
                    // Our own key info is missing, so the exchange fails without an alert and no
                    // key is derived.
                    return BuildFailure(null, null);
                }

                // Recorded so that HandleClientHandshakeFinished can update the trust ring to the
                // version the client presented.
                _session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                // The arguments are SaltC+SaltS, then SaltS+SaltC. The copy saved in
                // HandleClientHandshakeFinished reuses the same pair through HkdfUtil.Hkdf.
                _session.SessionKey = _session.Ecdh.DeriveKeyWithDsfPublicKey(
                    message.AgreementPublicKey.FromBase64(),
                    GetBytes(_session.SaltC + _session.SaltS),
                    GetBytes(_session.SaltS + _session.SaltC),
                    App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8);

                Logger<NegotiateServer>.D($"-> ServerKeyExchange: agreed on session key");
                return Tuple.Create(Common.Status.Continuing, serverKeyExchange);
            }
            {
                // Clearing SessionKey makes any later ClientHandshakeFinished fail its state
                // check.
                _session.SessionKey = null;
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange not authenticated, keyId={_session.PeerKeyId})",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
        }

        /// <summary>
        /// The client's confirmation is a timestamp encrypted the same way as ServerHello's but
        /// with the hour offset the caller passes, 2 here, so a ServerHello ciphertext decrypts to
        /// the wrong value and does not verify.
        /// </summary>
        private static bool VerifyClientConfirmation(byte[] key, byte[] cipherText, string saltC, string saltS, long sessionTimestamp, int hourOffset)
        {
            return Negotiator.VerifyTimestamp(cipherText, key, saltC, saltS, sessionTimestamp, hourOffset);
        }

        /// <summary>
        /// Final step: the client proves it holds SessionKey by encrypting the stored ClientHello
        /// timestamp plus two hours. On success, an HKDF-derived copy of the key is saved under the
        /// peer alias for a later ServerHello to load. When logged in, the trust ring entry for
        /// PeerKeyId is also updated to PeerKeyVer, and the result is Succeed with an empty
        /// payload. On failure, the cached key under that alias is deleted.
        /// </summary>
        private Tuple<Common.Status, byte[]> HandleClientHandshakeFinished(ClientHandshakeFinished message)
        {
            Logger<NegotiateServer>.D($"<- ClientHandshakeFinished");
            if (null == message)
            {
                return BuildFailure("Bad message as ClientHandshakeFinished ignored", null);
            }
            if (string.IsNullOrEmpty(message.EncTimeStamp))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHandshakeFinished.Data is empty)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            // SessionKey is set either by a cached key at ServerHello or by a key exchange, so
            // this rejects a finish that arrives before either.
            if (_session.SessionKey is null || string.IsNullOrEmpty(_session.SaltC) || string.IsNullOrEmpty(_session.SaltS))
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientHandshakeFinished)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }

            if (!AccountUtil.IsLoggedIn())
            {
                // On the offline path the key is confirmed and saved, but the trust ring is not
                // updated.
                if (IAccountCacheDao.GetProvider().Load() is not null
                    && VerifyClientConfirmation(_session.SessionKey, message.EncTimeStamp.FromBase64(), _session.SaltC, _session.SaltS, _session.Timestamp, 2))
                {
                    // Use a copy for further transportation
                    ISessionCacheDao.GetProvider().SaveKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId), HkdfUtil.Hkdf(_session.SessionKey, GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8));

                    Logger<NegotiateServer>.D($"Session key confirmed (offline)");
                    return Tuple.Create(Common.Status.Succeed, Array.Empty<byte>());
                }
                // Removes the cached key under this peer's alias after a failed offline
                // confirmation.
                ISessionCacheDao.GetProvider().DelKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId));
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                    BuildServerAlert(ErrorCode.AccountNotLoggedIn));
            }
            if (!VerifyClientConfirmation(_session.SessionKey, message.EncTimeStamp.FromBase64(), _session.SaltC, _session.SaltS, _session.Timestamp, 2))
            {
                // Removes the cached key under this peer's alias after a failed confirmation.
                ISessionCacheDao.GetProvider().DelKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId));
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (session key confirmation failed)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
            else // client agreed with the same key as ours
            {
                // Use a copy for further transportation
                ISessionCacheDao.GetProvider().SaveKey(Negotiator.DeriveSessionKeyAlias(_session.PeerKeyId), HkdfUtil.Hkdf(_session.SessionKey, GetBytes(_session.SaltC + _session.SaltS), GetBytes(_session.SaltS + _session.SaltC), App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8));
                // PeerKeyVer is 0 when the key came from the cache at ServerHello, and the
                // client's TrustRingPublicKeyVersion after a key exchange.
                Negotiator.UpdateTrustRingForKeyId(_session.PeerKeyId, _session.PeerKeyVer);

                Logger<NegotiateServer>.D($"Session key confirmed");
                return Tuple.Create(Common.Status.Succeed, Array.Empty<byte>());
            }
        }

        /// <summary>
        /// A client alert ends the negotiation as a failure with no reply; the client's error only
        /// goes into the failure text.
        /// </summary>
        private Tuple<Common.Status, byte[]> HandleClientAlert(ClientAlert message)
        {
            Logger<NegotiateServer>.D($"<- ClientAlert");
            if (null == message)
            {
                return BuildFailure("Bad message as ClientAlert ignored", null);
            }
            return BuildFailure($"Negotiation session {GetSessionId()} terminated with error {message.Error}", null);
        }

        internal override AccountType GetPeerAccountType()
        {
            return _session.PeerAccountType;
        }

        /// <summary>
        /// Returns the agreed key itself, not the HKDF-derived copy saved to the session cache. It
        /// is null until ServerHello finds a cached key or a key exchange succeeds, and it is
        /// cleared again when key exchange verification fails.
        /// </summary>
        internal override byte[] GetSessionKey()
        {
            return _session.SessionKey;
        }

        /// <summary>
        /// Decodes the body as the JSON type that matches the opcode. Each handler treats a null
        /// decoded message as a bad message and fails without an alert. Unknown opcodes are logged
        /// and return null instead of a status tuple.
        /// </summary>
        protected override Tuple<Common.Status, byte[]> HandlePeerMessage(OpCode opcode, byte[] message)
        {
            switch (opcode)
            {
            case OpCode.ClientVersion:
                return HandleClientVersion();

            case OpCode.ClientHelloV0200:
                return HandleClientHello(JSON.FromJson<ClientHello>(message));

            case OpCode.ClientKeyExchangeV0200:
                return HandleClientKeyExchange(JSON.FromJson<ClientKeyExchange>(message));

            case OpCode.ClientHandshakeFinishedV0200:
                return HandleClientHandshakeFinished(JSON.FromJson<ClientHandshakeFinished>(message));

            case OpCode.ClientAlert:
                return HandleClientAlert(JSON.FromJson<ClientAlert>(message));

            default:
                Logger<NegotiateServer>.E(
                    $"Unhandled message on session {GetSessionId()}, len={message?.Length}", nameof(HandlePeerMessage));
                return null;
            }
        }

        /// <summary>
        /// Protocol version handed to the base constructor for this negotiator.
        /// </summary>
        private static readonly short s_version = 0x0200;
    }
}
