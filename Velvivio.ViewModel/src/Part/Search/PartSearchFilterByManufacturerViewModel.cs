/*
 * Supplies a searchable list of manufacturers for filtering parts. LoadData fetches the full list
 * once and keeps it as the unfiltered source. Each assignment to Search filters that source with a
 * case-insensitive substring match, and an empty search shows everything. Because Search can be
 * typed before loading finishes, LoadData reapplies the current search text afterwards. Choosing
 * an entry through ManufacturerSelectedCommand forwards the name to the part messaging service,
 * with this view model as the sender.
 */
namespace Velvivio.ViewModel.Part.Search
{
    using Velvivio.Service.Part;
    using Velvivio.Toolkit.Extensions;
    using Velvivio.Toolkit.ViewModel;
    using Velvivio.ViewModel.Messaging.Part;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class PartSearchFilterByManufacturerViewModel : ViewModelBase, IPartSearchFilterByManufacturerViewModel
    {
        #region Attributes
        private readonly IPartService _partService;
        private readonly IPartMessagingService _partMessagingService;

        /// <summary>
        /// Holds all manufacturers to check in research
        /// </summary>
        private IList<string> _allManufacturers;

        /// <summary>
        /// Either the same instance as _allManufacturers when there is no search text, or a
        /// filtered copy of it.
        /// </summary>
        private IList<string> _manufacturers;
        private string _search;
        private bool _isLoading;
        #endregion

        #region Constructor
        public PartSearchFilterByManufacturerViewModel(IPartService partService, IPartMessagingService partMessagingService)
        {
            _partService = partService;
            _partMessagingService = partMessagingService;
            _allManufacturers = new List<string>();
            _manufacturers = new List<string>();
            _search = string.Empty;
            // Starting as loading keeps the view in its loading state until the first LoadData
            // finishes.
            _isLoading = true;

            ManufacturerSelectedCommand = new Command<string>(SelectedManufacturer);
        }
        #endregion

        #region Properties
        public IList<string> Manufacturers
        {
            get => _manufacturers;
            private set { _manufacturers = value; RaisePropertyChanged(nameof(Manufacturers)); }
        }
        public string Search
        {
            get => _search;
            // Filters synchronously on every assignment, against whatever list has been loaded so
            // far.
            set { _search = value; RaisePropertyChanged(nameof(Search)); UpdateManufacturers(value); }
        }
        public bool IsLoading
        {
            get => _isLoading;
            private set { _isLoading = value; RaisePropertyChanged(nameof(IsLoading)); }
        }

        public ICommand ManufacturerSelectedCommand { get; }
        #endregion

        public async Task LoadData()
        {
            IsLoading = true;

            _allManufacturers = await _partService.GetManufacturers().RunOnThread();
            // Briefly shows the full list; the UpdateManufacturers call below replaces it when a
            // search is active.
            Manufacturers = _allManufacturers;

            IsLoading = false;

            // Search text typed during the fetch was filtered against the empty list. For example,
            // "al" typed while loading matched nothing, and here it is applied to the fetched
            // list.
            UpdateManufacturers(Search);
        }

        #region Methods
        private void SelectedManufacturer(string manufacturer)
        {
            _partMessagingService.OnPartManufacturerSelected(this, manufacturer);
        }

        /// <summary>
        /// Update the displayed list of manufacturers based on the <paramref name="manufacturerSearched"/>.
        /// </summary>
        /// <param name="manufacturerSearched"></param>
        private void UpdateManufacturers(string manufacturerSearched)
        {
            // With a search of "al", "Alpha" and "ALPINE" are kept and "Beta" is dropped. An empty
            // search returns the source list itself rather than a copy.
            Manufacturers = !manufacturerSearched.IsNullOrEmpty()
                                ? _allManufacturers.Where(x => FilterManufacturers(x, manufacturerSearched)).ToList()
                                : _allManufacturers;
        }

        private static bool FilterManufacturers(string manufacturer, string manufacturerSearched)
        {
            // Uses an ordinal, case-insensitive containment test, so the match ignores
            // culture-specific casing rules.
            return manufacturer.TryContains(manufacturerSearched, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
