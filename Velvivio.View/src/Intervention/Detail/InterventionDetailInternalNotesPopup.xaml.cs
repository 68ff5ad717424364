/*
 * Code-behind for a popup that edits internal notes in a rich editor bound to the injected view
 * model. Keyboard events (Android only), editor focus changes (Android only) and popup size
 * changes all resize the editor.
 */
using System;
using Velvivio.Toolkit.Keyboard;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailInternalNotesPopup
    {
        /// <summary>
        /// Keyboard state from the last keyboard event, recorded only on Android.
        /// </summary>
        private bool _keyboardIsVisible;
        private double _keyboardHeight;

        public InterventionDetailInternalNotesPopup(
            IInterventionDetailInternalNotesViewModel internalNotesViewModel,
            IKeyboardService keyboardService
        )
        {
            InitializeComponent();
            ViewModel = internalNotesViewModel;
            BindingContext = ViewModel;
            keyboardService.KeyboardVisible += OnKeyboardVisible;
            SizeChanged += PopupSizeChanged;
            RichEditor.Focused += OnRichEditorFocus;
            RichEditor.Unfocused += OnRichEditorFocus;
        }

        public IInterventionDetailInternalNotesViewModel ViewModel { get; }

        public void SetBadge(bool hasData)
        {
            // Passes a has-data flag rather than a count; the view model decides how to show it.
            ViewModel.SetBadge(hasData);
        }

        private void OnKeyboardVisible(object sender, KeyboardArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
                return;

            _keyboardIsVisible = e.IsVisible;
            _keyboardHeight = e.Height;
            CalculateRichEditorHeight();
        }

        private void OnRichEditorFocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
                return;

            CalculateRichEditorHeight();
        }

        private void PopupSizeChanged(object sender, EventArgs e)
        {
            CalculateRichEditorHeight();
        }

        private void CalculateRichEditorHeight()
        {
            // Queues the resize on the main thread because it changes layout.
            Device.BeginInvokeOnMainThread(() =>
            {
                // With the keyboard up and the editor focused, a popup height of 800 and a 300
                // keyboard give 500. Otherwise the editor takes the full height minus 35, here
                // 765.
                if (_keyboardIsVisible && RichEditor.IsFocused)
                    RichEditor.HeightRequest = Height - _keyboardHeight;
                else
                    RichEditor.HeightRequest = Height - 35;
            });
        }
    }
}
