/*
 * Xamarin.Forms page for catalogs that binds its XAML to the injected view model, defers
 * initialization to it, and forwards list item taps to it.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Catalog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CustomInitialization = Velvivio.Model.View.CustomInitialization;
using Telerik.XamarinForms.DataControls.ListView;

namespace Velvivio.View.Catalog
{
    public partial class CatalogsView : ContentPage, ICatalogsView
    {
        private readonly ICatalogsViewModel _catalogsViewModel;

        public CatalogsView(ICatalogsViewModel catalogsViewModel)
        {
            InitializeComponent();
            _catalogsViewModel = catalogsViewModel;
            // The XAML bindings resolve against the view model, so this must follow
            // InitializeComponent.
            BindingContext = _catalogsViewModel;
        }

        public CustomInitialization Initialization()
        {
            return _catalogsViewModel.Initialization();
        }

        private void OnInterventionTapped(object sender, ItemTapEventArgs e)
        {
            // Taps on null or non-catalog items are ignored.
            if (!(e.Item is Model.Catalog.ICatalog catalog)) return;

            _catalogsViewModel.ShowCatalog(catalog, false);
        }
    }
}
