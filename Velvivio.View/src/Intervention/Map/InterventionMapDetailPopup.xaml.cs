/*
 * A popup that shows one intervention's details on the map screen, with customer requests and
 * internal notes in two rich editors. The view model receives the intervention through Initialize.
 * The back button and the close button both close the popup with the same
 * CloseInterventionMapDetailPopup(false) call. Each size change splits the free height between the
 * two editors on the main thread.
 */
using Velvivio.Model.Intervention;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Intervention.Map;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit.Extensions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.View.Intervention.Map
{
    public partial class InterventionMapDetailPopup : IInterventionMapDetailPopup
    {
        private readonly IInterventionMapDetailPopupModel _interventionMapDetailPopupModel;
        private readonly INavigationManager _navigationManager;

        public InterventionMapDetailPopup(
            IInterventionMapDetailPopupModel interventionMapDetailPopupModel,
            INavigationManager navigationManager)
        {
            InitializeComponent();
            _interventionMapDetailPopupModel = interventionMapDetailPopupModel;
            _navigationManager = navigationManager;
            BindingContext = _interventionMapDetailPopupModel;
            SizeChanged += PopupSizeChanged;
        }
        
        public void Initialize(IIntervention intervention)
        {
            _interventionMapDetailPopupModel.Initialize(intervention);
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                // Closes through the navigation manager before base handling; if either step
                // throws, the press counts as handled.
                _navigationManager.CloseInterventionMapDetailPopup(false);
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
                // With six children the two editors split whatever height is left after the
                // measured controls, with no margin, e.g. (900 - 300) / 2 = 300 each; any other
                // count gives both editors a fixed 300.
                if (Container.Children.Count == 6)
                {
                    var controlsHeight = Container.Height(2, 4);
                    RichEditorCustomerRequests.HeightRequest = (Height - controlsHeight) / 2;
                    RichEditorInternalNotes.HeightRequest = (Height - controlsHeight) / 2;
                }
                else
                {
                    RichEditorCustomerRequests.HeightRequest = 300;
                    RichEditorInternalNotes.HeightRequest = 300;
                }
            });
        }
        /// <summary>
        /// Uses the same close call as the back button.
        /// </summary>
        private void OnCloseButtonTapped(object sender, System.EventArgs e)
        {
            _navigationManager.CloseInterventionMapDetailPopup(false);
        }
    }
}
