/*
 * Holds the editable fields of a report line and tracks whether the user changed any of them since
 * loading. InternalLoad copies an item's date, designation and quantity into the fields, then
 * clears IsUpdated, so only later setter calls mark the line as edited. Derived editors read Item,
 * Modifier, IsNewItem and IsMultiRepairmen when they validate. IsActionRunning and
 * IsValidateEnabled raise change notifications for the view to bind.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.UserSummary;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    /// <summary>
    /// Shared state for the report line editors: the date, the text fields kept as strings and
    /// the item being edited. Report lines carry no price or tax, unlike invoice lines.
    /// </summary>
    public class InterventionReportItemDetailBase : ViewModelBase
    {
        protected DateTime _date;
        /// <summary>
        /// Quantity is kept as text; InternalLoad formats it with the invariant culture, so 2.5
        /// loads as "2.5" whatever the device language.
        /// </summary>
        protected string _quantity;
        protected string _designation;

        protected bool _isActionRunning;
        protected bool _isValidateEnabled;

        public ICommand ValidateCommand { get; protected set; }

        /// <summary>
        /// Item is the object the derived editors write back into; edits made here reach it only
        /// when a derived editor copies them across.
        /// </summary>
        protected IInterventionReportItem Item { get; private set; }
        protected IUserSummary Modifier { get; private set; }
        protected bool IsMultiRepairmen { get; private set; }
        protected bool IsNewItem { get; private set; }
        /// <summary>
        /// IsUpdated becomes true after any Date, Quantity or Designation setter runs, even when
        /// the value is unchanged, because the setters make no comparison.
        /// </summary>
        protected bool IsUpdated { get; set; }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        public bool IsValidateEnabled
        {
            get => _isValidateEnabled;
            set
            {
                _isValidateEnabled = value;
                RaisePropertyChanged(nameof(IsValidateEnabled));
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                IsUpdated = true;
                _date = value;
                RaisePropertyChanged(nameof(Date));
            }
        }

        public string Quantity
        {
            get => _quantity;
            set
            {
                IsUpdated = true;
                _quantity = value;
                RaisePropertyChanged(nameof(Quantity));
            }
        }

        public string Designation
        {
            get => _designation;
            set
            {
                IsUpdated = true;
                _designation = value;
                RaisePropertyChanged(nameof(Designation));
            }
        }

        /// <summary>
        /// Starts an editing session idle: no action running and Validate enabled.
        /// </summary>
        public void Initialize()
        {
            IsActionRunning = false;
            IsValidateEnabled = true;
        }

        protected void InternalLoad(IInterventionReportItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            // IsActionRunning stays true while loading. The finally block sets it back to false
            // even if reading the item throws, as a null item would.
            IsActionRunning = true;
            try
            {
                Item = item;
                IsNewItem = isNewItem;
                Modifier = modifier;
                IsMultiRepairmen = isMultiRepairmen;
                // The property setters set IsUpdated, so it is cleared again at the end of
                // loading.
                Date = item.Date;
                Designation = item.Designation;
                Quantity = item.Quantity.ToString(CultureInfo.InvariantCulture);

                IsUpdated = false;
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
