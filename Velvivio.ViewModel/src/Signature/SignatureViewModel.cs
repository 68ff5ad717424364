using System.IO;
using System.Threading.Tasks;
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Signature;

namespace Velvivio.ViewModel.Signature
{
    /// <summary>
    /// The view model of signature
    /// </summary>
    public class SignatureViewModel : ViewModelBase, ISignatureViewModel
    {
        /// <summary>
        /// The signature messaging service
        /// </summary>
        private readonly ISignatureMessagingService _signatureMessagingService;

        /// <summary>
        /// The user message manager
        /// </summary>
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Check if the background job is running or not
        /// </summary>
        private bool _isActionRunning;
        
        /// <summary>
        /// The name of someone who sign a document
        /// </summary>
        private string? _signedBy;

        /// <summary>
        /// Initialize a new instance of <see cref="SignatureViewModel"/>
        /// </summary>
        /// <param name="signatureMessagingService">
        /// The signature messaging service
        /// </param>
        /// <param name="userMessageManager">
        /// The user message manager
        /// </param>
        /// <param name="actionInProgressMessagingService">
        /// Get the action in progress messaging service
        /// </param>
        public SignatureViewModel(ISignatureMessagingService signatureMessagingService, IUserMessageManager userMessageManager,
            IActionInProgressMessagingService actionInProgressMessagingService)
        {
            _signatureMessagingService = signatureMessagingService;
            _userMessageManager = userMessageManager;

            // Another component can set the busy flag through this message.
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) =>
            {
                IsActionRunning = arg;
            });
        }

        /// <summary>
        /// Check if the background job is running or not
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        /// <summary>
        /// The name of someone who sign a document
        /// </summary>
        public string? SignedBy
        {
            get => _signedBy;
            set
            {
                _signedBy = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initialize the <see cref="SignatureViewModel"/>
        /// </summary>
        /// <param name="customerName">
        /// The customer name
        /// </param>
        public void Initialize(string? customerName)
        {
            // Prefills the signer with the customer name, which the user may edit.
            SignedBy = customerName;
        }

        /// <summary>
        /// Validate the signature
        /// </summary>
        /// <param name="isBlank">
        /// Check if the signature is blank
        /// </param>
        /// <param name="image">
        /// The image of the signature
        /// </param>
        public async Task Validate(bool isBlank, Stream image)
        {
            // Nothing happens unless the user confirms; a blank signature is refused only after
            // confirmation, with a snackbar.
            if (await _userMessageManager.Dialog.DisplayAlert(AppResources.Signature, AppResources.ValidateSignature, AppResources.Yes, AppResources.No))
            {
                if (isBlank)
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.MissingSignature);
                }
                else
                {
                    // The busy flag is set here and not cleared in this class; clearing it is left
                    // to the action message.
                    IsActionRunning = true;
                    // The signer name is trimmed before sending; a null name is passed as the
                    // default value.
                    _signatureMessagingService.OnValidateSignature(this, image, SignedBy.TryTrim().GetValueOrDefault());
                }
            }
        }
        
        private static readonly object Subscriber = new object();
    }
}
