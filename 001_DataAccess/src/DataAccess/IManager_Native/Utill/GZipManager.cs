/*
 * Converts text to base64 of gzip-compressed UTF-8 and back; PacketManager runs UnZip on every
 * server reply.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace IManager_Native.Utill
{
    /// <summary>
    /// 문자열 -> gzip -> base64, 그리고 그 반대
    /// </summary>
    public static class GZipManager
    {
        public static string Zip(string text)
        {
            using (var output = new MemoryStream())
            {
                // The gzip stream must be disposed before ToArray, since closing it writes the
                // final block and trailer; ToArray still works on the MemoryStream after it is
                // closed.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string UnZip(string zipped)
        {
            // Input that is not base64 throws FormatException, and bytes that are not gzip throw
            // InvalidDataException.
            using (var input = new MemoryStream(Convert.FromBase64String(zipped)))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
