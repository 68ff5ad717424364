/*
 * Keeps the comment editor sized to fit above the Android soft keyboard and reports when comment
 * editing starts or stops. Keyboard visibility events, editor focus changes and size changes all
 * lead to CalculateEditorHeight, which reads the shared fields _isKeyboardVisible, _keyboardHeight
 * and _originalHeight. On other platforms the keyboard and focus handlers return early. Size
 * changes still trigger a recalculation there, but _isKeyboardVisible stays false, so the
 * non-editing branch is always taken.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autofac;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Keyboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvivio.View.Invoice
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoiceItemCommentView : ContentView
    {
        /// <summary>
        /// Bindable, so the hosting XAML can react to editing state; it defaults to false and binds
        /// one way.
        /// </summary>
        public static readonly BindableProperty IsCommentEditingProperty =
            BindableProperty.Create(nameof(IsCommentEditing), typeof(bool), typeof(InvoiceItemCommentView), default(bool), BindingMode.OneWay);

        /// <summary>
        /// Raised on every recalculation with the current state, not only when the state changes,
        /// so handlers may receive the same value several times in a row.
        /// </summary>
        public event EventHandler<bool> CommentEditing;

        private bool _isKeyboardVisible;
        private double _keyboardHeight;
        /// <summary>
        /// The value -1 means the baseline height has not been captured yet; the first SizeChanged
        /// replaces it.
        /// </summary>
        private double _originalHeight = -1;
        
        public InvoiceItemCommentView()
        {
            InitializeComponent();
            
            // If no keyboard service resolves, keyboard visibility is never recorded and the
            // editor always gets the non-editing height.
            var keyboardService = Resolver.Resolve<IKeyboardService>();
            if (keyboardService != null)
            {
                keyboardService.KeyboardVisible += OnKeyboardVisible;
            }
            
            SizeChanged               += ViewSizeChanged;
            Editor.Focused            += OnEditorFocus;
            // One handler serves both focus and unfocus because CalculateEditorHeight reads
            // Editor.IsFocused itself.
            Editor.Unfocused          += OnEditorFocus;
        }
    
        public bool IsCommentEditing {
            get => (bool)GetValue(IsCommentEditingProperty);
            set => SetValue(IsCommentEditingProperty, value);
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
    
        private void OnEditorFocus(object sender, FocusEventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
            {
                return;
            }
            CalculateEditorHeight();
        }

        private void ViewSizeChanged(object sender, EventArgs e)
        {
            // The height is captured only once, so later size changes, including those caused by
            // resizing the editor, do not move the baseline.
            if (_originalHeight is -1)
            {
                _originalHeight = Height;
            }
            CalculateEditorHeight();
        }

        private void CalculateEditorHeight()
        {
            // Runs the sizing on the main thread, whichever thread raised the keyboard, focus or
            // size event.
            Device.BeginInvokeOnMainThread(() => {
                if (_isKeyboardVisible && Editor.IsFocused)
                {
                    IsCommentEditing        = true;
                    CommentEditing?.Invoke(this, true);
                    // Fills the space left above the keyboard, e.g. a view Height of 800 and a
                    // keyboard height of 300 give an editor of 500.
                    Editor.HeightRequest    = Height - _keyboardHeight;
                }
                else
                {
                    IsCommentEditing = false;
                    CommentEditing?.Invoke(this, false);
                    // With exactly four children in Container, the height is derived from the
                    // captured baseline; any other count uses the fixed 300.
                    if (Container.Children.Count is 4)
                    {
                        Editor.HeightRequest = _originalHeight - Container.Height(1, 3) - 32;
                    }    
                    else
                    {
                        Editor.HeightRequest = 300;
                    }
                }
            });
        }
    }
}
