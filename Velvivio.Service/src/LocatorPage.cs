/*
 * Builds and caches the app's two root pages: a login navigation page, and a flyout page whose
 * detail is the planning view and whose flyout is the main menu. Views and the navigation
 * container come from the Resolver. The login page is created on first access and then reused. The
 * flyout page is cached only after RenewFlyoutPage gets through every step, so GetFlyoutPage
 * returns null until a renewal succeeds unless it is told to renew.
 */
using Autofac;
using Xamarin.Forms;
using Velvivio.Model.View;
using Velvivio.Resource;
using System.Threading.Tasks;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Service
{
    public static class LocatorPage
    {
        private static FlyoutPage _flyoutPage;
        private static NavigationPage _navigationLoginPage;

        public static NavigationPage NavigationLoginPage
        {
            get
            {
                // Built once on first read; every later read returns that same page instance.
                if (_navigationLoginPage != null)
                {
                    return _navigationLoginPage;
                }

                _navigationLoginPage = new NavigationPage((Page)Resolver.Resolve<ILoginView>())
                {
                    BarTextColor = StyleHelper.BarTextColor,
                    BarBackgroundColor = StyleHelper.BarNavigationColor
                };

                return _navigationLoginPage;
            }
        }

        public static async Task<FlyoutPage> GetFlyoutPage(bool withRenew = false)
        {
            if (_flyoutPage != null)
            {
                return _flyoutPage;
            }

            // With nothing cached and withRenew false, the caller gets null, not a new page.
            if (withRenew)
            {
                return await RenewFlyoutPage();
            }

            return null;
        }

        public static async Task<FlyoutPage> RenewFlyoutPage()
        {
            var planningView = Resolver.Resolve<IPlanningView>();
            var planningPage = planningView as Page;
            if (planningPage == null)
            {
                return null;
            }

            // The planning view is initialized before it is wrapped. Any failed lookup below
            // returns null and leaves the previously cached flyout page untouched.
            await planningView.Initialize().RunOnThread();

            var navigationDetailPage = new NavigationPage(planningPage)
            {
                BarTextColor = StyleHelper.BarTextColor,
                BarBackgroundColor = StyleHelper.BarNavigationColor
            };

            var mainMenuView = Resolver.Resolve<IMainMenuView>();
            if (mainMenuView == null)
            {
                return null;
            }

            await mainMenuView.Initialize();

            var flyoutPage = new FlyoutPage
            {
                IsGestureEnabled = Device.RuntimePlatform != "iOS",
                Detail = navigationDetailPage,
                Flyout = (Page)mainMenuView
            };

            var navigationContainer = Resolver.Resolve<Navigation.INavigationContainer>();
            if (navigationContainer == null)
            {
                return null;
            }

            // The navigation container is bound to the detail navigation page. Only after that is
            // the cache replaced, so the cache changes only when every lookup has succeeded.
            navigationContainer.Init(navigationDetailPage);

            _flyoutPage = flyoutPage;

            return flyoutPage;
        }
    }
}
