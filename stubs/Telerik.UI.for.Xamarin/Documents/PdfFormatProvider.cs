// Stand-in for Telerik RadPdfProcessing PdfFormatProvider: reads a PDF's pages, page sizes and text with PdfPig.
using System.IO;
using Telerik.Windows.Documents.Fixed.Model;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using Xamarin.Forms;

namespace Telerik.Windows.Documents.Fixed.FormatProviders.Pdf
{
    public class PdfFormatProvider
    {
        /// <summary>Reads the PDF from the stream's current position.</summary>
        public RadFixedDocument Import(Stream input)
        {
            var source = input;
            if (!input.CanSeek)
            {
                source = new MemoryStream();
                input.CopyTo(source);
                source.Position = 0;
            }

            var document = new RadFixedDocument();
            using (var pdf = PdfDocument.Open(source))
            {
                foreach (var page in pdf.GetPages())
                    document.Pages.Add(new RadFixedPage { Size = new Size(page.Width, page.Height), Text = ContentOrderTextExtractor.GetText(page) });
            }

            return document;
        }
    }
}
