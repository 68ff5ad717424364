/*
 * Edits an invoice line as labor: a designation, a unit price, a tax rate and a duration chosen
 * with an hours/minutes picker. The duration is kept in _totalMinutes and becomes the item's
 * Quantity on Validate. A catalog entry can be picked through the search view or received through
 * the add-item-type message, and its designation, price, tax and association id are copied in.
 * Editing the designation afterwards detaches the association. Validate checks the form and sends
 * the item as added or updated.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Velvivio.Model.Document;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemLaborPriceViewModel : InvoiceItemDetailBase, IInvoiceItemLaborPriceViewModel
    {
        private readonly INavigationManager _navigationManager;
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private static readonly object Subscriber = new object();

        /// <summary>
        /// Association id of the catalog labor price the designation came from; null when the
        /// designation was typed or reset.
        /// </summary>
        private Guid? _laborPriceId;

        private ObservableCollection<object> _previousSelectedTime;
        private ObservableCollection<object> _selectedTime;
        private bool _isOpen;
        private string _timeLabel;
        private float _totalMinutes;

        public InvoiceItemLaborPriceViewModel(INavigationManager navigationManager,
            IInvoiceMessagingService invoiceMessagingService, IDocumentItemMessagingService documentItemMessagingService, IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _navigationManager = navigationManager;
            _invoiceMessagingService = invoiceMessagingService;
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

        public ICommand OpenSearchViewCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ShowTimePickerCommand { get; }

        /// <summary>
        /// Hides the base property: assigning a different value through this class clears
        /// _laborPriceId, while InternalLoad writes through the base setter and keeps it. Assigning
        /// the same value does nothing. Callers must therefore assign the designation before the
        /// id, as OnChangeItemType does.
        /// </summary>
        public new string Designation
        {
            get => _designation;
            set
            {
                if(_designation == value)
                    return;

                IsUpdated = true;
                _designation = value;
                _laborPriceId = default(Guid?);
                RaisePropertyChanged(nameof(Designation));
            }
        }
        public ObservableCollection<object> SelectedTime
        {
            get => _selectedTime;
            set
            {
                _selectedTime = value;
                RaisePropertyChanged(nameof(SelectedTime));
            }
        }

        public string TimeLabel
        {
            get => _timeLabel;
            set
            {
                _timeLabel = value;
                RaisePropertyChanged(nameof(TimeLabel));
            }
        }

        /// <summary>
        /// Opening snapshots SelectedTime, and closing restores the snapshot, so picker moves made
        /// without Ok are dropped. Ok replaces the snapshot with the confirmed time, so a later
        /// close keeps that time.
        /// </summary>
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                _isOpen = value;

                if (value)
                {
                    _previousSelectedTime = SelectedTime;
                }
                else
                {
                    SelectedTime = _previousSelectedTime;
                }

                RaisePropertyChanged(nameof(IsOpen));
            }
        }

        public void Load(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);
            // Quantity holds minutes: 90 gives 01 h 30, and 1500 gives 25 h 00 because days are
            // folded into hours; seconds are dropped.
            var timeSpan = TimeSpan.FromMinutes(item.Quantity);
            UpdateSelectedTime(timeSpan.Days * 24 + timeSpan.Hours, timeSpan.Minutes);
            _laborPriceId = item.Type.ItemTypeAssocId;
            // UpdateSelectedTime set IsUpdated, so it is cleared again for a freshly loaded item.
            IsUpdated = false;
        }

        public void Reset(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            InternalLoad(item, isNewItem, modifier, isMultiRepairmen);

            IsUpdated = true;
            // The designation is set before _laborPriceId is cleared; the default one hour also
            // sets _totalMinutes to 60.
            Designation = AppResources.LaborPriceInHour;
            Quantity = "1";
            UnitPrice = string.Empty;
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.LaborPrice);
            _laborPriceId = default(Guid?);
            UpdateSelectedTime(1, 0);

            // Registers OnAddItemType on each Reset, so an add-item-type message fills this form.
            _documentItemMessagingService.BindAddItemType(OnAddItemType);
        }

        private void UpdateSelectedTime(int hour, int minute)
        {
            // Two separate collections are built so that picker edits to SelectedTime leave the
            // restore snapshot untouched. Values are zero-padded, e.g. 5 gives "05". Hours of 24
            // or more pass through TimeSpan into minutes, e.g. (25, 0) gives 1500.
            _previousSelectedTime = new ObservableCollection<object>{hour.ToString("D2"), minute.ToString("D2")};
            SelectedTime = new ObservableCollection<object>{hour.ToString("D2"), minute.ToString("D2")};
            TimeLabel = string.Format("{0:D2} h {1:D2}", hour, minute);
            var timeSpan = new TimeSpan(hour, minute, 0);
            _totalMinutes = (float)timeSpan.TotalMinutes;
            IsUpdated = true;
        }

        private void Ok()
        {
            // Needs exactly two entries, an hour and a minute, both strings holding integers;
            // anything else leaves the time unchanged. The picker is not closed here.
            if (SelectedTime.Count != 2)
                return;

            string hourString = SelectedTime.ElementAt(0) as string;
            string minuteString = SelectedTime.ElementAt(1) as string;

            if (int.TryParse(hourString, out var hour) && int.TryParse(minuteString, out var minute))
            {
                UpdateSelectedTime(hour, minute);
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

        /// <summary>
        /// The change callback is bound before navigating, so the selection made in the search view
        /// reaches OnChangeItemType.
        /// </summary>
        private void OpenSearchView()
        {
            _documentItemMessagingService.BindChangeItemType(OnChangeItemType);
            _navigationManager.ShowLaborPricesSearchView(false);
        }

        /// <summary>
        /// Applies a catalog labor price chosen in the search view and then goes back one page. Its
        /// tax is preselected through the intervention rules, with the entry's own rate as
        /// fallback. It is async void, so exceptions from the navigation are not returned to the
        /// caller.
        /// </summary>
        private async void OnChangeItemType(IViewModel sender, IDocumentItem item)
        {
            IsUpdated = true;
            Designation = item.Designation;
            UnitPrice = item.UnitPrice.ToString(CultureInfo.InvariantCulture);
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.LaborPrice, item.TaxRate);
            _laborPriceId = item.ItemTypeAssocId;
            await _navigationManager.ShowPrevious(1);
        }

        /// <summary>
        /// Same copy as OnChangeItemType but without navigation; the field setters mark the item
        /// changed.
        /// </summary>
        private void OnAddItemType(IViewModel sender, IDocumentItem item)
        {
            Designation = item.Designation;
            UnitPrice = item.UnitPrice.ToString(CultureInfo.InvariantCulture);
            TaxRateSelectedIndex = GetIndexOfTaxRate(InterventionType, InvoiceItemTypeEnum.LaborPrice, item.TaxRate);
            _laborPriceId = item.ItemTypeAssocId;
        }

        private void Validate()
        {
            // Ignored while the time picker is open, so an unconfirmed time is never saved.
            if (IsOpen)
            {
                return;
            }

            // The Quantity string is only checked to be numeric; the saved quantity is
            // _totalMinutes, which must be positive. A time of 00 h 00 is therefore rejected,
            // along with an empty designation or no tax selection.
            if (!float.TryParse(Quantity.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity) ||
                !float.TryParse(UnitPrice.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out var unitPrice) ||
                _totalMinutes <= 0.0f ||
                Designation.IsNullOrEmpty() ||
                TaxRateSelectedIndex == -1)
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

                Item.Type.ItemType = InvoiceItemTypeEnum.LaborPrice;
                // Guid.Empty is stored as no association; a null id stays null.
                Item.Type.ItemTypeAssocId = !_laborPriceId.Equals(Guid.Empty) ? _laborPriceId : default(Guid?);

                Item.TaxRate = taxRate;
                Item.Designation = Designation;
                Item.Quantity = _totalMinutes;
                Item.UnitPrice = unitPrice;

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
