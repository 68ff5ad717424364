/*
 * Page for filtering part searches by manufacturer. Initialize pre-fills the entry text. Each time
 * the page appears, it focuses the entry, loads the view model's data, and subscribes so that
 * every cache update reloads that data. It unsubscribes when it disappears, so cache-driven
 * reloads happen only while the page is shown.
 */
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.Part.Search;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Catalog
{
	public partial class PartSearchFilterByManufacturerView : ContentPage, IPartSearchFilterByManufacturerView
	{
		/// <summary>
		/// The same static key is used to bind and unbind the cache subscription for every instance
		/// of this page.
		/// </summary>
		private static readonly object Subscriber = new object();

		private readonly IPartSearchFilterByManufacturerViewModel _partSearchFilterByManufacturerViewModel;
		private readonly ICacheMessagingService _cacheMessagingService;

		public PartSearchFilterByManufacturerView(
			IPartSearchFilterByManufacturerViewModel partSearchFilterByManufacturerViewModel,
			ICacheMessagingService cacheMessagingService)
		{
			InitializeComponent();

			_partSearchFilterByManufacturerViewModel = partSearchFilterByManufacturerViewModel;
			_cacheMessagingService = cacheMessagingService;
			BindingContext = partSearchFilterByManufacturerViewModel;
		}

		public void Initialize(string manufacturerSearched)
		{
			ManufacturerEntry.Text = manufacturerSearched;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			ManufacturerEntry.Focus();

			_partSearchFilterByManufacturerViewModel.LoadData();

			// Each appearance binds again. The unbind in OnDisappearing uses the same key.
			_cacheMessagingService.BindUpdateCache(Subscriber, sender =>
			{
				_partSearchFilterByManufacturerViewModel.LoadData();
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_cacheMessagingService.UnbindUpdateCache(Subscriber);
		}
	}
}
