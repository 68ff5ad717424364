/*
 * Holds the state of a PDF attachment editing view: loading, edited, popup mode, and a busy flag
 * that follows messages from the action-in-progress messaging service. The close command depends
 * on popup mode, and only Initialize can change that mode.
 */
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Navigation;


namespace Velvivio.ViewModel.Attachment
{
    public class AttachmentEditContentPdfViewModel : ViewModelBase, IAttachmentEditContentPdfViewModel
    {
        /// <summary>
        /// Key under which this view model binds to action-in-progress messages; it is static, so
        /// all instances share the same key.
        /// </summary>
        private static readonly object Subscriber = new object();

        private bool _isLoading;
        private bool _isActionRunning;
        private bool _showAsPopup;
        private bool _isEdited;


        /// <summary>
        /// Starts in the loading and busy state until something clears those flags.
        /// </summary>
        public AttachmentEditContentPdfViewModel(IActionInProgressMessagingService actionInProgressMessagingService, INavigationManager navigationManager)
        {
            // Define the initial state
            _isLoading = true;
            _isActionRunning = true;
            _isEdited = false;

            // Define behaviors for commands and messages
            ClosePopupCommand = new AsyncCommand(() => navigationManager.CloseLastPopupDisplayed(), () => ShowAsPopup);

            // Update action in progress flag when changed by publishers
            actionInProgressMessagingService.BindAction(Subscriber, (_, arg) => IsActionRunning = arg);
        }
        
        
        public IAsyncCommand ClosePopupCommand { get; }


        /// <summary>
        /// Puts the instance back into the constructor's starting state and then sets the popup
        /// mode for this display.
        /// </summary>
        public void Initialize(bool showAsPopup)
        {
            IsLoading = true;
            IsActionRunning = true;
            IsEdited = false;
            ShowAsPopup = showAsPopup;
        }

        public bool IsLoading
        {
            get { return _isLoading; } 
            set { _isLoading = value; RaisePropertyChanged(); }  
        }
        
        public bool IsActionRunning
        {
            get { return _isActionRunning; }
            set { _isActionRunning = value; RaisePropertyChanged(); }
        }

        public bool IsEdited
        {
            get { return _isEdited; }
            set { _isEdited = value; RaisePropertyChanged(); }
        }
        
        public bool ShowAsPopup
        {
            get { return _showAsPopup; }
            // Asks the close command to re-check whether it can execute, so a bound close control
            // follows a change of popup mode.
            private set { _showAsPopup = value; RaisePropertyChanged(); ClosePopupCommand?.ChangeCanExecute(); }
        }
    }
}
