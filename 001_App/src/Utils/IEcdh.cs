using System;
using System.Security.Cryptography;
using System.Collections.Concurrent;

// The DSF ECDH abstract class proxies to the Windows ECDH (CNG) implementation
namespace App.Utils
{
  /// <summary>
  /// Implementations hold a native key, so callers must dispose them. Create always returns an Ecdh
  /// on a curve known to CurveTable.
  /// </summary>
  internal abstract class IEcdh : IDisposable
  {
    // Raw X || Y style
    internal abstract byte[] EncodeDsfPublicKey();
    // RFC 5480: SubjectPublicKeyInfo style
    internal abstract byte[] EncodeRfc5480PublicKey();
    // Peer public key is a raw X || Y public key
    internal abstract byte[] DeriveKeyWithDsfPublicKey(byte[] peerPk, byte[] salt, byte[] info, int keySize);
    // Peer public key is already decoded.
    internal abstract byte[] DeriveKey(ECDiffieHellmanPublicKey peerPk, byte[] salt, byte[] info, int keySize);

    // Generates a key pair on the named curve.
    internal static IEcdh Create(string curveName) => new Ecdh(curveName);

    public abstract void Dispose();
  }
}
