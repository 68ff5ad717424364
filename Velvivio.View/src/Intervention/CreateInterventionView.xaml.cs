/*
 * A Xamarin.Forms page that passes intervention creation to its view model and sizes its
 * customer-requests and internal-notes editors to fit the page and the on-screen keyboard. Three
 * sources feed one routine, CalculateEditorHeight: keyboard visibility and height from the
 * keyboard service, page size changes, and focus changes on either editor. Keyboard and focus
 * events are ignored off Android, so on other platforms the stored keyboard state keeps its hidden
 * default and only size changes trigger a resize. The two bindable flags report which editor, if
 * any, is being edited with the keyboard up.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Appointment;
using Velvivio.Model.Customer;
using Velvivio.Model.View;
using Velvivio.ViewModel.Intervention;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Keyboard;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Velvivio.View.Intervention
{
	public partial class CreateInterventionView : ContentPage, ICreateInterventionView
	{
        /// <summary>
        /// Two-way flag, set true only while the keyboard is visible and the customer-requests
        /// editor has focus.
        /// </summary>
        public static readonly BindableProperty IsCustomerRequestsEditingProperty = BindableProperty.Create(
            nameof(IsCustomerRequestsEditing),
            typeof(bool),
            typeof(CreateInterventionView),
            default(bool),
            BindingMode.TwoWay);
        
        public static readonly BindableProperty IsInternalNotesEditingProperty = BindableProperty.Create(
            nameof(IsInternalNotesEditing),
            typeof(bool),
            typeof(CreateInterventionView),
            default(bool),
            BindingMode.TwoWay);
        
        /// <summary>
        /// Both Initialize and the page's bindings go through this view model.
        /// </summary>
        private readonly ICreateInterventionViewModel _createInterventionViewModel;
        /// <summary>
        /// Last keyboard state reported by the keyboard service, written only on Android; until
        /// then it is false with height 0, which selects the hidden-keyboard layout.
        /// </summary>
        private bool _isKeyboardVisible;
        private double _keyboardHeight;

        public CreateInterventionView(
            ICreateInterventionViewModel createInterventionViewModel,
            IKeyboardService keyboardService)
		{
			InitializeComponent();
			_createInterventionViewModel = createInterventionViewModel;
			BindingContext = _createInterventionViewModel;
			
			keyboardService.KeyboardVisible += OnKeyboardVisible;
			SizeChanged += ViewSizeChanged;
			
			// Focus gain and loss share one handler because CalculateEditorHeight reads IsFocused
			// itself to pick the layout.
			CustomerRequestsEditor.Focused += OnEditorFocus;
			CustomerRequestsEditor.Unfocused += OnEditorFocus;
			InternalNotesEditor.Focused += OnEditorFocus;
			InternalNotesEditor.Unfocused += OnEditorFocus;
        }

        public async Task<bool> Initialize(
            ICustomerInfo customerSelected,
            ICalendarDate calendarDate,
            Func<Task> callbackGoToView = null)
        {
            // The result comes straight from the view model; the page adds nothing to it.
            return await _createInterventionViewModel.Initialize(customerSelected, calendarDate, callbackGoToView);
        }

        public bool IsCustomerRequestsEditing
        {
            get => (bool)GetValue(IsCustomerRequestsEditingProperty);
            set => SetValue(IsCustomerRequestsEditingProperty, value);
        }

        public bool IsInternalNotesEditing
        {
            get => (bool)GetValue(IsInternalNotesEditingProperty);
            set => SetValue(IsInternalNotesEditingProperty, value);
        }

        private void ViewSizeChanged(object sender, EventArgs e)
        {
            CalculateEditorHeight();
        }
        
        private void OnKeyboardVisible(object sender, KeyboardArgs e)
        {
            // Off Android the stored keyboard state is never updated.
            if (Device.RuntimePlatform != Device.Android)
                return;

            _isKeyboardVisible = e.IsVisible;
            _keyboardHeight = e.Height;
            CalculateEditorHeight();
        }
        
        private void OnEditorFocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android)
                return;
            
            CalculateEditorHeight();
        }
        
        private void CalculateEditorHeight()
        {
            // Heights and flags are changed inside a callback posted to the main thread, so the
            // work runs after the handler returns.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_isKeyboardVisible)
                {
                    if (CustomerRequestsEditor.IsFocused)
                    {
                        IsCustomerRequestsEditing = true;
                        IsInternalNotesEditing = false;
                        // The focused editor takes the page height minus the keyboard and a
                        // 20-unit margin, e.g. 800 - 300 - 20 = 480.
                        CustomerRequestsEditor.HeightRequest = Height - _keyboardHeight - 20;    
                    }
                    else if (InternalNotesEditor.IsFocused)
                    {
                        IsCustomerRequestsEditing = false;
                        IsInternalNotesEditing = true;
                        InternalNotesEditor.HeightRequest = Height - _keyboardHeight - 20;
                    }
                    else
                    {
                        IsCustomerRequestsEditing = false;
                        IsInternalNotesEditing = false;
                        // The split layout is used only when both containers have the expected
                        // child counts; otherwise both editors fall back to 300.
                        if (RootContainer.Children.Count == 4 && EditorContainer.Children.Count == 6)
                        {
                            var controlsHeight = RootContainer.Height(1) + EditorContainer.Height(3, 5);
                            // The two editors share the remaining height evenly minus 42 each,
                            // e.g. Height 800 and controlsHeight 200 give (800 - 200) / 2 - 42 =
                            // 258.
                            CustomerRequestsEditor.HeightRequest = (Height - controlsHeight) / 2 - 42;
                            InternalNotesEditor.HeightRequest = (Height - controlsHeight) / 2 - 42;
                        }
                        else
                        {
                            CustomerRequestsEditor.HeightRequest = 300;
                            InternalNotesEditor.HeightRequest = 300;
                        }
                    }
                }
                else
                {
                    // With the keyboard hidden both flags are cleared and the same even split is
                    // applied as when neither editor has focus.
                    IsCustomerRequestsEditing = false;
                    IsInternalNotesEditing = false;
                    if (RootContainer.Children.Count == 4 && EditorContainer.Children.Count == 6)
                    {
                        var controlsHeight = RootContainer.Height(1) + EditorContainer.Height(3, 5);
                        CustomerRequestsEditor.HeightRequest = (Height - controlsHeight) / 2 - 42;
                        InternalNotesEditor.HeightRequest = (Height - controlsHeight) / 2 - 42;
                    }
                    else
                    {
                        CustomerRequestsEditor.HeightRequest = 300;
                        InternalNotesEditor.HeightRequest = 300;
                    }
                }
            });
        }
    }
}
