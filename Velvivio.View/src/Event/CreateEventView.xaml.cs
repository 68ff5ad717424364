/*
 * Event creation page whose code-behind sizes the comment editor to the space left on screen and
 * exposes IsCommentEditing for bindings. A size change recomputes the height on every platform.
 * Keyboard and editor focus events do so only on Android, and the keyboard handler first records
 * visibility and height. Each recomputation is queued to the main thread and reads the stored
 * keyboard state as it stands when it runs.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.View;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Keyboard;
using Velvivio.ViewModel.Event;
using Xamarin.Forms;

namespace Velvivio.View.Event
{
    public partial class CreateEventView : ContentPage, ICreateEventView
    {
        #region Properties

        /// <summary>
        /// Two-way by default, so bindings on this property can write the value back as well as
        /// read it.
        /// </summary>
        public static readonly BindableProperty IsCommentEditingProperty = 
            BindableProperty.Create(propertyName: nameof(IsCommentEditing),
                returnType: typeof(bool),
                declaringType: typeof(CreateEventView),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);
        
        public bool IsCommentEditing
        {
            get => (bool) GetValue(IsCommentEditingProperty);
            set => SetValue(IsCommentEditingProperty, value);
        }
        
        #endregion

        #region Fields

        private readonly ICreateEventViewModel _createEventViewModel;
        private bool _isKeyboardVisible;
        private double _keyboardHeight;
    
        #endregion
        
        #region Constructors

        public CreateEventView(ICreateEventViewModel createEventViewModel, IKeyboardService keyboardService)
        {
            InitializeComponent();

            _createEventViewModel = createEventViewModel;
            BindingContext = _createEventViewModel;
            keyboardService.KeyboardVisible += OnKeyboardVisible;
            SizeChanged += ViewSizeChanged;
            // Gaining and losing focus share one handler, since both change which height branch
            // applies.
            CommentEditor.Focused += OnEditorFocus;
            CommentEditor.Unfocused += OnEditorFocus;
        }
    
        #endregion
    
        #region Methods
    
        public async Task<bool> Initialize(ICalendarDate calendarDate)
        {
            return await _createEventViewModel.Initialize(calendarDate);
        }
        
        #endregion
        
        #region Events

        private void ViewSizeChanged(object sender, EventArgs e)
        {
            CalculateEditorHeight();
        }

        private void OnKeyboardVisible(object sender, KeyboardArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            _isKeyboardVisible = e.IsVisible;
            _keyboardHeight = e.Height;
            CalculateEditorHeight();
        }

        private void OnEditorFocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            CalculateEditorHeight();
        }

        /// <summary>
        /// Three cases, checked in order. With the keyboard shown and the editor focused, the
        /// height is Height minus the keyboard height, e.g. 800 - 300 = 500. Otherwise, with 3
        /// children in RootContainer and 4 in EditorContainer, it is Height minus
        /// RootContainer.Height(0), EditorContainer.Height(3) and 42, e.g. 800 - (120 + 80) - 42 =
        /// 558. Else it is a fixed 300.
        /// </summary>
        private void CalculateEditorHeight()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_isKeyboardVisible && CommentEditor.IsFocused)
                {
                    IsCommentEditing = true;
                    CommentEditor.HeightRequest = Height - _keyboardHeight;
                    return;
                }

                IsCommentEditing = false;
                // The fixed 300 is the fallback whenever either container's child count differs
                // from these values.
                if (RootContainer.Children.Count == 3 && EditorContainer.Children.Count == 4)
                {
                    var otherHeight = RootContainer.Height(0) + EditorContainer.Height(3);
                    CommentEditor.HeightRequest = Height - otherHeight - 42d;
                    return;
                }
                CommentEditor.HeightRequest = 300d;
            });
        }
        
        #endregion
    }
}
