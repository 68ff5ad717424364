/*
 * Code-behind for a catalog page that shows categories as a list. It binds the page to the
 * injected view model and hands every user action to it: finishing a search, focusing the
 * manufacturer field, tapping a row and pressing back. The view model's current position decides
 * what back does.
 */
using System;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using static Velvivio.Toolkit.Extensions.StringExtension;
using Velvivio.ViewModel.Catalog;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Velvivio.View.Catalog
{
	
	public partial class CatalogListView : ContentPage, ICatalogView
	{
		private readonly ICatalogViewModel _catalogViewModel;

		public CatalogListView(
			ICatalogViewModel catalogViewModel)
		{
			InitializeComponent();

			_catalogViewModel = catalogViewModel;
			BindingContext = _catalogViewModel;

			SearchField.Completed += (sender, e) =>
			{
				// CanExecute is asked with null, but Execute receives the typed search text.
				if (catalogViewModel.SearchCommand.CanExecute(null))
					catalogViewModel.SearchCommand.Execute(SearchField.Text);
			};
		}

		public CustomInitialization Initialization(ICatalog catalog, bool mustBePreInit)
		{
			return _catalogViewModel.Initialization(catalog, mustBePreInit);
		}

		private void EntryManufacturerFocused(object sender, FocusEventArgs e)
		{
			var search = Manufacturer.Text;

			// Opens the manufacturer list only when the field gains focus and already holds text.
			// An empty or null field does nothing.
			if (e.IsFocused && !search.IsNullOrEmpty()) _catalogViewModel.ShowPartManufacturers(Manufacturer.Text);
		}

		private async void OnListItemTapped(object sender, ItemTapEventArgs e)
		{
			if (!(e.Item is ICatalogItem item)) return;

			// Parent items open as a category. Any other catalog item opens as a part.
			if (item is CatalogParentItemViewModel)
				await _catalogViewModel.OpenCategory(item);
			else
				await _catalogViewModel.ShowPart(item);

			// Clearing the selection after the awaited call lets the same row be tapped again.
			ChildrenListView.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				// At the root, the default back handling runs. Elsewhere the page goes up one
				// level, and returning true cancels the default back action.
				if (_catalogViewModel.CurrentIsRoot) return base.OnBackButtonPressed();

				Device.BeginInvokeOnMainThread(async () => { await _catalogViewModel.GoBack(); });

				return true;
			}
			catch (Exception)
			{
				// Any exception is swallowed, and the back press is still consumed.
				return true;
			}
		}
	}
}
