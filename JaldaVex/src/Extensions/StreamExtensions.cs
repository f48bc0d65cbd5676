/*
 * Reads a whole seekable stream into a byte array: it rewinds to position 0 and loops on Read
 * until Length bytes have been filled.
 */
using System;
using System.IO;

namespace JaldaVex.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(this Stream stream)
        {
            stream.Position = 0;
            var buffer = new byte[stream.Length];
            var totalBytesCopied = 0;

            while (totalBytesCopied < stream.Length)
                totalBytesCopied += stream.Read(buffer, totalBytesCopied, Convert.ToInt32(stream.Length) - totalBytesCopied);

            return buffer;
        }
    }
}
