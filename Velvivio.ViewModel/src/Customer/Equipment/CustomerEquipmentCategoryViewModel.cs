/*
 * Backs a screen where a customer equipment category is picked or created from a typed name.
 * Initialize caches the existing categories. Each CategoryName assignment normalises the text and
 * runs UpdateUi against that cache, which sets CanAdd, SimilarCategories and Message together.
 * ValidateCommand is gated by CanAdd and creates the category through the service, while
 * SelectExistingCategory picks a cached one; both publish through the messaging service and
 * navigate back. Until Initialize completes, the cache is the constructor's empty list, so any
 * non-empty name counts as new.
 */
using Diacritics.Extensions;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Resource;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentCategoryViewModel
        : ViewModelBase, ICustomerEquipmentCategoryViewModel
    {
        /// <summary>
        /// Threshold handed to IsMatchBySimilarity when collecting existing names to show as
        /// similar to the typed one.
        /// </summary>
        private const double SIMILARITY_MINIMUM_REQUIRED = 0.7;

        private bool _canAdd;
        private bool _isActionRunning;

        private string _categoryName;

        private string _message;

        private IList<ICustomerEquipmentCategoryInfo> _categories;
        private IList<string> _similarCategories;

        private readonly ICustomerEquipmentMessagingService _customerEquipmentMessagingService;
        private readonly ICustomerEquipmentCategoryService _customerEquipmentCategoryService;

        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Matches anything but an uppercase ASCII letter, digit, hyphen or slash. It runs after
        /// upper-casing, so lowercase letters survive; a space also matches but is replaced by a
        /// space.
        /// </summary>
        private readonly Regex _regCleanupForbiddenChars = new Regex("[^A-Z0-9\\-/]");
        private readonly Regex _regCleanupMultiplesSpaces = new Regex(" {2,}");

        public CustomerEquipmentCategoryViewModel(
            ICustomerEquipmentMessagingService equipmentMessagingService,
            ICustomerEquipmentCategoryService customerEquipmentCategoryService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager)
        {
            _categoryName = string.Empty;

            _message = string.Empty;

            _categories = new List<ICustomerEquipmentCategoryInfo>();
            _similarCategories = new List<string>();

            _customerEquipmentMessagingService = equipmentMessagingService;

            _customerEquipmentCategoryService = customerEquipmentCategoryService;

            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            CancelCommand = new AsyncCommand(async () => await _navigationManager.ShowPrevious());
            ValidateCommand = new AsyncCommand(Validate, () => CanAdd);
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        public bool CanAdd
        {
            get => _canAdd;
            private set
            {
                _canAdd = value;
                RaisePropertyChanged(nameof(CanAdd));
                // Re-queries the command's CanExecute so the bound button follows CanAdd; the
                // null-conditional skips this if ValidateCommand is not yet assigned.
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public string CategoryName
        {
            get => _categoryName;
            set
            {
                // Accents are stripped before the character filter, otherwise letters such as É
                // would become spaces. Example: "café  bar!" becomes "CAFÉ  BAR!", then "CAFE
                // BAR!", then "CAFE  BAR ", then "CAFE BAR "; spaces at the edges are kept.
                _categoryName = value
                    .ToUpper()
                    .RemoveDiacritics()
                    .TryReplace(_regCleanupForbiddenChars, " ")
                    .TryReplace(_regCleanupMultiplesSpaces, " ");

                RaisePropertyChanged(nameof(CategoryName));

                UpdateUi(_categoryName);
            }
        }

        public IList<string> SimilarCategories
        {
            get => _similarCategories;
            private set
            {
                _similarCategories = value;
                RaisePropertyChanged(nameof(SimilarCategories));
                // HasSimilarCategories is derived from this field, so it is raised here for the
                // view to re-read it.
                RaisePropertyChanged(nameof(HasSimilarCategories));
            }
        }

        public bool HasSimilarCategories => _similarCategories.Any();

        public string Message
        {
            get => _message;
            private set
            {
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public IAsyncCommand CancelCommand { get; }
        public IAsyncCommand ValidateCommand { get; }

        public async Task Initialize()
        {
            // UpdateUi is not rerun here, so a name typed before loading finishes keeps its
            // earlier result until CategoryName is set again.
            _categories = await _customerEquipmentCategoryService.Select().RunOnThread();
        }

        /// <summary>
        /// Empty or unknown names are ignored silently; the lookup uses the same invariant,
        /// case-insensitive comparison as UpdateUi. The selection is published before navigating
        /// back.
        /// </summary>
        public async Task SelectExistingCategory(string categoryName)
        {
            if (string.IsNullOrEmpty(categoryName))
                return;

            var category = _categories.FirstOrDefault(c => c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase));
            if (category is null)
                return;

            _customerEquipmentMessagingService.OnEquipmentCategorySelected(this, category);

            await _navigationManager.ShowPrevious();
        }

        /// <summary>
        /// Three cases. An empty name clears everything and blocks adding. An exact existing name
        /// blocks adding and offers that record's stored spelling as the only suggestion. Otherwise
        /// adding is allowed, and the confirmation text depends on whether the freshly computed
        /// similar list is empty.
        /// </summary>
        private void UpdateUi(string categoryName)
        {
            if (string.IsNullOrEmpty(categoryName))
            {
                CanAdd = false;
                SimilarCategories = new List<string>();
                Message = string.Empty;
            }
            else
            {
                var record = _categories.FirstOrDefault(c => c.Name.Equals(categoryName, StringComparison.InvariantCultureIgnoreCase));
                if (record != null)
                {
                    CanAdd = false;
                    Message = string.Format(AppResources.EquipmentCategoryAlreadyExist, categoryName);
                    SimilarCategories = new List<string>() { record.Name };
                }
                else
                {
                    CanAdd = true;
                    SimilarCategories = _categories
                        .Where(c => c.Name.IsMatchBySimilarity(categoryName, SIMILARITY_MINIMUM_REQUIRED))
                        .Select(t => t.Name)
                        .ToList();

                    Message = string.Format(SimilarCategories.Any() ? AppResources.ConfirmCreateSimilarEquipmentCategory : AppResources.ConfirmCreateEquipmentCategory, categoryName);
                }
            }
        }

        /// <summary>
        /// Creates the category from the current normalised name and a new Guid. On success it is
        /// published, confirmed and the view closes; on failure only a snackbar appears and the
        /// view stays open. The finally block clears IsActionRunning even if the service throws.
        /// </summary>
        private async Task Validate()
        {
            IsActionRunning = true;

            try
            {
                var category = new CustomerEquipmentCategoryInfo(Guid.NewGuid(), _categoryName);
                if (await _customerEquipmentCategoryService.New(category).RunOnThread())
                {
                    _customerEquipmentMessagingService.OnEquipmentCategoryCreated(this, category);

                    _userMessageManager.Notifier.ShowSnackbar(AppResources.AbleCreateEquipmentCategory);

                    await _navigationManager.ShowPrevious();
                }
                else
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateEquipmentCategory);
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
