/*
 * Runs the server side of a key negotiation carried in JSON messages. HandlePeerMessage parses
 * each incoming message by opcode and passes it to a handler, which checks fields and session
 * state, updates the shared CacheInfo in _session and returns a status with the reply bytes. The
 * state checks require ClientHello before ClientKeyExchange, and ClientKeyExchange before
 * ClientHandshakeFinished. Every step after ClientHello has two branches: a logged-in one backed
 * by the trust ring key store, and an offline one that accepts only peers matching the cached
 * account.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using App.Negotiate.Common;
using App.Negotiate.Protocol;
using App.Pipe.Protocol;
using App.Service.Negotiate;
using App.Service.Negotiate.Common;
using App.Service.Negotiate.Protocol;
using App.Service.Negotiate.V0100.Protocol;
using App.Storage.Dao;
using App.Storage.Entity;
using App.Utils;
using static App.Service.Negotiate.V0100.Negotiator;

namespace App.Service.Negotiate.V0100;

internal class NegotiateServer : App.Service.Negotiate.Negotiator
{
    /// <summary>
    /// Passed to the base constructor together with the session id.
    /// </summary>
    private static readonly short s_version = 256;

    /// <summary>
    /// Per-negotiation state that all handlers share: salts, peer key id and version, account type,
    /// the ECDH object and the session key. Each handler relies on what earlier steps stored here.
    /// </summary>
    private readonly CacheInfo _session;

    private NegotiateServer(string sessionId) :
        base(sessionId, s_version)
    {
        this._session = new CacheInfo();

        CheckNorrotorSessionId(this.GetSessionId());
    }

    /// <summary>
    /// Builds the logged-in ServerHello, or returns null when the trust ring store has no own key
    /// info. A fresh server salt is stored base64-encoded as SaltS, because later signing, key
    /// derivation and confirmation all use that string.
    /// </summary>
    private byte[]? BuildServerHelloAccount()
    {
        if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out var myKeyInfo) is null)
        {
            Logger<NegotiateServer>.E("ServerHello not built: my key info is null", nameof(BuildServerHelloAccount));
            return null;
        }

        var saltS = RndUtil.GenRandom(App.Negotiate.Protocol.Common.Length.SaltLen);
        var latestPkVersion = ITrustRingKeyInfoDao.GetProvider().GetLatestPkVersion();

        this._session.PeerAccountType = AccountType.SameAccount;
        this._session.SaltS = saltS.ToBase64();

        var message = new ServerHello
        {
            Type = AccountType.SameAccount,
            Id = AccountUtil.EncodeIdHash(saltS, ""),
            KeyId = myKeyInfo.KeyId,
            KeyListVersion = latestPkVersion,
            Salt = this._session.SaltS
        };
        Logger<NegotiateServer>.D($"ServerHello built: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");

        return GetBytes(message.ToJson());
    }

    /// <summary>
    /// Offline counterpart of BuildServerHelloAccount. The key id comes from the cached account,
    /// and the id hashes the fresh salt with the cached SsoId, mirroring the check
    /// HandleClientHello applies to the client's id offline. The key list version is sent as 0.
    /// </summary>
    private byte[]? BuildServerHelloAccountFromCache()
    {
        if (IAccountCacheDao.GetProvider().Load().Take(out var accountCache) is null)
        {
            Logger<NegotiateServer>.E("ServerHello not built: my key info is null in cache",
                nameof(BuildServerHelloAccountFromCache));
            return null;
        }

        var saltS = RndUtil.GenRandom(App.Negotiate.Protocol.Common.Length.SaltLen);
        int latestPkVersion = 0;

        this._session.PeerAccountType = AccountType.SameAccount;
        this._session.SaltS = saltS.ToBase64();

        var message = new ServerHello
        {
            Type = AccountType.SameAccount,
            Id = AccountUtil.EncodeIdHash(saltS, accountCache.SsoId),
            KeyId = accountCache.KeyId,
            KeyListVersion = latestPkVersion,
            Salt = this._session.SaltS
        };
        Logger<NegotiateServer>.D($"ClientHello built from cache: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");

        return GetBytes(message.ToJson());
    }

    /// <summary>
    /// Replies with this negotiator's protocol version. It checks and stores nothing, so its
    /// position in the exchange is not enforced here.
    /// </summary>
    private Tuple<Status, byte[]?> HandleClientVersion()
    {
        Logger<NegotiateServer>.D("<- ClientVersion");

        var message = new ServerVersion
        {
            Ver = this.GetProtocolVersion()
        };
        Logger<NegotiateServer>.D("-> ServerVersion");

        return new Tuple<Status, byte[]?>(Status.Continuing, GetBytes(message.ToJson()));
    }

    /// <summary>
    /// Validates the ClientHello, records the client's key id and salt, and answers with a
    /// ServerHello or a ServerAlert.
    /// </summary>
    private Tuple<Status, byte[]?> HandleClientHello(ClientHello? message)
    {
        Logger<NegotiateServer>.D("<- ClientHello");
        // A null message means the JSON did not parse into ClientHello, so the failure carries no
        // alert bytes for the peer.
        if(message is null)
        {
            return BuildFailure("Bad message as ClientHello ignored");
        }
        if (string.IsNullOrEmpty(message.KeyId))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.KeyId is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        if (string.IsNullOrEmpty(message.Id))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Id is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        if (string.IsNullOrEmpty(message.Salt))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Salt is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        if (string.IsNullOrEmpty(message.Region))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHello.Region is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        // Once a ClientHello has stored PeerKeyId or SaltC, any further ClientHello in this
        // session is refused. This also holds when building the earlier reply failed, because the
        // fields are set before the build.
        if (!string.IsNullOrEmpty(this._session.PeerKeyId) || !string.IsNullOrEmpty(this._session.SaltC))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientHello)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }

        // Offline, only a SameAccount peer is accepted, and only while an account cache can be
        // loaded. Any other case gets AccountNotLoggedIn.
        if (!AccountUtil.IsLoggedIn())
        {
            if (message.Type == AccountType.SameAccount &&
                IAccountCacheDao.GetProvider().Load().Take(out var accountCache) is not null)
            {
                // The client's id must equal the hash of its own salt with the cached SsoId, and
                // its region must equal the cached region. A mismatch falls through to the
                // AccountNotLoggedIn alert.
                if (message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), accountCache.SsoId)) &&
                    message.Region.Equals(accountCache.Region))
                {
                    this._session.PeerKeyId = message.KeyId;
                    this._session.SaltC = message.Salt;

                    Logger<NegotiateServer>.D("-> ServerHello (offline)");
                    return BuildServerHelloAccountFromCache().Take(out var cachedHello) is null ? BuildFailure() : new Tuple<Status, byte[]?>(Status.Continuing, cachedHello);
                }
            }
            return BuildFailure($"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                BuildServerAlert(ErrorCode.AccountNotLoggedIn));
        }
        else
        {
            if (message.Type == AccountType.SameAccount) // Also PK auth, not SA auth
            {
                Logger<NegotiateServer>.D($"Client auth PK: keyId={message.KeyId}, keyListVer={message.KeyListVersion}");
                // The client's id must equal the value EncodeIdHash gives for its salt in the same
                // way BuildServerHelloAccount hashes the server salt. Its region must also match
                // AccountUtil.Origin.
                if (!message.Id.Equals(AccountUtil.EncodeIdHash(message.Salt.FromBase64(), "")) ||
                    !message.Region.Equals(AccountUtil.Origin))
                {
                    return BuildFailure(
                        $"-> ServerAlert: {ErrorCode.AccountTypeMismatch} (different account hash or region)",
                        BuildServerAlert(ErrorCode.AccountTypeMismatch));
                }

                // ClientKeyExchange needs SaltC, and VerifyAgreementPublicKey looks up the signer
                // through PeerKeyId.
                this._session.PeerKeyId = message.KeyId;
                this._session.SaltC = message.Salt;

                if (BuildServerHelloAccount().Take(out var bytes) is null)
                {
                    return BuildFailure();
                }
                Logger<NegotiateServer>.D("-> ServerHello");
                return new Tuple<Status, byte[]?>(Status.Continuing, bytes);
            }
            else
            {
                // While logged in, any account type other than SameAccount is refused.
                return BuildFailure($"-> ServerAlert: {ErrorCode.AccountTypeMismatch}",
                    BuildServerAlert(ErrorCode.AccountTypeMismatch));
            }
        }
    }

    /// <summary>
    /// Creates a fresh ECDH key pair and signs its encoded public key with this device's signer
    /// over the key, SaltS and SaltC. The own trust ring public key, its version and its signature
    /// are added to the reply.
    /// </summary>
    private byte[]? BuildServerKeyExchange()
    {
        if (ITrustRingKeyInfoDao.GetProvider().GetMyKeyInfo().Take(out var myKeyInfo) is null)
        {
            Logger<NegotiateServer>.E("ServerKeyExchange not built: my key info is null",
                nameof(BuildServerKeyExchange));
            return null;
        }

        // Replaces the session's ECDH object. The session key in HandleClientKeyExchange is
        // derived from this object, so this method must run before that derivation.
        this._session.Ecdh = IEcdh.Create("secp256r1")!;

        var encodedPublicKey = this._session.Ecdh.EncodeDsfPublicKey().ToBase64();
        var signature = IEcdsa.MySigner.Sign(HashAlgorithmName.SHA256, GetBytes(encodedPublicKey),
            GetBytes(this._session.SaltS) /* The salt of server first */, GetBytes(this._session.SaltC));

        var message = new ServerKeyExchange
        {
            AgreementPublicKey = encodedPublicKey,
            AgreementPublicKeySignature = signature.ToBase64(),
            TrustRingPublicKey = myKeyInfo.PublicKey,
            TrustRingPublicKeyVersion = myKeyInfo.PublicKeyVersion,
            TrustRingPublicKeySignature = myKeyInfo.PublicKeySignature
        };

        return GetBytes(message.ToJson());
    }

    /// <summary>
    /// Checks the client's signature on its agreement public key. The signer key comes from
    /// GetPeerTrustRingPk; a null or empty key ends the check with false.
    /// </summary>
    private bool VerifyAgreementPublicKey(string agreementPublicKey, string agreementPublicKeySignature,
        string trustRingPublicKey, long trustRingPublicKeyVersion, string trustRingPublicKeySignature)
    {
        var signerPublicKey = GetPeerTrustRingPk(this._session.PeerKeyId, trustRingPublicKey, trustRingPublicKeyVersion, trustRingPublicKeySignature); // Use provided pk by default
        if (string.IsNullOrEmpty(signerPublicKey))
        {
            Logger<NegotiateServer>.E("No way to verify client agreement public key",
                nameof(VerifyAgreementPublicKey));
            return false;
        }

        using var signer = IEcdsa.Import("secp256r1", signerPublicKey.FromBase64());
        // The salts are in the reverse order from BuildServerKeyExchange: the client signs with
        // its own salt first. Swapping them here would fail every check.
        return signer.Verify(HashAlgorithmName.SHA256, agreementPublicKeySignature.FromBase64(),
            GetBytes(agreementPublicKey),
            GetBytes(this._session.SaltC) /* The salt of client second */, GetBytes(this._session.SaltS));
    }

    /// <summary>
    /// Authenticates the client's agreement key, answers with the server's signed key and derives
    /// the shared session key.
    /// </summary>
    private Tuple<Status, byte[]?> HandleClientKeyExchange(ClientKeyExchange? message)
    {
        Logger<NegotiateServer>.D("<- ClientKeyExchange");
        if(message is null)
        {
            return BuildFailure("Bad message as ClientKeyExchange ignored");
        }
        if (string.IsNullOrEmpty(message.AgreementPublicKey))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange.PublicKey is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        if (string.IsNullOrEmpty(message.AgreementPublicKeySignature))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange.Signature is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        // Both salts exist only after a successful ClientHello, so an early ClientKeyExchange is
        // refused.
        if (string.IsNullOrEmpty(this._session.SaltC) || string.IsNullOrEmpty(this._session.SaltS))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientKeyExchange)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }

        if (!AccountUtil.IsLoggedIn())
        {
            // Offline, the account cache must still load, the signature must verify and the reply
            // must build. Any failure is reported as AccountNotLoggedIn.
            if (IAccountCacheDao.GetProvider().Load() != null &&
                VerifyAgreementPublicKey(message.AgreementPublicKey!, message.AgreementPublicKeySignature!,
                    message.TrustRingPublicKey!, message.TrustRingPublicKeyVersion, message.TrustRingPublicKeySignature!) &&
                BuildServerKeyExchange().Take(out var bytes) is not null)
            {
                this._session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                // Same derivation as the logged-in branch: the client's public key, the client
                // salt bytes followed by the server salt bytes, the UTF-8 of SaltS followed by
                // SaltC, and a length in bytes. For example, an AesKeyBitLen of 256 gives a
                // 32-byte key.
                this._session.SessionKey = this._session.Ecdh.DeriveKeyWithDsfPublicKey(
                    message.AgreementPublicKey!.FromBase64(),
                    ArrayUtil.Combine(GetBytes(this._session.SaltC),
                        GetBytes(this._session.SaltS)),
                    Encoding.UTF8.GetBytes(this._session.SaltS + this._session.SaltC),
                    App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8);

                Logger<NegotiateServer>.D("-> ServerKeyExchange (offline): agreed on session key");
                return new Tuple<Status, byte[]?>(Status.Continuing, bytes);
            }

            return BuildFailure($"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                BuildServerAlert(ErrorCode.AccountNotLoggedIn));
        }
        else
        {
            if (VerifyAgreementPublicKey(message.AgreementPublicKey!, message.AgreementPublicKeySignature!,
                    message.TrustRingPublicKey!, message.TrustRingPublicKeyVersion,
                    message.TrustRingPublicKeySignature!))
            {
                // The reply must be built first, because building it creates the Ecdh object that
                // the derivation below uses.
                if (BuildServerKeyExchange().Take(out var bytes) is null)
                {
                    return BuildFailure();
                }

                // Stored for UpdateTrustRingForKeyId once the handshake is confirmed.
                this._session.PeerKeyVer = message.TrustRingPublicKeyVersion;
                this._session.SessionKey = this._session.Ecdh.DeriveKeyWithDsfPublicKey(
                    message.AgreementPublicKey!.FromBase64(),
                    ArrayUtil.Combine(GetBytes(this._session.SaltC) /* The salt of client first */,
                        GetBytes(this._session.SaltS) /* The salt of server second */),
                    Encoding.UTF8.GetBytes(this._session.SaltS /* The salt of server first */ + this._session.SaltC /* The salt of client second */),
                    App.Negotiate.Protocol.Common.Length.AesKeyBitLen / 8);

                Logger<NegotiateServer>.D("-> ServerKeyExchange: agreed on session key");
                return new Tuple<Status, byte[]?>(Status.Continuing, bytes);
            }
            else
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientKeyExchange not authenticated, keyId={this._session.PeerKeyId})",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
        }
    }

    /// <summary>
    /// Returns true only when all inputs are present, AES-GCM decryption with the key succeeds, and
    /// the plaintext equals the expected bytes exactly. A decryption failure returns false.
    /// </summary>
    private static bool VerifyClientConfirmation(byte[]? key, byte[]? cipherText, byte[]? expected)
    {
        if (key is null || cipherText is null || expected is null)
        {
            return false;
        }

        if (AesUtil.DecryptGcm(key, cipherText).Take(out var plainText) is not null)
        {
            return expected.SequenceEqual(plainText);
        }

        return false;
    }

    /// <summary>
    /// Confirms that the client derived the same session key. The client's data must decrypt under
    /// that key to the UTF-8 of SaltC followed by SaltS; for example, salts "AA==" and "BB=="
    /// expect the bytes of "AA==BB==".
    /// </summary>
    private Tuple<Status, byte[]?> HandleClientHandshakeFinished(ClientHandshakeFinished? message)
    {
        Logger<NegotiateServer>.D("<- ClientHandshakeFinished");
        if(message is null)
        {
            return BuildFailure("Bad message as ClientHandshakeFinished ignored");
        }
        if (string.IsNullOrEmpty(message.Data))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (ClientHandshakeFinished.Data is empty)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }
        // The session key is set only by a successful ClientKeyExchange, so an earlier
        // ClientHandshakeFinished is refused.
        if (this._session.SessionKey is null || string.IsNullOrEmpty(this._session.SaltC) || string.IsNullOrEmpty(this._session.SaltS))
        {
            return BuildFailure($"-> ServerAlert: {ErrorCode.NegotiationFailure} (invalid session state for ClientHandshakeFinished)",
                BuildServerAlert(ErrorCode.NegotiationFailure));
        }

        if (!AccountUtil.IsLoggedIn())
        {
            // The offline branch succeeds without updating the trust ring.
            if (IAccountCacheDao.GetProvider().Load() != null &&
                VerifyClientConfirmation(this._session.SessionKey, message.Data!.FromBase64(),
                    Encoding.UTF8.GetBytes(this._session.SaltC + this._session.SaltS)))
            {
                Logger<NegotiateServer>.D("Session key confirmed (offline)");
                return new Tuple<Status, byte[]?>(Status.Succeed, Array.Empty<byte>());
            }

            return BuildFailure($"-> ServerAlert: {ErrorCode.AccountNotLoggedIn}",
                BuildServerAlert(ErrorCode.AccountNotLoggedIn));
        }
        else
        {
            if (VerifyClientConfirmation(this._session.SessionKey, message.Data!.FromBase64(),
                    Encoding.UTF8.GetBytes(this._session.SaltC + this._session.SaltS)))
            {
                // The peer's key id and version are written to the trust ring only after the
                // client has proven it holds the key.
                UpdateTrustRingForKeyId(this._session.PeerKeyId, this._session.PeerKeyVer);
                Logger<NegotiateServer>.D("Session key confirmed");
                return new Tuple<Status, byte[]?>(Status.Succeed, Array.Empty<byte>());
            }
            else
            {
                return BuildFailure(
                    $"-> ServerAlert: {ErrorCode.NegotiationFailure} (session key confirmation failed)",
                    BuildServerAlert(ErrorCode.NegotiationFailure));
            }
        }
    }

    /// <summary>
    /// A client alert ends the negotiation as a failure without any reply.
    /// </summary>
    private Tuple<Status, byte[]?> HandleClientAlert(ClientAlert? message)
    {
        Logger<NegotiateServer>.D("<- ClientAlert");
        if(message is null)
        {
            return BuildFailure("Bad message as ClientAlert ignored");
        }
        return BuildFailure($"Negotiation session {this.GetSessionId()} terminated with error {message.Error}");
    }

    internal override AccountType GetPeerAccountType()
    {
        return this._session.PeerAccountType;
    }

    /// <summary>
    /// Null until ClientKeyExchange has derived a key.
    /// </summary>
    internal override byte[]? GetSessionKey()
    {
        return this._session.SessionKey;
    }

    /// <summary>
    /// Each known opcode's payload is deserialized into its message type before dispatch. A payload
    /// that fails to parse reaches the handler as null and ends in a failure without an alert.
    /// </summary>
    protected override Tuple<Status, byte[]?> HandlePeerMessage(OpCode opcode, byte[]? message)
    {
        switch (opcode)
        {
            case OpCode.ClientVersion:
                return this.HandleClientVersion();

            case OpCode.ClientHello:
                return this.HandleClientHello(JSON.FromJson<ClientHello>(message));

            case OpCode.ClientKeyExchange:
                return this.HandleClientKeyExchange(JSON.FromJson<ClientKeyExchange>(message));

            case OpCode.ClientHandshakeFinished:
                return this.HandleClientHandshakeFinished(JSON.FromJson<ClientHandshakeFinished>(message));

            case OpCode.ClientAlert:
                return this.HandleClientAlert(JSON.FromJson<ClientAlert>(message));

            default:
                Logger<NegotiateServer>.E(
                    $"Unhandled message on session {this.GetSessionId()}, len={message?.Length}",
                    nameof(HandlePeerMessage));
                return null;
        }
    }

    /// <summary>
    /// Only the ECDH object holds disposable resources. It stays null if no key exchange took
    /// place, hence the null checks.
    /// </summary>
    public override void Dispose()
    {
        this._session?.Ecdh?.Dispose();
    }
}
