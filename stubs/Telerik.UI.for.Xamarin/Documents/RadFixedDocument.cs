// Stand-in for Telerik RadPdfProcessing RadFixedDocument/RadFixedPage: a document's pages and their sizes.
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
    }
}
