/*
 * Lets the user rename an existing intervention attachment in a popup. Initialization loads every
 * attachment of the same intervention and stores the one being edited. Each change to Name
 * refreshes NameBackgroundColor, which switches to the error colour when the trimmed name is empty
 * or matches another attachment's name, ignoring case. Save checks the name again, sends the
 * renamed copy to the attachment service, and on success broadcasts it through the messaging
 * service and closes the popup. IsActionRunning disables SaveCommand while loading or saving.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Resource;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionAttachmentDetailsViewModel : ViewModelBase, IInterventionAttachmentDetailsViewModel
    {
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionAttachmentMessagingService _attachmentMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private IInterventionAttachmentInfo _attachment;
        private IList<IInterventionAttachmentInfo> _attachments;
        private bool _isActionRunning;
        private string _name;

        private Color _invalidFieldColor;
        private readonly Color _validFieldColor;

        public InterventionAttachmentDetailsViewModel(IInterventionAttachmentService attachmentService, IInterventionAttachmentMessagingService attachmentMessagingService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            _attachmentService = attachmentService;
            _attachmentMessagingService = attachmentMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;

            // The valid colour depends on the platform: on Android it is the default background of
            // a new Label, and on iOS it is white.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    Label label = new Label();
                    _validFieldColor = label.BackgroundColor;
                    break;
                case Device.iOS:
                    _validFieldColor = Color.White;
                    break;
            }

            // The invalid colour starts equal to the valid one, so the field shows no error colour
            // until Initialization sets the real error colour.
            _invalidFieldColor = _validFieldColor;

            _attachments = new List<IInterventionAttachmentInfo>();

            // SaveCommand can run only while no action is in progress, and the IsActionRunning
            // setter re-evaluates this.
            SaveCommand = new AsyncCommand(Save, delegate { return !IsActionRunning; });
            ClosePopupCommand = new AsyncCommand(navigationManager.CloseLastPopupDisplayed);
        }

        public IAsyncCommand SaveCommand { get; }
        public IAsyncCommand ClosePopupCommand { get; }

        /// <summary>
        /// Returns a post-init delegate that loads the sibling attachments; the finally block
        /// clears the busy flag even if the load throws.
        /// </summary>
        public Model.View.CustomInitialization Initialization(IInterventionAttachmentInfo attachment)
        {
            return Model.View.CustomInitialization.CreatePostInit(async delegate
            {
                IsActionRunning = true;
                try
                {
                    _attachments = await _attachmentService.GetByInterventionId(attachment.InterventionId).RunOnThread();
                    // _attachment and the error colour are assigned before Name because the Name
                    // setter raises NameBackgroundColor, which reads CanSave, and CanSave needs
                    // both _attachment and _attachments.
                    _attachment = attachment;

                    _invalidFieldColor = Configuration.FieldColorError;
                    Name = attachment.Name;
                }
                finally
                {
                    IsActionRunning = false;
                }
            });
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                SaveCommand?.ChangeCanExecute();
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                // Only leading whitespace is removed here, so trailing spaces are kept while
                // typing; comparisons and the saved value use the fully trimmed name.
                _name = value.TryTrimStart();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(NameBackgroundColor));
            }
        }

        public Color NameBackgroundColor
        {
            get
            {
                if (!CanSave)
                    return _invalidFieldColor;
                return _validFieldColor;
            }
        }

        /// <summary>
        /// A name is valid when it is not blank and no other attachment shares it. For example,
        /// editing id 1 with " photo " against id 2 named "Photo" gives "photo" equal to "Photo"
        /// ignoring case, so it is invalid. The attachment's own unchanged name passes because its
        /// id is excluded.
        /// </summary>
        bool CanSave
        {
            get
            {
                if (string.IsNullOrEmpty(Name.TryTrim())) return false;
                return _attachments.FirstOrDefault(a => a.AttachmentId != _attachment.AttachmentId && a.Name.TryTrim().Equals(Name.TryTrim(), System.StringComparison.InvariantCultureIgnoreCase)) == null;
            }
        }

        async Task Save()
        {
            // The command's guard checks only the busy flag, so the name is validated again here
            // before anything is saved.
            if (!CanSave)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.MissingFields);
                return;
            }
            IsActionRunning = true;

            try
            {
                IInterventionAttachmentInfo updatedAttachment = _attachment.Update(Name.TryTrim());

                // The service reports success as a bool. On success the update is broadcast before
                // the popup closes; on failure an error snackbar is shown and the popup stays
                // open.
                if (await _attachmentService.Update(updatedAttachment).RunOnThread())
                {
                    _attachmentMessagingService.OnAttachmentUpdated(this, updatedAttachment);
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ChangesSaved);

                    await _navigationManager.CloseLastPopupDisplayed();
                }
                else _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableEditAttachment);
            }
            finally
            {
                IsActionRunning = false;
            }
        }
    }
}
