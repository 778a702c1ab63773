/*
 * Both methods leave the caller's stream open, so the caller positions and disposes it, for
 * example to rewind after compressing and read the data back.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;

namespace BelleLix.Utilities.Compression
{
    /// <summary>
    /// Writes text to a stream as GZip-compressed UTF-8, and reads it back.
    /// </summary>
    public static class CompressionHelper
    {
        public static void CompressToStream(string text, Stream stream)
        {
            // With IsStreamOwner false, disposing the writer closes only the gzip layer, which
            // finishes the compressed data, and keeps the caller's stream usable.
            var gzip = new GZipOutputStream(stream) { IsStreamOwner = false };
            // UTF8Encoding(false) writes no byte order mark before the text.
            using (var writer = new StreamWriter(gzip, new UTF8Encoding(false)))
            {
                writer.Write(text);
            }
        }

        public static string DecompressFromStream(Stream stream)
        {
            var gzip = new GZipInputStream(stream) { IsStreamOwner = false };
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
