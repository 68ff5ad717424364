using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Intervention;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    /// <summary>
    /// Represents the view model of the intervention internal notes view.
    /// </summary>
    public class InterventionDetailInternalNotesViewModel : ViewModelBase, IInterventionDetailInternalNotesViewModel
    {
        #region Fields

        private readonly IInterventionService _interventionService;

        private readonly IInterventionMessagingService _interventionMessagingService;

        private readonly IUserMessageManager _userMessageManager;

        private string _internalNotes = string.Empty;

        private string _badgeText = string.Empty;

        private bool _isEditing;

        private bool _canEditInternalNotes;

        private IIntervention _intervention;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InterventionDetailInternalNotesViewModel"/> class.
        /// </summary>
        /// <param name="interventionService">The service of intervention.</param>
        /// <param name="interventionMessagingService">The service of message for intervention.</param>
        /// <param name="userMessageManager">The manager of user's messages.</param>
        /// <param name="navigationManager">The service to manage the navigation.</param>
        public InterventionDetailInternalNotesViewModel(
            IInterventionService interventionService,
            IInterventionMessagingService interventionMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            this._interventionService = interventionService;
            this._interventionMessagingService = interventionMessagingService;
            this._userMessageManager = userMessageManager;

            this.SwitchEditionModeCommand = new AsyncCommand(
                this.DoSwitchEditionMode,
                () => !Configuration.IsReadonly && this.CanEditInternalNotes);

            this.ClosePopupCommand = new Command(
                navigationManager.ClosePopup);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command to switch the edition mode to save data.
        /// </summary>
        public IAsyncCommand SwitchEditionModeCommand { get; }

        /// <summary>
        /// Gets the command to close the popup.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Gets or sets the internal notes of the intervention.
        /// </summary>
        public string InternalNotes
        {
            get
            {
                return this._internalNotes;
            }

            set
            {
                this._internalNotes = value;
                this.RaisePropertyChanged();
                // The background color depends on the notes, so it must refresh on every change.
                this.RaisePropertyChanged(nameof(InternalNotesBackgroundColor));
            }
        }

        /// <summary>
        /// Gets or sets the badge text.
        /// </summary>
        public string BadgeText
        {
            get
            {
                return this._badgeText;
            }

            set
            {
                this._badgeText = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the user can edit the internal notes.
        /// </summary>
        public bool CanEditInternalNotes
        {
            get
            {
                return this._canEditInternalNotes;
            }

            private set
            {
                this._canEditInternalNotes = value;
                this.RaisePropertyChanged();
                // Re-evaluates whether the edit button is enabled when the rights change.
                this.SwitchEditionModeCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets the icon to display.
        /// </summary>
        public string IconEdit => this.IsEditing ? "fa_save.png" : "fa_pencil.png";

        /// <summary>
        /// Gets a value that indicates whether data can be edited.
        /// </summary>
        public bool IsEditing
        {
            get
            {
                return this._isEditing;
            }

            private set
            {
                this._isEditing = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged(nameof(this.IconEdit));
            }
        }

        /// <summary>
        /// Gets the background color depending on notes length.
        /// </summary>
        public Color InternalNotesBackgroundColor => this.InternalNotes.EnsureValidHtml().Length <= 4096 ? Color.White : Configuration.FieldColorError;

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the parameters related to the connected user and the intervention.
        /// </summary>
        /// <param name="connectedUser">The connected user.</param>
        /// <param name="intervention">The intervention.</param>
        public void Initialize(IUser connectedUser, IIntervention intervention)
        {
            this._intervention = intervention;
            this.InternalNotes = this._intervention.InternalNotes.EnsureValidHtml();
            // Editing needs ownership or the permission for all interventions' notes; an
            // intervention with no owner needs the permission.
            this.CanEditInternalNotes = intervention.Owner?.Id == connectedUser.Id || connectedUser.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditInternalNotesInterventionsMobile);
        }

        /// <summary>
        /// Marks the visitReport to user for information contained in notes.
        /// </summary>
        /// <param name="hasData">indicate if whether the visitReport has data.</param>
        public void SetBadge(bool hasData)
        {
            if (hasData)
            {
                this.BadgeText = " ! ";
            }
            else
            {
                this.BadgeText = string.Empty;
            }
        }

        private async Task DoSwitchEditionMode()
        {
            if (this.IsEditing)
            {
                // Cleaned before the length check so the limit applies to the text that would be
                // saved.
                this.InternalNotes = this.InternalNotes.EnsureValidHtml();
                // Stays in edit mode with the text kept, so the user can shorten it.
                if (this.InternalNotes.Length > 4096)
                {
                    await this._userMessageManager.Dialog.DisplayAlert(AppResources.InterventionDetails, AppResources.InternalNotesExceedMaximumLenght, AppResources.Ok);
                    return;
                }

                // The local intervention is changed only after the service reports a successful
                // save.
                var isUpdated = await this._interventionService.UpdateInternalNotes(this._intervention, this.InternalNotes).RunOnThread();
                if (isUpdated)
                {
                    this._intervention.UpdateInternalNotes(this.InternalNotes);
                    this._interventionMessagingService.OnUpdateIntervention(this, this._intervention);

                    this._userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);
                    this.IsEditing = false;
                    // The badge shows only when the saved notes are not empty.
                    this.SetBadge(!this.InternalNotes.IsNullOrEmpty());
                }
                else
                {
                    // On failure edit mode stays on, so the changes are not lost and can be saved
                    // again.
                    await this._userMessageManager.Dialog.DisplayAlert(AppResources.InterventionDetails, AppResources.UnableSaveChanges, AppResources.Ok);
                }
            }
            else
            {
                // Entering edit mode saves nothing; the next press saves.
                this.IsEditing = true;
            }
        }

        #endregion
    }
}
