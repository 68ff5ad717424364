/*
 * A popup that shows an intervention summary through its view model and sizes its rich editor to
 * the popup. Initialize passes the intervention on to the view model. The back button closes the
 * popup through the navigation manager, and each size change recomputes the editor height on the
 * main thread.
 */
using System.Threading.Tasks;
using Velvivio.Model.Intervention;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit.Extensions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.View.Intervention
{
	public partial class InterventionSummaryPopup : IInterventionSummaryPopup
	{
	    private readonly INavigationManager _navigationManager;
	    private readonly IInterventionSummaryViewModel _interventionSummaryViewModel;

		public InterventionSummaryPopup(
		    INavigationManager navigationManager,
		    IInterventionSummaryViewModel interventionSummaryViewModel)
		{
			InitializeComponent();
			_navigationManager = navigationManager;
			_interventionSummaryViewModel = interventionSummaryViewModel;
			BindingContext = interventionSummaryViewModel;
			SizeChanged += PopupSizeChanged;
		}

		public async Task Initialize(IIntervention intervention)
		{
		    await _interventionSummaryViewModel.Initialize(intervention);
		}

		protected override bool OnBackButtonPressed()
		{
		    try
		    {
                // The popup is closed through the navigation manager before the base handling
                // runs; if either step throws, the press is reported as handled.
                _navigationManager.ClosePopup();
			    return base.OnBackButtonPressed();
            }
		    catch (System.Exception)
		    {
		        return true; // Permet d'éviter le crash en Android car il semble que l'événement soit déclenché 2 fois en Android
		    }
		}
		
		private void PopupSizeChanged(object sender, System.EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// With the expected three children the editor takes the height left after the
				// measured controls and a 35-unit margin, e.g. 700 - 150 - 35 = 515; any other
				// count gives a fixed 300.
				if (InterventionSummaryContainer.Children.Count == 3)
				{
					var controlsHeight = InterventionSummaryContainer.Height(2);
					RichEditor.HeightRequest = Height - controlsHeight - 35;
				}
				else
				{
					RichEditor.HeightRequest = 300;
				}
			});
		}
	}
}
