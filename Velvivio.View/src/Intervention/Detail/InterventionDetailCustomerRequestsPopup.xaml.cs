/*
 * Code-behind for a popup that edits customer requests in a rich editor and resizes the editor as
 * the keyboard, focus and popup size change. On Android, keyboard events record the keyboard
 * state, and focus events trigger a resize. Size changes trigger a resize on every platform. Each
 * resize also sets IsCustomerRequestsEditing, so bindings can react to edit mode.
 */
using System;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Keyboard;
using Velvivio.ViewModel.Intervention.Detail;
using Xamarin.Forms;

namespace Velvivio.View.Intervention.Detail
{
    public partial class InterventionDetailCustomerRequestsPopup
    {
        /// <summary>
        /// Two-way bindable flag, false by default, set to true only while the keyboard is up and
        /// the editor has focus.
        /// </summary>
        public static readonly BindableProperty IsCustomerRequestsEditingProperty = BindableProperty.Create(
            nameof(IsCustomerRequestsEditing),
            typeof(bool),
            typeof(InterventionDetailCustomerRequestsPopup),
            false,
            BindingMode.TwoWay
        );

        /// <summary>
        /// Keyboard state from the last keyboard event. It is written only on Android, so elsewhere
        /// it stays false and the editor keeps its non-editing height.
        /// </summary>
        private bool _keyboardIsVisible;
        private double _keyboardHeight;

        public InterventionDetailCustomerRequestsPopup(
            IInterventionDetailCustomerRequestsViewModel customerRequestsViewModel,
            IKeyboardService keyboardService
        )
        {
            InitializeComponent();
            ViewModel = customerRequestsViewModel;
            BindingContext = ViewModel;
            keyboardService.KeyboardVisible += OnKeyboardVisible;
            SizeChanged += PopupSizeChanged;
            RichEditor.Focused += OnRichEditorFocus;
            RichEditor.Unfocused += OnRichEditorFocus;
        }

        public IInterventionDetailCustomerRequestsViewModel ViewModel { get; }

        public bool IsCustomerRequestsEditing
        {
            get => (bool) GetValue(IsCustomerRequestsEditingProperty);
            set => SetValue(IsCustomerRequestsEditingProperty, value);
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
            // Queues the resize on the main thread because it changes layout and bindable
            // properties.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_keyboardIsVisible && RichEditor.IsFocused)
                {
                    IsCustomerRequestsEditing = true;
                    // The editor takes the space above the keyboard: a popup height of 800 with a
                    // 300 keyboard gives 500.
                    RichEditor.HeightRequest = Height - _keyboardHeight;
                }
                else
                {
                    IsCustomerRequestsEditing = false;
                    // With exactly seven children, the editor gets the popup height minus
                    // CustomerRequestsContainer.Height(6) and a 35 margin; for example 800 − 200 −
                    // 35 = 565. Any other child count falls back to a fixed 300.
                    if (CustomerRequestsContainer.Children.Count == 7)
                        RichEditor.HeightRequest = Height - CustomerRequestsContainer.Height(6) - 35;
                    else
                        RichEditor.HeightRequest = 300;
                }
            });
        }
    }
}
