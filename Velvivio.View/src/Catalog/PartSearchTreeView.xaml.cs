/*
 * Code-behind for the part search page in tree form. It shares its search, manufacturer-focus,
 * select-mode and back handling with the list form, but ignores taps on parent items. Only other
 * items are selected.
 */
using System;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using static Velvivio.Toolkit.Extensions.StringExtension;
using Velvivio.ViewModel.Catalog;
using Velvivio.ViewModel.Part.Search;
using Telerik.XamarinForms.DataControls.TreeView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Catalog
{
	
	public partial class PartSearchTreeView : ContentPage, IPartSearchView
	{
		private readonly IPartSearchViewModel _partSearchViewModel;

		public PartSearchTreeView(
			IPartSearchViewModel partSearchViewModel)
		{
			InitializeComponent();

			_partSearchViewModel = partSearchViewModel;
			BindingContext = _partSearchViewModel;

			SearchField.Completed += (sender, e) =>
			{
				// The command is checked with null and run with the search field's text.
				if (partSearchViewModel.SearchCommand.CanExecute(null))
					partSearchViewModel.SearchCommand.Execute(SearchField.Text);
			};
		}

		public void Initialize(bool isSelectMode)
		{
			_partSearchViewModel.Initialize(isSelectMode);
		}

		private void EntryManufacturerFocused(object sender, FocusEventArgs e)
		{
			var search = Manufacturer.Text;

			if (e.IsFocused && !search.IsNullOrEmpty()) _partSearchViewModel.ShowPartManufacturers(Manufacturer.Text);
		}

		private void OnItemTapped(object sender, TreeViewItemEventArgs e)
		{
			if (!(e.Item is ICatalogItem item)) return;
			// Parent items are skipped here. Any other catalog item is passed to SelectPart.
			if (!(item is CatalogParentItemViewModel)) _partSearchViewModel.SelectPart(item);
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				// At the root, the default back behavior applies. Otherwise one level is popped
				// and true is returned.
				if (_partSearchViewModel.CurrentIsRoot) return base.OnBackButtonPressed();

				Device.BeginInvokeOnMainThread(async () => { await _partSearchViewModel.GoBack(); });

				return true;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
