/*
 * Reads streams into byte arrays or into new MemoryStreams positioned at 0 for reading, and each
 * copy is owned by the caller.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.Toolkit.Extensions
{
    public static class StreamExtension
	{
		public static byte[] ReadAllBytes(this Stream stream)
		{
			// A MemoryStream returns its whole content whatever its Position; other streams are
			// read from their current position.
			if (stream is MemoryStream ms)
				return ms.ToArray();

			using (var memStream = new MemoryStream())
			{
				stream.CopyTo(memStream);
				memStream.Position = 0;
				return memStream.ToArray();
			}
		}

		/// <summary>
		/// Reading Length requires a seekable stream.
		/// </summary>
		public static bool IsEmpty(this Stream stream) => stream == null || stream == Stream.Null || stream.Length == 0;

		public static Stream Copy(this Stream stream) => new MemoryStream(stream.ReadAllBytes()){ Position = 0 };

        public static async Task<MemoryStream> CopyToMemory(this Stream stream)
        {   
            // Rewinding a seekable source copies its whole content even if it was read before; a
            // non-seekable one is copied from where it stands.
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            
            var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            
            if (memoryStream.CanSeek)
            {
                memoryStream.Seek(0, SeekOrigin.Begin);
            }

            return memoryStream;
        }
    }
}
