/*
 * Shows a PDF loaded by the view model and, on iOS, fits the viewport to the width of the first
 * page. The caller runs the post-init that Initialization builds, which sets the viewer Source
 * only when the result is right. A Document change then triggers the viewport adjustment, whose
 * handler is detached when the page disappears.
 */
using System.Linq;

using Velvivio.Model.View;
using Velvivio.ViewModel.InterventionReport;

using Telerik.XamarinForms.PdfViewer;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.InterventionReport
{
	public partial class InterventionReportPdfView : ContentPage, IInterventionReportPdfView
	{
	    private readonly IInterventionReportPdfViewModel _interventionReportPdfViewModel;

		public InterventionReportPdfView(IInterventionReportPdfViewModel interventionReportPdfViewModel)
		{
			InitializeComponent();
		    _interventionReportPdfViewModel = interventionReportPdfViewModel;
			BindingContext = _interventionReportPdfViewModel;
			PdfViewer.PropertyChanged += PdfViewerPropertyChanged;
		}

		public CustomInitialization Initialization(System.Guid interventionReportId)
		{
			return CustomInitialization.CreatePostInit(async () =>
			{
				var right = await _interventionReportPdfViewModel.Initialize(interventionReportId);
				if (right.IsRight)
				{
					PdfViewer.Source = right.R;
				}
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Detaches the handler attached in the constructor.
			PdfViewer.PropertyChanged -= PdfViewerPropertyChanged;
		}
		
		private void PdfViewerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (Device.RuntimePlatform == Device.iOS && e.PropertyName == "Document")
			{
				var document = PdfViewer.Document;
				if (document != null && document.Pages.Count > 0)
				{
					// Offsets the viewport by half the gap between the widest page and the first
					// page, so a widest page of 800 and a first page of 600 give x = 100. When no
					// page is wider, the viewport starts at 0.
					var maxWidth = document.Pages.Select(p => p.Size.Width).Max();
					if (maxWidth > document.Pages[0].Size.Width)
					{
						var x = (maxWidth - document.Pages[0].Size.Width) / 2;
						PdfViewer.ChangeViewport(new Rectangle(x, 0, document.Pages[0].Size.Width, 0));
					}
					else
					{
						PdfViewer.ChangeViewport(new Rectangle(0, 0, document.Pages[0].Size.Width, 0));
					}
				}
			}
		}
	}
}
