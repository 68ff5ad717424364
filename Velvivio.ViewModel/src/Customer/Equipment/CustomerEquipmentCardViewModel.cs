/*
 * Backs a customer equipment card that creates new equipment or shows and edits an existing one.
 * It binds mark, type, category and energy pickers, plus the name, power, reference, installation
 * date, support phone and observation fields. Initialization runs LoadData, which reads the
 * default country and the four lookup lists, then either copies an existing equipment into the
 * fields or sets creation defaults. Picking a mark re-filters the types from _baseTypes, and
 * changing mark, type or category can regenerate the name. CanBeExecuted gates create and save
 * before the equipment service is called and the messaging service is told of the change.
 * IsActionRunning is raised around loading and service calls and disables the commands whose
 * predicates read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velvivio.Model.Country;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Settings;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Types;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Navigation;
using PhoneNumbers;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.Equipment
{
    /// <summary>
    /// One instance serves one card; its state is filled by LoadData and may be refilled by
    /// DuplicateEquipment, which reloads it with the copy.
    /// </summary>
    public class CustomerEquipmentCardViewModel : ViewModelBase, ICustomerEquipmentCardViewModel
    {
        /// <summary>
        /// Selected positions in Marks, Types, Energies and Categories; -1 means nothing has been
        /// selected yet. GenerateName treats both -1 and 0 as no choice.
        /// </summary>
        private int _markIndex = -1;
        private int _typeIndex = -1;
        private int _energyIndex = -1;
        private int _categoryIndex = -1;

        private bool _isEditing;
        private bool _isActionRunning;
        private bool _isCreateMode;
        private bool _canAddEquipmentType;
        private string _oldName;
        private bool _showAsPopup;

        private string _name;
        private string _power;
        private string _reference;
        private string _installationDateYear;
        private string _installationDateMonth;
        private string _installationDateDay;
        private string _supportPhone;
        private string _supportPhoneCountryCode;
        /// <summary>
        /// Starts empty rather than null, so the colour and validation checks read a string even in
        /// creation mode, where no observation is loaded.
        /// </summary>
        private string _observation = string.Empty;
        private bool _isInstalledByAccount;

        private IList<ICustomerEquipmentEnergyInfo> _energies;
        private IList<ICustomerEquipmentCategoryInfo> _categories;
        private IList<ICustomerEquipmentMarkInfo> _marks;
        private IList<ICustomerEquipmentTypeInfo> _types;
        /// <summary>
        /// Holds every type as loaded, while Types is only the subset for the selected mark,
        /// rebuilt from this list by UpdateTypes. It starts as an empty list, so filtering before
        /// loading yields no types.
        /// </summary>
        private IList<ICustomerEquipmentTypeInfo> _baseTypes = new List<ICustomerEquipmentTypeInfo>();
        /// <summary>
        /// Background colours for a valid field when read-only (reading) or while editing
        /// (writing). They are chosen per platform in the constructor and returned by
        /// GetValidColor.
        /// </summary>
        private readonly Color _validFieldColorForReading;
        private readonly Color _validFieldColorForWriting;

        private readonly INavigationManager _navigationManager;
        private readonly ICustomerEquipmentService _customerEquipmentService;
        private readonly ICustomerEquipmentMarkService _customerEquipmentMarkService;
        private readonly ICustomerEquipmentTypeService _customerEquipmentTypeService;
        private readonly ICustomerEquipmentEnergyService _customerEquipmentEnergyService;
        private readonly ICustomerEquipmentCategoryService _customerEquipmentCategoryService;
        private readonly ICustomerEquipmentMessagingService _customerEquipmentMessagingService;
        private readonly ISettingsService _settingsService;
        private readonly IUserMessageManager _userMessageManager;
		/// <summary>
		/// Region used for the support phone when none is stored; LoadData replaces it with the
		/// general settings' DefaultCountryCode when that is non-empty.
		/// </summary>
		private string _defaultCountryCode = "fr";

        private readonly PhoneNumberUtil _phoneNumberUtil = PhoneNumberUtil.GetInstance();
        /// <summary>
        /// Number types accepted by IsSupportPhoneValid; a number that libphonenumber classifies as
        /// any other type, such as toll-free or premium-rate, is rejected even when it is valid.
        /// </summary>
        private readonly List<PhoneNumberType> _phoneNumberTypes = new List<PhoneNumberType> { PhoneNumberType.FIXED_LINE, PhoneNumberType.VOIP, PhoneNumberType.MOBILE, PhoneNumberType.FIXED_LINE_OR_MOBILE };

        public CustomerEquipmentCardViewModel
        (
            INavigationManager navigationManager,
            ICustomerEquipmentService customerEquipmentService,
            ICustomerEquipmentMarkService equipmentMarkService,
            ICustomerEquipmentTypeService equipmentTypeService,
            ICustomerEquipmentEnergyService equipmentEnergyService,
            ICustomerEquipmentCategoryService equipmentCategoryService,
            ICustomerEquipmentMessagingService equipmentMessagingService,
            ISettingsService settingsService,
            IUserMessageManager userMessageManager
        )
        {
            // These setters run before the commands exist, which is why the IsActionRunning and
            // ShowAsPopup setters use ?. on the commands. IsActionRunning starts true, so the
            // guarded commands stay disabled until LoadData finishes.
            IsEditing = false;
            IsActionRunning = true;
            IsCreateMode = false;
            CanAddEquipmentType = false;
            _oldName = string.Empty;

            _navigationManager = navigationManager;
            _customerEquipmentService = customerEquipmentService;
            _customerEquipmentMarkService = equipmentMarkService;
            _customerEquipmentTypeService = equipmentTypeService;
            _customerEquipmentEnergyService = equipmentEnergyService;
            _customerEquipmentCategoryService = equipmentCategoryService;
            _customerEquipmentMessagingService = equipmentMessagingService;
            _settingsService = settingsService;
            _userMessageManager = userMessageManager;

            DuplicateEquipmentCommand = new AsyncCommand(DuplicateEquipment);
            // Regenerates the name with forceRename true, which replaces a typed name, but only in
            // edit mode; otherwise a snackbar asks the user to switch mode.
            GenerateNameCommand = new Command(
                () =>
                {
                    if (IsEditing)
                    {
                        Name = GenerateName(true);
                    }
                    else
                    {
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.PleaseSwitchEditionMode);
                    }
                });
            // Create, edit-mode switch and the country picker stay disabled while the read-only
            // configuration is on or an action runs; the IsActionRunning setter calls
            // ChangeCanExecute on them.
            CreateEquipmentCommand = new AsyncCommand(CreateEquipment, () => !Configuration.IsReadonly && !IsActionRunning);
            SwitchEditionModeCommand = new AsyncCommand(EditEquipment, () => !Configuration.IsReadonly && !IsActionRunning);
            ShowAttachmentsCommand = new AsyncCommand(ShowAttachments);
            // Enabled only while the card is shown as a popup; the ShowAsPopup setter refreshes
            // it.
            ClosePopupCommand = new AsyncCommand(navigationManager.CloseLastPopupDisplayed, () => ShowAsPopup);
            ShowPhoneCountrySelectionPopupCommand = new AsyncCommand(ShowPhoneCountrySelectionPopup, () => !Configuration.IsReadonly && !IsActionRunning);
            PhoneCountrySelectedCommand = new Command<CountryModel>(PhoneCountrySelected);

            // On Android the valid colours are a Label's default background, read once while
            // enabled (writing) and once while disabled (reading); iOS uses white and transparent.
            // Other platforms keep the Color struct's default value for both fields.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                        var dummyLabel = new Label();
                        _validFieldColorForWriting = dummyLabel.BackgroundColor;
                        dummyLabel.IsEnabled = false;
                        _validFieldColorForReading = dummyLabel.BackgroundColor;
                    break;
                case Device.iOS:
                        _validFieldColorForWriting = Color.White;
                        _validFieldColorForReading = Color.Transparent;
                    break;
                default:
                    break;
            }
        }

        public ICommand GenerateNameCommand { get; }
        public IAsyncCommand ClosePopupCommand { get; }
        public IAsyncCommand DuplicateEquipmentCommand { get; }
        public IAsyncCommand SwitchEditionModeCommand { get; } 
        public IAsyncCommand CreateEquipmentCommand { get; }
        public IAsyncCommand ShowAttachmentsCommand { get; }
        public IAsyncCommand ShowPhoneCountrySelectionPopupCommand { get; }
        public ICommand PhoneCountrySelectedCommand { get; }

        /// <summary>
        /// Set by LoadData; used to list the customer's equipment for the duplicate-name check and
        /// as the owner of created or updated records.
        /// </summary>
        private Guid CustomerId { get; set; }
        private ICustomerEquipmentInfo EquipmentInfo { get; set; }

        /// <summary>
        /// Returns a pre-initialization step; the card's data is filled only when that step runs
        /// LoadData, and the step reports true once LoadData completes.
        /// </summary>
        public CustomInitialization Initialization(Guid customerId, ICustomerEquipmentInfo equipmentInfo, bool? isEditing, bool? showAsPopup)
        {
            return CustomInitialization.CreatePreInit(
                async () =>
                {
                    await LoadData(customerId, equipmentInfo, isEditing, showAsPopup);

                    return true;
                });
        }

        /// <summary>
        /// Edit button icon: save while editing, pencil otherwise. The IsEditing setter raises it.
        /// </summary>
        public string IconEdit => IsEditing ? "fa_save.png" : "fa_pencil.png";

        public bool ShowAsPopup
        {
            get => _showAsPopup;
            private set
            {
                _showAsPopup = value;
                RaisePropertyChanged(nameof(ShowAsPopup));

                ClosePopupCommand?.ChangeCanExecute();
            }
        }

        public bool CanAddEquipmentType
        {
            get => _canAddEquipmentType;
            private set
            {
                _canAddEquipmentType = value;
                RaisePropertyChanged(nameof(CanAddEquipmentType));
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            private set
            {
                _isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
                RaisePropertyChanged(nameof(IconEdit));
            }
        }

        /// <summary>
        /// Public setter. Each change refreshes the can-execute state of the create, edit-mode and
        /// country-picker commands.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));

                CreateEquipmentCommand?.ChangeCanExecute();
                SwitchEditionModeCommand?.ChangeCanExecute();
                ShowPhoneCountrySelectionPopupCommand?.ChangeCanExecute();
            }
        }

        public bool IsCreateMode
        {
            get => _isCreateMode;
            set
            {
                _isCreateMode = value;
                RaisePropertyChanged(nameof(IsCreateMode));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Leading whitespace is removed as the user types; trailing whitespace stays until
                // a save, where TryTrim strips it.
                _name = value.TryTrimStart();
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(NameBackgroundColor));
            }
        }

        /// <summary>
        /// A whitespace-only name counts as empty and shows the error colour.
        /// </summary>
        public Color NameBackgroundColor => Name.TryTrim().IsNullOrEmpty() ? Configuration.FieldColorError : GetValidColor();

        public string Power
        {
            get => _power;
            set
            {
                _power = value;
                RaisePropertyChanged(nameof(Power));
            }
        }

        public string Reference
        {
            get => _reference;
            set
            {
                _reference = value.TryTrimStart();
                RaisePropertyChanged(nameof(Reference));
            }
        }

        /// <summary>
        /// Each date-part setter raises all three date colours, because whether one part is valid
        /// depends on the others through IsInstallationDateValid.
        /// </summary>
        public string InstallationDateYear
        {
            get => _installationDateYear;
            set
            {
                _installationDateYear = value;
                RaisePropertyChanged(nameof(InstallationDateYear));
                RaisePropertyChanged(nameof(InstallationDateDayBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateMonthBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateYearBackgroundColor));
            }
        }

        public string InstallationDateMonth
        {
            get => _installationDateMonth;
            set
            {
                _installationDateMonth = value;
                RaisePropertyChanged(nameof(InstallationDateMonth));
                RaisePropertyChanged(nameof(InstallationDateDayBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateMonthBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateYearBackgroundColor));
            }
        }

        public string InstallationDateDay
        {
            get => _installationDateDay;
            set
            {
                _installationDateDay = value;
                RaisePropertyChanged(nameof(InstallationDateDay));
                RaisePropertyChanged(nameof(InstallationDateDayBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateMonthBackgroundColor));
                RaisePropertyChanged(nameof(InstallationDateYearBackgroundColor));
            }
        }

        /// <summary>
        /// A part shows the error colour when the year/month/day combination is invalid, or when it
        /// is non-empty and fails its own range check. Example: year 2020, month empty and day 5
        /// turns all three red, because a day needs a month when a year is set.
        /// </summary>
        public Color InstallationDateYearBackgroundColor => !IsInstallationDateValid() ? Configuration.FieldColorError : (InstallationDateYear.IsNullOrEmpty() || IsInstallationDateYearValid()) ? GetValidColor() : Configuration.FieldColorError;
        public Color InstallationDateMonthBackgroundColor => !IsInstallationDateValid() ? Configuration.FieldColorError : (InstallationDateMonth.IsNullOrEmpty() || IsInstallationDateMonthValid()) ? GetValidColor() : Configuration.FieldColorError;
        public Color InstallationDateDayBackgroundColor => !IsInstallationDateValid() ? Configuration.FieldColorError : (InstallationDateDay.IsNullOrEmpty() || IsInstallationDateDayValid()) ? GetValidColor() : Configuration.FieldColorError;

        public string SupportPhone
        {
            get => _supportPhone;
            set
            {
                _supportPhone = value.TryTrimStart();
                RaisePropertyChanged(nameof(SupportPhone));
                RaisePropertyChanged(nameof(SupportPhoneBackgroundColor));
            }
        }

        /// <summary>
        /// Changing the region also re-raises the flag and the phone colour, since the same digits
        /// can be valid in one region and not in another.
        /// </summary>
        public string SupportPhoneCountryCode
        {
            get => _supportPhoneCountryCode;
            set
            {
                _supportPhoneCountryCode = value;
                RaisePropertyChanged(nameof(SupportPhoneCountryCode));
                RaisePropertyChanged(nameof(PhoneFlagResourceId));
                RaisePropertyChanged(nameof(SupportPhoneBackgroundColor));
            }
        }
        /// <summary>
        /// Builds the embedded flag image URI from the region code as stored; for example, code fr
        /// gives ...Country.Flags.fr.svg in the Velvivio.Toolkit assembly.
        /// </summary>
        public string PhoneFlagResourceId => "resource://Velvivio.Toolkit.Country.Flags." + SupportPhoneCountryCode + ".svg?assembly=Velvivio.Toolkit";

        public Color SupportPhoneBackgroundColor => !IsSupportPhoneValid() ? Configuration.FieldColorError : GetValidColor();

        public string Observation
        {
            get => _observation;
            set
            {
                _observation = value.TryTrimStart();
                RaisePropertyChanged(nameof(Observation));
                RaisePropertyChanged(nameof(ObservationBackgroundColor));
            }
        }

        /// <summary>
        /// Length is measured after EnsureValidHtml, against a limit of 4096 characters. A valid
        /// field is white, not the platform colour from GetValidColor.
        /// </summary>
        public Color ObservationBackgroundColor => Observation.EnsureValidHtml().Length <= 4096 ? Color.White : Configuration.FieldColorError;

        public bool IsInstalledByAccount
        {
            get => _isInstalledByAccount;
            set
            {
                _isInstalledByAccount = value;
                RaisePropertyChanged(nameof(IsInstalledByAccount));
            }
        }

        public IList<ICustomerEquipmentEnergyInfo> Energies
        {
            get => _energies;
            private set
            {
                _energies = value;
                RaisePropertyChanged(nameof(Energies));
            }
        }

        public IList<ICustomerEquipmentCategoryInfo> Categories
        {
            get => _categories;
            private set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }

        public IList<ICustomerEquipmentMarkInfo> Marks
        {
            get => _marks;
            private set
            {
                _marks = value;
                RaisePropertyChanged(nameof(Marks));
            }
        }

        public IList<ICustomerEquipmentTypeInfo> Types
        {
            get => _types;
            private set
            {
                _types = value;
                RaisePropertyChanged(nameof(Types));
            }
        }

        /// <summary>
        /// A value of -1 is ignored and keeps the previous selection. The name is regenerated only
        /// when the index actually changes. UpdateTypes runs on every accepted set, so Types is
        /// rebuilt and TypeIndex goes back to 0 even when the same mark is set again.
        /// </summary>
        public int MarkIndex
        {
            get => _markIndex;
            set
            {
                if (value == -1)
                {
                    return;
                }

                var save = _markIndex;
                _markIndex = value;

                if (save != value)
                {
                    Name = GenerateName(false);
                }

                RaisePropertyChanged(nameof(MarkIndex));
                UpdateTypes(_markIndex);
            }
        }

        /// <summary>
        /// Same rules as MarkIndex without the type refresh: -1 is ignored, and the name is
        /// regenerated only when the index changes.
        /// </summary>
        public int TypeIndex
        {
            get => _typeIndex;
            set
            {
                if (value == -1)
                {
                    return;
                }

                var save = _typeIndex;
                _typeIndex = value;

                if (save != value)
                {
                    Name = GenerateName(false);
                }

                RaisePropertyChanged(nameof(TypeIndex));
            }
        }

        /// <summary>
        /// Same rules as TypeIndex: -1 is ignored, and the name is regenerated only on a real
        /// change.
        /// </summary>
        public int CategoryIndex
        {
            get => _categoryIndex;
            set
            {
                if (value == -1)
                {
                    return;
                }


                var save = _categoryIndex;
                _categoryIndex = value;

                if (save != value)
                {
                    Name = GenerateName(false);
                }

                RaisePropertyChanged(nameof(CategoryIndex));
            }
        }

        /// <summary>
        /// Unlike the other indexes, this accepts -1 and never regenerates the name; energy is not
        /// part of the generated name.
        /// </summary>
        public int EnergyIndex
        {
            get => _energyIndex;
            set
            {
                _energyIndex = value;
                RaisePropertyChanged(nameof(EnergyIndex));
            }
        }

        /// <summary>
        /// Fills the card either from an existing equipment or with creation defaults.
        /// IsActionRunning is held true throughout and reset in finally, even if a service call
        /// throws.
        /// </summary>
        private async Task LoadData(Guid customerId, ICustomerEquipmentInfo equipmentInfo, bool? isEditing, bool? showAsPopup)
        {
            IsActionRunning = true;

            try
            {
                CustomerId = customerId;
                EquipmentInfo = equipmentInfo;
                ShowAsPopup = showAsPopup.GetValueOrDefault();

                // Settings are read before the lists so that _defaultCountryCode is ready for the
                // phone region set below.
                var eitherGeneralSettings = await _settingsService.GetGeneral().RunOnThread();
                if (eitherGeneralSettings.IsRight && !eitherGeneralSettings.R.DefaultCountryCode.IsNullOrEmpty())
                {
                    _defaultCountryCode = eitherGeneralSettings.R.DefaultCountryCode;
                }

                Marks = await _customerEquipmentMarkService.Select().RunOnThread();
                Types = await _customerEquipmentTypeService.Select().RunOnThread();
                Categories = await _customerEquipmentCategoryService.Select().RunOnThread();
                Energies = await _customerEquipmentEnergyService.Select().RunOnThread();
                // _baseTypes must hold the full list before MarkIndex is set, because the
                // MarkIndex setter calls UpdateTypes, which filters _baseTypes and replaces Types.
                _baseTypes = Types;

                if (EquipmentInfo != null)
                {
                    // Order matters here. Setting MarkIndex first filters Types to that mark, so
                    // TypeIndex is then looked up in the filtered list rather than the full one.
                    MarkIndex = Marks.GetIndexOf(m => m.Id == EquipmentInfo.MarkId);
                    TypeIndex = Types.GetIndexOf(t => t.Id == EquipmentInfo.TypeId);
                    CategoryIndex = Categories.GetIndexOf(c => c.Id == EquipmentInfo.CategoryId);
                    EnergyIndex = Energies.GetIndexOf(e => e.Id == EquipmentInfo.EnergyId);

                    IsCreateMode = false;
                    IsEditing = isEditing.GetValueOrDefault();

                    // The loaded name is also stored in _oldName, so a later change of mark, type or
                    // category regenerates the name only while the user has not typed their own.
                    Name = EquipmentInfo.Name;
                    _oldName = Name;
                    Power = EquipmentInfo.Power.ToString();
                    Reference = EquipmentInfo.Reference;
                    IsInstalledByAccount = EquipmentInfo.IsInstalledByAccount;

                    InstallationDateYear = EquipmentInfo.InstallationDate.Year?.ToString();
                    InstallationDateMonth = EquipmentInfo.InstallationDate.Month?.ToString();
                    InstallationDateDay = EquipmentInfo.InstallationDate.Day?.ToString();

                    // An equipment with a blank phone gets the default region instead of its
                    // stored one, so a number typed later is parsed against the default country.
                    SupportPhoneCountryCode = EquipmentInfo.SupportPhone.TryTrim().IsNullOrEmpty() ? _defaultCountryCode : EquipmentInfo.SupportPhoneCountryCode;
                    SupportPhone = EquipmentInfo.SupportPhone;

                    Observation = EquipmentInfo.Observation.EnsureValidHtml();
                }
                else
                {
                    // Creation defaults select position 0 of marks, categories and energies.
                    // MarkIndex 0 also filters Types and sets TypeIndex to 0. Because position 0
                    // counts as no choice in GenerateName, the name stays empty.
                    MarkIndex = 0;
                    CategoryIndex = 0;
                    EnergyIndex = 0;
                    SupportPhoneCountryCode = _defaultCountryCode;

                    IsCreateMode = true;
                    IsEditing = true;

                    // Refreshes the name colour after IsEditing is set; with the still-empty name
                    // it shows the error colour.
                    RaisePropertyChanged(nameof(NameBackgroundColor));
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Checks the required name, the observation length limit, and that each of the four
        /// indexes lies inside its list. Date and phone checks are separate, so CanBeExecuted can
        /// report them with their own messages.
        /// </summary>
        private bool AreValidFields()
        {
            return (
                       !Name.TryTrim().IsNullOrEmpty() &&
                       Observation.EnsureValidHtml().Length <= 4096 &&
                       MarkIndex >= 0 &&
                       MarkIndex < Marks.Count &&
                       TypeIndex >= 0 &&
                       TypeIndex < Types.Count &&
                       CategoryIndex >= 0 &&
                       CategoryIndex < Categories.Count &&
                       EnergyIndex >= 0 &&
                       EnergyIndex < Energies.Count
                   );
        }

        /// <summary>
        /// Decides which date parts may be filled together. With a year, a day requires a month;
        /// without a year, month and day must both be empty. Example: year empty with month 3 is
        /// invalid, while year 2019 and month 3 with no day is valid.
        /// </summary>
        private bool IsInstallationDateValid()
        {
            if (!string.IsNullOrEmpty(InstallationDateYear))
            {
                return string.IsNullOrEmpty(InstallationDateDay) || !string.IsNullOrEmpty(InstallationDateMonth);
            }

            return string.IsNullOrEmpty(InstallationDateDay) && string.IsNullOrEmpty(InstallationDateMonth);
        }

        /// <summary>
        /// Accepts empty, or exactly four characters that parse to a year from
        /// DateTime.MinValue.Year up to the current year. Example: 123 fails on length, and a
        /// four-digit year after the current one fails on range.
        /// </summary>
        private bool IsInstallationDateYearValid()
        {
            if (string.IsNullOrEmpty(InstallationDateYear))
            {
                return true;
            }

            if (InstallationDateYear.Length != 4)
            {
                return false;
            }

            if (int.TryParse(InstallationDateYear, out var installationDateYear))
            {
                if (installationDateYear <= DateTime.Now.Year && installationDateYear >= DateTime.MinValue.Year)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts empty, or a number from 1 to 12.
        /// </summary>
        private bool IsInstallationDateMonthValid()
        {
            if (string.IsNullOrEmpty(InstallationDateMonth))
            {
                return true;
            }

            return int.TryParse(InstallationDateMonth, out var installationDateMonth) && installationDateMonth <= 12 && installationDateMonth >= 1;
        }

        /// <summary>
        /// Accepts empty, or a number from 1 to 31; the month is not taken into account.
        /// </summary>
        private bool IsInstallationDateDayValid()
        {
            if (string.IsNullOrEmpty(InstallationDateDay))
            {
                return true;
            }

            return int.TryParse(InstallationDateDay, out var installationDateDay) && installationDateDay <= 31 && installationDateDay >= 1;
        }

        private async Task ShowPhoneCountrySelectionPopup()
        {
            // Opens the country selector with the current region preselected. The choice comes
            // back through PhoneCountrySelectedCommand, which sets SupportPhoneCountryCode and so
            // refreshes the flag and the phone colour.
            var selectedCountry = CountryHelper.GetByRegionOrDefault(_supportPhoneCountryCode);
            await _navigationManager.ShowCountrySelectorPopup(selectedCountry, PhoneCountrySelectedCommand);
        }

        private void PhoneCountrySelected(CountryModel country)
        {
            SupportPhoneCountryCode = country.Region;
        }

        /// <summary>
        /// An empty phone is valid. Otherwise libphonenumber parses the number against the
        /// upper-cased region and it must be valid and of an accepted type. Any exception, from
        /// parsing or from a null region code, gives false.
        /// </summary>
        private bool IsSupportPhoneValid()
        {
            try
            {
                if (_supportPhone.IsNullOrEmpty())
                {
                    return true;
                }

                var number = _phoneNumberUtil.Parse(_supportPhone, _supportPhoneCountryCode.ToUpperInvariant());

                return _phoneNumberUtil.IsValidNumber(number) && _phoneNumberTypes.Contains(_phoneNumberUtil.GetNumberType(number));
            }
            catch
            {
                return false;
            }
        }

        private void UpdateMarks()
        {
            // Re-sorts marks by name, passes Move the index of the entry named
            // AppResources.Undefined_Female_, then selects position 0, which also rebuilds Types
            // through the MarkIndex setter.
            Marks = Marks.OrderBy(x => x.Name).ToList().Move(marks => marks.GetIndexOf(m => m.Name.Equals(AppResources.Undefined_Female_, StringComparison.OrdinalIgnoreCase)));
            MarkIndex = 0;
        }

        /// <summary>
        /// Rebuilds Types from _baseTypes for the mark at markIndex. A mark with an Id keeps types
        /// with that MarkId, plus types with no MarkId whose own Id is null. A mark without an Id
        /// keeps only types whose Id is null. The result is sorted by name, passed through Move
        /// with the index of the AppResources.Undefined entry, and TypeIndex is reset to 0.
        /// </summary>
        private void UpdateTypes(int markIndex)
        {
            if (markIndex != -1)
            {
                var markInfo = Marks[markIndex];
                Types = _baseTypes
                        .Where(type => markInfo.Id != null ? type.MarkId != null ? markInfo.Id == type.MarkId : type.Id == null : type.Id == null)
                        .OrderBy(x => x.Name).ToList().Move(types => types.GetIndexOf(t => t.Name.Equals(AppResources.Undefined, StringComparison.OrdinalIgnoreCase)));
                TypeIndex = 0;

                // New types can be added only when a mark other than the one at position 0 is
                // selected.
                CanAddEquipmentType = markIndex > 0;
            }
            else
            {
                CanAddEquipmentType = false;
            }
        }

        /// <summary>
        /// Same re-sort as UpdateMarks, applied to categories. Selecting position 0 can regenerate
        /// the name through the CategoryIndex setter.
        /// </summary>
        private void UpdateCategories()
        {
            Categories = Categories.OrderBy(x => x.Name).ToList().Move(categories => categories.GetIndexOf(c => c.Name.Equals(AppResources.Undefined_Female_, StringComparison.OrdinalIgnoreCase)));
            CategoryIndex = 0;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, each with its own snackbar:
        /// required fields and list indexes, then installation date, then support phone. A name
        /// already used by another equipment of the customer does not block the save; instead the
        /// user is asked to confirm, and their answer becomes the result.
        /// </summary>
        private async Task<bool> CanBeExecuted()
        {
            if (!AreValidFields())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                return false;
            }

            if (!IsInstallationDateValid() || !IsInstallationDateYearValid() || !IsInstallationDateMonthValid() || !IsInstallationDateDayValid())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.InvalidInstallationDate);
                return false;
            }

            if (!IsSupportPhoneValid())
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.InvalidPhone);
                return false;
            }

            // Loads the customer's equipment on every call and compares names exactly, case
            // included. The current equipment is excluded by Id, so saving without renaming does
            // not prompt. In creation mode EquipmentInfo is null, so every match counts.
            var doesNotEquipmentNameExists = (await _customerEquipmentService.Select(CustomerId).RunOnThread()).Any(equipment => equipment.Name == Name && equipment.Id != EquipmentInfo?.Id);
            if (doesNotEquipmentNameExists)
            {
                return await _userMessageManager.Dialog.DisplayAlert(AppResources.ConfirmEquipment, AppResources.EquipmentNameAlreadyExists, AppResources.Ok, AppResources.Cancel);
            }

            return true;
        }

        /// <summary>
        /// Acts as a toggle. Outside edit mode it only switches to editing; in edit mode it
        /// validates, builds the updated record and saves it.
        /// </summary>
        private async Task EditEquipment()
        {
            if (IsEditing)
            {
                if (!await CanBeExecuted())
                {
                    return;
                }

                IsActionRunning = true;

                try
                {
                    // Keeps the existing Id and IsUsed flag. Name and reference are fully trimmed,
                    // a non-numeric power becomes null, and the observation is stored as returned
                    // by EnsureValidHtml.
                    var info = new CustomerEquipmentInfo
                    (
                        EquipmentInfo.Id,
                        CustomerId,
                        Marks[MarkIndex].Id,
                        Types[TypeIndex].Id,
                        Categories[CategoryIndex].Id,
                        Energies[EnergyIndex].Id,
                        Name.TryTrim(),
                        int.TryParse(Power, out var power) ? power : (int?)null,
                        Reference.TryTrim(),
                        IsInstalledByAccount,
                        SupportPhone,
                        SupportPhoneCountryCode,
                        Observation.EnsureValidHtml(),
                        GetInstallationDateValue(),
                        EquipmentInfo.IsUsed
                    );

                    var result = await _customerEquipmentService.Update(info).RunOnThread();

                    // Edit mode ends only on success, so after a failed save the input stays
                    // editable. On success EquipmentInfo is replaced, so later duplication and
                    // attachments use the saved values.
                    IsEditing = !result;

                    if (result)
                    {
                        EquipmentInfo = info;
                        _customerEquipmentMessagingService.OnEquipmentUpdated(this, info);
                    }
                    else
                    {
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableEditEquipment);
                    }
                }
                finally
                {
                    IsActionRunning = false;
                }
            }
            else
            {
                IsEditing = true;
            }
        }

        /// <summary>
        /// Builds a new record with a fresh Guid and IsUsed false, then saves it. On success it
        /// notifies listeners and returns to the previous page; on failure the card stays open and
        /// shows a snackbar.
        /// </summary>
        private async Task CreateEquipment()
        {
            if (!await CanBeExecuted())
            {
                return;
            }

            IsActionRunning = true;

            try
            {
                var info = new CustomerEquipmentInfo
                (
                    Guid.NewGuid(),
                    CustomerId,
                    Marks[MarkIndex].Id,
                    Types[TypeIndex].Id,
                    Categories[CategoryIndex].Id,
                    Energies[EnergyIndex].Id,
                    Name.TryTrim(),
                    int.TryParse(Power, out var power) ? power : (int?)null,
                    Reference.TryTrim(),
                    IsInstalledByAccount,
                    SupportPhone,
                    SupportPhoneCountryCode,
                    Observation.TryTrim(),
                    GetInstallationDateValue(),
                    false
                );

                var result = await _customerEquipmentService.New(info).RunOnThread();

                if (result)
                {
                    _customerEquipmentMessagingService.OnEquipmentCreated(this, info);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.AbleCreateEquipment);
                    await _navigationManager.ShowPrevious(1);
                }
                else
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateEquipment);
                }
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Refused in read-only configuration or in edit mode, so unsaved edits never go into the
        /// copy. Otherwise, after confirmation, the service duplicates the current EquipmentInfo.
        /// </summary>
        private async Task DuplicateEquipment()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            if (IsEditing)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerEquipment, AppResources.PleaseExitEditEquipmentToDuplicate, AppResources.Ok);
                return;
            }

            var accepted = await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerEquipment, AppResources.ConfirmDuplicateEquipment, AppResources.Yes, AppResources.No);
            if (accepted)
            {
                var result = await _customerEquipmentService.Duplicate(EquipmentInfo).RunOnThread();

                if (result.IsRight)
                {
                    // On success the card reloads with the copy in edit mode and not as a popup,
                    // which disables ClosePopupCommand. Listeners are told of the new equipment
                    // after the reload.
                    await LoadData(result.R.ClientId, result.R, true, false);
                    _customerEquipmentMessagingService.OnEquipmentCreated(this, result.R);
                    return;
                }

                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableDuplicateEquipment);
            }
        }

        /// <summary>
        /// Holds IsActionRunning true while navigating to the attachments, which disables the
        /// guarded commands, and passes the popup flag on.
        /// </summary>
        private async Task ShowAttachments()
        {
            IsActionRunning = true;

            try
            {
                await _navigationManager.ShowEquipmentAttachments(EquipmentInfo.ClientId, EquipmentInfo.Id, ShowAsPopup);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Registers callbacks with the messaging service, then opens the add-mark page. A created
        /// mark is appended and the list re-sorted, which moves the selection to position 0, then
        /// the new mark is selected by Id. A mark picked instead is simply selected. Both paths go
        /// through the MarkIndex setter and so rebuild Types.
        /// </summary>
        public void AddEquipmentMark()
        {
            _customerEquipmentMessagingService.BindEquipmentMarkCreated((sender, arg) =>
            {
                Marks.Add(arg);
                UpdateMarks();

                MarkIndex = Marks.GetIndexOf(m => m.Id == arg.Id);
            });
            _customerEquipmentMessagingService.BindEquipmentMarkSelected((sender, arg) =>
            {
                MarkIndex = Marks.GetIndexOf(m => m.Id == arg.Id);
            });

            _navigationManager.ShowAddEquipmentMark();
        }

        /// <summary>
        /// Needs a selected mark that has an Id, because the new type is created for that mark;
        /// otherwise only a snackbar is shown. A created type joins _baseTypes, Types is
        /// re-filtered for the current mark, and the new type is selected by Id.
        /// </summary>
        public void AddEquipmentType()
        {
            if (MarkIndex >= 0 && MarkIndex < Marks.Count && Marks[MarkIndex].Id.HasValue)
            {
                var markInfo = Marks[MarkIndex];
                _customerEquipmentMessagingService.BindEquipmentTypeCreated((sender, arg) =>
                {
                    _baseTypes.Add(arg);

                    UpdateTypes(MarkIndex);
                    TypeIndex = Types.GetIndexOf(t => t.Id == arg.Id);
                });
                _customerEquipmentMessagingService.BindEquipmentTypeSelected((sender, arg) =>
                {
                    TypeIndex = Types.GetIndexOf(t => t.Id == arg.Id);
                });

                _navigationManager.ShowAddEquipmentType(markInfo.Id.Value, markInfo.Name);
            }
            else
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateEquipmentType);
            }
        }

        /// <summary>
        /// Same pattern as AddEquipmentMark, applied to categories: a created category is appended,
        /// re-sorted and selected by Id; a picked one is just selected.
        /// </summary>
        public void AddEquipmentCategory()
        {
            _customerEquipmentMessagingService.BindEquipmentCategoryCreated((sender, arg) =>
            {
                Categories.Add(arg);
                UpdateCategories();

                CategoryIndex = Categories.GetIndexOf(c => c.Id == arg.Id);
            });
            _customerEquipmentMessagingService.BindEquipmentCategorySelected((sender, arg) =>
            {
                CategoryIndex = Categories.GetIndexOf(m => m.Id == arg.Id);
            });

            _navigationManager.ShowAddEquipmentCategory();
        }

        /// <summary>
        /// Joins the names of mark, type and category with single spaces, skipping any whose index
        /// is -1 or 0, so position 0 never contributes. At most one of the seven blocks matches,
        /// and when all three are unset the generated name is empty. Example: mark 2 named A, type
        /// 0 and category 1 named C give "A C".
        /// </summary>
        private string GenerateName(bool forceRename)
        {
            var name = string.Empty;

            if (MarkIndex.IsNotEquals(new[] { -1, 0 }) && TypeIndex.IsNotEquals(new[] { -1, 0 }) && CategoryIndex.IsNotEquals(new[] { -1, 0 }))
            {
                name = Marks[MarkIndex].Name + " " + Types[TypeIndex].Name + " " + Categories[CategoryIndex].Name;
            }

            if (MarkIndex.IsEquals(new[] { -1, 0 }) && TypeIndex.IsNotEquals(new[] { -1, 0 }) && CategoryIndex.IsNotEquals(new[] { -1, 0 }))
            {
                name = Types[TypeIndex].Name + " " + Categories[CategoryIndex].Name;
            }

            if (MarkIndex.IsNotEquals(new[] { -1, 0 }) && TypeIndex.IsEquals(new[] { -1, 0 }) && CategoryIndex.IsNotEquals(new[] { -1, 0 }))
            {
                name = Marks[MarkIndex].Name + " " + Categories[CategoryIndex].Name;
            }

            if (MarkIndex.IsNotEquals(new[] { -1, 0 }) && TypeIndex.IsNotEquals(new[] { -1, 0 }) && CategoryIndex.IsEquals(new[] { -1, 0 }))
            {
                name = Marks[MarkIndex].Name + " " + Types[TypeIndex].Name;
            }

            if (MarkIndex.IsNotEquals(new[] { -1, 0 }) && TypeIndex.IsEquals(new[] { -1, 0 }) && CategoryIndex.IsEquals(new[] { -1, 0 }))
            {
                name = Marks[MarkIndex].Name ?? "";
            }

            if (MarkIndex.IsEquals(new[] { -1, 0 }) && TypeIndex.IsNotEquals(new[] { -1, 0 }) && CategoryIndex.IsEquals(new[] { -1, 0 }))
            {
                name = Types[TypeIndex].Name ?? "";
            }

            if (MarkIndex.IsEquals(new[] { -1, 0 }) && TypeIndex.IsEquals(new[] { -1, 0 }) && CategoryIndex.IsNotEquals(new[] { -1, 0 }))
            {
                name = Categories[CategoryIndex].Name ?? "";
            }

            // Keeps the user's own name unless it is empty, a rename is forced, or it still equals
            // _oldName. _oldName holds the last generated or loaded name, so a name the user typed
            // differs from it and is kept.
            var result = string.IsNullOrEmpty(Name) || forceRename ? name : Name.Equals(_oldName) ? name : Name;
            if (result == name)
            {
                _oldName = name;
            }

            return result;
        }

        /// <summary>
        /// Each part is parsed on its own, and an empty or non-numeric part becomes null, so a
        /// partial date such as a year alone is kept as partial.
        /// </summary>
        private DecomposedDate GetInstallationDateValue()
        {
            return new DecomposedDate
            (
                int.TryParse(InstallationDateYear, out var year) ? year : (int?)null,
                int.TryParse(InstallationDateMonth, out var month) ? month : (int?)null,
                int.TryParse(InstallationDateDay, out var day) ? day : (int?)null
            );
        }

        /// <summary>
        /// Returns the platform colour chosen in the constructor: the writing colour while editing,
        /// the reading colour otherwise.
        /// </summary>
        private Color GetValidColor() => IsEditing ? _validFieldColorForWriting : _validFieldColorForReading;
    }
}
