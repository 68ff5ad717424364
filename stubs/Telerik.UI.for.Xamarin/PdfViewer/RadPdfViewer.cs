// Stand-in for Telerik UI for Xamarin RadPdfViewer: a plain ContentView holding the document of its source and the requested viewport.
using Telerik.Windows.Documents.Fixed.Model;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    public class RadPdfViewer : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(DocumentSource), typeof(RadPdfViewer),
            propertyChanged: (b, o, n) => ((RadPdfViewer)b).Document = ((DocumentSource)n)?.Document);

        private static readonly BindablePropertyKey DocumentPropertyKey = BindableProperty.CreateReadOnly(
            nameof(Document), typeof(RadFixedDocument), typeof(RadPdfViewer), null);

        public static readonly BindableProperty DocumentProperty = DocumentPropertyKey.BindableProperty;

        public DocumentSource Source
        {
            get => (DocumentSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public RadFixedDocument Document
        {
            get => (RadFixedDocument)GetValue(DocumentProperty);
            private set => SetValue(DocumentPropertyKey, value);
        }

        /// <summary>The document area last brought into view, in points.</summary>
        public Rectangle Viewport { get; private set; }

        public void ChangeViewport(Rectangle viewport)
        {
            Viewport = viewport;
        }
    }
}
