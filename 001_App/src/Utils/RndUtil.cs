/*
 * Produces cryptographically random bytes and random alphanumeric strings from the platform random
 * number generator.
 */
using System;
using System.Security.Cryptography;

namespace App.Utils
{
  internal static class RndUtil
  {
    internal static byte[] GenRandom(int len)
    {
      // Zero or negative lengths give null rather than an empty array.
      if (len <= 0) { return null; }
      using (var rng = new RNGCryptoServiceProvider())
      {
        byte[] data = new byte[len];
        rng.GetBytes(data);
        return data;
      }
    }

    internal static string GetRandomString(int len)
    {
      const string pool = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
      var chars = new char[len];

      using (var rng = new RNGCryptoServiceProvider())
      {
        var buffer = new byte[4];
        for (int i = 0; i < chars.Length; i++)
        {
          rng.GetBytes(buffer);
          // Four random bytes become a uint reduced modulo 62, the pool size, to pick each
          // character.
          chars[i] = pool[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)pool.Length)];
        }
      }

      return new String(chars);
    }
  }
}
