/*
 * Code-behind for the settings menu page. It binds the injected view model and hands each list
 * selection to it for navigation, clearing the selection afterwards. Initialize delegates to the
 * view model.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Settings;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage, ISettingsView
    {
        private readonly ISettingsViewModel _settingsViewModel;

        #region Constructor

        public SettingsView(ISettingsViewModel settingsViewModel)
        {
            InitializeComponent();

            _settingsViewModel = settingsViewModel;

            BindingContext = settingsViewModel;
            
            SettingsListView.ItemSelected += OnItemSelected;
        }

        #endregion

        #region Public methods

        public void Initialize()
        {
            _settingsViewModel.Initialize();
        }

        #endregion

        #region Handles methods

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Null selections come from the reset below and are ignored.
            if (e.SelectedItem == null)
                return;

            await _settingsViewModel.NavigateToMenuSelected(e.SelectedItem);

            // Reset after navigation is awaited so the same entry can be chosen again on return.
            SettingsListView.SelectedItem = null;
        }

        #endregion
    }
}
