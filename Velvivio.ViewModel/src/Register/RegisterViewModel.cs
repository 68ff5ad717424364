/*
 * Backs a registration form: property setters store the field values, raise change notifications
 * and re-announce CanRegister, whose getter runs the validation and writes the resulting message
 * into Error. Filling in the first or last name also derives a lowercase username. The register
 * command asks the user to accept two consent dialogs, sends the form to the authentication
 * service on another thread, and on success pops the login navigation page. IsActionRunning is
 * true for the whole register run, which makes CanRegister false and disables the country popup
 * command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Authentication;
using Velvivio.Model.Country;
using Velvivio.Resource;
using Velvivio.Service.Authentication;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using PhoneNumbers;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.ViewModel.Register
{
    public class RegisterViewModel : ViewModelBase, IRegisterViewModel
    {
        private readonly IAuthenticationService _authentificationService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private bool _isActionRunning;
        private string _firstname;
        private string _lastname;
        private string _username;
        private string _email;
        private string _phone;
        /// <summary>
        /// Shared libphonenumber helper used by IsValidPhone to parse and classify the entered
        /// number.
        /// </summary>
        private readonly PhoneNumberUtil _phoneNumberUtil = PhoneNumberUtil.GetInstance();

        /// <summary>
        /// Number types accepted as a valid phone; types outside this list, such as premium rate or
        /// pager, are rejected even when the number itself is valid.
        /// </summary>
        private readonly List<PhoneNumberType> _phoneNumberTypes = new List<PhoneNumberType>
        {
            PhoneNumberType.FIXED_LINE,
            PhoneNumberType.MOBILE,
            PhoneNumberType.FIXED_LINE_OR_MOBILE,
            PhoneNumberType.VOIP
        };

        /// <summary>
        /// Lowercase ISO region of the phone number; it also selects the flag resource and is
        /// upper-cased before parsing.
        /// </summary>
        private string _phoneCountryCode = "fr";

        private string _password;
        private string _error;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RegisterViewModel(IAuthenticationService authenticationService, INavigationManager navigationManager, IUserMessageManager userMessageManager)
        {
            _authentificationService = authenticationService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            // Runs before the commands below exist, which is why the setter uses a
            // null-conditional call on the popup command.
            IsActionRunning = false;

            // No can-execute predicate here; only CanRegister reflects whether a registration is
            // in progress.
            RegisterCommand = new AsyncCommand(Register);
            ShowPhoneCountrySelectionPopupCommand = new AsyncCommand(ShowPhoneCountrySelectionPopup, () => !IsActionRunning);
            PhoneCountrySelectedCommand = new Command<CountryModel>(PhoneCountrySelected);
        }

        public IAsyncCommand RegisterCommand { get; }

        public IAsyncCommand ShowPhoneCountrySelectionPopupCommand { get; }

        public ICommand PhoneCountrySelectedCommand { get; }
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;

                RaisePropertyChanged(nameof(IsActionRunning));
                // Reading CanRegister rewrites Error, so the current message is kept across it.
                var error = _error;
                RaisePropertyChanged("CanRegister");
                Error = error;
                ShowPhoneCountrySelectionPopupCommand?.ChangeCanExecute();
            }
        }

        public string Firstname
        {
            get => _firstname;
            // The username is derived before the field is assigned, so the new value is passed in
            // explicitly rather than read from _firstname.
            set
            {
                UpdateUsername(value, _lastname);
                _firstname = value;
                RaisePropertyChanged("Firstname");
            }
        }

        public string Lastname
        {
            get => _lastname;
            set
            {
                UpdateUsername(_firstname, value);
                _lastname = value;
                RaisePropertyChanged("Lastname");
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
                RaisePropertyChanged("CanRegister");
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                RaisePropertyChanged("Email");
                RaisePropertyChanged("CanRegister");
            }
        }

        public string Phone
        {
            get => _phone;
            set
            {
                _phone = value;
                RaisePropertyChanged("Phone");
                RaisePropertyChanged("CanRegister");
            }
        }

        public string PhoneCountryCode
        {
            get => _phoneCountryCode;
            set
            {
                _phoneCountryCode = value;
                RaisePropertyChanged("PhoneCountryCode");
                RaisePropertyChanged("PhoneFlagResourceId");
                RaisePropertyChanged("CanRegister");
            }
        }

        /// <summary>
        /// With the default code this resolves to the embedded flag file named fr.svg in the
        /// toolkit assembly.
        /// </summary>
        public string PhoneFlagResourceId => $"resource://Velvivio.Toolkit.Country.Flags.{PhoneCountryCode}.svg?assembly=Velvivio.Toolkit";

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
                RaisePropertyChanged("CanRegister");
            }
        }        
        
        public string Error
        {
            get => _error;
            // Only this class sets the message, from validation, declined consents or a failed
            // registration.
            private set
            {
                _error = value;
                RaisePropertyChanged("Error");
            }
        }

        /// <summary>
        /// Not a pure getter: IsFormValidated trims the stored fields in place and overwrites Error
        /// each time a binding reads this.
        /// </summary>
        public bool CanRegister => IsFormValidated() && !IsActionRunning;

        private async Task ShowPhoneCountrySelectionPopup()
        {
            CountryModel currentCountry = Velvivio.Model.Country.CountryHelper.GetByRegionOrDefault(PhoneCountryCode);
            await _navigationManager.ShowCountrySelectorPopup(currentCountry, PhoneCountrySelectedCommand);
        }

        private void PhoneCountrySelected(CountryModel country)
        {
            // Going through the property refreshes the flag and the CanRegister validation.
            PhoneCountryCode = country.Region;
        }

        /// <summary>
        /// Only a non-empty name changes Username, so clearing both names leaves the last username.
        /// Example: "Jean" and "Dupont" give "jdupont"; "Jean" alone gives "j"; "Dupont" alone
        /// gives "dupont".
        /// </summary>
        private void UpdateUsername(string firstname, string lastname)
        {
            if (!firstname.IsNullOrEmpty() && !lastname.IsNullOrEmpty())
            {
                Username = $"{firstname.Substring(0, 1)}{lastname}".ToLower();
            }
            else if (!firstname.IsNullOrEmpty())
            {
                Username = $"{firstname.Substring(0, 1)}".ToLower();
            }
            else if (!lastname.IsNullOrEmpty())
            {
                Username = $"{lastname}".ToLower();
            }
        }

        private async Task Register()
        {
            // Setting this first disables the country popup and makes CanRegister false until the
            // finally block resets it, including on an early return or exception.
            IsActionRunning = true;
            try
            {
                // Declining either consent stops before any service call and leaves an explanatory
                // message in Error.
                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.GeneralConditionsOfSales, AppResources.AgreementConditionsOfSales, AppResources.Accept, AppResources.Deny))
                {
                    Error = AppResources.MissingGeneralConditionsOfSales;
                    return;
                }

                if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.PersonalDataTermsOfUse, AppResources.AgreementPersonalData, AppResources.Accept, AppResources.Deny))
                {
                    Error = AppResources.MissingPersonalDataTermsOfUse;
                    return;
                }

                UserRegister userRegister = new UserRegister
                {
                    Firstname = _firstname,
                    Lastname = _lastname,
                    Email = _email,
                    Phone = _phone,
                    PhoneCountryCode = _phoneCountryCode,
                    Username = _username,
                    Password = _password,
                    ActivityDomainsSelected = new List<string>()
                };

                // The service call is run through RunOnThread, which is why the page pop below is
                // marshalled back with InvokeOnMainThreadAsync.
                IRegisterResult result = await _authentificationService.Register(userRegister).RunOnThread();

                if (result.Success)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.AppName, result.SuccessMessage, AppResources.Ok);
                    await Device.InvokeOnMainThreadAsync(() => Velvivio.Service.LocatorPage.NavigationLoginPage.PopAsync());
                }
                else
                {
                    // Turns HTML line breaks into newlines and strips surrounding whitespace; for
                    // example "<br>Email taken<br>" becomes "Email taken".
                    Error = result.Error.Replace("<br>", "\n").Trim().TrimStart('\n').Trim();
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure sets Error and stops, so only one message
        /// shows at a time. Phone is optional and is validated only when non-empty.
        /// </summary>
        private bool IsFormValidated()
        {
            // Trimming writes straight to the fields without change notifications, so a bound
            // entry may still show the untrimmed text.
            _username = _username.TryTrim();
            _firstname = _firstname.TryTrim();
            _lastname = _lastname.TryTrim();
            _email = _email.TryTrim();
            _phone = _phone.TryTrim();
            _password = _password.TryTrim();

            if (new[] { _email, _firstname, _lastname, _password, _username }.AtLeastOneIsNullOrEmpty())
            {
                Error = AppResources.MissingFields;
                return false;
            }

            if (!_email.IsValidEmail())
            {
                Error = AppResources.InvalidEmail;
                return false;
            }

            if (!string.IsNullOrEmpty(_phone) && !IsValidPhone())
            { 
                Error = AppResources.InvalidPhone;
                return false;
            }
            
            // Minimum length is six characters, counted after trimming.
            if (_password.Length < 6)
            {
                Error = AppResources.InvalidPassword;
                return false;
            }

            Error = string.Empty;
            return true;
        }

        private bool IsValidPhone()
        {
            try
            {
                // The region is upper-cased, e.g. "fr" becomes "FR", before the number is parsed
                // in that country's context.
                var nationalNumber = _phoneNumberUtil.Parse(_phone, _phoneCountryCode.ToUpperInvariant());
                return _phoneNumberUtil.IsValidNumber(nationalNumber) && _phoneNumberTypes.Contains(_phoneNumberUtil.GetNumberType(nationalNumber));
            }
            catch
            {
                return false;
            }
        }
    }
}
