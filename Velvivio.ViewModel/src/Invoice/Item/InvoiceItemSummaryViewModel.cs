/*
 * Presents one invoice line as display-ready text. The quantity, unit price and totals are
 * computed on every read from the wrapped item, and the item type picks the format and formula.
 * The currency symbol and tax name come from the shared Service.Context instance, not from the
 * item. Replacing Item raises change notifications for every derived property. The connected user
 * and the multi-repairman flag stay fixed from construction and drive the row colour, and a
 * command toggles whether the detail text is shown.
 */
using System;
using System.Text;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Toolkit.Extensions;
using Velvivio.Service;
using Velvivio.Model.Settings.CurrencyType;
using System.Windows.Input;
using Xamarin.Forms;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Resource;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// One summary row of an invoice. It shows the formatted quantity, price and totals, plus a
    /// colour giving the validation state in multi-repairman jobs.
    /// </summary>
    public class InvoiceItemSummaryViewModel : ViewModelBase, IInvoiceItemSummaryViewModel
    {
        /// <summary>
        /// Shared by every row; Color returns one of these four instances.
        /// </summary>
        private static readonly Color GREEN = Color.FromHex("#1AB394");
        private static readonly Color RED = Color.FromHex("#ED5565");
        private static readonly Color ORANGE = Color.FromHex("#F8AC59");
        private static readonly Color GRAY = Color.FromHex("#D6D6D6");

        /// <summary>
        /// _isMultiRepairmen and _connectedUser have no setter after construction, so only a new
        /// Item can change what Color returns.
        /// </summary>
        private bool _isDetailVisible;
        private bool _isMultiRepairmen;
        private IInvoiceItem _item;
        private IUser _connectedUser;

        public InvoiceItemSummaryViewModel(IInvoiceItem invoiceItem, IUser connectedUser, bool isMultiRepairmen, bool isDetailVisible)
        {
            // The item is stored in the field directly, so no change notifications are raised for
            // it during construction, while IsDetailVisible goes through its setter.
            _item = invoiceItem;
            _connectedUser = connectedUser;
            _isMultiRepairmen = isMultiRepairmen;
            IsDetailVisible = isDetailVisible;

            // The command has no can-execute predicate, so it is always enabled, and each run
            // flips the detail panel through the private setter.
            UpdateDisplayDetailCommand = new Command(() => IsDetailVisible = !IsDetailVisible);
        }

        public ICommand UpdateDisplayDetailCommand { get; }

        /// <summary>
        /// Every derived property reads _item, so all of them are raised again when the item is
        /// replaced.
        /// </summary>
        public IInvoiceItem Item
        {
            get => _item;
            set
            {
                _item = value;
                RaisePropertyChanged(nameof(Item));
                RaisePropertyChanged(nameof(Designation));
                RaisePropertyChanged(nameof(Quantity));
                RaisePropertyChanged(nameof(UnitPrice));
                RaisePropertyChanged(nameof(TypeIcon));
                RaisePropertyChanged(nameof(Detail));
                RaisePropertyChanged(nameof(Color));
                RaisePropertyChanged(nameof(TotalPriceExcludingTax));
                RaisePropertyChanged(nameof(TotalTax));
            }
        }

        /// <summary>
        /// Only used in multi-repairman jobs. An unmodified line is green. The current user's own
        /// edit is green once validated and red until then. Another user's edit shows orange or
        /// green to a validator and gray to everyone else.
        /// </summary>
        public Color Color
        {
            get
            {
                if (_isMultiRepairmen)
                {
                    // Computed even when the modifier is null, so in a multi-repairman job
                    // _connectedUser and its AuthorizedActions are read for every row.
                    bool isValidator = _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen);

                    if (Item.Modifier is null)
                    {
                        return GREEN;
                    }
                    else if (Item.Modifier.UserId == _connectedUser.Id && Item.Validator != null)
                    {
                        return GREEN;
                    }
                    else if (Item.Modifier.UserId == _connectedUser.Id && Item.Validator == null)
                    {
                        return RED;
                    }
                    else if (Item.Modifier.UserId != _connectedUser.Id && Item.Validator == null && isValidator)
                    {
                        return ORANGE;
                    }
                    else if (Item.Modifier.UserId != _connectedUser.Id && Item.Validator != null && isValidator)
                    {
                        return GREEN;
                    }

                    // A line edited by someone else falls through to gray whenever the current
                    // user lacks the validator right, whether or not it has been validated.
                    return GRAY;
                }

                // Outside multi-repairman jobs no modifier or validator is checked and every row
                // is green.
                return GREEN;
            }
        }

        public String Quantity
        {
            get
            {
                switch (_item.Type.ItemType)
                {
                    case InvoiceItemTypeEnum.LaborPrice:
                        // The quantity holds minutes. Days are folded into hours, so 1530 minutes
                        // shows "25 h 30".
                        TimeSpan interval = TimeSpan.FromMinutes(_item.Quantity);
                        // D2 pads each part to two digits, so 65 minutes shows "01 h 05". Seconds
                        // from a fractional quantity are dropped, so 90.5 minutes shows "01 h 30".
                        return String.Format("{0:D2} h {1:D2}", (interval.Days * 24) + interval.Hours, interval.Minutes);

                    case InvoiceItemTypeEnum.Part:
                    case InvoiceItemTypeEnum.TravelPackage:
                    case InvoiceItemTypeEnum.ServiceDelivery:
                        return _item.Quantity.ToHumanReadable();

                    // Comment, Discount and any other type show no quantity.
                    default:
                        return String.Empty;
                }
            }
        }

        public String UnitPrice
        {
            get
            {
                switch (_item.Type.ItemType)
                {
                    case InvoiceItemTypeEnum.Part:
                    case InvoiceItemTypeEnum.LaborPrice:
                    case InvoiceItemTypeEnum.TravelPackage:
                    case InvoiceItemTypeEnum.ServiceDelivery:
                        // The currency symbol is read from the shared context on each get rather
                        // than stored in the row.
                        return _item.UnitPrice.ToHumanReadable(Service.Context.Instance.CurrencyType.ToSymbol());

                    case InvoiceItemTypeEnum.Discount:
                        // A discount is stored as a positive amount and shown negated.
                        return (_item.UnitPrice * -1).ToHumanReadable(Service.Context.Instance.CurrencyType.ToSymbol());

                    default:
                        return String.Empty;
                }
            }
        }

        public String TypeIcon
        {
            get => _item.Type.ItemType.GetIcon();
        }

        public bool IsDetailVisible
        {
            get => _isDetailVisible;
            private set
            {
                _isDetailVisible = value;
                RaisePropertyChanged(nameof(IsDetailVisible));
                // The null check is needed because the constructor sets IsDetailVisible before it
                // creates the command.
                (UpdateDisplayDetailCommand as Command)?.ChangeCanExecute();
            }
        }

        public String Detail
        {
            get
            {
                // Creator and modifier lines come first, then a part chosen by type. For a part
                // line of 4 at 2.5 with a 20 % rate, the text ends with its designation, a line
                // with the excluding-tax total of 10, and the tax line, which has no trailing line
                // break.
                StringBuilder builder = new StringBuilder();

                if (_item.Creator != null)
                {
                    builder.AppendLine($"{AppResources.Creator} : {_item.Creator.Fullname}");
                }

                if (_item.Modifier != null)
                {
                    builder.AppendLine($"{AppResources.Modifier} : {_item.Modifier.Fullname}");
                }

                switch (_item.Type.ItemType)
                {
                    case InvoiceItemTypeEnum.Part:
                    case InvoiceItemTypeEnum.TravelPackage:
                    case InvoiceItemTypeEnum.LaborPrice:
                    case InvoiceItemTypeEnum.ServiceDelivery:

                        if (!_item.Designation.IsNullOrEmpty())
                        {
                            builder.AppendLine(_item.Designation);
                        }
                        builder.AppendLine($"{AppResources.TotalAmountExclTax} : {TotalPriceExcludingTax.ToHumanReadable(Service.Context.Instance.CurrencyType.ToSymbol())}");
                        // The tax rate is stored as a percentage, e.g. 20 for 20 %.
                        builder.Append($"{Service.Context.Instance.TaxName} : {_item.TaxRate} %");

                        break;

                    case InvoiceItemTypeEnum.Comment:
                    case InvoiceItemTypeEnum.Discount:
                        // Comment and Discount lines show no totals, and when no designation is
                        // set the type's friendly name stands in, so this part is never empty.
                        if (!_item.Designation.IsNullOrEmpty())
                        {
                            builder.Append(_item.Designation);
                        }
                        else
                        {
                            builder.Append(_item.Type.ItemType.GetFriendlyName());
                        }
                        break;

                    // Other types add nothing, so the text holds only the author lines, each
                    // ending in a line break, or is empty.
                    default:
                        break;
                }

                return builder.ToString();
            }
        }

        public String Designation
        {
            get
            {
                // A null designation is turned into an empty string for binding.
                if (_item.Designation.IsNullOrEmpty())
                {
                    return String.Empty;
                }

                return _item.Designation;
            }
        }

        public float TotalPriceExcludingTax
        {
            get
            {
                switch (_item.Type.ItemType)
                {
                    case InvoiceItemTypeEnum.LaborPrice:
                        // Minutes are turned into hours for an hourly rate: 90 minutes at 40 gives
                        // 60.
                        TimeSpan interval = TimeSpan.FromMinutes(_item.Quantity);
                        // TotalHours is a double, so the product is computed in double and
                        // narrowed back to float.
                        return (float)(_item.UnitPrice * interval.TotalHours);

                    case InvoiceItemTypeEnum.Part:
                    case InvoiceItemTypeEnum.ServiceDelivery:
                        // The plain product: 3 at 12.5 gives 37.5.
                        return _item.UnitPrice * _item.Quantity;

                    case InvoiceItemTypeEnum.Discount:
                        // A discount stored as 15 gives -15, so summing line totals subtracts it.
                        return _item.UnitPrice * -1;

                    case InvoiceItemTypeEnum.TravelPackage:
                        // For a travel package the quantity is ignored and the unit price is the
                        // whole line amount.
                        return _item.UnitPrice;

                    default:
                        // Comment and any other type give 0, which also makes their TotalTax 0.
                        return 0;
                }
            }
        }

        public float TotalTax
        {
            // Follows the sign of the excluding-tax total: 100 at 20 % gives 20, and a discount
            // gives a negative tax.
            get => TotalPriceExcludingTax * _item.TaxRate / 100;
        }
    }
}
