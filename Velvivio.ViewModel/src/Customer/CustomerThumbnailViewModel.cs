/*
 * Turns one customer info record into the strings and flags a customer card binds to: icon,
 * colours, phone, street lines and town line. No value is cached, because every getter reads the
 * current CustomerInfo, so Update only swaps the record and raises change notifications for each
 * derived property. Phone and PhoneIcon pick the same number, mobile before home. Blocked status
 * takes precedence over ownership when choosing the icon and colour.
 */
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Type;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.ViewModel.Customer
{
  public class CustomerThumbnailViewModel : ViewModelBase, ICustomerThumbnailViewModel
  {
    #region Constructor

    public CustomerThumbnailViewModel(ICustomerInfo customerInfo)
    {
      CustomerInfo = customerInfo;
    }

    #endregion Constructor

    #region Properties

    #region CustomerIcon

    /// <summary>
    /// Blocked is tested first, so a blocked customer who is also an owner still gets "fa-lock".
    /// </summary>
    public string CustomerIcon => !CustomerInfo.IsBlocked ? IsOwner ? "fa-home" : "fa-user" : "fa-lock";

    #endregion CustomerIcon

    #region CustomerColor

    public string CustomerColor => !CustomerInfo.IsBlocked ? IsOwner ? "#797979" : "#CBCBCB" : "#F44336";

    #endregion CustomerColor

    #region CustomerTextColor

    public string CustomerTextColor => !CustomerInfo.IsBlocked ? "#1AB394" : "#F44336";

    #endregion CustomerTextColor

    #region CustomerInfo

    public ICustomerInfo CustomerInfo { get; private set; }

    #endregion CustomerInfo

    #region Phone

    /// <summary>
    /// Uses the same mobile-then-home order as PhoneIcon, so the icon always matches the number
    /// shown.
    /// </summary>
    public string Phone => !MobilePhone.IsNullOrEmpty() ? MobilePhone :
                           !HomePhone.IsNullOrEmpty() ? HomePhone : string.Empty;

    #endregion Phone

    #region IsPhoneExist

    public bool IsPhoneExist => !Phone.IsNullOrEmpty();

    #endregion IsPhoneExist

    #region ReadableStreet1

    public string ReadableStreet1
    {
      get
      {
        // Only the first newline splits the street, so "1 Main St\nApt 4" yields "1 Main St" here.
        var index = CustomerInfo.BillingAddress.Street.IndexOf('\n');
        return index == -1 ? CustomerInfo.BillingAddress.Street : CustomerInfo.BillingAddress.Street.Substring(0, index);
      }
    }

    #endregion ReadableStreet1

    #region ReadableStreet2

    public string ReadableStreet2
    {
      get
      {
        var index = CustomerInfo.BillingAddress.Street.IndexOf('\n');
        // The substring starts at the newline itself, which Trim removes; "1 Main St\nApt 4" gives
        // "Apt 4", and any further lines stay in this second part.
        return index == -1 ? string.Empty : CustomerInfo.BillingAddress.Street.Substring(index).Trim();
      }
    }

    #endregion ReadableStreet2

    #region ReadableAddress

    public string ReadableAddress => $"{CustomerInfo.BillingAddress.PostalCode} {CustomerInfo.BillingAddress.City}";

    #endregion ReadableAddress

    #region ReadableName

    public string ReadableName => CustomerInfo.ReadableName;

    #endregion ReadableName

    #region PhoneIcon

    /// <summary>
    /// An empty number becomes string.Empty, so the fallback chains in Phone and PhoneIcon only
    /// need an emptiness test.
    /// </summary>
    private string MobilePhone => CustomerInfo.MobilePhone.PhoneNumber.IsNullOrEmpty() ? string.Empty : CustomerInfo.MobilePhone.PhoneNumber;

    public string PhoneIcon => !MobilePhone.IsNullOrEmpty() ? "fa-mobile" :
                               !HomePhone.IsNullOrEmpty() ? "fa-phone" : string.Empty;

    #endregion PhoneIcon

    private string HomePhone => CustomerInfo.HomePhone.PhoneNumber.IsNullOrEmpty() ? string.Empty : CustomerInfo.HomePhone.PhoneNumber;

    /// <summary>
    /// Owner means a Company with tenants or a Regular customer flagged Owner. Every other type is never an
    /// owner.
    /// </summary>
    private bool IsOwner => CustomerInfo.Type switch
    {
      CustomerTypeEnum.Company when CustomerInfo.HasTenants => true,
      CustomerTypeEnum.Regular when CustomerInfo.Owner => true,

      _ => false,
    };

    #endregion Properties

    #region Public Method

    /// <summary>
    /// Any new property derived from CustomerInfo needs its own notification here, or bound views
    /// keep showing the old value.
    /// </summary>
    public void Update(ICustomerInfo customerInfo)
    {
      CustomerInfo = customerInfo;

      RaisePropertyChanged(nameof(IsPhoneExist));
      RaisePropertyChanged(nameof(ReadableStreet1));
      RaisePropertyChanged(nameof(ReadableStreet2));
      RaisePropertyChanged(nameof(ReadableAddress));
      RaisePropertyChanged(nameof(ReadableName));
      RaisePropertyChanged(nameof(Phone));
      RaisePropertyChanged(nameof(PhoneIcon));
      RaisePropertyChanged(nameof(CustomerIcon));
      RaisePropertyChanged(nameof(CustomerColor));
      RaisePropertyChanged(nameof(CustomerTextColor));
      RaisePropertyChanged(nameof(CustomerInfo));
    }

    #endregion Public Method
  }
}
