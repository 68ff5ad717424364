/*
 * Lets the user pick an existing equipment mark or create one from a typed name. Initialize loads
 * the marks into _marks; setting MarkName cleans the text and calls UpdateUi, which derives
 * CanAdd, SimilarMarks and Message from that list. ValidateCommand, enabled only while CanAdd
 * holds, creates the mark through the mark service, and SelectExistingMark picks a loaded one;
 * both notify the messaging service, then go back. If Initialize has not finished, _marks is still
 * empty and every non-empty name is treated as new.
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
    public class CustomerEquipmentMarkViewModel
        : ViewModelBase, ICustomerEquipmentMarkViewModel
    {
        /// <summary>
        /// Score passed to IsMatchBySimilarity when listing existing marks as similar to the typed
        /// name.
        /// </summary>
        private const double SIMILARITY_MINIMUM_REQUIRED = 0.7;

        private bool _canAdd;
        private bool _isActionRunning;

        private string _markName;

        private string _message;

        /// <summary>
        /// Filled only by Initialize; UpdateUi and SelectExistingMark search this list and never
        /// query the service.
        /// </summary>
        private IList<ICustomerEquipmentMarkInfo> _marks;
        private IList<string> _similarMarks;

        private readonly ICustomerEquipmentMessagingService _customerEquipmentMessagingService;
        private readonly ICustomerEquipmentMarkService _customerEquipmentMarkService;

        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Any character outside A-Z, 0-9, hyphen and slash is replaced by a space; because
        /// upper-casing runs first, lowercase letters are kept.
        /// </summary>
        private readonly Regex _regCleanupForbiddenChars = new Regex("[^A-Z0-9\\-/]");
        private readonly Regex _regCleanupMultiplesSpaces = new Regex(" {2,}");

        public CustomerEquipmentMarkViewModel(
            ICustomerEquipmentMessagingService equipmentMessagingService,
            ICustomerEquipmentMarkService customerEquipmentMarkService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager)
        {
            _markName = string.Empty;

            _message = string.Empty;

            _marks = new List<ICustomerEquipmentMarkInfo>();
            _similarMarks = new List<string>();

            _customerEquipmentMessagingService = equipmentMessagingService;

            _customerEquipmentMarkService = customerEquipmentMarkService;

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
                // Keeps the command's enabled state in step with CanAdd; skipped while
                // ValidateCommand is still null.
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public string MarkName
        {
            get => _markName;
            set
            {
                // The order matters: accents are removed after upper-casing and before the filter,
                // so accented letters stay letters. Example: "Lé-Grand/2 x" gives "LÉ-GRAND/2 X",
                // then "LE-GRAND/2 X", which the filter and space collapse leave as is.
                _markName = value
                    .ToUpper()
                    .RemoveDiacritics()
                    .TryReplace(_regCleanupForbiddenChars, " ")
                    .TryReplace(_regCleanupMultiplesSpaces, " ");

                RaisePropertyChanged(nameof(MarkName));

                UpdateUi(_markName);
            }
        }

        public IList<string> SimilarMarks
        {
            get => _similarMarks;
            private set
            {
                _similarMarks = value;
                RaisePropertyChanged(nameof(SimilarMarks));
                // Raised alongside because HasSimilarMarks is computed from this list.
                RaisePropertyChanged(nameof(HasSimilarMarks));
            }
        }

        public bool HasSimilarMarks => _similarMarks.Any();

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
            _marks = await _customerEquipmentMarkService.Select().RunOnThread();
        }

        /// <summary>
        /// Does nothing for an empty name or one not in _marks; otherwise publishes the match and
        /// navigates back.
        /// </summary>
        public async Task SelectExistingMark(string markName)
        {
            if (string.IsNullOrEmpty(markName))
                return;

            var mark = _marks.FirstOrDefault(m => m.Name.Equals(markName, StringComparison.InvariantCultureIgnoreCase));
            if (mark is null)
                return;

            _customerEquipmentMessagingService.OnEquipmentMarkSelected(this, mark);

            await _navigationManager.ShowPrevious();
        }

        /// <summary>
        /// An empty name resets all three outputs. An exact case-insensitive match disables adding
        /// and suggests that record's own spelling. A new name enables adding and picks the similar
        /// or plain confirmation text from the list just assigned.
        /// </summary>
        private void UpdateUi(string markName)
        {
            if (string.IsNullOrEmpty(markName))
            {
                CanAdd = false;
                SimilarMarks = new List<string>();
                Message = string.Empty;
            }
            else
            {
                var record = _marks.FirstOrDefault(m => m.Name.Equals(markName, StringComparison.InvariantCultureIgnoreCase));
                if (record != null)
                {
                    CanAdd = false;
                    Message = string.Format(AppResources.EquipmentMarkAlreadyExist, markName);
                    SimilarMarks = new List<string>() { record.Name };
                }
                else
                {
                    CanAdd = true;
                    SimilarMarks = _marks
                        .Where(m => m.Name.IsMatchBySimilarity(markName, SIMILARITY_MINIMUM_REQUIRED))
                        .Select(t => t.Name)
                        .ToList();

                    Message = string.Format(SimilarMarks.Any() ? AppResources.ConfirmCreateSimilarEquipmentMark : AppResources.ConfirmCreateEquipmentMark, markName);
                }
            }
        }

        /// <summary>
        /// The mark gets a new Guid and the cleaned name. Only a successful New publishes it, shows
        /// the success snackbar and closes the view; a failure leaves the view open.
        /// IsActionRunning is cleared in finally whatever the outcome.
        /// </summary>
        private async Task Validate()
        {
            IsActionRunning = true;

            try
            {
                var mark = new CustomerEquipmentMarkInfo(Guid.NewGuid(), _markName);
                if (await _customerEquipmentMarkService.New(mark).RunOnThread())
                {
                    _customerEquipmentMessagingService.OnEquipmentMarkCreated(this, mark);

                    _userMessageManager.Notifier.ShowSnackbar(AppResources.AbleCreateEquipmentMark);

                    await _navigationManager.ShowPrevious();
                }
                else
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateEquipmentMark);
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
