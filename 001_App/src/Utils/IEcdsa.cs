using System;
using System.Security.Cryptography;

// The DSF ECDSA abstract class proxies to the Windows ECDSA (CNG) implementation
namespace App.Utils
{
  internal abstract class IEcdsa : IDisposable
  {
    // The signing key of this device, kept in the Microsoft Platform Crypto Provider
    // when available, otherwise created in software.
    internal static IEcdsa MySigner => s_mySigner;
    /// <summary>
    /// False for keys imported without a private part; Sign then logs and returns null.
    /// </summary>
    internal abstract bool ForSign { get; }
    /// <summary>
    /// True only for a key held in the platform provider, which is the only kind that can be
    /// reopened after a signing failure.
    /// </summary>
    internal abstract bool IsPersistent { get; }

    /// <summary>
    /// The data pieces are concatenated before hashing, and the signature comes back DER-encoded.
    /// </summary>
    internal abstract byte[] Sign(HashAlgorithmName hash, params byte[][] data);

    internal abstract bool Verify(HashAlgorithmName hash, byte[] derSig, params byte[][] data);
    internal abstract byte[] EncodeDsfPublicKey();
    internal abstract byte[] EncodeRfc5480PublicKey();

    // Generates or loads a signing key pair on the named curve.
    internal static IEcdsa Create(string curveName) => new Ecdsa(curveName);

    // Rehydrates
    internal static IEcdsa Import(ECParameters pk) => new Ecdsa(pk);

    // Imports an RFC 5480 public key
    internal static IEcdsa Import(Byte[] rfc5480Pk)
    {
      ECParameters pk;
      // Returns null instead of throwing when the input is not an X9.62 public key on a known
      // curve.
      if (!EcUtil.DecodeRfc5480PublicKey(rfc5480Pk, out pk)) { Logger<EcUtil>.E("Not RFC5480 public key"); return null; }
      return Import(pk);
    }

    // Imports a DSF public key given the ECDSA curve name
    internal static IEcdsa Import(string curveName, byte[] dsfPk)
    {
      ECCurve curve;
      // An unknown curve name returns null without logging.
      if (!CurveTable.Find(curveName, out curve)) { return null; }
      ECParameters pk;
      if (!EcUtil.DecodeDsfPublicKey(curve, dsfPk, out pk)) { Logger<EcUtil>.E("Not DSF public key"); return null; }
      return Import(pk);
    }

    public abstract void Dispose();

    /// <summary>
    /// Built once, when the class is first used, so every MySigner caller shares one key object;
    /// disposing it affects all of them.
    /// </summary>
    private static readonly IEcdsa s_mySigner = Create("secp256r1");
  }
}
