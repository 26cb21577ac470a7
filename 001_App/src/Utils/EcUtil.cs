/*
 * Converts elliptic-curve public keys between DER SubjectPublicKeyInfo per RFC 5480, a raw X then
 * Y concatenation, and ECParameters for the platform ECDsa and ECDiffieHellman types. Decoding
 * SubjectPublicKeyInfo accepts only the X9.62 key type, an uncompressed point and a curve in
 * CurveTable. It also checks a server signature over sorted key-value pairs, using a certificate
 * given directly or stored for a region.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Numerics;
using System.Formats.Asn1;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using App.Storage.Dao;
using App.Storage.Entity;

// The Microsoft ECDH & ECDSA implementation
namespace App.Utils
{
  internal class EcUtil
  {
    private static readonly string s_OidOfAnsiX962PublicKeyType = "1.2.840.10045.2.1";

    // Output: DER SubjectPublicKeyInfo whose BIT STRING holds 0x04 + X + Y
    // (uncompressed point form).
    //
    // Reference: end of Section 2 of RFC 5480
    internal static byte[] EncodeRfc5480PublicKey(string oid, ECPoint pk, int size)
    {
      // A null or empty curve OID logs an error and returns null without writing anything.
      if (string.IsNullOrEmpty(oid)) { Logger<EcUtil>.E("Invalid curve oid"); return null; }
      using (MemoryStream raw = new MemoryStream(256))
      {
        raw.WriteByte(0x04); // Uncompressed form
        raw.Write(pk.X, size);
        raw.Write(pk.Y, size);
        AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
        // SubjectPublicKeyInfo
        writer.PushSequence();
        // AlgorithmIdentifier
        writer.PushSequence();
        writer.WriteObjectIdentifier(s_OidOfAnsiX962PublicKeyType);
        // The curve OID sits as the AlgorithmIdentifier parameter right after the key type OID,
        // which is the order DecodeRfc5480PublicKey reads them back in.
        writer.WriteObjectIdentifier(oid);
        writer.PopSequence();
        writer.WriteBitString(raw.ToArray());
        writer.PopSequence();
        return writer.Encode();
      }
    }

    internal static bool DecodeRfc5480PublicKey(byte[] encoded, out ECParameters pk)
    {
      pk = default(ECParameters);
      if (encoded == null || encoded.Length == 0)
      { Logger<EcUtil>.E("Invalid parameter"); return false; }

      AsnReader reader = new AsnReader(encoded, AsnEncodingRules.DER);
      reader = reader.ReadSequence();

      AsnReader alg = reader.ReadSequence();
      // The algorithm is returned as an OID string.
      if (!alg.ReadObjectIdentifier().Equals(s_OidOfAnsiX962PublicKeyType))
      { Logger<EcUtil>.E("Not ANSI X9.62 public key type"); return false; }

      // The curve Object ID
      string oid = alg.ReadObjectIdentifier();

      byte[] raw = reader.ReadBitString(out _);

      // { 0x04, X, Y }
      // X and Y have the same length
      if (raw.Length < 3 || raw[0] != 0x04 || raw.Length % 2 != 1)
      { Logger<EcUtil>.E("Not an uncompressed EC public key"); return false; }
      // For P-256 the point is 65 bytes: 0x04 then 32 bytes each, so plen is (65 - 1) / 2 = 32.
      int plen = (raw.Length - 1) / 2;

      // Check if the curve is supported
      ECCurve curve;
      if (!CurveTable.Find(oid, out curve))
      { Logger<EcUtil>.E("Unknow curve specified " + oid); return false; }
      pk = new ECParameters
      {
        Q = new ECPoint()
        {
          X = raw.Skip(1).Take(plen).ToArray(),
          Y = raw.Skip(1).Skip(plen).ToArray()
        },
        Curve = curve
      };

      return true;
    }

    // Output: x + y
    internal static byte[] EncodeDsfPublicKey(ECPoint pk, int keySize)
    {
      // There is no 0x04 prefix or ASN.1 wrapper, unlike EncodeRfc5480PublicKey, and each
      // coordinate is written with the given keySize.
      using (var raw = new MemoryStream(256))
      {
        raw.Write(pk.X, keySize);
        raw.Write(pk.Y, keySize);
        return raw.ToArray();
      }
    }

    internal static bool DecodeDsfPublicKey(ECCurve curve, byte[] encodedPk, out ECParameters pk)
    {
      pk = default(ECParameters);
      // The input is split in half, so only an even length is accepted; a 64-byte input gives
      // 32-byte X and Y. The curve comes from the caller, not from the bytes.
      if (encodedPk == null || encodedPk.Length % 2 != 0) { return false; }
      int plen = encodedPk.Length / 2;
      byte[] x = new byte[plen];
      byte[] y = new byte[plen];

      Array.Copy(encodedPk, 0, x, 0, plen);
      Array.Copy(encodedPk, plen, y, 0, plen);
      pk = new ECParameters
      {
        Q = new ECPoint { X = x, Y = y },
        Curve = curve
      };
      return true;
    }

    // Verify the given Base64 signature against the public key in the server certificate.
    // The signed data is the key-value pairs sorted by key and joined as "k1=v1&k2=v2".
    internal static bool VerifyWithServerPublicKey(string signature, byte[] rawCert, Dictionary<string, string> kv)
    {
      // Ordinal sorting means {b:2, a:1} is signed as "a=1&b=2", and uppercase keys sort before
      // lowercase ones. Any exception, such as from a bad certificate or Base64 string, is logged
      // and yields false.
      try
      {
        using (var cert = new X509Certificate2(rawCert))
        using (var pk = IEcdsa.Import(cert.GetECDsaPublicKey().ExportExplicitParameters(false)))
        { return pk.Verify(HashAlgorithmName.SHA256, signature.FromBase64(), Encoding.UTF8.GetBytes(string.Join("&",
          kv.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + '=' + p.Value)
        ))); }
      }
      catch (Exception e) { Logger<EcUtil>.E("Server's verification public key is invalid: " + e.ToLoggingString()); }
      return false;
    }

    internal static bool VerifyWithServerPublicKey(string signature, string region, Dictionary<string, string> kv)
    {
      CertInfo certInfo;
      // Looks up the stored certificate for the region and passes its text as UTF-8 bytes to the
      // certificate overload; with no stored entry it logs at debug level and returns false.
      if ((certInfo = ICertDao.GetProvider().Get(region)) != null)
      { return VerifyWithServerPublicKey(signature, Encoding.UTF8.GetBytes(certInfo.CertForVerification), kv); }
      Logger<EcUtil>.D("Server's verification public key is unavailable for " + region);
      return false;
    }
  }
}
