/*
 * Shows the offline request queue, paged in memory. GetList reads the whole queue into Requests,
 * clears CurrentList and calls LoadNextPage, which appends the next PAGE_SIZE entries of Requests
 * to CurrentList. LoadOnDemandCommand calls LoadNextPage again while entries remain and no load is
 * running.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Service.Cache.Network;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Xamarin.Forms;

namespace Velvivio.ViewModel.NetworkRequestCache
{
    /// <summary>
    /// Lists the requests waiting in the offline queue, oldest first. Requests holds the whole
    /// queue as read by GetList; CurrentList shows it a page at a time.
    /// </summary>
    public class NetworkRequestCacheViewModel : ViewModelBase, INetworkRequestCacheViewModel
    {
        private const int PAGE_SIZE = 20;

        private readonly INetworkRequestCacheService _networkRequestCacheService;
        /// <summary>
        /// Starts as true, so LoadOnDemandCommand stays disabled until GetList has run.
        /// </summary>
        private bool _isEndOfList = true;
        private bool _isActionRunning;

        public NetworkRequestCacheViewModel(INetworkRequestCacheService networkRequestCacheService)
        {
            _networkRequestCacheService = networkRequestCacheService;

            Requests = new ObservableCollection<INetworkRequestCacheItemViewModel>();
            CurrentList = new ObservableCollection<INetworkRequestCacheItemViewModel>();
            // The predicate reads IsEndOfList and IsActionRunning, so both setters call
            // ChangeCanExecute.
            LoadOnDemandCommand = new Command(LoadNextPage, () => !IsEndOfList && !IsActionRunning);
        }

        public ObservableCollection<INetworkRequestCacheItemViewModel> Requests { get; }

        public ObservableCollection<INetworkRequestCacheItemViewModel> CurrentList { get; }

        /// <summary>
        /// This value is computed, so LoadNextPage raises its change itself. An empty queue gives
        /// false.
        /// </summary>
        public bool IsResultFound => CurrentList.Any();

        public bool IsEndOfList
        {
            get => _isEndOfList;
            private set
            {
                _isEndOfList = value;
                RaisePropertyChanged(nameof(IsEndOfList));
                LoadOnDemandCommand.ChangeCanExecute();
            }
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                LoadOnDemandCommand.ChangeCanExecute();
            }
        }

        public ICommand LoadOnDemandCommand { get; }

        /// <summary>
        /// Reads the queue again and shows its first page.
        /// </summary>
        public async Task GetList()
        {
            IsActionRunning = true;

            try
            {
                var requests = await _networkRequestCacheService.GetAll().RunOnThread();

                Requests.Clear();
                // CurrentList is emptied as well, so the following LoadNextPage starts again from
                // the first request.
                CurrentList.Clear();
                requests.Select(r => new NetworkRequestCacheItemViewModel(r))
                        .ToList()
                        .ForEach(Requests.Add);
            }
            finally
            {
                IsActionRunning = false;
            }

            // This call sits outside the try: if GetAll throws, the exception leaves before any
            // page is shown.
            LoadNextPage();
        }

        private void LoadNextPage()
        {
            Requests.Skip(CurrentList.Count)
                    .Take(PAGE_SIZE)
                    .ToList()
                    .ForEach(CurrentList.Add);

            // Example: 45 requests fill 20, 40 and then 45 rows, and the third call sets the end
            // flag. With no requests the flag is set at once, since 0 >= 0.
            IsEndOfList = CurrentList.Count >= Requests.Count;
            RaisePropertyChanged(nameof(IsResultFound));
        }
    }
}
