/*
 * Wraps a platform ECDiffieHellman key pair on a curve from CurveTable and exports its public key
 * in raw or RFC 5480 form through EcUtil. It derives shared keys with HKDF-SHA256: agreement plus
 * the extract step run in DeriveKeyFromHmac, and the expand step in HkdfUtil.
 */
using System;
using System.Security.Cryptography;

// The Microsoft ECDH key agreement implementation
namespace App.Utils
{
  internal class Ecdh : IEcdh
  {
    // Used to encode public key on-demand
    private readonly ECCurve _curve;
    private readonly ECDiffieHellman _cngEcdh;

    /// <summary>
    /// Returns null when the encoded key has an odd length.
    /// </summary>
    private static ECDiffieHellmanPublicKey DecodeDsfPublicKey(ECCurve curve, byte[] encodedPk)
    {
      ECParameters epk;
      if (!EcUtil.DecodeDsfPublicKey(curve, encodedPk, out epk)) { return null; }
      using (var peer = ECDiffieHellman.Create(epk)) { return peer.PublicKey; }
    }

    // Generates a key pair on the named curve.
    internal Ecdh(string curveName)
    {
      // Check args
      if (!CurveTable.Find(curveName, out _curve))
      {
        throw new ArgumentException("Unknown elliptic curve " + curveName);
      }
      // Generate a key
      _cngEcdh = ECDiffieHellman.Create(_curve);
    }

    /// <summary>
    /// Coordinate size is the key size in bytes rounded up, so a 256-bit key gives (256 + 7) / 8 =
    /// 32.
    /// </summary>
    internal override byte[] EncodeDsfPublicKey()
    {
      return EcUtil.EncodeDsfPublicKey(
        _cngEcdh.ExportExplicitParameters(false).Q,
        (_cngEcdh.KeySize + 7) / 8
      );
    }

    internal override byte[] EncodeRfc5480PublicKey()
    {
      return EcUtil.EncodeRfc5480PublicKey(
        _curve.Oid.Value,
        _cngEcdh.ExportExplicitParameters(false).Q,
        (_cngEcdh.KeySize + 7) / 8
      );
    }

    internal override byte[] DeriveKeyWithDsfPublicKey(byte[] encodedPeerPk, byte[] salt, byte[] info, int keySize)
    {
      return DeriveKey(DecodeDsfPublicKey(_curve, encodedPeerPk), salt, info, keySize);
    }

    internal override byte[] DeriveKey(ECDiffieHellmanPublicKey peerPk, byte[] salt, byte[] info, int keySize)
    {
      HashAlgorithm hash;
      // HKDF output is capped at 255 hash blocks, which is 255 * 256 / 8 = 8160 bytes for SHA-256,
      // so a keySize of 9000 returns null.
      if (keySize > 255 * (hash = HashAlgorithm.Create(HashAlgorithmName.SHA256.Name)).HashSize / 8)
      {
        Logger<EcUtil>.E(string.Format("HKDF output is longer than max of {0}", hash.HashSize / 8));
        return null;
      }
      // A null or empty salt is replaced by 10 zero bytes before the extract step.
      if (salt == null || salt.Length == 0) { salt = new byte[10]; }
      // section 6.1.2.2 of NIST SP 800-56A
      var key = _cngEcdh.DeriveKeyFromHmac(peerPk, HashAlgorithmName.SHA256, salt);
      // section 4.1 of RFC 5869
      return HkdfUtil.HkdfExpand(new HMACSHA256(key), info, keySize);
    }

    public override void Dispose() => _cngEcdh?.Dispose();
  }
}
