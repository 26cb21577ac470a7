/*
 * Converts between byte arrays and hexadecimal text, two digits per byte.
 */
using System;
using System.Text;

namespace App.Utils
{
  internal class HexUtil
  {
    public static string ToString(byte[] data)
    {
      // Null or empty input gives null, not an empty string; output is uppercase, so {0x0A, 0xFF}
      // becomes "0AFF".
      if (data == null || data.Length == 0) { return null; }
      var stringBuilder = new StringBuilder();
      for (int i = 0; i < data.Length; i++)
      { stringBuilder.Append(data[i].ToString("X2")); }
      return stringBuilder.ToString();
    }

    public static byte[] ToBytes(string hex)
    {
      if (hex == null || ((hex.Length & 1) == 1) || hex.Length == 0) { return null; }
      byte[] bytes = new byte[hex.Length / 2];
      for (int i = 0; i < bytes.Length; i++)
      { bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16); }
      return bytes;
    }
  }
}
