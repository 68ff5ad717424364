/*
 * Edits one travel-package line of an intervention report. Load or Reset prepare the shared item
 * state; the user then either types a designation or picks a travel package from a search view.
 * Validate checks the form, copies the values into Item and publishes an add or update message.
 * The chosen package id in _travelPackageId is tied to the designation: any designation change
 * clears it, so handlers that set both must set the designation first. Validation is disabled
 * while an action-in-progress message reports true.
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
    public class InterventionReportItemTravelPackageViewModel : InterventionReportItemDetailBase, IInterventionReportItemTravelPackageViewModel
    {
        /// <summary>
        /// Static, so every instance of this view model registers with the same subscriber key.
        /// </summary>
        private static readonly object Subscriber = new object();

        private readonly INavigationManager _navigationManager;
        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        /// <summary>
        /// Null after Reset or after a designation change; it holds a value only after Load or a
        /// picked item type.
        /// </summary>
        private Guid? _travelPackageId;

        public ICommand OpenSearchViewCommand { get; }

        public string Designation
        {
            get => _designation;
            set
            {
                // An unchanged value returns early, so reassigning the same designation keeps the
                // package id and does not flag the line as updated.
                if (_designation == value)
                {
                    return;
                }

                IsUpdated = true;
                _designation = value;
                _travelPackageId = null;
                RaisePropertyChanged(nameof(Designation));
            }
        }

        public void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            // Read after InternalLoad so the stored association id is the last value written for
            // this load.
            _travelPackageId = item.Type.ItemTypeAssocId;
        }


        public void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            
            IsUpdated = true;
            Date = DateTime.Now;
            Designation = AppResources.TravelPackage;
            Quantity = "1";
            _travelPackageId = null;

            // Registers a handler for added item types; it sets Designation before
            // _travelPackageId because the setter would otherwise clear the id just received.
            _documentItemMessagingService.BindAddItemType(
                (_, arg) =>
                {
                    Designation = arg.Designation;
                    _travelPackageId = arg.ItemTypeAssocId;
                });
        }

        public InterventionReportItemTravelPackageViewModel(INavigationManager navigationManager,
            IInterventionReportMessagingService interventionReportMessagingService,
            IDocumentItemMessagingService documentItemMessagingService,
            IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _navigationManager = navigationManager;
            _interventionReportMessagingService = interventionReportMessagingService;
            _documentItemMessagingService = documentItemMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;

            ValidateCommand = new Command(Validate);
            OpenSearchViewCommand = new Command(OpenSearchView);
            IsValidateEnabled = true;
            // While an action runs, validation is disabled; both flags follow each published
            // value.
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
                IsValidateEnabled = !arg;
            });
        }

        private void OpenSearchView()
        {
            // The handler is bound before navigating so a selection made in the search view
            // reaches it; it then goes back one page and publishes false on the action-in-progress
            // channel.
            _documentItemMessagingService.BindChangeItemType(async (_, arg) =>
            {
                IsUpdated = true;
                Designation = arg.Designation;
                _travelPackageId = arg.ItemTypeAssocId;

                await _navigationManager.ShowPrevious(1);
                _actionInProgressMessagingService.OnAction(this, false);
            });
            _navigationManager.ShowTravelPackagesSearchView();
        }

        private void Validate()
        {
            // Commas become dots before parsing with the invariant culture, so "1,5" is read as
            // 1.5; an unparsable, zero or negative quantity, or an empty designation, stops
            // validation with a snackbar.
            if (!float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var qty)
                || qty <= 0
                || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                return;
            }

            IsActionRunning = true;
            Item.Type.ItemType = InterventionReportItemTypeEnum.TravelPackage;
            // A null id stays null and Guid.Empty is stored as null; only a real package id is
            // kept on the item.
            Item.Type.ItemTypeAssocId = !_travelPackageId.Equals(Guid.Empty) ? _travelPackageId : null;
            Item.Date = Date;
            Item.Designation = Designation;
            Item.Quantity = qty;

            // Only an edited line records the current modifier; in multi-repairmen mode its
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
                _interventionReportMessagingService.OnAddItem(this, Item);
            }
            else
            {
                _interventionReportMessagingService.OnUpdateItem(this, Item);
            }
        }
    }
}
