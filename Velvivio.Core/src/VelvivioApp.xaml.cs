/*
 * Application root that sets localization from the UI language, loads its XAML and starts the IoC
 * bootstrapper with the platform services it receives. The bootstrapper is configured with those
 * services, its cache is set up, and then it runs. After that the app subscribes to connectivity
 * changes and sets IsStarted. The lifecycle overrides and the connectivity handler reach services
 * only through Resolver. Each checks Resolver.IsSet first and swallows any exception, so an event
 * arriving before or during startup does nothing.
 */
using FFImageLoading.Transformations;
using Velvivio.Service;
using Velvivio.Service.Application;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Manager;
using Velvivio.Service.Mail;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.Print;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Keyboard;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.UserMessage.ApplicationBadge;
using Velvivio.Toolkit.UserMessage.Notification;
using Syncfusion.XForms.RichTextEditor;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.Core
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VelvivioApp : Application
    {
        /// <summary>
        /// Static, so it is readable without the instance; it becomes true only as the last step of
        /// the constructor, after the bootstrapper has run.
        /// </summary>
        public static bool IsStarted = false;

        public VelvivioApp(IUserNotification userNotification, IApplicationBadgeService applicationBadgeService, IPrintService print, IMailService mail, ILauncherService launcherService, IKeyboardService keyboardService, IEnvironment environment, IConnectivity connectivity, IExceptionChecker exceptionChecker, IApplicationStoreManager applicationStoreManager)
        {
            // Changement de culture courante
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                // Only French also swaps the rich text editor resources; any language other than
                // fr or en keeps the default managers.
                case "fr":
                    Telerik.XamarinForms.Common.TelerikLocalizationManager.Manager = new TelerikLocalizationManager_FR();
                    RichTextEditorResourceManager.Manager = new System.Resources.ResourceManager("Velvivio.Core.SfRichTextEditor", this.GetType().Assembly);
                    break;
                case "en":
                    Telerik.XamarinForms.Common.TelerikLocalizationManager.Manager = new TelerikLocalizationManager_EN();
                    break;
            }

            InitializeComponent();

            // Include Xamarin community toolkit to assembly
            LinkerPleaseInclude();

            // Configuration and start ioc bootstrapper
            var bootstrapper = new Bootstrapper(this);
            // The platform implementations passed to the constructor are registered here, so this
            // must happen before Run.
            bootstrapper.ConfigureResolver(
                userNotification,
                applicationBadgeService,
                print,
                mail,
                launcherService,
                keyboardService,
                environment,
                connectivity,
                exceptionChecker,
                applicationStoreManager);

            // Configuration de la gestion du cache
            Bootstrapper.ConfigureCache();

            // Runs only after the resolver and cache have been configured.
            bootstrapper.Run();

            // The handler is static and relies on its own Resolver.IsSet check rather than on this
            // instance.
            Xamarin.Essentials.Connectivity.ConnectivityChanged += ConnectivityChanged;

            IsStarted = true;
        }

        protected override void OnSleep()
        {
            base.OnSleep();

            try
            {
                // A sleep event can arrive before the resolver is set, so the foreground flag is
                // only touched once it exists.
                if (Resolver.IsSet)
                {
                    Resolver.Resolve<IApplicationStateManager>().IsForeground = false;
                }
            }
            catch (Exception)
            {
                // Exception de resolution : avec l'ioc
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            try
            {
                if (!Resolver.IsSet)
                {
                    return;
                }

                // Queued network requests are replayed when the app comes back, before it is
                // marked as foreground again.
                Resolver.Resolve<INetworkRequestCacheService>().TryExecuteAll();

                Resolver.Resolve<IApplicationStateManager>().IsForeground = true;

                // Clears system notifications of the Notification type once the user is back in
                // the app.
                Resolver.Resolve<IUserMessageManager>().Notifier.DismissSystem(NotificationTypeEnum.Notification);
            }
            catch (Exception)
            {
                // Exception de resolution : avec l'ioc
            }
        }

        /// <summary>
        /// An async void event handler: all awaited work sits inside the try, so exceptions are
        /// caught here instead of escaping to the event source.
        /// </summary>
        private static async void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!Resolver.IsSet)
            {
                return;
            }

            // Only a change to full Internet access triggers work; None, Local or
            // ConstrainedInternet return at once.
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            try
            {
                // The topmost page of the main page's navigation stack, or null when the stack is
                // empty.
                var lastPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();

                // Si login on n'agit pas
                if (lastPage is Velvivio.Model.View.ILoginView)
                {
                    return;
                }

                var infoConnectedUser = await Resolver.Resolve<IUserService>().GetConnectedUser();

                // A Left result stops the sync, so no replay or cache update happens without a
                // connected user.
                if (infoConnectedUser.IsLeft)
                {
                    return;
                }

                var networkRequestCacheService = Resolver.Resolve<INetworkRequestCacheService>();

                var cacheManagerService = Resolver.Resolve<ICacheManagerService>();

                var newTodoTasksNotifier = Resolver.Resolve<INewTodoTasksNotifier>();

                // Pending requests are sent first, and only then are caches refreshed and new
                // tasks notified, each step awaited in turn.
                await networkRequestCacheService.TryExecuteAll();

                await cacheManagerService.UpdateAll(false);

                await newTodoTasksNotifier.Notify();
            }
            catch (Exception)
            {
                // Exception de resolution : avec l'ioc
            }
        }

        /// <summary>
        /// Creating these objects keeps the FFImageLoading transformation and the community toolkit
        /// Expander referenced for the linker; the instances themselves are discarded.
        /// </summary>
        void LinkerPleaseInclude()
        {
            var transformations = new RoundedTransformation();
            // Expander
            new Expander();
        }
    }
}
