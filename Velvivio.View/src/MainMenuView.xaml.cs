/*
 * Code-behind for the main menu page. It sets the injected view model as binding context and
 * forwards each list selection to it for navigation. Initialize awaits the view model's own
 * initialization.
 */
using System.Threading.Tasks;

using Velvivio.Model.View;
using Velvivio.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuView : ContentPage, IMainMenuView
    {
        private readonly MainMenuViewModel _mainMenuViewModel;

        #region Constructor

        public MainMenuView(MainMenuViewModel mainMenuViewModel)
        {
            InitializeComponent();

            _mainMenuViewModel = mainMenuViewModel;

            BindingContext = _mainMenuViewModel;
            
            MenuListView.ItemSelected += OnItemSelected;
        }

        #endregion

        #region Public methods

        public async Task Initialize()
        {
            await _mainMenuViewModel.Initialize();
        }

        #endregion

        #region Handles methods

        private async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            await _mainMenuViewModel.NavigateToMenuSelected(e.SelectedItem);

            // Clearing the selection raises ItemSelected again with a null item, which the guard
            // above ignores. It also lets the user pick the same entry again.
            MenuListView.SelectedItem = null;
        }

        #endregion
    }
}
