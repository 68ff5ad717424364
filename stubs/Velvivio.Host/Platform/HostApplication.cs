// Stand-in for Android's activity around the app (FormsAppCompatActivity.LoadApplication): shows its pages, sends the lifecycle calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Velvivio.Host.Platform
{
    public static class HostApplication
    {
        public static Application Application { get; private set; }

        public static HostNavigation Navigation { get; private set; }

        /// <summary>Takes over the app as LoadApplication does: global navigation, renderers for the pages shown, OnStart.</summary>
        public static void Load(Application application)
        {
            Application = application;
            Navigation = new HostNavigation(application);
            application.NavigationProxy.Inner = Navigation;
            application.DescendantAdded += (sender, e) =>
            {
                EnablePlatform(e.Element);
                UpdateVisibleSoon();
            };
            application.DescendantRemoved += (sender, e) => UpdateVisibleSoon();
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    UpdateVisible();
                }
            };

            application.SendStart();
            UpdateVisible();
        }

        public static void Sleep() => Application.SendSleep();

        public static void Resume() => Application.SendResume();

        /// <summary>Every page on screen, bottom first: the main page, the modal pages, the popups.</summary>
        public static IEnumerable<Page> Windows
        {
            get
            {
                if (Application?.MainPage != null)
                {
                    yield return Application.MainPage;
                }
                foreach (var modal in Navigation?.ModalStack ?? Array.Empty<Page>())
                {
                    yield return modal;
                }
                foreach (var popup in PopupNavigation.Instance.PopupStack)
                {
                    yield return popup;
                }
            }
        }

        /// <summary>What the user sees: the top popup, else the innermost current page of the top modal or main page.</summary>
        public static Page CurrentPage
        {
            get
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                return popup ?? Innermost(Navigation?.TopPage);
            }
        }

        /// <summary>Follows the containers to the page shown: flyout (or its menu when open), tab, navigation stack top.</summary>
        public static Page Innermost(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case FlyoutPage flyout:
                        page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                        break;
                    case NavigationPage navigation when navigation.CurrentPage != null:
                        page = navigation.CurrentPage;
                        break;
                    case TabbedPage tabbed when tabbed.CurrentPage != null:
                        page = tabbed.CurrentPage;
                        break;
                    case CarouselPage carousel when carousel.CurrentPage != null:
                        page = carousel.CurrentPage;
                        break;
                    default:
                        return page;
                }
            }
        }

        /// <summary>
        /// Does what the renderers do once pages are on screen: every element of every window is
        /// platform-enabled and the pages shown are laid out on the phone's screen.
        /// Returns true when something was new.
        /// </summary>
        public static bool RealizeAll()
        {
            var changed = UpdateVisible();
            foreach (var window in Windows.ToList())
            {
                changed |= Realize(window);
            }
            return changed;
        }

        public static bool Realize(Page window)
        {
            var changed = EnablePlatform(window);
            foreach (var element in window.Descendants().ToList())
            {
                changed |= EnablePlatform(element);
            }
            // The window fills the screen; containers lay out their own pages (a flyout page by the
            // bounds its renderer would give), and the page shown lays out its new elements.
            if (window.Bounds != HostPlatform.Screen)
            {
                window.Layout(HostPlatform.Screen);
                changed = true;
            }
            foreach (var flyout in window.Descendants().Prepend(window).OfType<FlyoutPage>())
            {
                IFlyoutPageController controller = flyout;
                var flyoutBounds = new Rectangle(0, 0, HostPlatform.Screen.Width * 0.8, HostPlatform.Screen.Height);
                if (controller.FlyoutBounds != flyoutBounds || controller.DetailBounds != HostPlatform.Screen)
                {
                    controller.FlyoutBounds = flyoutBounds;
                    controller.DetailBounds = HostPlatform.Screen;
                    flyout.ForceLayout();
                    changed = true;
                }
            }
            Innermost(window)?.ForceLayout();
            return changed;
        }

        /// <summary>
        /// Sends Disappearing to the pages no longer on screen and Appearing to the pages now on
        /// screen, as the renderers do when they leave or join the window (popups send their own).
        /// Returns true when something changed.
        /// </summary>
        public static bool UpdateVisible()
        {
            _updateQueued = false;
            var now = new List<Page>();
            for (var page = Navigation?.TopPage; page != null;)
            {
                now.Add(page);
                if (page is FlyoutPage flyout && flyout.Flyout != null)
                {
                    now.Add(flyout.Flyout);
                }
                var inner = page switch
                {
                    FlyoutPage flyout2 => flyout2.Detail,
                    NavigationPage navigation => navigation.CurrentPage,
                    TabbedPage tabbed => tabbed.CurrentPage,
                    CarouselPage carousel => carousel.CurrentPage,
                    _ => null,
                };
                page = inner == page ? null : inner;
            }
            var gone = _visible.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !_visible.Contains(p)).ToList();
            _visible = now;
            foreach (var page in gone)
            {
                page.SendDisappearing();
            }
            foreach (var page in come)
            {
                Realize(page);
                page.SendAppearing();
                // The page's renderer is attached once it is on screen, as Android's platform does.
                if (page.GetValue(RendererProperty) == null)
                {
                    page.SetValue(RendererProperty, new object());
                }
            }
            return gone.Count > 0 || come.Count > 0;
        }

        private static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(object), typeof(HostApplication), null);

        private static List<Page> _visible = new List<Page>();
        private static bool _updateQueued;

        /// <summary>After the current work item, as a renderer reacts once the change has been made.</summary>
        private static void UpdateVisibleSoon()
        {
            if (!_updateQueued)
            {
                _updateQueued = true;
                HostDispatcher.Main.BeginInvoke(() => UpdateVisible());
            }
        }

        private static bool EnablePlatform(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                return true;
            }
            return false;
        }
    }
}
