/*
 * Page that shows a changelog. Initialize passes the update type and startup flag to the view
 * model. The web view's navigation events toggle a loading label, and back closes the popup
 * through the navigation manager.
 */
using System;
using Velvivio.Model.View.Popup;
using Velvivio.Model.Version;
using Velvivio.ViewModel.Changelog;
using Velvivio.ViewModel.Navigation;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Changelog
{
	public partial class ChangelogPopup : ContentPage, IChangelogPopup
	{
		private readonly IChangelogViewModel _changelogViewModel;
		private readonly INavigationManager _navigationManager;

		public ChangelogPopup(
			IChangelogViewModel changelogViewModel,
			INavigationManager navigationManager)
		{
			InitializeComponent();

			_changelogViewModel = changelogViewModel;
			_navigationManager = navigationManager;

			BindingContext = _changelogViewModel;
		}

		public void Initialize(UpdateTypeEnum type, bool isStartup)
		{
			_changelogViewModel.Initialize(type, isStartup);
		}

		private void WebviewNavigating(object sender, WebNavigatingEventArgs e)
		{
			// The label is shown when navigation starts and hidden again in WebviewNavigated.
			LabelLoading.IsVisible = true;
		}

		private void WebviewNavigated(object sender, WebNavigatedEventArgs e)
		{
			LabelLoading.IsVisible = false;
		}

		protected override bool OnBackButtonPressed()
		{
			try
			{
				// The popup is closed through the navigation manager before the base result is
				// returned. If closing throws, the press is consumed with true.
				_navigationManager.CloseChangelogPopup();
				return base.OnBackButtonPressed();
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
