/*
 * Decodes UTF-8 bytes to a string, returning null and logging an error on null input or when
 * decoding throws.
 */
using System;
using System.Text;

namespace App.Utils
{
  internal class StringUtil
  {
    internal static string FromUtf8(byte[] input)
    {
      if (input == null) { Logger<StringUtil>.E("invalid parameter"); return null; }
      try { return Encoding.UTF8.GetString(input); }
      catch (Exception e) when (e is ArgumentException || e is DecoderFallbackException) { Logger<StringUtil>.E("invalid utf8 sequence"); }
      return null;
    }
  }
}
