/*
 * Concatenates byte arrays in argument order into one new array, so [1,2] and [3] give [1,2,3].
 */
using System;

namespace App.Utils {
    class ArrayUtil {
        internal static byte[] Combine(params byte[][] source) {
            if (source.Length == 0) {
                return Array.Empty<byte>();
            }

            // A single array is returned as the same instance, not a copy, so writes to the result
            // change the caller's array.
            if (source.Length == 1) {
                return source[0];
            }

            // A null element makes this loop throw NullReferenceException.
            var totalLength = 0;
            for (var i = 0; i < source.Length; ++i) {
                totalLength += source[i].Length;
            }
            var offset = 0;
            var ret = new byte[totalLength];
            for (var i = 0; i < source.Length; ++i) {
                Buffer.BlockCopy(source[i], 0, ret, offset, source[i].Length);
                offset += source[i].Length;
            }
            return ret;
        }
    }
}
