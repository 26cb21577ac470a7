/*
 * Maps curve identifiers to ECCurve values; the P-256 OID and two names all resolve to nistP256.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace App.Utils
{
  internal static class CurveTable
  {
    private static readonly Dictionary<string, ECCurve> s_curveMap;
    static CurveTable()
    {
      s_curveMap = new Dictionary<string, ECCurve>
      {
        {"1.2.840.10045.3.1.7", ECCurve.NamedCurves.nistP256},
        {"secp256r1", ECCurve.NamedCurves.nistP256},
        {"nistp256", ECCurve.NamedCurves.nistP256}
      };
    }
    internal static bool Find(string key, out ECCurve curve)
    {
      curve = default(ECCurve);
      // The key is lowercased first, so "NISTP256" matches; null, empty or unknown keys return
      // false.
      if (string.IsNullOrEmpty(key) || !s_curveMap.TryGetValue(key.ToLower(), out curve)) { return false; }
      return true;
    }
  }
}
