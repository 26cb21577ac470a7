using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Numerics;
using System.Formats.Asn1;
using System.Security.Cryptography;

// The Microsoft ECDSA signing implementation
namespace App.Utils
{
  internal class Ecdsa : IEcdsa
  {
    private static readonly string s_dsfIdentifyKeyPairAlias = "dsf_sign_key";
    /// <summary>
    /// Opening or creating a key here fails on machines without this provider, and the constructor
    /// then falls back to a software key.
    /// </summary>
    private static readonly string s_microsoftPlatformKeyStorageProvider = "Microsoft Platform Crypto Provider";

    private readonly bool _isPersistent;
    private readonly bool _forSign;
    private readonly ECCurve _curve;
    private ECDsa _cngEcdsa;

    internal override bool ForSign => _forSign;
    internal override bool IsPersistent => _isPersistent;

    // Create a key in TPM
    private static CngKey FindOrCreateSignKeyInTpm(string curveName)
    {
      // Check
      if (string.IsNullOrEmpty(curveName)) { curveName = "secp256r1"; }
      else if (!curveName.ToLower().Equals("secp256r1")) { return null; }

      var keyStorageProvider = new CngProvider(s_microsoftPlatformKeyStorageProvider);

      // Check if such a key exists
      try
      {
        CngKey key;
        // An existing key is reused only when its usage is exactly Signing; otherwise a new key is
        // created under the same name.
        if ((key = CngKey.Open(s_dsfIdentifyKeyPairAlias, keyStorageProvider)).KeyUsage == CngKeyUsages.Signing)
        { return key; }
      }
      catch (Exception e) { Logger<EcUtil>.D("No key found in TPM: " + e.ToLoggingString()); }

      // Create a key
      try
      {
        // OverwriteExistingKey replaces a stored key that failed the usage check. ExportPolicy
        // None keeps the private part inside the provider, so only the public point can be
        // exported.
        return CngKey.Create(
          CngAlgorithm.ECDsaP256,
          s_dsfIdentifyKeyPairAlias,
          new CngKeyCreationParameters
          {
            Provider = keyStorageProvider,
            KeyUsage = CngKeyUsages.Signing,
            ExportPolicy = CngExportPolicies.None,
            KeyCreationOptions = CngKeyCreationOptions.OverwriteExistingKey
          }
        );
      }
      catch (Exception e)
      {
        // Logged at debug level only, because the caller falls back to a software key.
        Logger<EcUtil>.D("Cannot create signing key of curve " + curveName + " in " + keyStorageProvider.Provider + ": " + e.GetType().Name);
      }

      return null;
    }

    // Converts DER signature to IEEE P1363 format required by Windows.
    // In the case of an ECDSA key with the secp256r1 curve (aka nistP256) the standards are:
    // DER: 8 + 32 + 32 bytes (max length is 72 bytes)
    // IEEE P1363: 32 + 32 bytes
    // Reference: https://stackoverflow.com/a/21179525/3319290
    private static byte[] DecodeSignatureFromDer(int keySize, byte[] derSig)
    {
      if (derSig == null)
      {
        throw new ArgumentException();
      }

      // Build a buffer to hold the object
      AsnReader reader = new AsnReader(derSig, AsnEncodingRules.DER).ReadSequence();
      BigInteger bigR = reader.ReadInteger();
      // BigInteger.ToByteArray is little-endian two's complement, so it is reversed to big-endian.
      byte[] r = bigR.ToByteArray().Reverse().ToArray();
      // A positive value with its top bit set gets an extra sign byte: an r starting with 0x80
      // comes out as 00 80 ..., and the 00 is dropped.
      if (bigR.Sign > 0 && r[0] == 0) { r = r.Skip(1).ToArray(); }
      BigInteger bigS = reader.ReadInteger();
      byte[] s = bigS.ToByteArray().Reverse().ToArray();
      if (bigS.Sign > 0 && s[0] == 0) { s = s.Skip(1).ToArray(); }

      using (var result = new MemoryStream(256))
      {
        // P1363 needs r and s at the key's byte size each, so P-256 gives 32 + 32 = 64 bytes.
        result.Write(r, keySize);
        result.Write(s, keySize);
        return result.ToArray();
      }
    }

    private static byte[] EncodeSignatureToDer(byte[] p1363Sig)
    {

      // Drops leading zero bytes of one half. An all-zero half becomes a single 0x00, so a valid
      // INTEGER is still written.
      byte[] StripLeadingZero(byte[] buffer, int offset, int count)
      {
        for (int i = offset; i < (offset + count) && i < buffer.Length; i++)
        {
          if (buffer[i] != 0)
          {
            return buffer.Skip(i).Take(offset + count - i).ToArray();
          }
        }
        return new byte[1];
      }

      // P1363 is r || s with equal halves, so the length must be even and non-zero.
      if (p1363Sig == null || p1363Sig.Length == 0 || p1363Sig.Length % 2 != 0) { throw new ArgumentException(); }

      int piecesSize = p1363Sig.Length / 2;
      byte[] r = StripLeadingZero(p1363Sig, 0, piecesSize);
      byte[] s = StripLeadingZero(p1363Sig, piecesSize, piecesSize);
      AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
      writer.PushSequence();
      // WriteIntegerUnsigned adds a 0x00 byte when the top bit is set, which keeps the DER INTEGER
      // positive.
      writer.WriteIntegerUnsigned(r);
      writer.WriteIntegerUnsigned(s);
      writer.PopSequence();
      return writer.Encode();
    }

    // Reload the existed persistent private key.
    // Triggered when signing with a persistent key failed (e.g. a TPM driver reset).
    private void ReloadPersistentKey()
    {
      CngKey key;
      // Software and imported keys return here unchanged, so the retry in Sign uses the same
      // object again.
      if (!IsPersistent || (key = FindOrCreateSignKeyInTpm(null)) == null) return;
      var old = _cngEcdsa;
      var newOne = new ECDsaCng(key);
      // Replace the old one if no other thread has reloaded a private key.
      if (Interlocked.CompareExchange(ref _cngEcdsa, newOne, old) == old)
      {
        old.Dispose();
        return;
      }
      // Another thread swapped in its key first, so this copy is discarded and theirs is kept.
      newOne.Dispose();
    }

    // Off Windows: the signing key sealed by DpUtil in the data folder, so it survives a restart.
    private static ECDsa LoadOrCreateKeyFile(ECCurve curve)
    {
      var path = Path.Combine(Settings.Current.DataFolder, s_dsfIdentifyKeyPairAlias + ".bin");
      var key = ECDsa.Create(curve);
      if (File.Exists(path) && DpUtil.Unprotect(File.ReadAllBytes(path)) is byte[] pkcs8)
      {
        key.ImportPkcs8PrivateKey(pkcs8, out _);
        Logger<EcUtil>.D("Key pair loaded from " + path);
        return key;
      }
      File.WriteAllBytes(path, DpUtil.Protect(key.ExportPkcs8PrivateKey()));
      return key;
    }

    // Used to import a public key
    // May include a private key
    internal Ecdsa(ECParameters pk)
    {
      // A public-only import cannot sign.
      _forSign = pk.D != null;
      _curve = pk.Curve;

      // Imported keys are never persistent, so ReloadPersistentKey leaves them alone.
      _cngEcdsa = ECDsa.Create(pk);
    }

    // Used to generate a key pair
    internal Ecdsa(string curveName)
    {
      _forSign = true;

      // Check args
      if (!CurveTable.Find(curveName, out _curve))
      {
        throw new ArgumentException("Unknown elliptic curve " + curveName);
      }

      // Create a key in TPM
      CngKey cngKey;
      // Only the name "secp256r1" (any case) is tried in the platform provider. Other P-256
      // aliases go straight to a software key.
      if ((cngKey = FindOrCreateSignKeyInTpm(curveName)) != null)
      {
        Logger<EcUtil>.D("Key pair found or created in TPM");
        _isPersistent = true;
        _cngEcdsa = new ECDsaCng(cngKey);
        return;
      }

      // Create a key in the software CNG KSP (Microsoft Software Key Storage Provider)
      Logger<EcUtil>.D("Key pair created in the software KSP");
      // On Windows the software key lives only in memory, so a new key pair is made on every
      // construction; elsewhere it is kept in the data folder.
      _cngEcdsa = OperatingSystem.IsWindows() ? ECDsa.Create(_curve) : LoadOrCreateKeyFile(_curve);
    }

    internal override byte[] Sign(HashAlgorithmName hash, params byte[][] data)
    {
      if (!_forSign) { Logger<EcUtil>.E("Not for sign"); return null; }
      // At most two attempts are made. The first failure reloads the key and retries, and the
      // second rethrows.
      int tryCount = 0;
      while (true)
      {
        try
        {
          // SignData returns r || s in IEEE P1363 form, which is converted to DER for callers.
          return EncodeSignatureToDer(_cngEcdsa.SignData(ArrayUtil.Combine(data), hash));
        }
        catch (Exception e)
        {
          Logger<EcUtil>.E("Signing exception: " + e.ToLoggingString());
          if (tryCount == 0) { ReloadPersistentKey(); }
          else { throw; }
        }
        tryCount++;
      }
    }

    internal override bool Verify(HashAlgorithmName hash, byte[] derSig, params byte[][] data)
    {
      // (KeySize + 7) / 8 converts bits to bytes, so 256 gives 32. A null signature throws
      // ArgumentException instead of returning false.
      return _cngEcdsa.VerifyData(ArrayUtil.Combine(data), DecodeSignatureFromDer((_cngEcdsa.KeySize + 7) / 8, derSig), hash);
    }

    internal override byte[] EncodeDsfPublicKey()
    {
      // Only public parameters are exported, which also works for a provider key whose private
      // part cannot leave the device.
      return EcUtil.EncodeDsfPublicKey(
        _cngEcdsa.ExportExplicitParameters(false).Q,
        (_cngEcdsa.KeySize + 7) / 8
      );
    }

    internal override byte[] EncodeRfc5480PublicKey()
    {
      return EcUtil.EncodeRfc5480PublicKey(
        _curve.Oid.Value,
        _cngEcdsa.ExportExplicitParameters(false).Q,
        (_cngEcdsa.KeySize + 7) / 8
      );
    }

    public override void Dispose() => _cngEcdsa?.Dispose();
  }
}
