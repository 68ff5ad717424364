/*
 * Drives the edit form for a service-delivery line of an invoice. Load restores an existing item
 * and its link ID. Reset blanks the form and binds a handler that fills it from an added service
 * type, while OpenSearchView binds a similar handler and then opens the search page. A hand change
 * to the designation drops the link to the chosen service. Validate checks and converts the
 * entered text, copies it onto Item and hands it to the invoice messaging service as a new or
 * changed line.
 */
using System;
using System.Globalization;

using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;

using Xamarin.Forms;
using System.Windows.Input;
using Velvivio.Resource;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemServiceDeliveryViewModel : InvoiceItemDetailBase, IInvoiceItemServiceDeliveryViewModel
    {
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// ID of the linked service delivery; null means none is linked.
        /// </summary>
        private Guid? _serviceDeliveryId = null;

        public InvoiceItemServiceDeliveryViewModel(IInvoiceMessagingService invoiceMessagingService, IDocumentItemMessagingService documentItemMessagingService, INavigationManager navigationManager, IUserMessageManager userMessageManager, IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _invoiceMessagingService = invoiceMessagingService;
            _documentItemMessagingService = documentItemMessagingService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            ValidateCommand = new Command(Validate);
            OpenSearchViewCommand = new Command(OpenSearchView);

            IsValidateEnabled = true;

            // The incoming flag is mirrored into the busy state and blocks validation while it is
            // true.
            actionInProgressMessagingService.BindAction(
                Subscriber,
                (_, arg) =>
                {
                    IsActionRunning = arg;
                    IsValidateEnabled = !arg;
                });
        }

        #region Commands

        /// <summary>
        /// One object shared by all instances serves as the subscriber key for the action binding.
        /// </summary>
        private static readonly object Subscriber = new object();

        public ICommand OpenSearchViewCommand { get; }
        #endregion Commands

        #region Properties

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
                // Editing the name breaks the match with the chosen service, so the link goes; the
                // handlers therefore assign the ID after Designation.
                _serviceDeliveryId = null;
                RaisePropertyChanged(nameof(Designation));
            }
        }

        #endregion Properties

        #region IInvoiceItemVieWModelLoad

        public void Load(IInvoiceItem item, bool isNewItem, Model.UserSummary.IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            // Read from the item after InternalLoad, so the form starts with the loaded line's
            // link, or none if it is null.
            this._serviceDeliveryId = item.Type.ItemTypeAssocId;
        }

        public void Reset(IInvoiceItem item, bool isNewItem, Model.UserSummary.IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;
            Designation = String.Empty;
            Quantity = "1";
            UnitPrice = String.Empty;
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.ServiceDelivery);

            // Cleared explicitly because the setter skips clearing when Designation was already
            // empty.
            this._serviceDeliveryId = null;

            // Handler for an added service type; it sets the ID after Designation, since that
            // assignment would otherwise wipe the link.
            _documentItemMessagingService.BindAddItemType((sender, arg) =>
            {
                Designation = arg.Designation;
                UnitPrice = arg.UnitPrice.ToString(CultureInfo.InvariantCulture);
                TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.ServiceDelivery, arg.TaxRate);
                this._serviceDeliveryId = arg.ItemTypeAssocId;
            });
        }
        #endregion IInvoiceItemVieWModelLoad

        #region Methods

        private void OpenSearchView()
        {
            // Bound before ShowServiceDeliveriesSearchView so the choice made there lands here;
            // the handler marks the item updated and returns to this page once the fields are
            // filled.
            _documentItemMessagingService.BindChangeItemType(async (sender, arg) =>
            {
                IsUpdated = true;
                Designation = arg.Designation;
                // Invariant formatting writes a dot decimal, for example 12.5 becomes "12.5",
                // which Validate reads back directly.
                UnitPrice = arg.UnitPrice.ToString(CultureInfo.InvariantCulture);
                TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.ServiceDelivery, arg.TaxRate);
                _serviceDeliveryId = arg.ItemTypeAssocId;

                await _navigationManager.ShowPrevious();
            });

            _navigationManager.ShowServiceDeliveriesSearchView();
        }

        private void Validate()
        {
            // "3,5" becomes "3.5" and parses to 3.5 under the invariant culture; text that still
            // fails to parse leaves IsQuantityParsed false.
            IsQuantityParsed = Single.TryParse(Quantity.Replace(",", "."), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out float quantity);
            IsUnitPriceParsed = Single.TryParse(UnitPrice.Replace(",", "."), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out float unitPrice);

            // A missing designation, an unselected tax rate (-1) or a quantity of zero or less
            // stops here; the unit price only has to parse.
            if (TaxRateSelectedIndex == -1 || !IsQuantityParsed || !IsUnitPriceParsed || quantity <= 0 || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                return;
            }

            // A different message is shown when the selected rate cannot be turned into a value.
            if (!TryGetTaxRate(out float taxRate))
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                return;
            }

            IsActionRunning = true;

            Item.Type.ItemType = InvoiceItemTypeEnum.ServiceDelivery;
            // An empty GUID is saved as no link at all.
            Item.Type.ItemTypeAssocId = _serviceDeliveryId != Guid.Empty ? _serviceDeliveryId : null;
            Item.TaxRate = taxRate;
            Item.Designation = Designation;
            Item.Quantity = quantity;
            Item.UnitPrice = unitPrice;

            // Untouched lines keep their earlier modifier; changed ones get the current one and,
            // with several repairmen, lose their validator.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;
                if (IsMultiRepairmen)
                {
                    Item.Validator = null;
                }
            }

            // IsNewItem decides whether the line is sent as an add or as an update.
            if (IsNewItem)
            {
                _invoiceMessagingService.OnAddItem(this, Item);
            }
            else
            {
                _invoiceMessagingService.OnUpdateItem(this, Item);
            }
        }

        #endregion Methods
    }
}
