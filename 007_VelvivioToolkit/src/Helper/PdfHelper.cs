using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace Velvivio.Toolkit.Helper
{
    public static class PdfHelper
    {
        /// <summary>
        /// Image of one page (index from 0), as JPEG or PNG bytes: the largest picture drawn on that
        /// page, which for a scanned or photographed document is the page itself. With no page
        /// renderer here, a page that draws no picture (text only) gives a blank white PNG of the
        /// page's proportions (one pixel a point), so every existing page has an image. Left when
        /// the file cannot be read or the page does not exist.
        /// </summary>
        public static Task<IRight<byte[]>> ExportAsImage(FileInfo pdfFile, int pageIndex)
        {
            return Task.Run(() =>
            {
                try
                {
                    using (var document = PdfDocument.Open(pdfFile.FullName))
                    {
                        if (pageIndex < 0 || pageIndex >= document.NumberOfPages)
                        {
                            return Either.Left<byte[]>();
                        }

                        var page = document.GetPage(pageIndex + 1);
                        var images = page.GetImages()
                                         .OrderByDescending(image => image.WidthInSamples * image.HeightInSamples);

                        foreach (var image in images)
                        {
                            var bytes = GetImageBytes(image);

                            if (bytes != null)
                            {
                                return Either.Right(bytes);
                            }
                        }

                        return Either.Right(BlankPng((int)Math.Ceiling(page.Width), (int)Math.Ceiling(page.Height)));
                    }
                }
                catch (Exception)
                {
                    return Either.Left<byte[]>();
                }
            });
        }

        /// <summary>
        /// A JPEG stored as is in the file is returned unchanged; other pictures are converted to
        /// PNG when PdfPig can decode them. Null when neither works.
        /// </summary>
        private static byte[]? GetImageBytes(IPdfImage image)
        {
            var raw = image.RawBytes.ToArray();

            if (raw.Length > 2 && raw[0] == 0xFF && raw[1] == 0xD8)
            {
                return raw;
            }

            return image.TryGetPng(out var png) ? png : null;
        }

        /// <summary>
        /// A white 8-bit greyscale PNG of the given size: unfiltered rows, zlib-compressed.
        /// </summary>
        private static byte[] BlankPng(int width, int height)
        {
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = Enumerable.Repeat((byte)255, width + 1).ToArray();
                row[0] = 0;
                for (var y = 0; y < height; y++)
                {
                    zlib.Write(row);
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            foreach (var (type, data) in new[] { ("IHDR", header), ("IDAT", pixels.ToArray()), ("IEND", Array.Empty<byte>()) })
            {
                var chunk = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                var crc = 0xFFFFFFFFu;
                foreach (var b in chunk)
                {
                    crc ^= b;
                    for (var k = 0; k < 8; k++)
                    {
                        crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
                    }
                }

                var number = new byte[4];
                BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
                png.Write(number);
                png.Write(chunk);
                BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
                png.Write(number);
            }

            return png.ToArray();
        }
    }
}
