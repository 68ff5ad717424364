using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace Velvivio.Toolkit.Helper
{
    public static class PdfHelper
    {
        /// <summary>
        /// Image of one page (index from 0), as JPEG or PNG bytes: the largest picture drawn on that
        /// page, which for a scanned or photographed document is the page itself. Left when the file
        /// cannot be read, the page does not exist or holds no picture.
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

                        return Either.Left<byte[]>();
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
    }
}
