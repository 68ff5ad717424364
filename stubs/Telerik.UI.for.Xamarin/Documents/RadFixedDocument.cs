// Stand-in for Telerik RadPdfProcessing RadFixedDocument/RadFixedPage: a document's pages, their sizes and text.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.Windows.Documents.Fixed.Model
{
    public class RadFixedDocument
    {
        public IList<RadFixedPage> Pages { get; } = new List<RadFixedPage>();
    }

    public class RadFixedPage
    {
        /// <summary>Page size in points.</summary>
        public Size Size { get; set; }

        /// <summary>The page's text as PdfPig reads it, which the host's screen prints.</summary>
        public string Text { get; set; }
    }
}
