/*
 * Undoes a Base64-then-GZip packing of UTF-8 text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AssistanceApp.Helpers
{
    public static class Utilities
    {
        /// <summary>
        /// Base64 of GZip-compressed UTF-8 text back to the text.
        /// </summary>
        public static string DecompressString(string compressed)
        {
            // The decoded bytes are wrapped in memory and read whole through the GZip stream.
            // Malformed Base64 throws before any decompression, and the using blocks dispose the
            // streams innermost first.
            using (var input = new MemoryStream(Convert.FromBase64String(compressed)))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
