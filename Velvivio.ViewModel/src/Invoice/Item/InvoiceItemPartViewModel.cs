/*
 * Backs the edit form for a part line on an invoice, loaded either from an existing item or reset
 * to blank for a new one. Reset and OpenCatalog bind handlers that copy a catalogue pick's
 * designation, price, tax rate and link ID into the form, and typing a different designation drops
 * that link. Validate parses the text fields, rejects incomplete input with a snackbar, writes the
 * values onto Item and sends it as an add or an update. A separate action-in-progress channel
 * turns the validate button off while work runs.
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
    public class InvoiceItemPartViewModel : InvoiceItemDetailBase, IInvoiceItemPartViewModel
    {
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Catalogue link of the part; null when the designation was typed by hand or nothing was
        /// picked.
        /// </summary>
        private Guid? _partId = null;

        public InvoiceItemPartViewModel(IInvoiceMessagingService invoiceMessagingService, IDocumentItemMessagingService documentItemMessagingService, INavigationManager navigationManager, IUserMessageManager userMessageManager, IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _invoiceMessagingService = invoiceMessagingService;
            _documentItemMessagingService = documentItemMessagingService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            ValidateCommand = new Command(Validate);
            OpenCatalogCommand = new Command(OpenCatalog);

            IsValidateEnabled = true;

            // The flag passed in switches the busy state on and the validate button off, and the
            // reverse when it is false.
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
        /// Static, so every instance of this view model binds under the same subscriber key.
        /// </summary>
        private static readonly object Subscriber = new object();

        public ICommand OpenCatalogCommand { get; }

        #endregion Commands

        #region Properties

        public string Designation
        {
            get => _designation;
            set
            {
                // An unchanged value returns early, so assigning the same text neither marks the
                // item updated nor drops the catalogue link.
                if (_designation == value)
                {
                    return;
                }

                IsUpdated = true;
                _designation = value;
                // A hand-edited name no longer matches the catalogue entry, so the link is
                // cleared; any code that sets a link must do so after setting Designation.
                _partId = null;
                RaisePropertyChanged(nameof(Designation));
            }
        }

        #endregion Properties

        #region IInvoiceItemVieWModelLoad

        public void Load(IInvoiceItem item, bool isNewItem, Model.UserSummary.IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            // Set after InternalLoad, and an item with a null link starts unlinked.
            this._partId = item.Type.ItemTypeAssocId;
        }

        public void Reset(IInvoiceItem item, bool isNewItem, Model.UserSummary.IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;
            Designation = String.Empty;
            Quantity = "1";
            UnitPrice = String.Empty;
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.Part);

            // Needed even though Designation was just emptied: if it was already empty, the setter
            // returned early and left any earlier link in place.
            this._partId = null;

            // _partId is assigned last in this handler because the Designation assignment above it
            // clears the link.
            _documentItemMessagingService.BindAddItemType((sender, arg) =>
            {
                Designation = arg.Designation;
                UnitPrice = arg.UnitPrice.ToString(CultureInfo.InvariantCulture);
                TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.Part, arg.TaxRate);
                this._partId = arg.ItemTypeAssocId;
            });
        }

        #endregion IInvoiceItemVieWModelLoad

        #region Methods

        private void OpenCatalog()
        {
            // The handler is bound before the search page opens, so a pick made there flows back
            // into this form, which then navigates back itself.
            _documentItemMessagingService.BindChangeItemType(async (sender, arg) =>
            {
                IsUpdated = true;
                Designation = arg.Designation;
                UnitPrice = arg.UnitPrice.ToString(CultureInfo.InvariantCulture);

                // The tax rate carried by the catalogue pick selects the index.
                TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.Part, arg.TaxRate);

                _partId = arg.ItemTypeAssocId;
                await _navigationManager.ShowPrevious();
            });

            _navigationManager.ShowPartSearch();
        }

        private void Validate()
        {
            // Commas become dots before an invariant parse, so both "2,5" and "2.5" give 2.5.
            IsQuantityParsed = Single.TryParse(Quantity.Replace(",", "."), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out float quantity);
            IsUnitPriceParsed = Single.TryParse(UnitPrice.Replace(",", "."), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out float unitPrice);

            // Quantity must be above zero, but any unit price that parses passes, including zero;
            // an index of -1 means no tax rate is chosen.
            if (TaxRateSelectedIndex == -1 || !IsQuantityParsed || !IsUnitPriceParsed || quantity <= 0 || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                return;
            }

            if (!TryGetTaxRate(out float taxRate))
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                return;
            }

            IsActionRunning = true;

            Item.Type.ItemType = InvoiceItemTypeEnum.Part;
            Item.TaxRate = taxRate;
            Item.Designation = Designation;
            Item.Quantity = quantity;
            Item.UnitPrice = unitPrice;
            // Guid.Empty is stored as null, so an empty ID is never saved as a link; null stays
            // null.
            Item.Type.ItemTypeAssocId = _partId != Guid.Empty ? _partId : null;

            // Only an edited line is stamped with the current modifier; with several repairmen its
            // validator is cleared as well.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;
                if (IsMultiRepairmen)
                {
                    Item.Validator = null;
                }
            }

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
