/*
 * Compresses and decompresses whole byte arrays in memory with GZip.
 */
using System.IO;
using System.IO.Compression;

namespace App.Utils {
    class GZipUtil {
        internal static byte[] Compress(byte[] data) {
            using (var ms = new MemoryStream()) {
                // leaveOpen is true so closing the GZip stream does not close the MemoryStream
                // that still has to be read.
                var gzip = new GZipStream(ms, CompressionMode.Compress, true);
                gzip.Write(data, 0, data.Length);
                // Close flushes the remaining compressed data and the GZip trailer; reading ms
                // before it would give an incomplete stream.
                gzip.Close();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The whole decompressed output is held in memory before being returned.
        /// </summary>
        internal static byte[] Decompress(byte[] data) {
            using (var dms = new MemoryStream()) {
                using (var ms = new MemoryStream(data)) {
                    using (var gzip = new GZipStream(ms, CompressionMode.Decompress, true)) {
                        gzip.CopyTo(dms);
                        return dms.ToArray();
                    }
                }
            }
        }
    }
}
