/*
 * Code-behind for the part search page in list form. It binds to the injected search view model
 * and forwards search completion, manufacturer focus, row taps and back presses to it. Initialize
 * passes on whether the search runs in select mode.
 */
using System;
using Velvivio.Model.Catalog;
using Velvivio.Model.View;
using static Velvivio.Toolkit.Extensions.StringExtension;
using Velvivio.ViewModel.Catalog;
using Velvivio.ViewModel.Part.Search;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Catalog
{
	
	public partial class PartSearchListView : ContentPage, IPartSearchView
	{
		private readonly IPartSearchViewModel _partSearchViewModel;

		public PartSearchListView(
			IPartSearchViewModel partSearchViewModel)
		{
			InitializeComponent();

			_partSearchViewModel = partSearchViewModel;
			BindingContext = _partSearchViewModel;

			SearchField.Completed += (sender, e) =>
			{
				// Runs the search only when the command allows it. The typed text is the execution
				// argument.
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

			// Nothing happens for an empty or null manufacturer text, or when focus is lost.
			if (e.IsFocused && !search.IsNullOrEmpty()) _partSearchViewModel.ShowPartManufacturers(Manufacturer.Text);
		}

		private async void OnListItemTapped(object sender, ItemTapEventArgs e)
		{
			if (!(e.Item is ICatalogItem item)) return;

			// Parent rows open a category. Other rows select the part.
			if (item is CatalogParentItemViewModel)
				await _partSearchViewModel.OpenCategory(item);
			else
				await _partSearchViewModel.SelectPart(item);

			// Resetting the selection after the awaited call allows the same row to be tapped
			// again.
			ChildrenListView.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				// Outside the root, the view model goes back one level and the press is consumed
				// by returning true.
				if (_partSearchViewModel.CurrentIsRoot) return base.OnBackButtonPressed();

				Device.BeginInvokeOnMainThread(async () => { await _partSearchViewModel.GoBack(); });

				return true;
			}
			catch (Exception)
			{
				// An exception still consumes the back press.
				return true;
			}
		}
	}
}
