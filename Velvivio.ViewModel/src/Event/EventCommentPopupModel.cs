/*
 * Backs a popup that shows one event's comment and lets a permitted user edit and save it.
 * Initialize must run before the popup is used: it stores the event, loads its normalized comment
 * and decides CanEdit from the connected user's rights. The single SwitchEditionModeCommand
 * toggles between viewing and editing; a second execution while editing saves through the event
 * service. A successful save updates the local event, broadcasts it through the messaging service
 * and leaves edit mode, while a failed save shows an alert and keeps the user in edit mode.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Velvivio.Model.Event;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Event;
using Velvivio.Service.Messaging.Event;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Event
{
    public class EventCommentPopupModel : ViewModelBase, IEventCommentPopupModel
    {
        #region Services

        /// <summary>
        /// Static, so every instance shares the services passed to the most recently constructed
        /// instance.
        /// </summary>
        private static IEventService _eventService;

        private static IEventMessagingService _eventMessagingService;

        private static IUserMessageManager _userMessageManager;

        #endregion

        #region Private

        private bool _isEditing;

        private bool _canEdit;

        private IEvent _event;

        private string _comment = string.Empty;

        #endregion

        #region Constructor

        public EventCommentPopupModel(
            IEventService eventService,
            IEventMessagingService eventMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _eventService = eventService;
            _eventMessagingService = eventMessagingService;
            _userMessageManager = userMessageManager;

            // Enabled only when the app configuration is not read-only, the user may edit and the
            // current text passes IsValid.
            SwitchEditionModeCommand = new AsyncCommand(
                DoSwitchEditionMode,
                () => !Configuration.IsReadonly && CanEdit && IsValid);
            ClosePopupCommand = new Command(navigationManager.ClosePopup);
        }

        #endregion

        #region Properties

        public IAsyncCommand SwitchEditionModeCommand { get; }

        public ICommand ClosePopupCommand { get; }

        public string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                // Each change re-raises the derived validity and colour so bindings and the
                // command's enabled state follow the typed text.
                _comment = value;
                RaisePropertyChanged(nameof(Comment));
                RaisePropertyChanged(nameof(IsValid));
                RaisePropertyChanged(nameof(CommentBackgroundColor));
                SwitchEditionModeCommand?.ChangeCanExecute();
            }
        }

        public bool CanEdit
        {
            get
            {
                return _canEdit;
            }
            private set
            {
                _canEdit = value;
                RaisePropertyChanged(nameof(CanEdit));
                SwitchEditionModeCommand?.ChangeCanExecute();
            }
        }

        public bool IsValid
        {
            get
            {
                // Outside edit mode this is always true; while editing, a comment whose normalized
                // HTML is 5000 characters long gives false and disables saving.
                return !_isEditing || _comment.EnsureValidHtml().Length <= 4096;
            }
        }

        public string IconEdit
        {
            get
            {
                return IsEditing ? "fa_save.png" : "fa_pencil.png";
            }
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            private set
            {
                _isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
                RaisePropertyChanged(nameof(IconEdit));
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        public Color CommentBackgroundColor
        {
            get
            {
                // Checks the length whether or not editing is on, so an over-long stored comment
                // is also flagged.
                return Comment.EnsureValidHtml().Length > 4096 ? Configuration.FieldColorError : Color.White;
            }
        }

        #endregion

        #region Public methods

        public void Initialize(IUser connectedUser, IEvent @event)
        {
            _event = @event;
            Comment = @event.Comment.EnsureValidHtml();
            // A one-off event (RecurrenceId null) needs ManageEvents, a recurring one needs
            // ManageRecurringEvents; a null user yields false.
            CanEdit = @event.RecurrenceId == null
                ? connectedUser?.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageEvents) ?? false
                : connectedUser?.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageRecurringEvents) ?? false;
        }

        #endregion

        #region Command

        private async Task DoSwitchEditionMode()
        {
            if (IsEditing)
            {
                // Normalizes the text before sending, so the saved and displayed comment are the
                // same string.
                Comment = Comment.EnsureValidHtml();
                if (await _eventService.UpdateComment(_event, Comment).RunOnThread())
                {
                    // The local event is changed only after the service reports success, keeping
                    // it in step with the stored data.
                    _event.UpdateComment(Comment);
                    _eventMessagingService.OnUpdateEvent(this, _event);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);

                    IsEditing = false;
                }
                else
                {
                    // On failure IsEditing stays true, so the user keeps the typed text and can
                    // press save again.
                    await _userMessageManager.Dialog.DisplayAlert(
                        AppResources.Event,
                        AppResources.UnableSaveChanges,
                        AppResources.Ok);
                }
            }
            else
            {
                // The first press only enters edit mode; nothing is sent until the next press.
                IsEditing = true;
            }
        }

        #endregion
    }
}
