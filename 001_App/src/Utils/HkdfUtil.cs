/*
 * Derives key material from HMAC-SHA256 in two steps: Hkdf extracts a pseudorandom key from input
 * and salt, then HkdfExpand stretches it with info to the requested length.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace App.Utils {
    class
    HkdfUtil {
        /// <summary>
        /// Block i is HMAC over the previous block, info and the counter byte i, and blocks are
        /// concatenated; length 40 takes two 32-byte blocks (64 bytes) and returns the first 40. A
        /// length of 0 or less returns empty.
        /// </summary>
        internal static byte[] HkdfExpand(HMAC hmac, byte[] info, int length) {
            if (info == null) {
                info = Array.Empty<byte>();
            }
            using (var ms = new MemoryStream(256)) {
                var o = new byte[0].AsEnumerable();
                var line = new byte[0];
                var i = 1;
                // The counter is cast to a byte, so blocks past 255 repeat counter values.
                while (o.Count() < length) {
                    // Rewinds instead of clearing; each round writes at least as many bytes as the
                    // last, so ToArray never carries stale bytes.
                    ms.Position = 0;
                    ms.Write(line, 0, line.Length);
                    ms.Write(info, 0, info.Length);
                    ms.WriteByte((byte)i);

                    line = hmac.ComputeHash(ms.ToArray());
                    o = o.Concat(line);
                    ++i;
                }
                return o.Take(length).ToArray();
            }
        }
    
        /// <summary>
        /// Null input or salt returns null; info may be null and is treated as empty.
        /// </summary>
        internal static byte[] Hkdf(byte[] input, byte[] salt, byte[] info, int length) {
            if (input == null || salt == null) {
                return null;
            }
            using (var hmac = new HMACSHA256(salt)) {
                // Extract step: HMAC keyed by the salt over the input becomes the key for the
                // expand step.
                hmac.Key = hmac.ComputeHash(input);
                return HkdfExpand(hmac, info, length);
            }
        }
    }
}
