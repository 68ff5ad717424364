/*
 * Shows an invoice PDF in a Telerik PdfViewer bound to the invoice PDF view model. Initialization
 * returns a deferred step that loads the invoice through the view model and assigns the result as
 * the viewer source. On iOS, each change of the viewer's Document shifts the viewport
 * horizontally, based on the first page's width and the widest page's width. The Document handler
 * is attached in the constructor and detached in OnDisappearing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Velvivio.Model.View;
using Velvivio.ViewModel.Invoice;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Invoice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicePdfView : ContentPage, IInvoicePdfView
    {
        private readonly IInvoicePdfViewModel _invoicePdfViewModel;

        public InvoicePdfView(IInvoicePdfViewModel invoicePdfViewModel)
        {
            InitializeComponent();
            _invoicePdfViewModel            = invoicePdfViewModel;
            BindingContext                  = _invoicePdfViewModel;
            PdfViewer.PropertyChanged      += PdfViewerPropertyChanged;
        }

        /// <summary>
        /// The caller must run the returned post-init action; only a Right result sets the source,
        /// and a Left result leaves the viewer empty without further action here.
        /// </summary>
        public CustomInitialization Initialization(Guid invoiceId)
        {
            return CustomInitialization.CreatePostInit(async () => {
                var result = await _invoicePdfViewModel.Initialize(invoiceId);
                if (result.IsRight)
                {
                    PdfViewer.Source = result.R;
                }
            });
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Because the handler is attached only in the constructor, the page no longer adjusts
            // the viewport if it appears again after this.
            PdfViewer.PropertyChanged -= PdfViewerPropertyChanged;
        }
        
        private void PdfViewerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Device.RuntimePlatform != Device.iOS || e.PropertyName != nameof(PdfViewer.Document))
            {
                return;
            }

            var document = PdfViewer.Document;
            
            // The guard keeps Max and Pages[0] from failing on a missing or empty document.
            if (document == null || document.Pages.Count <= 0)
            {
                return;
            }
            
            var maxWidth = document.Pages.Select(p => p.Size.Width).Max();

            if (maxWidth > document.Pages[0].Size.Width)
            {
                // Half the width difference, e.g. a widest page of 800 and a first page of 600
                // give a viewport starting at x = 100 with width 600.
                var deltaX = (maxWidth - document.Pages[0].Size.Width) / 2;
                PdfViewer.ChangeViewport(new Rectangle(deltaX, 0, document.Pages[0].Size.Width, 0));
            }
            else
            {
                // The first page is already the widest, so the viewport starts at x = 0 with the
                // first page's width.
                PdfViewer.ChangeViewport(new Rectangle(0, 0, document.Pages[0].Size.Width, 0));
            }
        }
    }
}
