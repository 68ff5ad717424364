/*
 * Wraps a Xamarin.Forms NavigationPage so that callers can push, replace, inspect and pop pages
 * and modal popups by view interface or page type. Init must run first, because every other member
 * reads the stored INavigation. Stack changes are marshalled to the main thread, and each async
 * method swallows any exception, so a failed or non-Page view is ignored silently. Pages
 * implementing ICleanupView get Cleanup when the navigation page raises Popped, and modals
 * implementing ICleanupPopup get it from PopModalAsync.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Xamarin.Forms;

namespace Velvivio.Service.Navigation
{
    public class NavigationContainer : INavigationContainer
    {
        /// <summary>
        /// This is null until Init runs. Before that, the non-async members throw, while the async
        /// ones catch the error and do nothing.
        /// </summary>
        private INavigation _nav;

        public void Init(NavigationPage navigation)
        {
            _nav                =  navigation.Navigation;
            // This subscription is what triggers ICleanupView cleanup for pages popped from this
            // navigation page.
            navigation.Popped   += PagePopped;
        }

        /// <summary>
        /// Counts back from the top page. A result of 0 means either that the top page is
        /// assignable to T or that no page is.
        /// </summary>
        public int GetIndexOfPreviousViewOf<T>()
        {
            return InternalSearchPreviousViewOf<T>();
        }

        public async Task PushAsync(IView view, bool animated = true)
        {
            try
            {
                // Views that are not Pages are skipped without error.
                if (view is Page page)
                {
                    await Device.InvokeOnMainThreadAsync(() => _nav.PushAsync(page, animated));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Pushes the new page, then removes the page directly beneath it when that page is a T, so
        /// the back stack skips it. For a stack [A, B] with B a T, pushing C gives [A, B, C], Count
        /// 3 and index 1, so B is removed and [A, C] remains.
        /// </summary>
        public async Task ReplaceAsync<T>(IView view, bool animated = true) where T : class
        {
            try
            {
                if (view is Page page)
                {
                    await Device.InvokeOnMainThreadAsync(() => _nav.PushAsync(page, animated));
                    // Read after the push completes, so the new page is already counted and Count
                    // - 2 points at the page it covers.
                    var idxPage = _nav.NavigationStack.Count - 2;
                    if (idxPage < 0)
                    {
                        return;
                    }

                    // Queued without awaiting, so the removal may still be pending when
                    // ReplaceAsync returns.
                    Device.BeginInvokeOnMainThread(() =>
                                                   {
                                                       var replace = _nav.NavigationStack.ElementAtOrDefault(idxPage);
                                                       if (replace != null && replace is T)
                                                       {
                                                           // If the candidate has become the top page, it is
                                                           // popped instead of being passed to RemovePage.
                                                           if (replace == _nav.NavigationStack.LastOrDefault())
                                                           {
                                                               _nav.PopAsync();

                                                               return;
                                                           }

                                                           _nav.RemovePage(replace);
                                                       }
                                                   });
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public bool IsLast<T1>() where T1 : class
        {
            if (!_nav.NavigationStack.Any())
            {
                return false;
            }

            // Only the top page's type is checked. An empty stack returns false above rather than
            // letting Last throw.
            return _nav.NavigationStack.Last() is T1;
        }

        public bool IsLast<T1, T2>() where T1 : class where T2 : class
        {
            if (!_nav.NavigationStack.Any())
            {
                return false;
            }

            var last = _nav.NavigationStack.Last();
            return last is T1 || last is T2;
        }

        /// <summary>
        /// Checks only the top of the modal stack; a null or empty modal stack gives false.
        /// </summary>
        public bool IsLastModal<T>() where T : class
        {
            if (_nav.ModalStack == null)
            {
                return false;
            }

            if (!_nav.ModalStack.Any())
            {
                return false;
            }

            return _nav.ModalStack.Last() is T;
        }

        public async Task PushModalAsync(IPopup view)
        {
            try
            {
                if (view is Page page)
                {
                    await Device.InvokeOnMainThreadAsync(() => _nav.PushModalAsync(page));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task PopModalAsync()
        {
            try
            {
                if ((_nav.ModalStack?.Count ?? 0) > 0)
                {
                    // Captured before popping, so the popup being removed is the one that gets
                    // Cleanup.
                    var lastModal = _nav.ModalStack.LastOrDefault();
                    await Device.InvokeOnMainThreadAsync(() =>
                                                         {
                                                             // The pop is started but not awaited, so Cleanup
                                                             // runs right after the pop begins rather than after
                                                             // it finishes.
                                                             _nav.PopModalAsync();
                                                             if (lastModal is ICleanupPopup iPopup)
                                                             {
                                                                 iPopup.Cleanup();
                                                             }
                                                         });
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes popCounter-1 pages from beneath the top and then pops the top. Each removal is
        /// awaited before the next index is read. A popCounter of 1 or less pops just the top page.
        /// </summary>
        public async Task PopAsync(int popCounter)
        {
            try
            {
                for (var i = 1; i < popCounter; i++)
                {
                    var idxPage = _nav.NavigationStack.Count - 2;
                    // Requiring an index above 0 keeps the root page at index 0. Example: stack
                    // [R, A, B, C] with popCounter 3 removes B, then A, then pops C, leaving [R].
                    if (idxPage > 0)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                                                       {
                                                           var previous = _nav.NavigationStack.ElementAtOrDefault(idxPage);
                                                           if (previous != null)
                                                           {
                                                               if (previous == _nav.NavigationStack.LastOrDefault())
                                                               {
                                                                   _nav.PopAsync();

                                                                   return;
                                                               }

                                                               _nav.RemovePage(previous);
                                                           }
                                                       });
                    }
                }

                // This final pop runs even when popCounter is 0 or negative and the loop did
                // nothing.
                if (_nav.NavigationStack.Count > 0)
                {
                    await Device.InvokeOnMainThreadAsync(() => _nav.PopAsync());
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Removes popCounter-1 modals beneath the top, then pops the top one through
        /// PopModalAsync(), which also runs its popup cleanup. Unlike PopAsync(int), the removals
        /// are queued with BeginInvokeOnMainThread and are not awaited.
        /// </summary>
        public async Task PopModalAsync(int popCounter)
        {
            try
            {
                if (_nav.ModalStack != null)
                {
                    for (var i = 1; i < popCounter; i++)
                    {
                        var idxPage = _nav.ModalStack.Count - 2;
                        // An index above 0 leaves the bottom modal in place during the removal
                        // loop.
                        if (idxPage > 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                                                           {
                                                               var previous = _nav.ModalStack.ElementAtOrDefault(idxPage);
                                                               if (previous != null)
                                                               {
                                                                   if (previous == _nav.ModalStack.LastOrDefault())
                                                                   {
                                                                       _nav.PopAsync();

                                                                       return;
                                                                   }

                                                                   _nav.RemovePage(previous);
                                                               }
                                                           });
                        }
                    }
                }

                await PopModalAsync();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task PopToRootAsync(bool animated = true)
        {
            try
            {
                // Guarded so that an empty stack is left untouched.
                if (_nav.NavigationStack.Count > 0)
                {
                    await Device.InvokeOnMainThreadAsync(() => _nav.PopToRootAsync(animated));
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Runs for each Popped event of the page given to Init; pages that do not implement
        /// ICleanupView are left alone.
        /// </summary>
        private void PagePopped(object sender, NavigationEventArgs e)
        {
            if (e.Page is ICleanupView iCleanup)
            {
                iCleanup.Cleanup();
            }
        }

        /// <summary>
        /// Walks the stack from the top by recursion, where index is the distance from the top
        /// page, and returns the first distance whose page type is assignable to T. For [A, B, C]
        /// with only A a T, index 0 checks C, index 1 checks B, and index 2 checks A and returns 2.
        /// If no page matches, index reaches Count and is reset to 0, the same result as a match on
        /// the top page. An empty stack also gives 0.
        /// </summary>
        private int InternalSearchPreviousViewOf<T>(int index = 0)
        {
            if (index < _nav.NavigationStack.Count)
            {
                // Count - (index + 1) turns the distance from the top into a list position, so
                // index 0 is the last element.
                var previous = _nav.NavigationStack[_nav.NavigationStack.Count - (index + 1)]
                                   .GetType();

                if (!typeof(T).GetTypeInfo()
                              .IsAssignableFrom(previous.GetTypeInfo()))
                {
                    return InternalSearchPreviousViewOf<T>(index + 1);
                }
            }
            else
            {
                index = 0;
            }

            return index;
        }
    }
}
