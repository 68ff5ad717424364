namespace Velvivio.ViewModel.Intervention.Detail
{
    using Velvivio.Model.CustomField.Assignment;
    using Velvivio.Model.CustomField.FieldType;
    using Velvivio.Model.Intervention;
    using Velvivio.Model.Intervention.CustomField;
    using Velvivio.Model.User;
    using Velvivio.Resource;
    using Velvivio.Service.Intervention.CustomField;
    using Velvivio.Service.Messaging.Intervention;
    using Velvivio.Service.Settings;
    using Velvivio.Toolkit.Extensions;
    using Velvivio.Toolkit.ViewModel;
    using Velvivio.ViewModel.Intervention.Factory;
    using Velvivio.ViewModel.Messaging.ActionInProgress;
    using Velvivio.ViewModel.Messaging.Intervention.CustomField;
    using Velvivio.ViewModel.Navigation;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// Represents the view model of the intervention custom fields view.
    /// </summary>
    public class InterventionDetailCustomFieldsViewModel : ViewModelBase, IInterventionDetailCustomFieldsViewModel
    {
        #region Fields

        private readonly ISettingsService _settingsService;

        private bool _isActionRunning;

        private bool _canEditCustomFields;

        private bool _hasCustomFields;

        private string _countCustomFields;

        private IIntervention _intervention;

        private readonly IInterventionCustomFieldService _customFieldService;

        private readonly IInterventionCustomFieldViewModelFactory _customFieldViewModelFactory;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InterventionDetailCustomFieldsViewModel"/> class.
        /// </summary>
        /// <param name="customFieldService">The service of intervention custom fields.</param>
        /// <param name="customFieldMessagingService">The messaging service of intervention custom fields.</param>
        /// <param name="interventionMessagingService">The messaging service of intervention.</param>
        /// <param name="actionInProgressMessagingService">The messaging service of action in progress.</param>
        /// <param name="navigationManager">The service to manage the navigation.</param>
        /// <param name="settingsService">The service of settings.</param>
        /// <param name="customFieldViewModelFactory">The factory of view models of custom field.</param>
        public InterventionDetailCustomFieldsViewModel(
            IInterventionCustomFieldService customFieldService,
            IInterventionCustomFieldMessagingService customFieldMessagingService,
            IInterventionMessagingService interventionMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            INavigationManager navigationManager,
            ISettingsService settingsService,
            IInterventionCustomFieldViewModelFactory customFieldViewModelFactory)
        {
            this._customFieldService = customFieldService;
            this._settingsService = settingsService;
            this._customFieldViewModelFactory = customFieldViewModelFactory;

            this.CustomFields = new ObservableCollection<IInterventionCustomFieldViewModel>();
            this._hasCustomFields = false;
            this._isActionRunning = false;
            this._countCustomFields = string.Empty;
            this.ClosePopupCommand = new Command(navigationManager.ClosePopup);

            actionInProgressMessagingService.BindAction(
               Subscriber,
               (_, arg) =>
               {
                   this.IsActionRunning = arg;
               });

            customFieldMessagingService.BindCustomFieldUpdated(
               Subscriber,
               (_, arg) =>
               {
                   try
                   {
                       // The update is matched by internal name, so the first field with that name
                       // is the one replaced or removed.
                       IInterventionCustomFieldViewModel viewModelUpdated = this.CustomFields.FirstOrDefault(p => p.CustomField.InternalName == arg.InternalName);
                       if (viewModelUpdated == null)
                       {
                           // An update for a field not shown here is ignored, but the finally
                           // block still clears the running flag.
                           return;
                       }

                       // A field without settings was built as not updatable, so an update removes
                       // it instead of rebuilding it.
                       if (viewModelUpdated.CanUpdateValue)
                       {
                           int index = this.CustomFields.IndexOf(viewModelUpdated);
                           if (index != -1)
                           {
                               // Reads the intervention id, so an update arriving before
                               // Initialize would throw here; the finally block still resets the
                               // running state.
                               InterventionCustomField viewModelToCreate = new InterventionCustomField(this._intervention.Id, arg);
                               // A new view model replaces the old one, keeping its field type and
                               // maximum length because the update carries only the value.
                               IInterventionCustomFieldViewModel viewModel = this._customFieldViewModelFactory.CreateViewModel(viewModelToCreate, viewModelUpdated.FieldType, viewModelUpdated.MaximumLength, true);

                               // Assigning by index keeps the field at its sorted position instead
                               // of appending it at the end.
                               this.CustomFields[index] = viewModel;
                           }
                       }
                       else
                       {
                           this.CustomFields.Remove(viewModelUpdated);
                       }

                       // The section and badge are recomputed after every replace or remove, so
                       // the header hides once the last field is removed.
                       this.HasCustomFields = this.CustomFields.Any();
                       this.SetBadge(this.CustomFields.Count(f => !string.IsNullOrEmpty(f.Value)));
                       if (this._intervention != null)
                       {
                           // The whole intervention view is told to refresh, but only once
                           // Initialize has given it an intervention.
                           interventionMessagingService.OnUpdateIntervention(this, this._intervention);
                       }
                   }
                   finally
                   {
                       // Ends the action in progress for all listeners even when the update
                       // throws, so no spinner stays on screen.
                       actionInProgressMessagingService.OnAction(this, false);
                       this.IsActionRunning = false;
                   }
               });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command to close the popup.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Gets the value that indicates whether an action is running.
        /// </summary>
        public bool IsActionRunning
        {
            get
            {
                return this._isActionRunning;
            }

            protected set
            {
                this._isActionRunning = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the value that indicates whether the user can edit the custom fields.
        /// </summary>
        public bool CanEditCustomFields
        {
            get
            {
                return this._canEditCustomFields;
            }

            private set
            {
                this._canEditCustomFields = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the value that indicates whether the view has custom fields.
        /// </summary>
        public bool HasCustomFields
        {
            get
            {
                return this._hasCustomFields;
            }

            private set
            {
                this._hasCustomFields = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the number of custom fields.
        /// </summary>
        public string CountCustomFields
        {
            get
            {
                return this._countCustomFields;
            }

            set
            {
                this._countCustomFields = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the information about custom fields of the intervention.
        /// </summary>
        public ObservableCollection<IInterventionCustomFieldViewModel> CustomFields { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the custom fields parameters related to the user and the intervention.
        /// </summary>
        /// <param name="connectedUser">The connected user.</param>
        /// <param name="intervention">The intervention.</param>
        public void Initialize(IUser connectedUser, IIntervention intervention)
        {
            this._intervention = intervention;
            // The user may edit if they own the intervention or hold the permission for all
            // interventions; with no owner, only the permission counts.
            this.CanEditCustomFields = this._intervention.Owner?.Id == connectedUser.Id
                || connectedUser.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditCustomFieldsInterventionsMobile);
        }

        /// <summary>
        /// Loads the custom fields.
        /// </summary>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task LoadCustomFields()
        {
            // We load custom fields only when they are displayed
            this.HasCustomFields = true;
            // Set before the first await so the view shows progress while the settings and fields
            // load.
            this.IsActionRunning = true;
            try
            {
                // Cleared first so a second load does not duplicate the fields.
                this.CustomFields.Clear();

                var customFieldsSettings = await this._settingsService.GetCustomFields().RunOnThread();

                // Sets the information of the intervention's custom fields
                var customFields = (await this._customFieldService.GetByInterventionId(this._intervention.Id).RunOnThread())
                    .Where(f => f.IsDisplayedOnMobile);
                foreach (var interventionCustomField in customFields)
                {
                    // A field the settings no longer know is still shown, but built with the
                    // default type, no maximum length and no update rights.
                    var customFieldSettings = customFieldsSettings.FirstOrDefault(f => f.InternalName == interventionCustomField.InternalName);
                    if (customFieldSettings != null)
                    {
                        var viewModel = this._customFieldViewModelFactory.CreateViewModel(interventionCustomField, customFieldSettings.FieldType, customFieldSettings.MaximumLength, true);
                        this.CustomFields.Add(viewModel);
                    }
                    else
                    {
                        var viewModel = this._customFieldViewModelFactory.CreateViewModel(interventionCustomField, default(CustomFieldTypeEnum), null, false);
                        this.CustomFields.Add(viewModel);
                    }
                }

                // Adds custom fields with intervention's assignment that have not being recorded yet
                foreach (var customFieldSettings in customFieldsSettings.Where(f => f.Assignment == CustomFieldAssignmentEnum.Intervention && f.IsDisplayedOnMobile))
                {
                    // Empty fields from the settings are added only for users who may edit, so a
                    // read-only user sees only recorded values.
                    if (!this.CustomFields.Any(f => f.CustomField.InternalName == customFieldSettings.InternalName)
                        && this.CanEditCustomFields)
                    {
                        // The new field starts with an empty value, so it adds nothing to the
                        // badge count.
                        var interventionCustomField = new InterventionCustomField(this._intervention.Id, customFieldSettings.InternalName, customFieldSettings.Name, customFieldSettings.IsDisplayedOnMobile, string.Empty);
                        var viewModel = this._customFieldViewModelFactory.CreateViewModel(interventionCustomField, customFieldSettings.FieldType, customFieldSettings.MaximumLength, true);

                        this.CustomFields.Add(viewModel);
                    }
                }

                this.HasCustomFields = this.CustomFields.Any();
                // Only fields with a value are counted; for example three fields of which two are
                // filled give the badge "2".
                this.SetBadge(this.CustomFields.Count(f => !string.IsNullOrEmpty(f.Value)));

                // Sorting list
                this.SortCustomFields();
            }
            finally
            {
                this.IsActionRunning = false;
            }
        }

        /// <summary>
        /// Sets the badge display corresponding to the count of custom fields.
        /// </summary>
        /// <param name="count">The number of custom fields</param>
        public void SetBadge(int count)
        {
            // A count of zero shows no badge at all rather than "0".
            this.CountCustomFields = count > 0 ? count.ToString() : string.Empty;
        }

        private void SortCustomFields()
        {
            var customFields = this.CustomFields.OrderBy(c => c.Name).ToList();
            this.CustomFields.ResetContent(customFields);
        }

        #endregion

        /// <summary>
        /// One shared subscriber object for all instances, so every instance binds under the same
        /// key.
        /// </summary>
        private static readonly object Subscriber = new object();
    }
}
