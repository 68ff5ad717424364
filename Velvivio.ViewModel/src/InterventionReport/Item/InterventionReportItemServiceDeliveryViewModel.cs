/*
 * Edits a service delivery line of an intervention report, keeping a quantity and an optional link
 * to a catalog service. Load takes the catalog id of an existing item after the base InternalLoad;
 * Reset sets defaults for a new line and listens for a type added elsewhere. OpenSearchView
 * registers a callback and opens the service delivery search, whose result sets Designation and
 * then _serviceDeliveryId. Validate requires a positive quantity and a designation, writes them
 * with the date and id onto Item, and sends it as an add or an update.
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
    public class InterventionReportItemServiceDeliveryViewModel : InterventionReportItemDetailBase, IInterventionReportItemServiceDeliveryViewModel
    {
        /// <summary>
        /// A static key shared by all instances of this class, passed as the subscriber to
        /// BindAction.
        /// </summary>
        private static readonly object Subscriber = new();

        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        #region Fields

        /// <summary>
        /// Catalog id of the chosen service. The Designation setter nulls it, so it is kept only by
        /// assigning it after the designation.
        /// </summary>
        private Guid? _serviceDeliveryId;

        #endregion

        #region Constructor

        public InterventionReportItemServiceDeliveryViewModel(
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
            OpenSearchViewCommand = new Command(OpenSearchView);

            IsValidateEnabled = true;
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
                IsValidateEnabled = !arg;
            });
        }

        #endregion

        #region Commands

        public ICommand OpenSearchViewCommand { get; }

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
                // A new designation detaches the line from its catalog service; an unchanged value
                // returns early without marking the item updated.
                _serviceDeliveryId = null;
                RaisePropertyChanged();
            }
        }

        public void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            _serviceDeliveryId = item.Type.ItemTypeAssocId;
        }

        public void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            // A new line is counted as changed, so Validate records the current modifier on it.
            IsUpdated = true;

            Date = DateTime.Now;
            Designation = string.Empty;
            Quantity = "1";
            _serviceDeliveryId = null;

            // Designation goes first because its setter clears the id that follows it.
            _documentItemMessagingService.BindAddItemType((_, arg) =>
            {
                Designation = arg.Designation;
                _serviceDeliveryId = arg.ItemTypeAssocId;
            });
        }

        #region Private methods

        private void OpenSearchView()
        {
            // The callback must exist before the search view opens. It stores the choice and then
            // pops one page back to this form.
            _documentItemMessagingService.BindChangeItemType(async (_, arg) =>
            {
                IsUpdated = true;
                Designation = arg.Designation;
                _serviceDeliveryId = arg.ItemTypeAssocId;

                await _navigationManager.ShowPrevious(1);
            });
            _navigationManager.ShowServiceDeliveriesSearchView(false);
        }

        private void Validate()
        {
            // Commas become dots, so "0,5" parses as 0.5 with the invariant culture. Text that
            // still fails to parse is rejected below, as are quantities of zero or less and an
            // empty designation.
            var isQuantityValid = float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity);

            // quantity <= 0f pour le cas où la Référence est qd même sélectionnée mais où la quantité
            // est tjs à 0.
            if (!isQuantityValid || quantity <= 0f || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);

                return;
            }

            // This is set before the message is sent; afterwards the BindAction callback keeps it
            // in step with the action-in-progress messages.
            IsActionRunning = true;

            Item.Type.ItemType = InterventionReportItemTypeEnum.ServiceDelivery;
            // An empty Guid is written as null, just like having no catalog service.
            Item.Type.ItemTypeAssocId = _serviceDeliveryId == Guid.Empty ? null : _serviceDeliveryId;
            Item.Date = Date;
            Item.Designation = Designation;
            Item.Quantity = quantity;

            // The modifier is stamped only on a changed line, and with several repairmen any
            // validator is dropped.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;

                if (IsMultiRepairmen)
                {
                    Item.Validator = null;
                }
            }

            // A new line is announced as an addition, an existing one as an update, with this view
            // model as the sender.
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
