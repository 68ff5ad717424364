using Velvivio.Model.Country;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Civility;
using Velvivio.Model.Customer.Type;
using Velvivio.Model.Global;
using Velvivio.Model.Phone;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Call;
using Velvivio.Service.Customer;
using Velvivio.Service.Settings;
using Velvivio.Service.User;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.Details
{
    /// <summary>
    ///     Used to control the customer card MVVM pattern.
    /// </summary>
    public class CustomerCardViewModel : Toolkit.ViewModel.ViewModelBase, ICustomerCardViewModel
    {
        /// <summary>
        ///     [readonly] Used to access the service of settings.
        /// </summary>
        private readonly ISettingsService _settingsService;


        /// <summary>
        ///     [readonly] Used to access the service of customers.
        /// </summary>
        private readonly ICustomerService _customerService;

        /// <summary>
        ///     [readonly] Used to access the service of users.
        /// </summary>
        private readonly IUserService _userService;

        /// <summary>
        ///     [readonly] Used to access the customer messaging service.
        /// </summary>
        private readonly ICustomerMessagingService _customerMessagingService;

        /// <summary>
        ///     [readonly] Used to manage the navigation with MVVM pattern.
        /// </summary>
        private readonly INavigationManager _navigationManager;

        /// <summary>
        ///     [readonly] Used to make calls with MVVM pattern.
        /// </summary>
        private readonly ICallService _callService;

        /// <summary>
        ///     [readonly] Used to display messages to user with MVVM pattern.
        /// </summary>
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Allow to know if the intervention address is visible
        /// </summary>
        private bool _isInterventionAddressVisible;

        /// <summary>
        /// Allow to know if the billing address is visible
        /// </summary>
        private bool _isBillingAddressVisible;

        /// <summary>
        /// Allow to know if the contact address is visible
        /// </summary>
        private bool _isContactVisible;

        /// <summary>
        /// Allow to know if the notes is visible
        /// </summary>
        private bool _isNotesVisible;

        /// <summary>
        /// Allow to know if the intervention address information is missing to show the missing infos icon
        /// </summary>
        private bool _isInterAddressInfoMissing;

        /// <summary>
        /// Allow to know if the billing address information is missing to show the missing infos icon
        /// </summary>
        private bool _isBillAddressInfoMissing;

        /// <summary>
        /// Allow to know if the contact information is missing to show the missing infos icon
        /// </summary>
        private bool _isContactInfoMissing;

        /// <summary>
        /// Allow to know if the view is on editing mode
        /// </summary>
        private bool _isEditing;

        /// <summary>
        /// Allow to know if the view is on edit mode
        /// </summary>
        private bool _isEnabledChange;

        /// <summary>
        /// Allow to know if the create mode icon is visible
        /// </summary>
        private bool _isCreateMode;

        /// <summary>
        /// Allow to know if the create of an intervention is possible for the connected user
        /// </summary>
        private bool _canCreateIntervention;

        /// <summary>
        /// The default country code to use
        /// </summary>
        private string _defaultCountryCode = "fr";

        /// <summary>
        /// Allow to know if an action is running to prevent click on other action buttons.
        /// </summary>
        private bool _isActionRunning = true;

        /// <summary>
        ///     Allow to know if the create customer button should be enabled.
        /// </summary>
        private bool _isEnableCreateButton = true;

        /// <summary>
        /// ctor
        /// </summary>
        public CustomerCardViewModel(
            ICustomerInfoViewModelFactory customerInfoViewModelFactory,
            ICustomerService customerService,
            IUserService userService,
            ICustomerMessagingService customerMessagingService,
            INavigationManager navigationManager,
            ICallService callService,
            ISettingsService settingsService,
            IUserMessageManager userMessageManager)
        {
            // Bind the commands
            ToggleFieldCommand = new Xamarin.Forms.Command<CustomerCardEditFieldEnum>(DoToggleField);
            // Commands are built before any service field is assigned, so the can-execute lambdas
            // and handlers must only read state at execution time, never here. Property setters
            // use ?. on commands because setters can run before every command exists.
            SwitchEditionModeCommand = new AsyncCommand(DoSwitchEditionMode);
            // The create button is gated only by read-only configuration and IsEnableCreateButton,
            // not by IsActionRunning or IsEditing, so it stays usable in create mode where editing
            // is on from the start.
            CreateCustomerCommand =
                new AsyncCommand(
                    async () => await CreateCustomer(),
                    () => !Resource.Configuration.IsReadonly && this.IsEnableCreateButton);
            // Creating an intervention needs all four conditions: not read-only, no action
            // running, not editing, and the connected user holds the CreateIntervention
            // authorization. Each setter of those flags calls ChangeCanExecute so the button
            // refreshes.
            CreateInterventionCommand =
                new AsyncCommand(
                    async () => await CreateIntervention(),
                    () => !Resource.Configuration.IsReadonly && !this.IsActionRunning && !this.IsEditing &&
                          this.CanCreateIntervention);
            // Calling and showing the map use the same rule as CanCall and CanShowMap; keep the
            // two in step if either changes.
            CallCommand = new AsyncCommand(Call, () => !this.IsActionRunning && !this.IsEditing);
            ShowMapCommand = new AsyncCommand(ShowMap, () => !this.IsActionRunning && !this.IsEditing);
            // Country pickers are the reverse of call and map: they are only allowed while
            // editing, so the phone and address countries cannot change on a read-only card.
            ShowHomePhoneCountrySelectionPopupCommand =
                new AsyncCommand(ShowHomePhoneCountrySelectionPopup,
                    () => !Resource.Configuration.IsReadonly && !this.IsActionRunning && this.IsEditing);
            // Selection commands are plain Xamarin.Forms commands with no can-execute, because
            // they are handed to the country popup and fired from there.
            HomePhoneCountrySelectedCommand = new Xamarin.Forms.Command<CountryModel>(HomePhoneCountrySelected);
            ShowMobilePhoneCountrySelectionPopupCommand =
                new AsyncCommand(ShowMobilePhoneCountrySelectionPopup,
                    () => !Resource.Configuration.IsReadonly && !this.IsActionRunning && this.IsEditing);
            MobilePhoneCountrySelectedCommand = new Xamarin.Forms.Command<CountryModel>(MobilePhoneCountrySelected);
            ShowBillingCountrySelectionPopupCommand =
                new AsyncCommand(ShowBillingCountrySelectionPopup,
                    () => !Resource.Configuration.IsReadonly && !this.IsActionRunning && this.IsEditing);
            BillingCountrySelectedCommand = new Xamarin.Forms.Command<CountryModel>(BillingCountrySelected);
            ShowInterventionCountrySelectionPopupCommand =
                new AsyncCommand(ShowInterventionCountrySelectionPopup,
                    () => !Resource.Configuration.IsReadonly && !this.IsActionRunning && this.IsEditing);
            InterventionCountrySelectedCommand =
                new Xamarin.Forms.Command<CountryModel>(InterventionCountrySelected);

            // Create the customer information View model
            this.CustomerViewModel = customerInfoViewModelFactory.CreateViewModel();
            // The card starts in create mode so section toggling is ignored until LoadData finds
            // an existing customer and sets it to false.
            this.IsCreateMode = true;

            // Keep the services for further usage
            this._customerService = customerService;
            this._userService = userService;
            this._customerMessagingService = customerMessagingService;
            this._navigationManager = navigationManager;
            this._callService = callService;
            this._settingsService = settingsService;
            this._userMessageManager = userMessageManager;

            // Stay informed when a customer details have changed
            customerMessagingService.BindCustomerUpdate(this, (_, info) => CustomerViewModel.Initialize(info, _defaultCountryCode));
        }

        /// <inheritdoc />
        public CustomInitialization Initialization(Guid customerId)
            => CustomInitialization.CreatePostInit(
                async () =>
                {
                    // For an existing customer, actions stay blocked until loading ends; for a new
                    // one (Guid.Empty) they are unblocked at once, since the field starts as true.
                    this.IsActionRunning = customerId != Guid.Empty;
                    await LoadData(customerId);
                });

        /// <inheritdoc />
        public async Task LoadData(Guid customerId)
        {
            // A failed settings read is ignored and the default country stays "fr"; only a
            // non-empty configured code replaces it. This must happen before either branch, since
            // both use the code.
            var _ = await this._settingsService.GetGeneral().RunOnThread();
            if (_.IsRight)
            {
                if (_.R.DefaultCountryCode.IsNullOrEmpty().IsFalse())
                    this._defaultCountryCode = _.R.DefaultCountryCode;
            }

            // Guid.Empty means "create a new customer"; any other id is loaded from the customer
            // service.
            if (customerId == Guid.Empty)
            {
                // Create a view with some default values
                var address = new Address(string.Empty, string.Empty, string.Empty, this._defaultCountryCode);
                // The new customer gets a fresh Guid here, so the id exists before the first save.
                // The same Address instance is used for both intervention and billing addresses.
                var customerInfo = new CustomerInfo(Guid.NewGuid(), //id
                    string.Empty, //previousId
                    CustomerTypeEnum.Regular, //customerType
                    string.Empty, //tenantOfId
                    false, //hasTenant
                    CustomerCivilityEnum.NotSpecified, //civility
                    string.Empty, //lastName
                    string.Empty, //companyName
                    string.Empty, //firstName
                    string.Empty, //mailAddress
                    false, //phoneOptinCalling
                    new MobilePhoneNumber(), //mobilePhone
                    this._defaultCountryCode, //mobilePhoneCountryCode
                    new HomePhoneNumber(), //homePhone
                    this._defaultCountryCode, //homePhoneCountryCode
                    address, //interventionAddress
                    address, //billingAddress
                    null, //location
                    false, //useBillingAddress
                    null);
                // Property changes raise binding notifications, so they are marshalled to the UI
                // thread after the awaited service calls.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.CustomerViewModel.Initialize(customerInfo, this._defaultCountryCode);
                    // Going through the UseBillingAddress setter, not just reading it, raises the
                    // watermark and editing notifications; with true it also copies the billing
                    // address into the intervention address.
                    this.UseBillingAddress = this.CustomerViewModel.UseBillingAddress;
                    this.IsCreateMode = true;

                    // By default we want to create a customer, the edition is turned on and show
                    // become an intervention address, billing address, contact and notes
                    this.IsBillingAddressVisible = true;
                    this.IsInterventionAddressVisible = true;
                    this.IsContactVisible = true;
                    this.IsNotesVisible = true;
                    this.IsEditing = true;

                    // Unblock actions only after IsEditing is true, so the commands re-evaluate
                    // with the final edit state.
                    this.IsActionRunning = false;
                    this.IsEnabledChange = true;
                });
            }
            else
            {
                // load the customer
                
                var customerInfo = await this._customerService.Get(customerId).RunOnThread();

                // On a failed load the user is warned and taken back; the card is never filled
                // with partial data.
                if (customerInfo.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerCard,
                        AppResources.UnableDisplayCustomerInfo, AppResources.Ok);

                    // show the previous page
                    await this._navigationManager.ShowPrevious();
                }
                else
                {
                    // we migth need the connected user (no encapsulation)
                    var user = await this._userService.GetConnectedUser().RunOnThread();

                    // The connected user is fetched before switching to the UI thread so no
                    // awaited call runs inside the main-thread callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // load the content
                        this.CustomerViewModel.Initialize(customerInfo.R, this._defaultCountryCode);
                        this.UseBillingAddress = this.CustomerViewModel.UseBillingAddress;
                        // An address is flagged as missing when its postal code or its city is
                        // empty. Contact is flagged only when both the home and mobile phones are
                        // empty.
                        this.IsInterAddressInfoMissing =
                            this.CustomerViewModel.InterventionPostalCode.IsNullOrEmpty() ||
                            this.CustomerViewModel.InterventionCity.IsNullOrEmpty();
                        this.IsBillAddressInfoMissing =
                            this.CustomerViewModel.BillingPostalCode.IsNullOrEmpty() ||
                            this.CustomerViewModel.BillingCity.IsNullOrEmpty();
                        this.IsContactInfoMissing = this.CustomerViewModel.HomePhone.IsNullOrEmpty() &&
                                                    this.CustomerViewModel.MobilePhone.IsNullOrEmpty();
                        this.IsCreateMode = false;
                        this.IsActionRunning = false;
                        // A failed user lookup leaves intervention creation disabled rather than
                        // raising an error.
                        this.CanCreateIntervention = user.IsRight && user.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.CreateInterventionsMobile);
                        // A customer with tenants, or one that is a tenant of another, cannot be
                        // switched to edit mode from this card.
                        this.IsEnabledChange = !this.CustomerViewModel.HasTenants && this.CustomerViewModel.TenantOf is null;
                    });
                }
            }
        }

        /// <inheritdoc />
        public ICommand ToggleFieldCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand SwitchEditionModeCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand CreateCustomerCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand CreateInterventionCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand CallCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand ShowMapCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand ShowHomePhoneCountrySelectionPopupCommand { get; }

        /// <inheritdoc />
        public ICommand HomePhoneCountrySelectedCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand ShowMobilePhoneCountrySelectionPopupCommand { get; }

        /// <inheritdoc />
        public ICommand MobilePhoneCountrySelectedCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand ShowBillingCountrySelectionPopupCommand { get; }

        /// <inheritdoc />
        public ICommand BillingCountrySelectedCommand { get; }

        /// <inheritdoc />
        public IAsyncCommand ShowInterventionCountrySelectionPopupCommand { get; }

        /// <inheritdoc />
        public ICommand InterventionCountrySelectedCommand { get; }

        /// <summary>
        /// Allow to know if user can make a call to the phone numbers
        /// </summary>
        public bool CanCall => !this.IsActionRunning && !this.IsEditing;

        /// <summary>
        /// Allow to know if map button can be clicked
        /// </summary>
        public bool CanShowMap => !this.IsActionRunning && !this.IsEditing;

        /// <summary>
        /// Allow to know if the intervention can be created with the create button
        /// </summary>
        public bool CanCreateIntervention
        {
            get => this._canCreateIntervention;
            private set
            {
                this._canCreateIntervention = value;
                this.RaisePropertyChanged(nameof(this.CanCreateIntervention));
                // The create-intervention command depends on this flag, so its can-execute state
                // is refreshed on every change.
                this.CreateInterventionCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Use billing address also for intervention address
        /// </summary>
        public bool UseBillingAddress
        {
            get => this.CustomerViewModel.UseBillingAddress;
            set
            {
                // The flag lives on the inner customer view model; this property only wraps it and
                // adds the copy and notifications.
                this.CustomerViewModel.UseBillingAddress = value;
                // Turning the flag off leaves the copied values in the intervention address; only
                // turning it on overwrites them.
                if (value)
                {
                    this.CustomerViewModel.SetBillingAddressForInterventionAddress();
                }

                this.RaisePropertyChanged(nameof(this.UseBillingAddress));
                // update the watermark properties
                this.RaisePropertyChanged(nameof(this.IsInterventionAddressIsEditing));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionAddressStreetWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionPostalCodeWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionCityWatermark));
            }
        }

        /// <summary>
        /// Allow to know the icon to display on edit button
        /// </summary>
        public string IconEdit => this.IsEditing ? "fa_save.png" : "fa_pencil.png";

        /// <summary>
        /// Allow to know if the view is on editing mode
        /// </summary>
        public bool IsEditing
        {
            get => this._isEditing;
            private set
            {
                // Every computed property that reads IsEditing must be raised here, or its
                // bindings will show stale values.
                this._isEditing = value;
                this.RaisePropertyChanged(nameof(this.IsEditing));
                this.RaisePropertyChanged(nameof(this.IsEnabledChange));
                this.RaisePropertyChanged(nameof(this.CanCall));
                this.RaisePropertyChanged(nameof(this.CanShowMap));
                this.RaisePropertyChanged(nameof(this.IsInterventionAddressIsEditing));
                this.RaisePropertyChanged(nameof(this.IconEdit));

                // update the watermark properties
                this.RaisePropertyChanged(nameof(this.CustomerCompanyNameWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerFirstNameWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerLastNameWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionAddressStreetWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionPostalCodeWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerInterventionCityWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerBillingAddressStreetWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerBillingPostalCodeWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerBillingCityWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerHomePhoneWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerMobilePhoneWatermark));
                this.RaisePropertyChanged(nameof(this.CustomerMailWatermark));

                // The inner view model keeps its own IsEditing, which is kept in step from this
                // setter only.
                this.CustomerViewModel.IsEditing = value;
                // All commands whose can-execute reads IsEditing are refreshed, since commands do
                // not watch property changes themselves.
                this.CreateInterventionCommand?.ChangeCanExecute();
                this.CallCommand?.ChangeCanExecute();
                this.ShowMapCommand?.ChangeCanExecute();
                this.ShowBillingCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowInterventionCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowHomePhoneCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowMobilePhoneCountrySelectionPopupCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Allow to know if the view is on edit mode
        /// </summary>
        public bool IsEnabledChange
        {
            get => this._isEnabledChange;
            private set
            {
                this._isEnabledChange = value;
                this.RaisePropertyChanged(nameof(this.IsEnabledChange));
            }
        }

        /// <summary>
        /// Allow to know if an action is running to prevent click on other action buttons.
        /// </summary>
        public bool IsActionRunning
        {
            get => this._isActionRunning;
            private set
            {
                // Same rule as IsEditing: every command and computed property that reads this flag
                // is refreshed, except CreateCustomerCommand, which does not depend on it.
                this._isActionRunning = value;
                this.RaisePropertyChanged(nameof(this.IsActionRunning));
                this.RaisePropertyChanged(nameof(this.CanCall));
                this.RaisePropertyChanged(nameof(this.CanShowMap));
                this.CreateInterventionCommand?.ChangeCanExecute();
                this.CallCommand?.ChangeCanExecute();
                this.ShowMapCommand?.ChangeCanExecute();
                this.ShowBillingCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowInterventionCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowHomePhoneCountrySelectionPopupCommand?.ChangeCanExecute();
                this.ShowMobilePhoneCountrySelectionPopupCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Allow to know if the create mode icon is visible
        /// </summary>
        public bool IsCreateMode
        {
            get => this._isCreateMode;
            private set
            {
                this._isCreateMode = value;
                this.RaisePropertyChanged(nameof(this.IsCreateMode));
            }
        }

        /// <summary>
        /// Allow to know if the intervention address is visible
        /// </summary>
        public bool IsInterventionAddressVisible
        {
            get => this._isInterventionAddressVisible;
            private set
            {
                this._isInterventionAddressVisible = value;
                this.RaisePropertyChanged(nameof(this.IsInterventionAddressVisible));
            }
        }

        /// <summary>
        /// Allow to know if the billing address is visible
        /// </summary>
        public bool IsBillingAddressVisible
        {
            get => this._isBillingAddressVisible;
            private set
            {
                this._isBillingAddressVisible = value;
                this.RaisePropertyChanged(nameof(this.IsBillingAddressVisible));
            }
        }

        /// <summary>
        /// Allow to know if the contact address is visible
        /// </summary>
        public bool IsContactVisible
        {
            get => this._isContactVisible;
            private set
            {
                this._isContactVisible = value;
                this.RaisePropertyChanged(nameof(this.IsContactVisible));
            }
        }

        /// <summary>
        /// Allow to know if the notes is visible
        /// </summary>
        public bool IsNotesVisible
        {
            get => this._isNotesVisible;
            private set
            {
                this._isNotesVisible = value;
                this.RaisePropertyChanged(nameof(this.IsNotesVisible));
            }
        }

        /// <summary>
        /// Allow to know if the intervention address information is missing to show the missing infos icon
        /// </summary>
        public bool IsInterAddressInfoMissing
        {
            get => this._isInterAddressInfoMissing;
            private set
            {
                this._isInterAddressInfoMissing = value;
                this.RaisePropertyChanged(nameof(this.IsInterAddressInfoMissing));
            }
        }

        /// <summary>
        /// Allow to know if the billing address information is missing to show the missing infos icon
        /// </summary>
        public bool IsBillAddressInfoMissing
        {
            get => this._isBillAddressInfoMissing;
            private set
            {
                this._isBillAddressInfoMissing = value;
                this.RaisePropertyChanged(nameof(this.IsBillAddressInfoMissing));
            }
        }

        /// <summary>
        /// Allow to know if the contact information is missing to show the missing infos icon
        /// </summary>
        public bool IsContactInfoMissing
        {
            get => this._isContactInfoMissing;
            private set
            {
                this._isContactInfoMissing = value;
                this.RaisePropertyChanged(nameof(this.IsContactInfoMissing));
            }
        }

        /// <summary>
        ///     Allow to know if the create customer button should be enabled.
        /// </summary>
        public bool IsEnableCreateButton
        {
            get => this._isEnableCreateButton;
            private set
            {
                this._isEnableCreateButton = value;
                this.RaisePropertyChanged(nameof(this.IsEnableCreateButton));
                // Refreshing the command greys out the create button while a save is in progress.
                this.CreateCustomerCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// The view model of the customer information
        /// </summary>
        public ICustomerInfoViewModel CustomerViewModel { get; }

        /// <summary>
        /// The watermark for the home phone
        /// </summary>
        public string CustomerHomePhoneWatermark => this.IsEditing ? AppResources.CustomerHomePhone : string.Empty;

        /// <summary>
        /// The watermark for the mobile phone
        /// </summary>
        public string CustomerMobilePhoneWatermark => this.IsEditing ? AppResources.CustomerMobilePhone : string.Empty;

        /// <summary>
        /// The watermark for the mail
        /// </summary>
        public string CustomerMailWatermark => this.IsEditing ? AppResources.CustomerMail : string.Empty;

        /// <summary>
        /// The watermark for the billing city
        /// </summary>
        public string CustomerBillingCityWatermark => this.IsEditing ? AppResources.CustomerCity : string.Empty;

        /// <summary>
        /// The watermark for the billing postal code
        /// </summary>
        public string CustomerBillingPostalCodeWatermark =>
            this.IsEditing ? AppResources.CustomerPostalCode : string.Empty;

        /// <summary>
        /// The watermark for the billing address street
        /// </summary>
        public string CustomerBillingAddressStreetWatermark =>
            this.IsEditing ? AppResources.CustomerAddressStreetLine1 : string.Empty;

        /// <summary>
        /// The watermark for the intervention address street
        /// </summary>
        public string CustomerInterventionAddressStreetWatermark =>
            this.IsEditing && !this.UseBillingAddress ? AppResources.CustomerAddressStreetLine1 : string.Empty;

        /// <summary>
        /// The watermark for the intervention postal code
        /// </summary>
        public string CustomerInterventionPostalCodeWatermark =>
            this.IsEditing && !this.UseBillingAddress ? AppResources.CustomerPostalCode : string.Empty;

        /// <summary>
        /// The watermark for the intervention city
        /// </summary>
        public string CustomerInterventionCityWatermark =>
            this.IsEditing && !this.UseBillingAddress ? AppResources.CustomerCity : string.Empty;

        /// <summary>
        /// The watermark for the company name
        /// </summary>
        public string CustomerCompanyNameWatermark => this.IsEditing ? AppResources.CustomerCompanyName : string.Empty;
            

        /// <summary>
        /// The watermark for the first name
        /// </summary>
        public string CustomerFirstNameWatermark => this.IsEditing ? AppResources.CustomerFirstName : string.Empty;

        /// <summary>
        /// The watermark for the last name
        /// </summary>
        public string CustomerLastNameWatermark => this.IsEditing ? AppResources.CustomerLastName : string.Empty;

        /// <summary>
        /// Allow to know if the intervention address is on edit mode
        /// </summary>
        public bool IsInterventionAddressIsEditing => this.IsEditing && !this.UseBillingAddress;

        /// <summary>
        /// Change the content depending on the button clicked
        /// </summary>
        /// <param name="fieldToToggle"></param>
        private void DoToggleField(CustomerCardEditFieldEnum fieldToToggle)
        {
            // Sections cannot be collapsed in create mode, so every field stays reachable while a
            // new customer is filled in.
            if (this.IsCreateMode)
            {
                return;
            }

            switch (fieldToToggle)
            {
                // Sections behave as an accordion: the chosen one toggles and every other one
                // closes, so at most one is open at a time.
                case CustomerCardEditFieldEnum.InterventionAddress:
                    this.IsInterventionAddressVisible = !this.IsInterventionAddressVisible;
                    this.IsBillingAddressVisible = false;
                    this.IsContactVisible = false;
                    this.IsNotesVisible = false;
                    break;

                case CustomerCardEditFieldEnum.BillingAddress:
                    this.IsBillingAddressVisible = !this.IsBillingAddressVisible;
                    this.IsInterventionAddressVisible = false;
                    this.IsContactVisible = false;
                    this.IsNotesVisible = false;
                    break;

                case CustomerCardEditFieldEnum.Contact:
                    this.IsContactVisible = !this.IsContactVisible;
                    this.IsInterventionAddressVisible = false;
                    this.IsBillingAddressVisible = false;
                    this.IsNotesVisible = false;
                    break;

                case CustomerCardEditFieldEnum.Notes:
                    this.IsNotesVisible = !this.IsNotesVisible;
                    this.IsInterventionAddressVisible = false;
                    this.IsBillingAddressVisible = false;
                    this.IsContactVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Creates the customer after trimming, validating and a duplicate check; on success,
        /// notifies listeners and goes back.
        /// </summary>
        private async Task CreateCustomer()
        {
            try
            {
                // trim all strings
                // we need to lock the save button to prevent double click
                if (!this.IsEnableCreateButton)
                {
                    return;
                }

                // The button is disabled before any await so a second tap cannot start a second
                // save; the finally block always enables it again, even on an early return or an
                // exception.
                this.IsEnableCreateButton = false;

                // Trimming comes before CanSave, so a value made only of spaces may count as
                // empty.
                this.TrimFields();

                if (!this.CustomerViewModel.CanSave)
                {
                    this._userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                    return;
                }

                var customerInfo = this.CustomerViewModel.ToCustomerInfo();
                // A likely duplicate does not block creation: answering Yes to the prompt sets
                // isExist to false and the save goes on; No cancels it.
                var isExist = await this._customerService.IsExist(customerInfo).RunOnThread();
                if (isExist)
                {
                    isExist = !await this._userMessageManager.Dialog.DisplayAlert
                    (
                        AppResources.CustomerAlreadyExist,
                        AppResources.ConfirmCustomerDuplicated,
                        AppResources.Yes
                        ,
                        AppResources.No
                    );
                }

                if (isExist)
                {
                    return;
                }

                // The spinner is shown only once the save really begins; Dismiss in finally also
                // runs on early returns, when no spinner was shown.
                this._userMessageManager.Notifier.ShowSpinner(string.Empty);
                if (await this._customerService.New(customerInfo).RunOnThread())
                {
                    // Other screens are told about the new customer only after the service
                    // confirms the save.
                    this._customerMessagingService.OnCustomerCreate(this, customerInfo);
                    this._userMessageManager.Notifier.ShowSnackbar(AppResources.AbleCreateCustomer);
                    await this._navigationManager.ShowPrevious();
                }
                else
                {
                    this._userMessageManager.Notifier.ShowSnackbar(AppResources.UnableCreateCustomer);
                }
            }
            finally
            {
                // Always runs, so the spinner never stays open after a failure or an exception.
                this._userMessageManager.Notifier.Dismiss();
                this.IsEnableCreateButton = true;
            }
        }

        private async Task CreateIntervention()
        {
            // The snapshot from ToCustomerInfo is passed, so unsaved edits would be sent too; the
            // command is only allowed while not editing. The callback brings the user back to the
            // customer view.
            await this._navigationManager.ShowCreateIntervention(
                this.CustomerViewModel.ToCustomerInfo(),
                null,
                () => this._navigationManager.ShowPrevious<ICustomerView>());
        }

        /// <summary>
        /// Switch the page from view mode to edit mode or the other way around
        /// </summary>
        private async Task DoSwitchEditionMode()
        {
            // One button saves and leaves edit mode; the same button enters edit mode when not
            // editing.
            if (this.IsEditing)
            {
                // When the form is incomplete, edit mode stays on so the user can finish it.
                if (!this.CustomerViewModel.CanSave)
                {
                    this._userMessageManager.Notifier.ShowSnackbar(AppResources.CompleteAllForm);
                }
                else
                {
                    // Unlike creation there is no try/finally here; the spinner is closed by hand
                    // on each path, and an exception from the services would leave it open.
                    this._userMessageManager.Notifier.ShowSpinner(string.Empty);

                    // The user want to save his modifs
                    var customerInfo = this.CustomerViewModel.ToCustomerInfo();
                    var isExist = await this._customerService.IsExist(customerInfo).RunOnThread();
                    if (isExist)
                    {
                        // Same duplicate rule as creation: Yes saves anyway, No cancels and keeps
                        // edit mode on.
                        isExist = !await this._userMessageManager.Dialog.DisplayAlert
                        (
                            AppResources.CustomerAlreadyExist,
                            AppResources.ConfirmCustomerDuplicated,
                            AppResources.Yes
                            ,
                            AppResources.No
                        );
                    }

                    if (isExist)
                    {
                        this._userMessageManager.Notifier.Dismiss();
                        return;
                    }

                    if (await this._customerService.Update(customerInfo).RunOnThread())
                    {
                        // Edit mode is left only after a successful update; after a failure the
                        // user stays in edit mode with the changes intact.
                        this.IsEditing = false;
                        // Re-applied through the setter so the intervention watermarks and editing
                        // flags match the saved value.
                        this.UseBillingAddress = customerInfo.UseBillingAddress;
                        // Missing-info icons are cleared after a successful save without checking
                        // the fields again.
                        this.IsInterAddressInfoMissing = false;
                        this.IsBillAddressInfoMissing = false;
                        this.IsContactInfoMissing = false;

                        // stay informed the customer details has changed
                        this._customerMessagingService.OnCustomerUpdate(this, customerInfo);
                        this._userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);
                    }
                    else
                    {
                        this._userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                    }

                    // close the spinner
                    this._userMessageManager.Notifier.Dismiss();
                }
            }
            else
            {
                this.IsEditing = true;
            }
        }

        /// <summary>
        /// Show the customer map on the separate page map
        /// </summary>
        private async Task ShowMap()
        {
            // The map gets a snapshot of the current values; the command is only allowed while not
            // editing.
            await this._navigationManager.ShowCustomerMap(this.CustomerViewModel.ToCustomerInfo());
        }

        private async Task ShowHomePhoneCountrySelectionPopup()
        {
            // The popup opens on the current country, or on a default when the code is not
            // recognised; the choice comes back through the matching selection command.
            var country = CountryHelper.GetByRegionOrDefault(this.CustomerViewModel.HomePhoneCountryCode);
            await this._navigationManager.ShowCountrySelectorPopup(country, this.HomePhoneCountrySelectedCommand);
        }

        private void HomePhoneCountrySelected(CountryModel country)
        {
            // Only the region code is kept on the customer; the country model itself is not
            // stored.
            this.CustomerViewModel.HomePhoneCountryCode = country.Region;
        }

        private async Task ShowMobilePhoneCountrySelectionPopup()
        {
            var country = CountryHelper.GetByRegionOrDefault(this.CustomerViewModel.MobilePhoneCountryCode);
            await this._navigationManager.ShowCountrySelectorPopup(country, this.MobilePhoneCountrySelectedCommand);
        }

        private void MobilePhoneCountrySelected(CountryModel country)
        {
            this.CustomerViewModel.MobilePhoneCountryCode = country.Region;
        }

        private async Task ShowBillingCountrySelectionPopup()
        {
            var country = CountryHelper.GetByRegionOrDefault(this.CustomerViewModel.BillingCountryCode);
            await this._navigationManager.ShowCountrySelectorPopup(country, this.BillingCountrySelectedCommand);
        }

        private void BillingCountrySelected(CountryModel country)
        {
            this.CustomerViewModel.BillingCountryCode = country.Region;
        }

        private async Task ShowInterventionCountrySelectionPopup()
        {
            var country = CountryHelper.GetByRegionOrDefault(this.CustomerViewModel.InterventionCountryCode);
            await this._navigationManager.ShowCountrySelectorPopup(country, this.InterventionCountrySelectedCommand);
        }

        private void InterventionCountrySelected(CountryModel country)
        {
            this.CustomerViewModel.InterventionCountryCode = country.Region;
        }

        private void TrimFields()
        {
            // Only these six fields are trimmed; first name, mail and street lines are saved as
            // typed. TryTrim is used, so fields may be null.
            this.CustomerViewModel.LastName = this.CustomerViewModel.LastName.TryTrim();
            this.CustomerViewModel.CompanyName = this.CustomerViewModel.CompanyName.TryTrim();
            this.CustomerViewModel.InterventionCity = this.CustomerViewModel.InterventionCity.TryTrim();
            this.CustomerViewModel.BillingCity = this.CustomerViewModel.BillingCity.TryTrim();
            this.CustomerViewModel.HomePhone = this.CustomerViewModel.HomePhone.TryTrim();
            this.CustomerViewModel.MobilePhone = this.CustomerViewModel.MobilePhone.TryTrim();
        }

        /// <summary>
        /// Allow to run a call to a given phone number
        /// </summary>
        private async Task Call()
        {
            // All of the customer's phone numbers are passed; choosing between them is left to the
            // call service.
            await this._callService.Dial(this.CustomerViewModel.PhoneNumbers);
        }
    }
}
