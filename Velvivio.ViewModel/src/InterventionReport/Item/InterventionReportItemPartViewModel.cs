/*
 * Edits a part line of an intervention report, with a free quantity and an optional link to a
 * catalog part. Load copies an existing item's catalog id after the base InternalLoad, and Reset
 * fills defaults for a new line and listens for a type added elsewhere. OpenCatalog registers a
 * callback and opens the part search, whose choice sets Designation and then _partId. Validate
 * checks the quantity text and the designation, writes them with the date and id onto Item, and
 * sends it as an add or an update.
 */
using Velvivio.Model.Document;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.InterventionReport;
using Velvivio.ViewModel.Navigation;
using System;
using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public class InterventionReportItemPartViewModel : InterventionReportItemDetailBase, IInterventionReportItemPartViewModel
    {
        /// <summary>
        /// One static key object, shared by every instance of this class, passed to BindAction as
        /// the subscriber.
        /// </summary>
        private static readonly object Subscriber = new();

        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        #region Fields

        /// <summary>
        /// Catalog id of the chosen part. The Designation setter clears it, so it is kept only when
        /// it is assigned after the designation.
        /// </summary>
        private Guid? _partId;

        #endregion

        #region Constructor

        public InterventionReportItemPartViewModel(
            IInterventionReportMessagingService interventionReportMessagingService,
            IDocumentItemMessagingService documentItemMessagingService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _interventionReportMessagingService = interventionReportMessagingService;
            _documentItemMessagingService = documentItemMessagingService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            ValidateCommand = new Command(Validate);
            OpenCatalogCommand = new Command(OpenCatalog);

            IsValidateEnabled = true;
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
                IsValidateEnabled = !arg;
            });
        }

        #endregion

        #region Commands

        public ICommand OpenCatalogCommand { get; }

        #endregion

        public string Designation
        {
            get => _designation;
            set
            {
                if (_designation == value)
                {
                    return;
                }

                IsUpdated = true;
                _designation = value;
                // Typing a new designation detaches the line from its catalog part; an unchanged
                // value returns before touching IsUpdated or the id.
                _partId = null;
                RaisePropertyChanged();
            }
        }

        public void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            _partId = item.Type.ItemTypeAssocId;
        }

        public void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            // A new line counts as changed from the start, so Validate stamps the current modifier
            // on it.
            IsUpdated = true;

            Date = DateTime.Now;
            Designation = string.Empty;
            Quantity = "1";
            _partId = null;

            // The designation is set before the id, because its setter would null an id assigned
            // first.
            _documentItemMessagingService.BindAddItemType((_, arg) =>
            {
                Designation = arg.Designation;
                _partId = arg.ItemTypeAssocId;
            });
        }

        #region Private methods

        private void OpenCatalog()
        {
            // The callback is registered before navigating, so the part search's choice comes back
            // here. After storing the choice, the callback pops one page to return to this form.
            _documentItemMessagingService.BindChangeItemType(
                async (_, arg) =>
                {
                    IsUpdated = true;
                    Designation = arg.Designation;
                    _partId = arg.ItemTypeAssocId;

                    await _navigationManager.ShowPrevious(1);
                });
            _navigationManager.ShowPartSearch(false);
        }

        private void Validate()
        {
            // A comma becomes a dot, so "2,5" parses as 2.5 under the invariant culture. Text that
            // still fails to parse, a quantity of zero or less, or an empty designation all stop
            // the save with a snackbar.
            var isQuantityValid = float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity);

            // quantity <= 0f pour le cas où la Référence est qd même sélectionnée mais où la quantité
            // est tjs à 0.
            if (!isQuantityValid || quantity <= 0f || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);

                return;
            }

            // This is marked running before the add or update message is sent; the BindAction
            // callback then follows the action-in-progress messages.
            IsActionRunning = true;

            Item.Type.ItemType = InterventionReportItemTypeEnum.Part;
            // An empty Guid is stored as null, the same as having no catalog part.
            Item.Type.ItemTypeAssocId = _partId == Guid.Empty ? null : _partId;
            Item.Date = Date;
            Item.Designation = Designation;
            Item.Quantity = quantity;

            // Only a changed line records the modifier. With several repairmen, the validator is
            // also cleared.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;

                if (IsMultiRepairmen)
                {
                    Item.Validator = null;
                }
            }

            // New lines go out as additions and existing ones as updates, with this view model as
            // the sender.
            if (IsNewItem)
            {
                _interventionReportMessagingService.OnAddItem(this, Item);
            }
            else
            {
                _interventionReportMessagingService.OnUpdateItem(this, Item);
            }
        }

        #endregion

    }
}
