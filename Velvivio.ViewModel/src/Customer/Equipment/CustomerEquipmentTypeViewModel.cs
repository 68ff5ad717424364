/*
 * Normalizes the equipment type name typed by the user, checks it against the types already stored
 * for one mark, and lets the user either pick an existing type or create a new one. Initialize
 * must be awaited first, because it loads the mark's types into _types and stores the mark in
 * _mark, and both UpdateUi and Validate read them. Each TypeName assignment cleans the text and
 * then reruns UpdateUi. UpdateUi sets CanAdd, SimilarTypes and Message, and CanAdd gates
 * ValidateCommand. The results go out through the messaging service and the page then navigates
 * back one step.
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
    public class CustomerEquipmentTypeViewModel : ViewModelBase, ICustomerEquipmentTypeViewModel
    {
        /// <summary>
        /// Threshold handed to IsMatchBySimilarity when listing existing names close to the typed
        /// one.
        /// </summary>
        private const double SIMILARITY_MINIMUM_REQUIRED = .7;
        /// <summary>
        /// Matches every character that is not an uppercase ASCII letter, digit, '-', '+' or '/',
        /// so spaces and punctuation also match and become a single space.
        /// </summary>
        private readonly Regex _regCleanupForbiddenChars = new Regex(@"[^A-Z0-9\-\+\/]");
        private readonly Regex _regCleanupMultiplesSpaces = new Regex(" {2,}");

        /// <summary>
        /// Item1 is the mark id stored on new types; Item2 is the mark name shown in confirmation
        /// messages. It stays null until Initialize runs.
        /// </summary>
        private Tuple<Guid, string> _mark;
        private bool _canAdd;
        private bool _isActionRunning;
        private string _typeName;
        private string _message;
        /// <summary>
        /// Existing types of the current mark; it is empty until Initialize has loaded them.
        /// </summary>
        private IList<ICustomerEquipmentTypeInfo> _types;
        private IList<string> _similarTypes;

        private readonly ICustomerEquipmentMessagingService _customerEquipmentMessagingService;
        private readonly ICustomerEquipmentTypeService _customerEquipmentTypeService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        public CustomerEquipmentTypeViewModel(
            ICustomerEquipmentMessagingService equipmentMessagingService,
            ICustomerEquipmentTypeService customerEquipmentTypeService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager)
        {
            _typeName = string.Empty;
            _message = string.Empty;
            _types = new List<ICustomerEquipmentTypeInfo>();
            _similarTypes = new List<string>();

            _customerEquipmentMessagingService = equipmentMessagingService;
            _customerEquipmentTypeService = customerEquipmentTypeService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            CancelCommand = new AsyncCommand(() => _navigationManager.ShowPrevious(1));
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
                // Null-conditional because the command is only assigned at the end of the
                // constructor.
                ValidateCommand?.ChangeCanExecute();
            }
        }


        public string TypeName
        {
            get => _typeName;
            set
            {
                // Uppercasing runs before the regex because the pattern only keeps A-Z. Example:
                // "chaudière  gaz_2" becomes "CHAUDIÈRE  GAZ_2", then "CHAUDIERE  GAZ_2", then
                // "CHAUDIERE  GAZ 2", then "CHAUDIERE GAZ 2". A null value throws at ToUpper.
                _typeName = value.ToUpper()
                    .RemoveDiacritics()
                    .TryReplace(_regCleanupForbiddenChars, " ")
                    .TryReplace(_regCleanupMultiplesSpaces, " ");

                RaisePropertyChanged(nameof(TypeName));

                UpdateUi(_typeName);
            }
        }

        public IList<string> SimilarTypes
        {
            get => _similarTypes;
            private set
            {
                _similarTypes = value;

                RaisePropertyChanged(nameof(SimilarTypes));
                // HasSimilarTypes is computed from _similarTypes, so it is raised here for
                // bindings to refresh.
                RaisePropertyChanged(nameof(HasSimilarTypes));
            }
        }

        public bool HasSimilarTypes => _similarTypes.Any();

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

        /// <summary>
        /// Must complete before TypeName gets a non-empty value, since UpdateUi formats messages
        /// with _mark.Item2.
        /// </summary>
        public async Task Initialize(Guid markId, string markName)
        {
            _mark = Tuple.Create(markId, markName);
            _types = await _customerEquipmentTypeService
                .SelectByMark(markId)
                .RunOnThread();
        }

        public async Task SelectExistingType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
                return;

            // Case-insensitive lookup; an empty name or one not found does nothing, so no message
            // is sent and there is no navigation.
            var equipmentTypeInfo = _types.FirstOrDefault(m => m.Name.Equals(typeName, StringComparison.InvariantCultureIgnoreCase));

            if (equipmentTypeInfo == null)
                return;

            _customerEquipmentMessagingService.OnEquipmentTypeSelected(this, equipmentTypeInfo);
            await _navigationManager.ShowPrevious(1);
        }

        /// <summary>
        /// Three outcomes: empty text clears everything and disables adding; an exact match
        /// (ignoring case) blocks creation and shows only that name; otherwise creation is allowed
        /// and near matches are listed.
        /// </summary>
        private void UpdateUi(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                CanAdd = false;
                SimilarTypes = new List<string>();
                Message = string.Empty;

                return;
            }

            var exactMatch = _types.FirstOrDefault(t => t.Name.Equals(typeName, StringComparison.InvariantCultureIgnoreCase));

            if (exactMatch != null)
            {
                CanAdd = false;
                Message = string.Format(AppResources.EquipmentTypeAlreadyExist, typeName);
                // Exact match example: the stored "Pompe" against typed "POMPE" shows "Pompe" as
                // the only suggestion.
                SimilarTypes = new List<string> { exactMatch.Name };
            }
            else
            {
                CanAdd = true;
                // SimilarTypes is set before Message because the message format is chosen by
                // whether any similar names were found.
                SimilarTypes = _types.Where(t => t.Name.IsMatchBySimilarity(typeName, SIMILARITY_MINIMUM_REQUIRED)).Select(t => t.Name).ToList();
                Message = string.Format(SimilarTypes.Any() ? AppResources.ConfirmCreateSimilarEquipmentType : AppResources.ConfirmCreateEquipmentType, typeName, _mark.Item2);
            }
        }

        private async Task Validate()
        {
            IsActionRunning = true;

            try
            {
                // Uses the normalized _typeName and a new id under the mark loaded by Initialize.
                var type = new CustomerEquipmentTypeInfo(Guid.NewGuid(), _mark.Item1, _typeName);
                if (await _customerEquipmentTypeService.New(type).RunOnThread())
                {
                    _customerEquipmentMessagingService.OnEquipmentTypeCreated(this, type);

                    _userMessageManager.Notifier.ShowSnackbar(AppResources.AbleCreateEquipmentType);

                    await _navigationManager.ShowPrevious(1);
                }
                else
                {
                    // On failure the page stays open so the user can retry or change the name.
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateEquipmentType);
                }
            }
            finally
            { 
                // Runs even if the service throws, so IsActionRunning does not stay true.
                IsActionRunning = false;
            }
        }
    }
}
