using System.IO;

namespace JaldaVex.Helpers
{
    public class ImageHelper
    {
        /// <summary>
        /// Copies from the stream's current position to the end, then closes the input stream.
        /// </summary>
        public static byte[] StreamToArray(Stream input)
        {
            using (input)
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
