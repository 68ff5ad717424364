/*
 * Edits an invoice line as a free-text comment. Load or Reset fills the shared fields through
 * InternalLoad. The Validate command then writes the designation into the item with zero tax,
 * quantity and price, and sends it as an added or updated item. While an action-in-progress
 * broadcast is running, IsActionRunning is set and validation is disabled.
 */
using System;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Invoice;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemCommentViewModel : InvoiceItemDetailBase, IInvoiceItemCommentViewModel
    {
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        /// <summary>
        /// Static, so every instance of this view model binds the action-in-progress callback with
        /// the same subscriber key.
        /// </summary>
        private static readonly object Subscriber = new object();

        public InvoiceItemCommentViewModel(IInvoiceMessagingService invoiceMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _invoiceMessagingService = invoiceMessagingService;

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

        public void Reset(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            // Reset prepares a blank comment: the item counts as changed, so Validate will stamp
            // the modifier, and the designation that InternalLoad copied from the item is cleared.
            IsUpdated = true;
            Designation = string.Empty;
        }

        private void Validate()
        {
            IsActionRunning = true;

            // No input is checked here; a comment keeps only its designation, so the numeric
            // fields and the catalog association id are cleared whatever the item held.
            Item.Type.ItemType = InvoiceItemTypeEnum.Comment;

            Item.TaxRate = 0.0f;
            Item.Designation = Designation;
            Item.Quantity = 0.0f;
            Item.UnitPrice = 0.0f;
            Item.Type.ItemTypeAssocId = default(Guid?);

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
