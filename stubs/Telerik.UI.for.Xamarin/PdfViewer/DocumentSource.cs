// Stand-in for Telerik UI for Xamarin PdfViewer document sources: what a RadPdfViewer shows.
using Telerik.Windows.Documents.Fixed.Model;

namespace Telerik.XamarinForms.PdfViewer
{
    public abstract class DocumentSource
    {
        public abstract RadFixedDocument Document { get; }
    }

    public class FixedDocumentSource : DocumentSource
    {
        public FixedDocumentSource(RadFixedDocument document)
        {
            Document = document;
        }

        public override RadFixedDocument Document { get; }
    }
}
