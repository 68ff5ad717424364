/*
 * Edits an invoice line as a discount: the user enters a designation, an amount and a tax rate.
 * Validate checks them, writes them into the item with a fixed quantity of one, and sends it as
 * added or updated through the invoice messaging service. Failed checks show a snackbar instead.
 * Busy state follows the same action-in-progress broadcast as the other item editors.
 */
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Resource;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Invoice;
using System;
using System.Globalization;
using Xamarin.Forms;
using Velvivio.Model.UserSummary;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemDiscountViewModel : InvoiceItemDetailBase, IInvoiceItemDiscountViewModel
    {
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private static readonly object Subscriber = new object();

        public InvoiceItemDiscountViewModel(IInvoiceMessagingService invoiceMessagingService, IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _invoiceMessagingService = invoiceMessagingService;
            _userMessageManager = userMessageManager;

            ValidateCommand = new Command(Validate);
            IsValidateEnabled = true;
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
                IsValidateEnabled = !arg;
            });
        }

        public void Load(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
        }

        /// <summary>
        /// Reset starts a blank discount after InternalLoad: quantity "1", an empty amount, and the
        /// tax rate the intervention type assigns to discounts, or else the highest rate.
        /// </summary>
        public void Reset(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;
            Designation = string.Empty;
            Quantity = "1";
            UnitPrice = string.Empty;
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.Discount);
        }

        private void Validate()
        {
            // Commas become dots before parsing with the invariant culture, so "12,50" reads as
            // 12.5 and a leading sign such as "-5" is accepted. An unparsable amount or no tax
            // selection asks the user to complete the form.
            if (!float.TryParse(UnitPrice.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var unitPrice) || TaxRateSelectedIndex == -1)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
            }
            else if (!TryGetTaxRate(out var taxRate))
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
            }
            else
            {
                IsActionRunning = true;

                Item.Type.ItemType = InvoiceItemTypeEnum.Discount;

                Item.TaxRate = taxRate;
                Item.Designation = Designation;
                // The quantity is always one, whatever the Quantity field holds; the designation
                // may be empty.
                Item.Quantity = 1f;
                Item.UnitPrice = unitPrice;

                // Only a changed item takes the current modifier; with several repairmen, its
                // validator is also cleared.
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
        }
    }
}
