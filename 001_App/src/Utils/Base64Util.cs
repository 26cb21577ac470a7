/*
 * Base64 helpers that log and return null on null or malformed input, plus a shared set of
 * extension methods for Base64, exception logging text, enum checks, padded stream writes, JSON
 * and sequence iteration.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Utils {
    class Base64Util {
        internal static string Encode(byte[] data) {
            if (data == null) {
                Logger<Base64Util>.E("invalid parameter");
                return null;
            }
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Null and malformed strings both return null, so callers cannot tell them apart by the
        /// result.
        /// </summary>
        internal static byte[] Decode(string data) {
            if (data == null) {
                Logger<Base64Util>.E("invalid parameter");
                return null;
            }
            try {
                return Convert.FromBase64String(data);
            } catch (FormatException) {
                Logger<Base64Util>.E("bad BASE64 string");
                return null;
            }
        }
    }

    /// <summary>
    /// Extension methods used across the codebase; the Base64 and JSON ones forward to Base64Util
    /// and JSON and keep their null handling.
    /// </summary>
    static class Ext
    {
        internal static byte[] FromBase64(this string lhs) {
            return Base64Util.Decode(lhs);
        }

        internal static string ToBase64(this byte[] lhs) {
            return Base64Util.Encode(lhs);
        }

        /// <summary>
        /// Walks the exception and its inner exceptions outward-in, e.g.
        /// InvalidOperationException("a")-&gt;IOException("b"), trimming trailing whitespace from
        /// each message.
        /// </summary>
        internal static string ToLoggingString(this Exception exception) {
            var message = new List<string>();
            for (var e = exception; e != null; e = e.InnerException) {
                message.Add($"{e.GetType().Name}(\"{e.Message.TrimEnd()}\")");
            }
            return string.Join("->", message);
        }

        /// <summary>
        /// True when rhs, as a number, equals a defined member of the enum type lhs; a non-enum
        /// type or non-integral value throws inside and is logged as false.
        /// </summary>
        internal static bool HasValue<R, S>(this R lhs, S rhs) where R : Type {
            try {
                return Enum.IsDefined(lhs, Enum.ToObject(lhs, rhs));
            } catch (Exception e) {
                SeriLogger.E(typeof(Ext).FullName, e.ToLoggingString());
            }
            return false;
        }

        /// <summary>
        /// Left-pads with zero bytes up to minSize, so 30 bytes with minSize 32 write two zeros
        /// first; longer data is written whole, not cut.
        /// </summary>
        internal static void Write(this Stream stream, byte[] data, int minSize) {
            for (var i = 0; i < minSize - data.Length; i++) {
                stream.WriteByte(0);
            }
            stream.Write(data, 0, data.Length);
        }

        internal static string ToJson<T>(this T obj) {
            return JSON.ToJson(obj);
        }

        /// <summary>
        /// Runs op on each item immediately as the sequence is enumerated.
        /// </summary>
        internal static void ForEach<T>(this IEnumerable<T> enumerable, Action<T> op) {
            foreach (var item in enumerable) {
                op(item);
            }
        }
    }
}
