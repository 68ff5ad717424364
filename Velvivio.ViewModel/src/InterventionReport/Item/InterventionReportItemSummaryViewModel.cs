/*
 * Presents one intervention report line in a list: its date, quantity, type icon, designation, a
 * detail text with creator and modifier, and a status color. Every display property is computed on
 * read from the wrapped item, so the Item setter raises change notifications for all of them. The
 * color depends on who changed the line, whether it has a validator and whether the connected user
 * may validate, but only when several repairmen work on the report. UpdateDisplayDetailCommand
 * toggles the detail panel.
 */
using System.Linq;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public class InterventionReportItemSummaryViewModel : ViewModelBase, IInterventionReportItemSummaryViewModel
    {
        private static readonly Color GREEN = Color.FromHex("#1AB394");
        private static readonly Color RED = Color.FromHex("#ED5565");
        private static readonly Color ORANGE = Color.FromHex("#F8AC59");
        private static readonly Color GRAY = Color.FromHex("#D6D6D6");

        #region Fields

        private bool _isDetailVisible;
        private bool _isMultiRepairmen;

        private IInterventionReportItem _item;

        private IUser _connectedUser;

        #endregion

        #region Constructor

        /// <summary>
        /// The connected user and the multi-repairmen flag are fixed here; only Item can be
        /// replaced later.
        /// </summary>
        public InterventionReportItemSummaryViewModel(IInterventionReportItem interventionReportItem, IUser connectedUser,
            bool isMultiRepairmen, bool isDetailVisible)
        {
            _item = interventionReportItem;
            _connectedUser = connectedUser;
            _isMultiRepairmen = isMultiRepairmen;

            IsDetailVisible = isDetailVisible;

            UpdateDisplayDetailCommand = new Command(() =>
            {
                IsDetailVisible = !IsDetailVisible;
            });
        }

        #endregion

        #region Commands

        public ICommand UpdateDisplayDetailCommand { get; }

        #endregion

        #region Properties

        public IInterventionReportItem Item
        {
            get => _item;
            set
            {
                // Replacing the item changes every derived value, so each bound property is
                // notified, not just Item.
                _item = value;

                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Designation));
                RaisePropertyChanged(nameof(Date));
                RaisePropertyChanged(nameof(Quantity));
                RaisePropertyChanged(nameof(TypeIcon));
                RaisePropertyChanged(nameof(Detail));
                RaisePropertyChanged(nameof(Color));
            }
        }

        public Color Color
        {
            get
            {
                // Without several repairmen, every line is green. Otherwise an unmodified line is
                // green, and a line modified by the connected user is green once validated and red
                // until then. A line modified by someone else is orange or green for a validator,
                // depending on validation, and gray for anyone else.
                if (_isMultiRepairmen)
                {
                    // This is computed up front, though only the branches for lines modified by
                    // other users use it.
                    var isValidator = _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInterventionReportsInMultiRepairmen);

                    if (Item.Modifier == null)
                    {
                        //non modifiée
                        return GREEN;
                    }
                    if (Item.Modifier.UserId == _connectedUser.Id && Item.Validator != null)
                    {
                        //modifiée par mon userId et validée par ce même userId
                        return GREEN;
                    }
                    if (Item.Modifier.UserId == _connectedUser.Id && Item.Validator == null)
                    {
                        //modifiée par mon userId et non validée
                        return RED;
                    }
                    if (Item.Modifier.UserId != _connectedUser.Id && Item.Validator == null && isValidator)
                    {
                        //modifiée par un autre utilisateur, non validée, vue par un validateur
                        return ORANGE;
                    }
                    if (Item.Modifier.UserId != _connectedUser.Id && Item.Validator != null && isValidator)
                    {
                        //modifiée par un autre utilisateur et validée par un validateur
                        return GREEN;
                    }

                    // Reached when another user modified the line and the connected user lacks the
                    // validation right.
                    return GRAY;
                }
                else
                {
                    return GREEN;
                }
            }
        }

        public string Date
        {
            get
            {
                // Only the four listed types show a date, formatted as day/month/year; other types
                // show an empty string.
                switch (_item.Type.ItemType)
                {
                    case InterventionReportItemTypeEnum.LaborPrice:
                    case InterventionReportItemTypeEnum.Part:
                    case InterventionReportItemTypeEnum.ServiceDelivery:
                    case InterventionReportItemTypeEnum.TravelPackage:
                        return _item.Date.ToString("dd/MM/yyyy");
                    default:
                        return string.Empty;
                }
            }
        }

        public string Quantity
        {
            get
            {
                switch (_item.Type.ItemType)
                {
                    case InterventionReportItemTypeEnum.LaborPrice:
                        // L'unité de temps dans la DB est la minute alors on affiche les données au format heures minutes.
                        var totalMinutes = System.TimeSpan.FromMinutes(_item.Quantity);
                        // Whole days are folded into hours so that long durations are not cut at
                        // 24: 1530 minutes shows as "25 h 30".
                        return string.Format("{0:D2} h {1:D2}", totalMinutes.Days * 24 + totalMinutes.Hours, totalMinutes.Minutes);
                    case InterventionReportItemTypeEnum.Part:
                    case InterventionReportItemTypeEnum.ServiceDelivery:
                        // Parts and service deliveries show the raw quantity through
                        // ToHumanReadable; other types show nothing.
                        return _item.Quantity.ToHumanReadable();
                    default:
                        return string.Empty;
                }
            }
        }

        public string TypeIcon => _item.Type.ItemType.GetIcon();

        public string Detail
        {
            get
            {
                var stringBuilder = new StringBuilder();

                // The creator and modifier lines appear only when set, each ending with a line
                // break. The last line is the designation or, if that is empty, the type's
                // friendly name.
                if (_item.Creator != null)
                {
                    stringBuilder.AppendLine(AppResources.Creator + " : " + _item.Creator.Fullname);
                }

                if (_item.Modifier != null)
                {
                    stringBuilder.AppendLine(AppResources.Modifier + " : " + _item.Modifier.Fullname);
                }

                stringBuilder.Append(!_item.Designation.IsNullOrEmpty() ? _item.Designation : _item.Type.ItemType.GetFriendlyName());

                return stringBuilder.ToString();
            }
        }

        public string Designation
        {
            get
            {
                // A null designation and an empty one both come out as an empty string, never
                // null.
                if (_item.Designation.IsNullOrEmpty())
                {
                    return string.Empty;
                }

                return _item.Designation;
            }
        }

        public bool IsDetailVisible
        {
            get => _isDetailVisible;
            // After construction, only the toggle command changes this.
            private set
            {
                _isDetailVisible = value;

                RaisePropertyChanged();
            }
        }

        #endregion
    }
}
