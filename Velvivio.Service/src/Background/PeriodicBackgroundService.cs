/*
 * Runs one background refresh pass. It returns early while a login page is active, when there is
 * no internet access, or when no connected user is found. Otherwise it replays queued network
 * requests, calls the cache manager's UpdateAll and then notifies about new to-do tasks. Any
 * exception ends the pass silently, so a failure in one step skips the steps after it.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.View;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.User;
using Velvivio.Toolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.Service.Background
{
    public class PeriodicBackgroundService : IPeriodicBackgroundService
    {
        /// <summary>
        /// Called on each run, not once, so the check sees whichever page is active at that moment.
        /// </summary>
        private readonly Func<Page> _pageResolver;

        private readonly INetworkRequestCacheService _networkRequestCacheService;

        private readonly ICacheManagerService _cacheManagerService;

        private readonly IUserService _userService;

        private readonly INewTodoTasksNotifier _newTodoTasksNotifier;

        public PeriodicBackgroundService(Func<Page> pageResolver,
                                         INetworkRequestCacheService networkRequestCacheService,
                                         ICacheManagerService cacheManagerService,
                                         IUserService userService,
                                         INewTodoTasksNotifier newTodoTasksNotifier)
        {
            _pageResolver = pageResolver;
            _networkRequestCacheService = networkRequestCacheService;
            _cacheManagerService = cacheManagerService;
            _userService = userService;
            _newTodoTasksNotifier = newTodoTasksNotifier;
        }

        public async Task Run()
        {
            try
            {
                /*
                 * No executions - if actual page is login or if no valid connectivity
                 */
                #region Executions check

                // Check actual page
                var activePage = _pageResolver();
                if (activePage is ILoginView)
                {
                    return;
                }

                // Check connectivity status
                if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                {
                    return;
                }

                // Check if connected
                var user = await _userService.GetConnectedUser();
                // When the result is not the right-hand case, there is no connected user, and the
                // pass stops before any network work.
                if (!user.IsRight)
                {
                    return;
                }

                #endregion

                /*
                 * Reload cache
                 */
                #region Job

                await _networkRequestCacheService.TryExecuteAll();
                // Runs after the queued requests have been attempted, so the caches reload from
                // the server only after that replay. The notifier is called last, once the cache
                // update has finished.
                await _cacheManagerService.UpdateAll(false);
                await _newTodoTasksNotifier.Notify();

                #endregion
            }
            catch (Exception)
            {
                // Nothing to do
            }
        }
    }
}
