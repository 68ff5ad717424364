/*
 * Edits one customer record as a bindable form: Initialize copies an ICustomerInfo into the bound
 * properties, the user edits them, and ToCustomerInfo builds a new trimmed CustomerInfo from the
 * current values. Each setter raises change notifications and usually calls Validate. Validate
 * works out a background color for the field from its value and the current editing mode, which
 * the view shows as error or valid. While UseBillingAddress is on, the billing setters copy each
 * value into the matching intervention field. CanSave combines the same rules into one flag, and
 * the phone checks use the libphonenumber utility to parse each number and check its type.
 */
using Velvivio.Model.Country;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.ViewModel;
using PhoneNumbers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer;

public class CustomerInfoViewModel : ViewModelBase, ICustomerInfoViewModel
{
    #region Public Methods

    public CustomerInfoViewModel()
    {
        // Fixes the two "valid" field colors once per platform. On Android they come from a new
        // Label's default background, read once while enabled and once after disabling it. On any
        // other platform neither case matches, so both stay at the default Color value.
        switch (Device.RuntimePlatform)
        {
            case Device.Android:
                var label = new Label();
                _validFieldColorForWriting = label.BackgroundColor;
                label.IsEnabled = false;
                _validFieldColorForReading = label.BackgroundColor;
                break;
            case Device.iOS:
                _validFieldColorForWriting = Color.White;
                _validFieldColorForReading = Color.FromHex("F7F7F7");
                break;
        }
    }

    /// <summary>
    /// Must run before ToCustomerInfo, HasTenants or TenantOf, since those read the stored source
    /// record. The order of assignments below matters: the type index is set before Owner and
    /// CompanyName, because the type setter resets both of them.
    /// </summary>
    public void Initialize(ICustomerInfo customer, string defaultCountryCode)
    {
        _customerInfo = customer;

        // A civility or type whose friendly name is not in the helper's list falls back to index 0
        // rather than -1.
        CivilitySelectedIndex = CustomerCivilityHelper.Civilities.Contains(customer.Civility.GetFriendlyName()) ? CustomerCivilityHelper.Civilities.IndexOf(customer.Civility.GetFriendlyName()) : 0;
        CustomerTypeSelectedIndex = CustomerTypeHelper.Types.Contains(customer.Type.GetFriendlyName()) ? CustomerTypeHelper.Types.IndexOf(customer.Type.GetFriendlyName()) : 0;

        Owner = customer.Owner;
        CompanyName = customer.CompanyName;
        FirstName = customer.FirstName;
        LastName = customer.LastName;

        InterventionStreet = customer.InterventionAddress.Street;
        InterventionPostalCode = customer.InterventionAddress.PostalCode;
        InterventionCity = customer.InterventionAddress.City;
        InterventionCountryCode = customer.InterventionAddress.CountryCode;

        BillingStreet = customer.BillingAddress.Street;
        BillingPostalCode = customer.BillingAddress.PostalCode;
        BillingCity = customer.BillingAddress.City;
        BillingCountryCode = customer.BillingAddress.CountryCode;

        Email = customer.Email;
        // Notes is set with its EnsureValidHtml form, so the stored text and the 4096-character
        // checks work on that form.
        Notes = customer.Notes.EnsureValidHtml();

        // When the stored number is blank after trimming, the picker shows the caller's default
        // country instead of the stored code. If a number is present, the stored code is kept as
        // it is.
        MobilePhoneCountryCode = customer.MobilePhone.PhoneNumber.TryTrim().IsNullOrEmpty() ? defaultCountryCode : customer.MobilePhoneCountryCode;
        MobilePhone = customer.MobilePhone.PhoneNumber;
        HomePhoneCountryCode = customer.HomePhone.PhoneNumber.TryTrim().IsNullOrEmpty() ? defaultCountryCode : customer.HomePhoneCountryCode;
        HomePhone = customer.HomePhone.PhoneNumber;

        // Assigned last, so the billing setters above run with the earlier UseBillingAddress
        // value. On a new instance that value is false, so the loaded intervention fields are not
        // overwritten by the billing ones.
        UseBillingAddress = customer.UseBillingAddress;
    }

    /// <summary>
    /// Builds a new record instead of changing the stored one. The Id, ExternalId, IsBlocked,
    /// location and tenant data come from the record given to Initialize. Free-text fields are
    /// trimmed at both ends here, while their setters only trim the start. Owner and the country
    /// codes are passed through unchanged.
    /// </summary>
    public ICustomerInfo ToCustomerInfo()
    {
        var civility = CustomerCivilityHelper.ConvertIndexToEnum(CivilitySelectedIndex);
        var customerType = CustomerTypeHelper.ConvertIndexToEnum(CustomerTypeSelectedIndex);
        var interventionAddress = new Address(_interventionStreet.TryTrim(), _interventionPostalCode.TryTrim(), _interventionCity.TryTrim(), _interventionCountryCode);
        var billingAddress = new Address(_billingStreet.TryTrim(), _billingPostalCode.TryTrim(), _billingCity.TryTrim(), _billingCountryCode);

        return new CustomerInfo(
            _customerInfo.Id, _customerInfo.ExternalId.TryTrim(),
            customerType,
            _companyName.TryTrim(), _owner, civility, _firstName.TryTrim(), _lastName.TryTrim(),
            _email.TryTrim(), _notes.EnsureValidHtml(),
            _customerInfo.IsBlocked,
            new MobilePhoneNumber(_mobilePhone.TryTrim()), _mobilePhoneCountryCode,
            new HomePhoneNumber(_homePhone.TryTrim()), _homePhoneCountryCode,
            interventionAddress, billingAddress,
            _customerInfo.InterventionPlaceLocation,
            _customerInfo.HasTenants, _customerInfo.TenantOf);
    }

    /// <summary>
    /// Copies the billing fields through the public setters, so change notifications and
    /// postal-code and city validation run for the intervention side.
    /// </summary>
    public void SetBillingAddressForInterventionAddress()
    {
        InterventionStreet = BillingStreet;
        InterventionPostalCode = BillingPostalCode;
        InterventionCity = BillingCity;
        InterventionCountryCode = BillingCountryCode;
    }

    #endregion

    #region Public Properties

    #region Name

    /// <summary>
    /// If the type is Company and the trimmed company name is not empty, that name is returned.
    /// Otherwise the result is the contact line from GetReadableContact, passed through
    /// CleanupSpaces. For example, a company with a blank company name still shows the person's
    /// name.
    /// </summary>
    public string FullName
    {
        get
        {
            if (IsCompany)
            {
                string companyName = CompanyName.TryTrim();
                if (!string.IsNullOrEmpty(companyName))
                    return companyName;
            }

            return GetReadableContact().CleanupSpaces();
        }
    }

    /// <summary>
    /// Computed from the type index on each read, so any setter that changes the type must raise
    /// IsCompany itself.
    /// </summary>
    public bool IsCompany { get { return CustomerTypeHelper.ConvertIndexToEnum(CustomerTypeSelectedIndex) == CustomerTypeEnum.Company; } }

    public string CompanyName
    {
        get { return _companyName; }
        // Validate() with no argument picks up "CompanyName" through CallerMemberName. Each setter
        // that calls it this way validates itself.
        set { _companyName = value.TryTrimStart(); RaisePropertyChanged(nameof(CompanyName)); RaisePropertyChanged(nameof(FullName)); Validate(); }
    }

    public bool Owner
    {
        get { return _owner; }
        set
        {
            if (_owner == value)
                return;

            _owner = value;
            RaisePropertyChanged(nameof(Owner));
        }
    }

    public int CustomerTypeSelectedIndex
    {
        get { return _customerTypeSelectedIndex; }
        set
        {
            // The equality test compares the raw value before clamping. An out-of-range value is
            // compared as given, then stored as 0.
            if (_customerTypeSelectedIndex == value)
                return;

            // Any index past the end of the helper's type list maps to 0. For example, with three
            // types, 3 or 7 becomes 0. Negative values are stored as they are.
            _customerTypeSelectedIndex = value > CustomerTypeHelper.Types.Count - 1 ? 0 : value;
            // Changing the type clears Owner and the company name. This is why Initialize sets the
            // type before loading those fields.
            Owner = false;
            CompanyName = string.Empty;
            RaisePropertyChanged(nameof(CustomerTypeSelectedIndex));
            RaisePropertyChanged(nameof(IsCompany));
            RaisePropertyChanged(nameof(FullName));
        }
    }

    public int CivilitySelectedIndex
    {
        get { return _civilitySelectedIndex; }
        set
        {
            // Clamps the same way as the type index, but has no equality guard, so setting the
            // same index still raises both notifications.
            _civilitySelectedIndex = value > CustomerCivilityHelper.Civilities.Count - 1 ? 0 : value;
            RaisePropertyChanged(nameof(CivilitySelectedIndex));
            RaisePropertyChanged(nameof(FullName));
        }
    }

    public string FirstName
    {
        get { return _firstName; }
        set { _firstName = value.TryTrimStart(); RaisePropertyChanged(nameof(FirstName)); RaisePropertyChanged(nameof(FullName)); }
    }

    public string LastName
    {
        get { return _lastName; }
        // LastName is validated but FirstName is not, because only the last name is required by
        // CanSaveName.
        set { _lastName = value.TryTrimStart(); RaisePropertyChanged(nameof(LastName)); RaisePropertyChanged(nameof(FullName)); Validate(); }
    }

    #endregion

    #region Intervention address

    public string InterventionStreet
    {
        get { return _interventionStreet; }
        set { _interventionStreet = value.TryTrimStart(); RaisePropertyChanged(nameof(InterventionStreet)); }
    }

    public string InterventionPostalCode
    {
        get { return _interventionPostalCode; }
        set
        {
            // A null postal code is stored as empty, so the length and zip checks never see null.
            // Unlike the other text fields, it is not start-trimmed.
            if (value == null)
            {
                _interventionPostalCode = string.Empty;
            }
            else
            {
                _interventionPostalCode = value;
            }

            RaisePropertyChanged(nameof(InterventionPostalCode));
            Validate();
        }
    }

    public string InterventionCity
    {
        get { return _interventionCity; }
        set { _interventionCity = value.TryTrimStart(); RaisePropertyChanged(nameof(InterventionCity)); Validate(); }
    }

    public string InterventionCountryCode
    {
        get { return _interventionCountryCode; }
        // A new country changes the flag, the country name and which postal codes are valid. That
        // is why the postal code is validated again by name here.
        set { _interventionCountryCode = value; RaisePropertyChanged(nameof(InterventionCountryCode)); RaisePropertyChanged(nameof(InterventionCountryFlagResourceId)); RaisePropertyChanged(nameof(InterventionCountry)); Validate(nameof(InterventionPostalCode)); }
    }

    /// <summary>
    /// Matches the code against each country's Region without regard to case, and returns
    /// AppResources.Unknown when nothing matches.
    /// </summary>
    public string InterventionCountry => CountryHelper.Countries.FirstOrDefault(c => c.Region.ToLowerInvariant() == InterventionCountryCode.ToLowerInvariant())?.Name ?? AppResources.Unknown;

    /// <summary>
    /// The code is inserted into the embedded resource path exactly as stored, with no change of
    /// case.
    /// </summary>
    public string InterventionCountryFlagResourceId => $"resource://Velvivio.Toolkit.Country.Flags.{InterventionCountryCode}.svg?assembly=Velvivio.Toolkit";

    #endregion

    #region Billing address

    public string BillingStreet
    {
        get { return _billingStreet; }
        set
        {
            _billingStreet = value.TryTrimStart();
            // While the billing address also serves as the intervention address, each billing
            // change is copied into the intervention field through its setter. That also runs the
            // intervention field's own trimming and validation.
            if (UseBillingAddress)
                InterventionStreet = value;
            RaisePropertyChanged(nameof(BillingStreet));
        }
    }

    public string BillingPostalCode
    {
        get { return _billingPostalCode; }
        set
        {
            if (value == null)
            {
                _billingPostalCode = string.Empty;
                // The mirror copy follows the same null-to-empty rule, so both postal codes stay
                // equal while UseBillingAddress is on.
                if (UseBillingAddress)
                    InterventionPostalCode = string.Empty;
            }
            else
            {
                _billingPostalCode = value;
                if (UseBillingAddress)
                    InterventionPostalCode = value;
            }

            RaisePropertyChanged(nameof(BillingPostalCode));
            Validate();
        }
    }

    public string BillingCity
    {
        get { return _billingCity; }
        set
        {
            _billingCity = value.TryTrimStart();

            if (UseBillingAddress)
                InterventionCity = value;

            RaisePropertyChanged(nameof(BillingCity));
            Validate();
        }
    }

    public string BillingCountryCode
    {
        get { return _billingCountryCode; }
        set
        {
            _billingCountryCode = value;
            if (UseBillingAddress)
                InterventionCountryCode = value;

            RaisePropertyChanged(nameof(BillingCountryCode));
            RaisePropertyChanged(nameof(BillingCountryFlagResourceId));
            RaisePropertyChanged(nameof(BillingCountry));
            // The billing postal code is validated again against the new country, just as on the
            // intervention side.
            Validate(nameof(BillingPostalCode));
        }
    }

    public string BillingCountry => CountryHelper.Countries.FirstOrDefault(c => c.Region.ToLowerInvariant() == BillingCountryCode.ToLowerInvariant())?.Name ?? AppResources.Unknown;

    public string BillingCountryFlagResourceId => $"resource://Velvivio.Toolkit.Country.Flags.{BillingCountryCode}.svg?assembly=Velvivio.Toolkit";

    #endregion

    #region Contact

    public string Email
    {
        get { return _email; }
        set { _email = value.TryTrimStart(); RaisePropertyChanged(nameof(Email)); }
    }

    public string HomePhone
    {
        get { return _homePhone; }
        set
        {
            // Null and empty both become empty. Any other value keeps its trailing text and loses
            // only leading whitespace.
            if (string.IsNullOrEmpty(value))
            {
                _homePhone = string.Empty;
            }
            else
            {
                _homePhone = value.TryTrimStart();
            }

            RaisePropertyChanged(nameof(HomePhone));
            // Runs the phone case of Validate, which colors both phone fields because each color
            // depends on both numbers.
            Validate();
        }
    }

    public string HomePhoneCountryCode
    {
        get { return _homePhoneCountryCode; }
        set
        {
            _homePhoneCountryCode = value;
            RaisePropertyChanged(nameof(HomePhoneCountryCode));
            RaisePropertyChanged(nameof(HomePhoneFlagResourceId));
            // A new country code changes how the number is parsed, so both phone colors are worked
            // out again.
            Validate();
        }
    }

    public string HomePhoneFlagResourceId => $"resource://Velvivio.Toolkit.Country.Flags.{HomePhoneCountryCode}.svg?assembly=Velvivio.Toolkit";

    public string MobilePhone
    {
        get { return _mobilePhone; }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                _mobilePhone = string.Empty;
            }
            else
            {
                _mobilePhone = value.TryTrimStart();
            }

            RaisePropertyChanged(nameof(MobilePhone));
            Validate();
        }
    }

    public string MobilePhoneCountryCode
    {
        get { return _mobilePhoneCountryCode; }
        set
        {
            _mobilePhoneCountryCode = value;
            RaisePropertyChanged(nameof(MobilePhoneCountryCode));
            RaisePropertyChanged(nameof(MobilePhoneFlagResourceId));
            Validate();
        }
    }

    public string MobilePhoneFlagResourceId => $"resource://Velvivio.Toolkit.Country.Flags.{MobilePhoneCountryCode}.svg?assembly=Velvivio.Toolkit";

    #endregion

    #region Note

    public string Notes
    {
        get { return _notes; }
        set
        {
            // Stored as given, without EnsureValidHtml. The color check below uses the raw length,
            // while CanSaveNotes uses the converted length.
            _notes = value;
            RaisePropertyChanged(nameof(Notes));
            Validate();
        }
    }

    #endregion

    /// <summary>
    /// Builds a new list on each read, home number first and mobile second, from the trimmed
    /// values.
    /// </summary>
    public IList<IPhoneNumber> PhoneNumbers => new List<IPhoneNumber>
    {
        new HomePhoneNumber(HomePhone.TryTrim()),
        new MobilePhoneNumber(MobilePhone.TryTrim())
    };

    public bool UseBillingAddress
    {
        get { return _useBillingAddress; }
        // Toggling this only validates the intervention fields again, which switches them between
        // the read-only color and their own checks. It does not copy the billing values across;
        // the billing setters and SetBillingAddressForInterventionAddress do that.
        set { _useBillingAddress = value; RaisePropertyChanged(nameof(UseBillingAddress)); Validate(nameof(InterventionPostalCode)); Validate(nameof(InterventionCity)); }
    }

    /// <summary>
    /// Both tenant values come from the record given to Initialize and cannot be edited here.
    /// </summary>
    public bool HasTenants => _customerInfo.HasTenants;

    public ITenantInfo TenantOf => _customerInfo.TenantOf;

    /// <summary>
    /// True only when every group below passes. It is computed on each read, and no setter here
    /// raises a change notification for it.
    /// </summary>
    public bool CanSave => CanSaveName && CanSaveInterventionAddress && CanSaveBillingAddress && CanSaveContact && CanSaveNotes;

    #endregion

    #region Background Color

    public Color CompanyNameBackgroundColor
    {
        get { return _companyNameBackgroundColor; }
        // The color setters are private and are only set from Validate.
        private set { _companyNameBackgroundColor = value; RaisePropertyChanged(nameof(CompanyNameBackgroundColor)); }
    }

    public Color LastNameBackgroundColor
    {
        get { return _lastNameBackgroundColor; }
        private set { _lastNameBackgroundColor = value; RaisePropertyChanged(nameof(LastNameBackgroundColor)); }
    }

    public Color BillingPostalCodeBackgroundColor
    {
        get { return _billingPostalCodeBackgroundColor; }
        private set { _billingPostalCodeBackgroundColor = value; RaisePropertyChanged(nameof(BillingPostalCodeBackgroundColor)); }
    }

    public Color BillingCityBackgroundColor
    {
        get { return _billingCityBackgroundColor; }
        private set { _billingCityBackgroundColor = value; RaisePropertyChanged(nameof(BillingCityBackgroundColor)); }
    }

    public Color InterventionPostalCodeBackgroundColor
    {
        get { return _interventionPostalCodeBackgroundColor; }
        private set { _interventionPostalCodeBackgroundColor = value; RaisePropertyChanged(nameof(InterventionPostalCodeBackgroundColor)); }
    }

    public Color InterventionCityBackgroundColor
    {
        get { return _interventionCityBackgroundColor; }
        private set { _interventionCityBackgroundColor = value; RaisePropertyChanged(nameof(InterventionCityBackgroundColor)); }
    }

    public Color HomePhoneNumberBackgroundColor
    {
        get { return _homePhoneNumberBackgroundColor; }
        private set { _homePhoneNumberBackgroundColor = value; RaisePropertyChanged(nameof(HomePhoneNumberBackgroundColor)); }
    }

    public Color MobilePhoneNumberBackgroundColor
    {
        get { return _mobilePhoneNumberBackgroundColor; }
        private set { _mobilePhoneNumberBackgroundColor = value; RaisePropertyChanged(nameof(MobilePhoneNumberBackgroundColor)); }
    }

    public Color NotesBackgroundColor
    {
        get { return _notesBackgroundColor; }
        private set { _notesBackgroundColor = value; RaisePropertyChanged(nameof(NotesBackgroundColor)); }
    }

    #endregion

    #region CanSave

    /// <summary>
    /// Requires a non-negative civility index and a non-blank trimmed last name. A company name is
    /// needed only when the type is Company.
    /// </summary>
    private bool CanSaveName =>
        CivilitySelectedIndex >= 0 &&
        !string.IsNullOrEmpty(LastName.TryTrim()) &&
        (IsCompany ? !string.IsNullOrEmpty(CompanyName.TryTrim()) : true);

    private bool CanSaveInterventionAddress =>
        !string.IsNullOrEmpty(InterventionPostalCode) && ZipCodeHelper.IsValidZipCode(InterventionCountryCode, InterventionPostalCode) &&
        !string.IsNullOrEmpty(InterventionCity.TryTrim());

    private bool CanSaveBillingAddress =>
        !string.IsNullOrEmpty(BillingPostalCode) && ZipCodeHelper.IsValidZipCode(BillingCountryCode, BillingPostalCode) &&
        !string.IsNullOrEmpty(BillingCity.TryTrim());

    /// <summary>
    /// Limit of 4096 characters, measured after EnsureValidHtml.
    /// </summary>
    private bool CanSaveNotes => Notes.EnsureValidHtml().Length <= 4096;

    private bool CanSaveContact
    {
        get
        {
            // If no phone number is set, return false
            string homePhone = HomePhone.TryTrim();
            string mobilePhone = MobilePhone.TryTrim();

            // At least one phone number is required. Any number that is given must parse for its
            // own country and be of an allowed type. For example, a valid fixed-line number typed
            // in the mobile field fails, because FIXED_LINE is not in the mobile list.
            if (string.IsNullOrEmpty(homePhone) && string.IsNullOrEmpty(mobilePhone))
                return false;

            if (!string.IsNullOrEmpty(homePhone) && !IsValidNumber(homePhone, HomePhoneCountryCode.ToUpperInvariant(), _homePhoneNumberTypes))
                return false;

            if (!string.IsNullOrEmpty(mobilePhone) && !IsValidNumber(mobilePhone, MobilePhoneCountryCode.ToUpperInvariant(), _mobilePhoneNumberTypes))
                return false;

            return true;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Switching mode changes which "valid" color GetValidColor returns, so every validated field
    /// is colored again, including fields that currently have errors.
    /// </summary>
    public bool IsEditing
    {
        get { return _isEditing; }
        set
        {
            _isEditing = value;
            Validate(nameof(CompanyName));
            Validate(nameof(LastName));
            Validate(nameof(BillingPostalCode));
            Validate(nameof(BillingCity));
            Validate(nameof(InterventionPostalCode));
            Validate(nameof(InterventionCity));
            Validate(nameof(HomePhone));
            Validate(nameof(MobilePhone));
            Validate(nameof(Notes));
        }
    }

    /// <summary>
    /// Setters call this with no argument and get their own name through CallerMemberName. Other
    /// code passes a name explicitly. A name not listed here does nothing.
    /// </summary>
    public void Validate([CallerMemberName] string callerPropertyName = "")
    {
        switch (callerPropertyName)
        {
            case nameof(CompanyName):
                CompanyNameBackgroundColor = GetBackgroundColor(CompanyName);
                break;

            case nameof(LastName):
                LastNameBackgroundColor = GetBackgroundColor(LastName);
                break;

            case nameof(BillingPostalCode):
                BillingPostalCodeBackgroundColor = GetBackgroundColorForPostalCode(BillingCountryCode, BillingPostalCode);
                break;

            case nameof(BillingCity):
                BillingCityBackgroundColor = GetBackgroundColor(BillingCity);
                break;

            case nameof(InterventionPostalCode):
                // While the billing address is in use, the intervention fields always show the
                // read-only valid color and are not checked.
                InterventionPostalCodeBackgroundColor = UseBillingAddress ? _validFieldColorForReading : GetBackgroundColorForPostalCode(InterventionCountryCode, InterventionPostalCode);
                break;

            case nameof(InterventionCity):
                InterventionCityBackgroundColor = UseBillingAddress ? _validFieldColorForReading : GetBackgroundColor(InterventionCity);
                break;

            // The four phone-related names share one case, since each phone color depends on both
            // numbers and on both country codes.
            case nameof(MobilePhone):
            case nameof(MobilePhoneCountryCode):
            case nameof(HomePhone):
            case nameof(HomePhoneCountryCode):
                HomePhoneNumberBackgroundColor = GetBackgroundColorForHomePhoneNumber();
                MobilePhoneNumberBackgroundColor = GetBackgroundColorForMobilePhoneNumber();
                break;

            case nameof(Notes):
                NotesBackgroundColor = GetBackgroundColorForNotes(Notes);
                break;
        }
    }

    /// <summary>
    /// Only tests that the value is not null or empty, so a value of only spaces still counts as
    /// valid.
    /// </summary>
    private Color GetBackgroundColor(string fieldValue)
    {
        if (!string.IsNullOrEmpty(fieldValue))
        {
            return GetValidColor();
        }
        else
        {
            return Configuration.FieldColorError;
        }
    }

    private Color GetBackgroundColorForPostalCode(string countryCode, string fieldValue)
    {
        if (!string.IsNullOrEmpty(fieldValue) && ZipCodeHelper.IsValidZipCode(countryCode, fieldValue))
        {
            return GetValidColor();
        }
        else
        {
            return Configuration.FieldColorError;
        }
    }

    private Color GetBackgroundColorForNotes(string fieldValue)
    {
        // Valid notes always get white rather than the platform's valid color, whatever the
        // editing mode.
        if (fieldValue.Length <= 4096)
        {
            return Color.White;
        }
        else
        {
            return Configuration.FieldColorError;
        }
    }

    /// <summary>
    /// With no numbers at all, both fields show the error color. If only the mobile number is
    /// given, the home field shows as valid even when the mobile number is invalid, because that
    /// error is shown on the mobile field.
    /// </summary>
    private Color GetBackgroundColorForHomePhoneNumber()
    {
        // If no phone number is set, return the error color
        string homePhone = HomePhone.TryTrim();
        string mobilePhone = MobilePhone.TryTrim();

        if (string.IsNullOrEmpty(homePhone) && string.IsNullOrEmpty(mobilePhone))
            return Configuration.FieldColorError;

        // If no home phone, the colored field is the valid field color and we return it
        if (string.IsNullOrEmpty(homePhone) && !string.IsNullOrEmpty(mobilePhone))
            return GetValidColor();

        // Reached only when a home number exists. It then shows as valid only if it parses for its
        // country and its type is in the home list.
        if (string.IsNullOrEmpty(homePhone) || !IsValidNumber(homePhone, HomePhoneCountryCode.ToUpperInvariant(), _homePhoneNumberTypes))
            return Configuration.FieldColorError;

        return GetValidColor();
    }

    private Color GetBackgroundColorForMobilePhoneNumber()
    {
        // If no phone number is set, return the error color
        string homePhone = HomePhone.TryTrim();
        string mobilePhone = MobilePhone.TryTrim();

        // Mirrors the home-phone rules with the fields swapped and the mobile type list.
        if (string.IsNullOrEmpty(mobilePhone) && string.IsNullOrEmpty(homePhone))
            return Configuration.FieldColorError;

        // If no mobile phone, the colored field is the valid field color and we return it
        if (string.IsNullOrEmpty(mobilePhone) && !string.IsNullOrEmpty(homePhone))
            return GetValidColor();

        if (string.IsNullOrEmpty(mobilePhone) || !IsValidNumber(mobilePhone, MobilePhoneCountryCode.ToUpperInvariant(), _mobilePhoneNumberTypes))
            return Configuration.FieldColorError;

        return GetValidColor();
    }

    /// <summary>
    /// Parse takes the country code as the default region for numbers written without an
    /// international prefix. Any exception from Parse, such as for text that is not a number, is
    /// turned into false. For example, a number that parses as MOBILE passes the mobile list but
    /// fails the home list.
    /// </summary>
    private bool IsValidNumber(string phone, string countryCode, List<PhoneNumberType> numberTypes)
    {
        try
        {
            PhoneNumber phoneNumber = _phoneNumberUtil.Parse(phone, countryCode.ToUpperInvariant());
            return _phoneNumberUtil.IsValidNumber(phoneNumber) && numberTypes.Contains(_phoneNumberUtil.GetNumberType(phoneNumber));
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Fields that are valid get the read-only color when not editing and the editing color while
    /// editing.
    /// </summary>
    private Color GetValidColor() => !IsEditing ? _validFieldColorForReading : _validFieldColorForWriting;

    private string GetReadableContact()
    {
        // Builds "<civility> <LastName> <FirstName>", last name first. Blank parts leave extra
        // spaces, which FullName removes with CleanupSpaces.
        var civility = CustomerCivilityHelper.ConvertIndexToEnum(CivilitySelectedIndex);

        // A NotSpecified civility is left out so the name does not start with its label.
        if (civility == CustomerCivilityEnum.NotSpecified)
            return $"{LastName} {FirstName}";

        return $"{civility.GetFriendlyName()} {LastName} {FirstName}";
    }
    #endregion

    #region Fields

    #region Readonly

    /// <summary>
    /// Both valid colors are set only in the constructor.
    /// </summary>
    private readonly Color _validFieldColorForReading;
    private readonly Color _validFieldColorForWriting;

    private readonly PhoneNumberUtil _phoneNumberUtil = PhoneNumberUtil.GetInstance();
    /// <summary>
    /// FIXED_LINE_OR_MOBILE appears in both lists, so a number whose type the library cannot settle
    /// is accepted in either field.
    /// </summary>
    private readonly List<PhoneNumberType> _mobilePhoneNumberTypes = new List<PhoneNumberType> { PhoneNumberType.MOBILE, PhoneNumberType.FIXED_LINE_OR_MOBILE };
    private readonly List<PhoneNumberType> _homePhoneNumberTypes = new List<PhoneNumberType> { PhoneNumberType.FIXED_LINE, PhoneNumberType.VOIP, PhoneNumberType.FIXED_LINE_OR_MOBILE };

    #endregion

    private int _customerTypeSelectedIndex;
    /// <summary>
    /// Unlike the other text fields, this has no initializer and starts as null until Initialize or
    /// a setter assigns it.
    /// </summary>
    private string _companyName;
    private bool _owner;
    private int _civilitySelectedIndex;
    private string _firstName = string.Empty;
    private string _lastName = string.Empty;
    private bool _useBillingAddress;
    private string _interventionStreet = string.Empty;
    private string _interventionPostalCode = string.Empty;
    private string _interventionCity = string.Empty;
    private string _interventionCountryCode = string.Empty;
    private string _billingStreet = string.Empty;
    private string _billingPostalCode = string.Empty;
    private string _billingCity = string.Empty;
    private string _billingCountryCode = string.Empty;
    private string _email = string.Empty;
    private string _notes = string.Empty;
    private bool _isEditing;
    private string _mobilePhone = string.Empty;
    private string _mobilePhoneCountryCode = string.Empty;
    private string _homePhone = string.Empty;
    private string _homePhoneCountryCode = string.Empty;

    private Color _companyNameBackgroundColor;
    private Color _lastNameBackgroundColor;
    private Color _billingPostalCodeBackgroundColor;
    private Color _billingCityBackgroundColor;
    private Color _interventionPostalCodeBackgroundColor;
    private Color _interventionCityBackgroundColor;
    private Color _homePhoneNumberBackgroundColor;
    private Color _mobilePhoneNumberBackgroundColor;
    private Color _notesBackgroundColor;

    /// <summary>
    /// Set by Initialize. It supplies the values that cannot be edited, which ToCustomerInfo and
    /// the tenant properties read back.
    /// </summary>
    private ICustomerInfo _customerInfo;
    #endregion
}
