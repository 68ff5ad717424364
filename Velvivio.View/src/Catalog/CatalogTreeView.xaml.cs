/*
 * Code-behind for the tree form of the catalog page. It binds to the same kind of view model as
 * the list page and forwards search, manufacturer focus and back presses the same way. Only taps
 * on items that are not parent items open a part.
 */
using System;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using static Velvivio.Toolkit.Extensions.StringExtension;
using Velvivio.ViewModel.Catalog;
using Telerik.XamarinForms.DataControls.TreeView;
using Xamarin.Forms;

namespace Velvivio.View.Catalog
{
	
	public partial class CatalogTreeView : ContentPage, ICatalogView
	{
		private readonly ICatalogViewModel _catalogViewModel;

		public CatalogTreeView(
			ICatalogViewModel catalogViewModel)
		{
			InitializeComponent();

			_catalogViewModel = catalogViewModel;
			BindingContext = _catalogViewModel;

			SearchField.Completed += (sender, e) =>
			{
				// CanExecute is checked with null, while Execute gets the text from the search
				// field.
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

			if (e.IsFocused && !search.IsNullOrEmpty()) _catalogViewModel.ShowPartManufacturers(Manufacturer.Text);
		}

		private async void OnTreeItemTapped(object sender, TreeViewItemEventArgs e)
		{
			if (!(e.Item is ICatalogItem item)) return;
			// Taps on parent items are ignored here. Every other catalog item is shown as a part.
			if (!(item is CatalogParentItemViewModel)) await _catalogViewModel.ShowPart(item);
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				// Away from the root, back goes up one level in the view model, and true cancels
				// the default back action.
				if (_catalogViewModel.CurrentIsRoot) return base.OnBackButtonPressed();

				Device.BeginInvokeOnMainThread(async () => { await _catalogViewModel.GoBack(); });

				return true;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
