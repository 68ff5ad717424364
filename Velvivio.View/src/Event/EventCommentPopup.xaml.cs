/*
 * Popup page for an event comment that sizes its rich editor to the page height and closes through
 * the navigation manager on the back button. A page size change recomputes the height on all
 * platforms. Keyboard and focus events are handled on Android only, and the keyboard handler
 * stores visibility and height first. Initialize hands the connected user and the event to the
 * popup's model.
 */
using System;
using Velvivio.Model.Event;
using Velvivio.Model.User;
using Velvivio.Model.View.Popup;
using Velvivio.Toolkit.Keyboard;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.Event
{
    public partial class EventCommentPopup : ContentPage, IEventCommentPopup
    {
        #region Fields

        private readonly IEventCommentPopupModel _eventCommentPopupModel;
        private readonly INavigationManager _navigationManager;
        private bool _keyboardIsVisible;
        private double _keyboardHeight;

        #endregion
        
        #region Constructors
        
        public EventCommentPopup(IEventCommentPopupModel eventCommentPopupModel,
            INavigationManager navigationManager, IKeyboardService keyboardService)
        {
            InitializeComponent();
            
            _eventCommentPopupModel = eventCommentPopupModel;
            _navigationManager = navigationManager;
            keyboardService.KeyboardVisible += OnKeyboardVisible;
            BindingContext = eventCommentPopupModel;
            SizeChanged += PopupSizeChanged;
            RichEditor.Focused += OnRichEditorFocus;
            RichEditor.Unfocused += OnRichEditorFocus;
        }
        
        #endregion

        #region Methods

        public void Initialize(IUser connectedUser, IEvent @event)
        {
            _eventCommentPopupModel.Initialize(connectedUser, @event);
        }

        /// <summary>
        /// Any exception from closing or from the base handler is swallowed and true is returned,
        /// which tells Xamarin.Forms the back press was handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                _navigationManager.ClosePopup();
                return base.OnBackButtonPressed();
            }
            catch (Exception)
            {
                return true;
            }
        }

        #endregion

        #region Events

        private void OnKeyboardVisible(object sender, KeyboardArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            _keyboardIsVisible = e.IsVisible;
            _keyboardHeight = e.Height;
            CalculateRichEditorHeight();
        }

        private void OnRichEditorFocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            CalculateRichEditorHeight();
        }

        void PopupSizeChanged(object sender, EventArgs e)
        {
            CalculateRichEditorHeight();
        }
        
        /// <summary>
        /// With the keyboard up and the editor focused, the height is Height minus the keyboard
        /// height, e.g. 700 - 280 = 420. Otherwise it is Height minus 35, e.g. 665. The work runs
        /// on the main thread and reads the fields as they stand at that moment.
        /// </summary>
        private void CalculateRichEditorHeight()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_keyboardIsVisible && RichEditor.IsFocused)
                {
                    RichEditor.HeightRequest = Height - _keyboardHeight;
                    return;
                }
                RichEditor.HeightRequest = Height - 35d;
            });
        }
        
        #endregion
    }
}
