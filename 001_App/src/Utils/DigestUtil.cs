using System;
using System.IO;

namespace App.Utils
{
  /// <summary>
  /// Take assigns v to r and returns the same value, so one expression can both store and pass it
  /// on.
  /// </summary>
  internal static class Ref
  {
    /*
     * Usage:
     *  myVar.Take(out otherVar): places the value in myVar into
     *  otherVar and produces the value in otherVar. When used in an
     *  expression, ``foo(myVar.Take(out otherVar))'' is the same as:
     *
     *    foo(otherVar=myVar)
     */
    internal static R Take<R>(this R v, out R r) => (r = v);
  }

  internal class DigestUtil
  {
    // Size of one SHA-256 block of output.
    // We use a decimal because Math.Ceiling only supports doubles and decimals.
    private static readonly decimal s_digestLen = new decimal(32.0);

    // Make a copy of data with offset and len
    private static byte[] StreamToArray(MemoryStream stream, int offset, int len)
    {
      byte[] data = new byte[len];
      Array.Copy(stream.ToArray(), offset, data, 0, len);
      return data;
    }

    // Produces len bytes by chaining SHA-256 hashes: each round hashes the
    // previous hash, the round number formatted as "0xNN" and the UTF-8 message,
    // and appends the result to the output buffer.
    internal static byte[] GetDigest(int len, string message)
    {
      // A non-positive length or a null or empty message returns null, not an empty array.
      if (len <= 0 || string.IsNullOrEmpty(message)) { return null; }
      using (var stream = new MemoryStream())
      {
        // Round 0 has no previous hash, so it hashes only the counter text and the message.
        byte[] lastHash = new byte[0];
        // Dividing by a decimal keeps the fraction so Ceiling rounds up, where int division would
        // give 40 / 32 = 1. For len 40 the loop runs rounds 0 to 2 and writes 96 bytes.
        for (int i = 0; i <= System.Math.Ceiling(len / s_digestLen); i++)
        {
          using (var sha256 = System.Security.Cryptography.SHA256.Create())
          {
            // The counter is formatted as two uppercase hex digits, so round 10 contributes the
            // text "0x0A".
            lastHash = sha256.ComputeHash(ArrayUtil.Combine(
              lastHash,
              System.Text.Encoding.UTF8.GetBytes(string.Format("0x{0:X2}", i)),
              System.Text.Encoding.UTF8.GetBytes(message)
            ));
            stream.Write(lastHash, 0, lastHash.Length);
          }
        }
        // Only the first len bytes are kept, and the rest of the buffer is dropped.
        return StreamToArray(stream, 0, len);
      }
    }
  }
}
