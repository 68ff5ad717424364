using System;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.InterventionReport;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    /// <summary>
    /// Editor for a comment line: on validate the item is forced to the comment type with a zero
    /// quantity, and any linked item type is cleared.
    /// </summary>
    public class InterventionReportItemCommentViewModel : InterventionReportItemDetailBase, IInterventionReportItemCommentViewModel
    {
        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        /// <summary>
        /// Static, so every instance of this view model shares one subscription key for the
        /// action-in-progress binding.
        /// </summary>
        private static readonly object Subscriber = new object();

        public InterventionReportItemCommentViewModel(IInterventionReportMessagingService interventionReportMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _interventionReportMessagingService = interventionReportMessagingService;

            ValidateCommand = new Command(Validate);
            IsValidateEnabled = true;
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
                IsValidateEnabled = !arg;
            });
        }

        public void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
        }

        /// <summary>
        /// Reset loads the item, then dates it now, blanks the text and marks the line as changed
        /// so the modifier is stamped on validate.
        /// </summary>
        public void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;
            Date = DateTime.Now;
            Designation = string.Empty;
        }

        private void Validate()
        {
            IsActionRunning = true;

            Item.Type.ItemType = InterventionReportItemTypeEnum.Comment;
            Item.Type.ItemTypeAssocId = default(Guid?);
            Item.Date = Date;
            Item.Designation = Designation;
            Item.Quantity = 0.0f;

            // The modifier is recorded only when something was edited after loading; with several
            // repairmen, an edited line also loses its validator.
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
                _interventionReportMessagingService.OnAddItem(this, Item);
            }
            else
            {
                _interventionReportMessagingService.OnUpdateItem(this, Item);
            }
        }
    }
}
