/*
 * Holds the editing state shared by the invoice item editors: text fields for designation,
 * quantity and unit price, a tax rate picker backed by a rate-to-label dictionary, and flags for
 * new, changed and busy. Initialize must run first to supply the default rates and the
 * intervention type. InternalLoad then rebuilds the picker list for one item and fills the fields
 * from it. Subclasses use TryGetTaxRate to turn the picker index back into a rate, and the
 * GetIndexOfTaxRate overloads to preselect a rate from the intervention type's VAT settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.UserSummary;
using Velvivio.Toolkit.ViewModel;
using MoreLinq;
using Xamarin.Forms;
using System.Globalization;
using System.Windows.Input;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemDetailBase : ViewModelBase
    {
        protected string _quantity;
        protected string _designation;
        protected string _unitPrice;

        protected int _taxRateSelectedIndex;
        protected IList<string> _taxRates;
        /// <summary>
        /// _defaultTaxRatesDictionary keeps the rates from Initialize. _taxRatesDictionary is the
        /// per-item working list, whose enumeration order must match TaxRates because picker
        /// indexes are mapped back to keys by position.
        /// </summary>
        protected IDictionary<float, string> _defaultTaxRatesDictionary;
        protected IDictionary<float, string> _taxRatesDictionary;

        protected bool _isActionRunning;
        protected bool _isValidateEnabled;

        public ICommand ValidateCommand { get; protected set; }

        protected  IInterventionType InterventionType { get; private set; }

        protected Model.Invoice.Item.IInvoiceItem Item { get; private set; }
        protected IUserSummary Modifier { get; private set; }
        protected bool IsMultiRepairmen { get; private set; }
        protected bool IsNewItem { get; private set; }
        /// <summary>
        /// Set by every field setter, including during InternalLoad, which clears it at the end;
        /// subclasses stamp the modifier on Validate only when it is true.
        /// </summary>
        protected bool IsUpdated { get; set; }
        /// <summary>
        /// Results of the last parse of Quantity and UnitPrice made by Validate.
        /// </summary>
        protected bool IsQuantityParsed { get; set; }
        protected bool IsUnitPriceParsed { get; set; }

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
                RaisePropertyChanged(nameof(ButtonValidateColor));
            }
        }

        /// <summary>
        /// While validation is disabled, the color comes from DeviceHelper.OnPlatform and may
        /// differ per platform; when enabled, one fixed color is used. IsValidateEnabled raises the
        /// change for this property so bindings refresh.
        /// </summary>
        public Color ButtonValidateColor
        {
            get
            {
                if (!IsValidateEnabled)
                {
                    return DeviceHelper.OnPlatform(Color.FromHex("8ABEDF"), Color.FromHex("1C84C6"));
                }

                return Color.FromHex("1C84C6");
            }
        }

        public string Quantity
        {
            get => _quantity;
            set
            {
                // Marks the item changed even when the same value is assigned again.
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

        public string UnitPrice
        {
            get => _unitPrice;
            set
            {
                IsUpdated = true;
                _unitPrice = value;
                RaisePropertyChanged(nameof(UnitPrice));
            }
        }

        public int TaxRateSelectedIndex
        {
            get => _taxRateSelectedIndex;
            set
            {
                IsUpdated = true;

                // An index past the end of TaxRates becomes -1, meaning no selection; negative
                // values are kept as given, so TaxRates must be set before this runs.
                if (value > (TaxRates.Count - 1))
                {
                    _taxRateSelectedIndex = -1;
                }
                else
                {
                    _taxRateSelectedIndex = value;
                }

                RaisePropertyChanged(nameof(TaxRateSelectedIndex));
            }
        }

        public IList<string> TaxRates
        {
            get => _taxRates;
            private set
            {
                _taxRates = value;
                RaisePropertyChanged(nameof(TaxRates));
            }
        }

        /// <summary>
        /// Both dictionary fields take the same instance here; InternalLoad replaces the working
        /// one for each item.
        /// </summary>
        public void Initialize(IDictionary<float, string> taxRates, IInterventionType interventionType)
        {
            InterventionType = interventionType;
            TaxRates = taxRates.Values.ToList();
            _defaultTaxRatesDictionary = taxRates;
            _taxRatesDictionary = taxRates;
        }

        protected void InternalLoad(Model.Invoice.Item.IInvoiceItem item, bool isNewItem, IUserSummary modifier, bool isMultiRepairmen)
        {
            IsActionRunning = true;
            try
            {
                // Each load restarts from the defaults, so a rate added for an earlier item does
                // not stay in the list. For an existing item whose rate is missing, e.g. 10, an
                // entry labelled "10 %" is added, the entries are reordered by ascending rate, and
                // TaxRates is rebuilt from them.
                _taxRatesDictionary = _defaultTaxRatesDictionary.ToDictionary();
                TaxRates = _taxRatesDictionary.Values.ToList();
                if (!isNewItem && !_taxRatesDictionary.ContainsKey(item.TaxRate))
                {
                    _taxRatesDictionary.Add(item.TaxRate, $"{item.TaxRate} %");
                    _taxRatesDictionary = _taxRatesDictionary.DistinctBy(dict => dict.Key).OrderBy(dict => dict.Key).ToDictionary();
                    TaxRates = _taxRatesDictionary.Values.ToList();
                }

                Item = item;
                IsNewItem = isNewItem;
                Modifier = modifier;
                IsMultiRepairmen = isMultiRepairmen;
                Designation = item.Designation;
                Quantity = item.Quantity.ToString(CultureInfo.InvariantCulture);
                UnitPrice = item.UnitPrice.ToString(CultureInfo.InvariantCulture);

                // A new item whose rate is not among the defaults gets no selection.
                if (_taxRatesDictionary.ContainsKey(item.TaxRate))
                {
                    TaxRateSelectedIndex = TaxRates.IndexOf(_taxRatesDictionary[item.TaxRate]);
                }
                else
                {
                    TaxRateSelectedIndex = -1;
                }

                // Cleared after the field setters above, which all set it, so a freshly loaded
                // item does not count as changed.
                IsUpdated = false;
            }
            finally
            {
                // The finally block lowers the busy flag even if loading throws.
                IsActionRunning = false;
            }

        }

        /// <summary>
        /// A zero rate, or one with no key within double.Epsilon (effectively exact equality with
        /// the key widened to double), falls back to the highest rate. The result is the key's
        /// position in dictionary order, which matches TaxRates.
        /// </summary>
        protected int GetIndexOfTaxRate(double vat)
        {
            if (Math.Abs(vat) < double.Epsilon)
            {
                return GetIndexOfHighestTaxRate();
            }

            var (key, value) = _taxRatesDictionary.SingleOrDefault(x => Math.Abs(x.Key - vat) < double.Epsilon);
            return value != null ? _taxRatesDictionary.Keys.ToList().IndexOf(key) : GetIndexOfHighestTaxRate();
        }

        protected int GetIndexOfHighestTaxRate()
        {
            // Picks the largest key; Last throws InvalidOperationException on an empty dictionary.
            var highestTaxRate = _taxRatesDictionary.OrderBy(x => x.Key).Last();
            return _taxRatesDictionary.Keys.ToList().IndexOf(highestTaxRate.Key);
        }

        protected bool TryGetTaxRate(out float taxRate)
        {
            // Fails for -1 or any index past the working dictionary, so callers can report the
            // picker as unset.
            if (TaxRateSelectedIndex < 0 || TaxRateSelectedIndex > (_taxRatesDictionary.Count - 1))
            {
                taxRate = 0.0f;
                return false;
            }

            taxRate = _taxRatesDictionary.ElementAt(TaxRateSelectedIndex).Key;
            return true;
        }

        /// <summary>
        /// The fallback is the item's own rate when given, otherwise the highest rate, and it is
        /// returned directly when there is no intervention type. A single-rate type needs exactly
        /// one VAT value. A multiple-rate type needs exactly five, read by item type: Part 0,
        /// ServiceDelivery 1, TravelPackage 2, LaborPrice 3, Discount 4. Any other shape or item
        /// type, such as Comment, returns the fallback.
        /// </summary>
        protected int GetIndexOfTaxRate(IInterventionType interventionType, InvoiceItemTypeEnum itemType, double? itemTaxRate = default)
        {
            var defaultIndex = itemTaxRate.HasValue ? GetIndexOfTaxRate(itemTaxRate.Value) : GetIndexOfHighestTaxRate();
            if (interventionType == default)
            {
                return defaultIndex;
            }

            switch (interventionType.VatRateType)
            {
                case VatRateTypeEnum.SingleRate:
                    if (interventionType.Vat != null && interventionType.Vat.Count == 1)
                    {
                        return GetIndexOfTaxRate(interventionType.Vat.ElementAt(0));
                    }
                    return defaultIndex;

                case VatRateTypeEnum.MultipleRate:
                    if (interventionType.Vat != null && interventionType.Vat.Count == 5)
                    {
                        return itemType switch
                        {
                            InvoiceItemTypeEnum.Part => GetIndexOfTaxRate(interventionType.Vat.ElementAt(0)),
                            InvoiceItemTypeEnum.ServiceDelivery => GetIndexOfTaxRate(interventionType.Vat.ElementAt(1)),
                            InvoiceItemTypeEnum.TravelPackage => GetIndexOfTaxRate(interventionType.Vat.ElementAt(2)),
                            InvoiceItemTypeEnum.LaborPrice => GetIndexOfTaxRate(interventionType.Vat.ElementAt(3)),
                            InvoiceItemTypeEnum.Discount => GetIndexOfTaxRate(interventionType.Vat.ElementAt(4)),
                            _ => defaultIndex
                        };
                    }
                    return defaultIndex;

                default:
                    return defaultIndex;
            }
        }
    }
}
