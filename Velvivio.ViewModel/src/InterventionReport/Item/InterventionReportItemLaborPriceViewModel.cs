/*
 * Edits a labor-price line of an intervention report, where the quantity is a duration picked as
 * hours and minutes and kept in minutes. Load fills the form from an existing item and Reset
 * prepares a new one, both through the base InternalLoad. In either case UpdateSelectedTime sets
 * the picker strings, the "HH h MM" label and _totalMinutes together. The picker opens and closes
 * through IsOpen, which snapshots and restores the selection, while OkCommand commits it. Picking
 * a catalog entry sets Designation and then _laborPriceId, and Validate copies designation, date,
 * id and minutes onto Item before sending it as an add or an update.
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
using MoreLinq;
using Plugin.Media.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public class InterventionReportItemLaborPriceViewModel : InterventionReportItemDetailBase, IInterventionReportItemLaborPriceViewModel
    {
        /// <summary>
        /// One static key object, shared by every instance of this class, given to BindAction as
        /// the subscriber.
        /// </summary>
        private static readonly object Subscriber = new();

        private readonly INavigationManager _navigationManager;
        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly IUserMessageManager _userMessageManager;

        #region Fields

        /// <summary>
        /// Catalog id of the chosen labor price; the Designation setter resets it to null, so it
        /// survives only when it is assigned after Designation.
        /// </summary>
        private Guid? _laborPriceId;
        /// <summary>
        /// Selection to fall back to when the picker closes or is cancelled; UpdateSelectedTime
        /// replaces it, so a confirmed choice becomes the new fallback.
        /// </summary>
        private ObservableCollection<object> _previousSelectedTime;
        private ObservableCollection<object> _selectedTime;
        private bool _isOpen;
        private string _timeLabel;
        /// <summary>
        /// Duration in minutes from the last confirmed hour and minute; this value, not the
        /// Quantity text, becomes Item.Quantity in Validate.
        /// </summary>
        private float _totalMinutes;

        #endregion

        #region Constructor

        public InterventionReportItemLaborPriceViewModel(
            INavigationManager navigationManager,
            IInterventionReportMessagingService interventionReportMessagingService,
            IDocumentItemMessagingService documentItemMessagingService,
            IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _navigationManager = navigationManager;
            _interventionReportMessagingService = interventionReportMessagingService;
            _documentItemMessagingService = documentItemMessagingService;
            _userMessageManager = userMessageManager;

            OkCommand = new Command(Ok);
            CancelCommand = new Command(Cancel);
            ShowTimePickerCommand = new Command(ShowTimePicker);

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

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ShowTimePickerCommand { get; }

        #endregion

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
                // Editing the text detaches the line from its catalog entry, so callers that pick
                // an entry must assign the id after this setter runs. An assignment of the same
                // value returns early, so it neither marks the item updated nor clears the id.
                _laborPriceId = null;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<object> SelectedTime
        {
            get => _selectedTime;
            set
            {
                _selectedTime = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;

                if (value)
                {
                    // Opening remembers the current selection; closing by any path other than Ok
                    // puts it back and discards what was scrolled in the picker.
                    _previousSelectedTime = SelectedTime;
                }
                else
                {
                    SelectedTime = _previousSelectedTime;
                }
                RaisePropertyChanged();
            }
        }

        public string TimeLabel
        {
            get => _timeLabel;
            set
            {
                _timeLabel = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        public void Load(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            // Quantity is in minutes, and the hours include whole days: 1530 minutes is 1 day 1 h
            // 30 min, shown as 25 h 30.
            var totalMinutes = TimeSpan.FromMinutes(item.Quantity);
            UpdateSelectedTime(totalMinutes.Days * 24 + totalMinutes.Hours, totalMinutes.Minutes);

            _laborPriceId = item.Type.ItemTypeAssocId;

            // UpdateSelectedTime marks the item updated, so the flag is cleared afterward; loading
            // an item alone must not count as a change.
            IsUpdated = false;
        }


        public void Reset(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;

            Date = DateTime.Now;
            // Setting Designation also clears the id and marks the item updated. The default
            // duration of 1 h 00 gives 60 minutes.
            Designation = AppResources.LaborPriceInHour;
            Quantity = "1";
            _laborPriceId = null;
            UpdateSelectedTime(1, 0);

            // When a type is added from elsewhere, Designation is set first, because its setter
            // nulls the id that is assigned just after.
            _documentItemMessagingService.BindAddItemType((_, arg) =>
            {
                Designation = arg.Designation;
                _laborPriceId = arg.ItemTypeAssocId;
            });
        }

        #region Private methods

        private void UpdateSelectedTime(int hour, int minute)
        {
            // Two separate collections are built, so the fallback and the live selection start
            // equal but are not the same instance. The strings have two digits: hour 1 and minute
            // 5 give "01" and "05" and the label "01 h 05".
            _previousSelectedTime = new ObservableCollection<object>() { hour.ToString("D2"), minute.ToString("D2") };
            SelectedTime = new ObservableCollection<object>() { hour.ToString("D2"), minute.ToString("D2") };
            TimeLabel = string.Format("{0:D2} h {1:D2}", hour, minute);

            // Hours above 23 carry into days, so 25 h 30 gives 1530 minutes.
            var totalMinutes = new TimeSpan(hour, minute, 0);
            _totalMinutes = (float)totalMinutes.TotalMinutes;

            IsUpdated = true;
        }

        private void Ok()
        {
            // The picker must hold exactly an hour and a minute. Any other count, or entries that
            // are not numeric strings, leaves the previous time in place without notice.
            if (SelectedTime.Count != 2)
            {
                return;
            }

            var selectedHourString = SelectedTime.ElementAt(0) as string;
            var selectedMinuteString = SelectedTime.ElementAt(1) as string;

            if (int.TryParse(selectedHourString, out var selectedHour)
                && int.TryParse(selectedMinuteString, out var selectedMinute))
            {
                UpdateSelectedTime(selectedHour, selectedMinute);
            }
        }

        private void Cancel()
        {
            SelectedTime = _previousSelectedTime;
        }

        private void ShowTimePicker()
        {
            IsOpen = !IsOpen;
        }

        private void OpenSearchView()
        {
            // The callback is registered before navigating, so the search view's choice reaches
            // this form. It sets the designation before the id, then pops one page to return here.
            _documentItemMessagingService.BindChangeItemType(async (_, arg) =>
            {
                IsUpdated = true;
                Designation = arg.Designation;
                _laborPriceId = arg.ItemTypeAssocId;

                await _navigationManager.ShowPrevious(1);
            });
            _navigationManager.ShowLaborPricesSearchView(false);
        }

        private void Validate()
        {
            // Nothing is saved while the picker is open, because its selection is not yet
            // confirmed into _totalMinutes.
            if (IsOpen)
            {
                return;
            }

            // A comma is turned into a dot, so "1,5" parses as 1.5 under the invariant culture.
            // Only the success of parsing is checked here; the stored amount comes from
            // _totalMinutes.
            var isQuantityValid = float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture,
                    out var quantity);

            // _totalMinutes <= 0f pour le cas où la Référence est qd même sélectionnée mais où le créneau
            // est tjs à "00 h 00".
            if (!isQuantityValid || _totalMinutes <= 0f || Designation.IsNullOrEmpty())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);

                return;
            }

            // This is marked running before the message is sent; afterwards the BindAction
            // callback sets it and IsValidateEnabled from the action-in-progress messages.
            IsActionRunning = true;

            Item.Type.ItemType = InterventionReportItemTypeEnum.LaborPrice;
            // An empty Guid is stored as null, the same as having no catalog entry.
            Item.Type.ItemTypeAssocId = _laborPriceId == Guid.Empty ? null : _laborPriceId;
            Item.Date = Date;
            Item.Designation = Designation;
            Item.Quantity = _totalMinutes;

            // Only a changed line records the current modifier. With several repairmen, a change
            // also clears any earlier validator.
            if (IsUpdated)
            {
                Item.Modifier = Modifier;

                if (IsMultiRepairmen)
                {
                    Item.Validator = null;
                }
            }

            // New lines are sent as additions and existing ones as updates, with this view model
            // as the sender.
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
