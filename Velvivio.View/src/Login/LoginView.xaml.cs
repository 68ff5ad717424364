/*
 * Shows the login page without a navigation bar or back button. Enter on the username moves focus
 * to the password, and Enter on the password runs the login command. On the first appearance it
 * initializes the SQLite cache and then loads the view model. On every appearance it resets the
 * progress display and subscribes to cache update request messages, each of which advances
 * _progress and updates the status text and progress bar. It unsubscribes on disappearing.
 */
using System;
using Autofac;
using Velvivio.Model.View;
using Velvivio.Service.Application;
using Velvivio.Service;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Attributes;
using Velvivio.Toolkit.Logging;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.Network;
using Velvivio.ViewModel.Login;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.Resource;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginView : ContentPage, ILoginView
    {
        /// <summary>
        /// Ensures cache initialization and the view model Load run once per page instance, not on
        /// every return to the page.
        /// </summary>
        private bool _isFirstAppearing = true;
        /// <summary>
        /// Static subscription key, shared by every LoginView instance.
        /// </summary>
        private static readonly object Subscriber = new object();

        private readonly ILoginViewModel _loginViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly IApplicationUpdaterService _applicationUpdaterService;
        private readonly ISQLiteCache _sqliteCache;
        /// <summary>
        /// Counts messages received since the last appearance; it is a double so the division below
        /// gives a fraction rather than an integer quotient.
        /// </summary>
        private double _progress;

        public LoginView(ILoginViewModel loginViewModel,
                         ICacheMessagingService cacheMessagingService,
                         IApplicationUpdaterService applicationUpdaterService,
                         ISQLiteCache sqliteCache)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);

            _loginViewModel           = loginViewModel;
            BindingContext            = _loginViewModel;
            UsernameField.Completed  += (sender, e) => PasswordField.Focus();
            // Completing the password runs the login command with a null parameter.
            PasswordField.Completed  += (sender, e) => loginViewModel.LoginCommand.Execute(null);
            _cacheMessagingService    = cacheMessagingService;
            _applicationUpdaterService       = applicationUpdaterService;
            _sqliteCache              = sqliteCache;

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            _progress                      = 0;
            StatusMessage.Text             = String.Empty;
            RequestProgressBar.Progress    = 0;

            if (_isFirstAppearing)
            {
                _isFirstAppearing = false;
                // Awaited so that the view model's Load only starts after the cache has been
                // initialized.
                await _sqliteCache.Initialize();
                (this.BindingContext as ILoginViewModel)?.Load();
            }

            // Each message carries a Tuple<string, int> of status text and total expected count;
            // e.g. the third message with a total of 12 sets the bar to 3 / 12 = 0.25.
            _cacheMessagingService.BindUpdateCacheRequest(Subscriber, (sender => {
                _progress++;
                // The explicit cast throws if a sender of any other type is published on this
                // channel.
                var (item1, item2) = (Tuple<string, int>)sender;
                var total          = item2;
                var newValue       = _progress / total;
                // The counter is incremented on the publishing thread, while the label and bar are
                // updated on the main thread.
                Device.BeginInvokeOnMainThread(() => {
                    StatusMessage.Text            = item1;
                    RequestProgressBar.Progress   = newValue;
                });
            }));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _cacheMessagingService.UnbindUpdateCacheRequest(Subscriber);
        }
    }
}
