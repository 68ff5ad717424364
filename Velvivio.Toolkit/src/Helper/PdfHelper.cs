using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Rendering.Skia;

namespace Velvivio.Toolkit.Helper
{
    public static class PdfHelper
    {
        /// <summary>
        /// Image of one page (index from 0) as JPEG bytes, the page rendered at one pixel a point on
        /// white. Left when the file cannot be read or the page does not exist.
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

                        document.AddSkiaPageFactory();
                        using (var bitmap = document.GetPageAsSKBitmap(pageIndex + 1, 1f, SKColors.White))
                        using (var image = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                        {
                            return Either.Right(image.ToArray());
                        }
                    }
                }
                catch (Exception)
                {
                    return Either.Left<byte[]>();
                }
            });
        }
    }
}
