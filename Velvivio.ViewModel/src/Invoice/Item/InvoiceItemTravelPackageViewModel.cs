/*
 * Edits one invoice line of the travel-package type. The user either types the designation,
 * quantity, unit price and tax rate, or picks a package in a search view whose selection is copied
 * into the form. The chosen package's id is kept next to the designation and is cleared whenever
 * the designation text changes, so a hand-typed line is saved without a package link. Validate
 * parses and checks the form, writes the values into the base class's Item and announces it as an
 * added or updated line. Action-in-progress messages switch the busy and validate-enabled flags.
 */
using Velvivio.Model.Document;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.UserSummary;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using System;
using System.Globalization;
using System.Windows.Input;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Invoice.Item
{
    /// <seealso cref="IInvoiceItemTravelPackageViewModel"/>
    /// <seealso cref="InvoiceItemDetailBase" />
    public class InvoiceItemTravelPackageViewModel : InvoiceItemDetailBase, IInvoiceItemTravelPackageViewModel
    {
        #region Fields

        /// <summary>
        /// Static key shared by every instance of this class when subscribing to action-in-progress
        /// messages in the constructor.
        /// </summary>
        private static readonly object Subscriber = new object();

        private readonly INavigationManager _navigationManager;
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        /// <summary>
        /// Id of the package loaded from the item's ItemTypeAssocId or picked in the search view;
        /// null once the designation has been typed or changed by hand.
        /// </summary>
        private Guid? _travelPackageId;

        #endregion


        /// <summary>Initializes a new instance of the <see cref="InvoiceItemTravelPackageViewModel"/> class.</summary>
        /// <param name="navigationManager">The navigation manager.</param>
        /// <param name="invoiceMessagingService">The invoice messaging service.</param>
        /// <param name="documentItemMessagingService">The document item messaging service.</param>
        /// <param name="userMessageManager">User message manager.</param>
        /// <param name="actionInProgressMessagingService">The action in progress messaging service.</param>
        public InvoiceItemTravelPackageViewModel(INavigationManager navigationManager, IInvoiceMessagingService invoiceMessagingService, IDocumentItemMessagingService documentItemMessagingService, IUserMessageManager userMessageManager, IActionInProgressMessagingService actionInProgressMessagingService)
        {
            ValidateCommand = new Command(Validate);
            OpenSearchViewCommand = new Command(OpenSearchView);
            IsValidateEnabled = true;

            this._navigationManager = navigationManager;
            this._invoiceMessagingService = invoiceMessagingService;
            this._documentItemMessagingService = documentItemMessagingService;
            this._actionInProgressMessagingService = actionInProgressMessagingService;
            this._userMessageManager = userMessageManager;

            // Both flags are set from the same message value, so while an action runs validation
            // is disabled, and each message leaves the two flags opposite to each other.
            actionInProgressMessagingService.BindAction(Subscriber, (o, args) =>
            {
                IsActionRunning = args;
                IsValidateEnabled = !args;
            });
        }

        #region Properties

        /// <summary>Gets the open search view command.</summary>
        /// <value>The open search view command.</value>
        public ICommand OpenSearchViewCommand { get; }

        public string Designation
        {
            get => _designation;
            set
            {
                // Equal text returns early, so re-assigning the same designation neither marks the
                // line updated nor drops the package link.
                if (_designation == value)
                    return;

                IsUpdated = true;
                _designation = value;
                // Any real change of text breaks the link to the chosen package. Code that copies
                // a package's data must set the id after the designation, as OnAddItemType does.
                _travelPackageId = null;
                RaisePropertyChanged(nameof(Designation));
            }
        }

        #endregion


        /// <summary>Load a InvoiceItem.</summary>
        /// <param name="item">The item.</param>
        /// /// <param name="isNewItem">The bool isNewItem.</param>
        /// <param name="modifier">The modifier.</param>
        /// <param name="isMultiRepairmen">The bool isMultiRepairmen.</param>
        public void Load(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            // Read after InternalLoad so that, if the base load assigns Designation and the setter
            // clears the id, the stored package link is still restored.
            _travelPackageId = item.Type.ItemTypeAssocId;
        }


        /// <summary>Load a InvoiceItem when the type changed.</summary>
        /// <param name="item">The item.</param>
        /// /// <param name="isNewItem">The bool isNewItem.</param>
        /// <param name="modifier">The modifier.</param>
        /// <param name="isMultiRepairmen">The bool isMultiRepairmen.</param>
        public void Reset(IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier,  isMultiRepairmen);

            // Reset runs when the line type changes, so the form counts as modified from the
            // start, which makes Validate record the modifier.
            IsUpdated = true;

            // Clearing the designation already clears the package id through the setter; the
            // explicit assignment below keeps it null in any case.
            Designation = string.Empty;
            Quantity = "1";
            UnitPrice = string.Empty;

            // Picks the default travel-package rate for the current intervention type; unlike
            // OnAddItemType, no specific rate value is passed.
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.TravelPackage);
            _travelPackageId = default;
            // From here on, a document item delivered through the add-item-type message fills this
            // form via OnAddItemType.
            _documentItemMessagingService.BindAddItemType(OnAddItemType);
        }

        #region Private Methods

        /// <summary>
        /// Copies a picked document item into the form. The unit price is written with the
        /// invariant culture so that Validate's invariant parse reads it back; for example, 12.5
        /// becomes "12.5". The package id is set last because setting Designation clears it.
        /// </summary>
        private void OnAddItemType(IViewModel sender, IDocumentItem documentItem)
        {
            Designation = documentItem.Designation;
            UnitPrice = documentItem.UnitPrice.ToString(CultureInfo.InvariantCulture);
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.TravelPackage, documentItem.TaxRate);
            _travelPackageId = documentItem.ItemTypeAssocId;
        }

        /// <summary>
        /// Handler bound by OpenSearchView. After filling the form it marks the line modified,
        /// returns from the search view, and then reports the running action as finished (false) on
        /// the action-in-progress channel.
        /// </summary>
        private async void OnChangeItemType(IViewModel sender, IDocumentItem documentItem)
        {
            OnAddItemType(sender, documentItem);
            IsUpdated = true;

            await _navigationManager.ShowPrevious();
            _actionInProgressMessagingService.OnAction(this, false);
        }

        private void OpenSearchView()
        {
            // Bound before the search view is shown, so a selection made there is routed to
            // OnChangeItemType.
            _documentItemMessagingService.BindChangeItemType(OnChangeItemType);
            _navigationManager.ShowTravelPackagesSearchView();
        }

        private void Validate()
        {
            // Commas become dots before an invariant-culture parse, so "2,5" and "2.5" both give
            // 2.5.
            var isQuantityValid = float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity);
            var isUnitPriceValid = float.TryParse(UnitPrice.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var unitPrice);

            // Rejects the form when no tax rate is selected (index -1), the quantity or unit price
            // does not parse, the quantity is zero or less, or the designation is empty. The unit
            // price only has to parse.
            if (TaxRateSelectedIndex == -1 || !isQuantityValid || !isUnitPriceValid || quantity <= 0 || Designation.IsNullOrEmpty())
            {
                this._userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                return;
            }

            if (!TryGetTaxRate(out var taxRate))
            {
                this._userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                return;
            }

            IsActionRunning = true;

            // Forces the travel-package type onto the item, which matters when the line previously
            // had another type.
            Item.Type.ItemType = InvoiceItemTypeEnum.TravelPackage;
            // An empty Guid is saved as no package link; a null id stays null.
            Item.Type.ItemTypeAssocId = !_travelPackageId.Equals(Guid.Empty) ? _travelPackageId : default;
            Item.TaxRate = taxRate;
            Item.Designation = Designation;
            Item.Quantity = quantity;
            Item.UnitPrice = unitPrice;

            // Only a modified line takes the current user as modifier. In multi-repairmen mode the
            // modification also removes the validator, so the line is saved unvalidated.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;
                if (IsMultiRepairmen)
                    Item.Validator = default;
            }

            // The same Item instance is sent either as an addition for a new line or as an update
            // for an existing one.
            if (IsNewItem)
                _invoiceMessagingService.OnAddItem(this, Item);
            else
                _invoiceMessagingService.OnUpdateItem(this, Item);
        }

        #endregion
    }
}
