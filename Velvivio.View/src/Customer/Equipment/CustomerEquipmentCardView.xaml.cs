/*
 * Code-behind for a Xamarin.Forms page that shows a customer equipment card and hands its setup to
 * the injected view model, which is also its binding context. Three Syncfusion autocomplete
 * pickers (Marks, Types, Categories) each follow one pattern. Property-change handlers track
 * whether the picker may lose focus. Focus handlers record whether nothing was selected and,
 * except on iOS, clear the selection. Unfocus handlers then refocus, reset the view model index to
 * 0, or restore it from the view model. On Android, keyboard events and rich editor focus changes
 * both lead to CalculateEditorHeight, which fits the observations editor above the keyboard and
 * toggles IsObservationsEditing.
 */
using System;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Keyboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Customer.Equipment
{
    public partial class CustomerEquipmentCardView : ContentPage, ICustomerEquipmentCardView
    {
        /// <summary>
        /// Bindable flag that XAML can bind to, telling whether the observations editor is in its
        /// expanded state; it defaults to false and is only set by CalculateEditorHeight.
        /// </summary>
        public static readonly BindableProperty IsObservationsEditingProperty =
            BindableProperty.Create("IsObservationsEditing",
                typeof(bool),
                typeof(CustomerEquipmentCardView),
                false,
                BindingMode.OneWay);

        private readonly ICustomerEquipmentCardViewModel _equipmentCardViewModel;

        /// <summary>
        /// Per-picker flags that become false when the picker's text is emptied; on iOS a false
        /// flag makes the unfocus handler put focus straight back into that picker.
        /// </summary>
        private bool _isMarksCanClose = true;
        private bool _isTypesCanClose = true;
        private bool _isCategoriesCanClose = true;

        /// <summary>
        /// Set when a picker gains focus: true if it had no selected item (SelectedIndex -1) at
        /// that moment, read later by its unfocus handler.
        /// </summary>
        private bool _isMarkUndefinedSelected;
        private bool _isTypeUndefinedSelected;
        private bool _isCategoryUndefinedSelected;

        /// <summary>
        /// Last keyboard state reported by the keyboard service, recorded only on Android.
        /// </summary>
        private bool _isKeyboardVisible;
        private double _keyboardHeight;

        public CustomerEquipmentCardView(ICustomerEquipmentCardViewModel equipmentCardViewModel,
            IKeyboardService keyboardService)
        {
            InitializeComponent();

            _equipmentCardViewModel = equipmentCardViewModel;
            BindingContext = _equipmentCardViewModel;

            // Keyboard show and hide events drive the editor resizing.
            keyboardService.KeyboardVisible += OnKeyboardVisible;

            Marks.PropertyChanged += MarksPropertyChanged;
            Types.PropertyChanged += TypesPropertyChanged;
            Categories.PropertyChanged += CategoriesPropertyChanged;

            Marks.SelectionChanged += MarksSelectionChanged;
            Types.SelectionChanged += TypesSelectionChanged;
            Categories.SelectionChanged += CategoriesSelectionChanged;

            Marks.Focused += MarksFocused;
            Marks.Unfocused += MarksUnfocused;

            Types.Focused += TypesFocused;
            Types.Unfocused += TypesUnfocused;

            Categories.Focused += CategoriesFocused;
            Categories.Unfocused += CategoriesUnfocused;

            // Focus and unfocus share one handler because CalculateEditorHeight checks
            // RichEditor.IsFocused itself to choose between the expanded and the normal height.
            RichEditor.Focused += OnRichEditorFocus;
            RichEditor.Unfocused += OnRichEditorFocus;
        }

        public bool IsObservationsEditing
        {
            get => (bool) GetValue(IsObservationsEditingProperty);
            set => SetValue(IsObservationsEditingProperty, value);
        }

        private void OnRichEditorFocus(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform != Device.Android) return;
            CalculateEditorHeight();
        }

        private void OnKeyboardVisible(object sender, KeyboardArgs e)
        {
            if (Device.RuntimePlatform != Device.Android) return;

            // Stored before the recalculation so the callback queued on the main thread reads the
            // new visibility and height.
            _isKeyboardVisible = e.IsVisible;
            _keyboardHeight = e.Height;
            
            CalculateEditorHeight();
        }

        /// <summary>
        /// Empty text forbids closing, while any text, a chosen item or the picker gaining focus
        /// allows it again; for example, deleting all text sets the flag to false, and on iOS
        /// leaving the picker then refocuses it.
        /// </summary>
        private void MarksPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Text":
                    if (string.IsNullOrEmpty(Marks.Text))
                        _isMarksCanClose = false;
                    else
                        _isMarksCanClose = true;
                    break;
                case "SelectedItem":
                    _isMarksCanClose = true;
                    break;
                case "IsFocused":
                    if (Marks.IsFocused && !_isMarksCanClose)
                        _isMarksCanClose = true;
                    break;
            }
        }
        /// <summary>
        /// Same rules as the Marks handler, applied to the Types picker and its flag.
        /// </summary>
        private void TypesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Text":
                    if (string.IsNullOrEmpty(Types.Text))
                        _isTypesCanClose = false;
                    else
                        _isTypesCanClose = true;
                    break;
                case "SelectedItem":
                    _isTypesCanClose = true;
                    break;
                case "IsFocused":
                    if (Types.IsFocused && !_isTypesCanClose)
                        _isTypesCanClose = true;
                    break;
            }
        }
        /// <summary>
        /// Same rules as the Marks handler, applied to the Categories picker and its flag.
        /// </summary>
        private void CategoriesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Text":
                    if (string.IsNullOrEmpty(Categories.Text))
                        _isCategoriesCanClose = false;
                    else
                        _isCategoriesCanClose = true;
                    break;
                case "SelectedItem":
                    _isCategoriesCanClose = true;
                    break;
                case "IsFocused":
                    if (Categories.IsFocused && !_isCategoriesCanClose)
                        _isCategoriesCanClose = true;
                    break;
            }
        }

        /// <summary>
        /// Passes all arguments straight to the view model and returns its result unchanged.
        /// </summary>
        public CustomInitialization Initialization(Guid customerId, ICustomerEquipmentInfo equipmentInfo, bool? isEditing = null,
            bool? showAsPopup = null)
        {
            return _equipmentCardViewModel.Initialization(customerId, equipmentInfo, isEditing, showAsPopup);
        }

        /// <summary>
        /// Each time the page appears, all three pickers are allowed to close again, so a false
        /// flag left from an earlier visit cannot keep focus trapped.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _isMarksCanClose = true;
            _isTypesCanClose = true;
            _isCategoriesCanClose = true;
        }

        /// <summary>
        /// When the selection becomes an empty string while the picker is not focused, focus moves
        /// into it so the user can pick again; values that are not strings are ignored.
        /// </summary>
        private void MarksSelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value is string mark && mark.IsNullOrEmpty() && !Marks.IsFocused)
                Marks.Focus();
        }
        private void TypesSelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value is string type && type.IsNullOrEmpty() && !Types.IsFocused)
                Types.Focus();
        }
        private void CategoriesSelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            if (e.Value is string category && category.IsNullOrEmpty() && !Categories.IsFocused)
                Categories.Focus();
        }

        /// <summary>
        /// Acts only on a real focus gain; outside iOS it clears SelectedItem so the user types
        /// into an empty picker, and the unfocus handler later restores the index if nothing is
        /// chosen.
        /// </summary>
        private void MarksFocused(object sender, FocusEventArgs e)
        {
            if (!e.IsFocused) return;
            
            _isMarkUndefinedSelected = Marks.SelectedIndex == -1;
            
            if (Device.RuntimePlatform != Device.iOS) 
                Marks.SelectedItem = null;
        }
        /// <summary>
        /// Branches are tried in order, with the iOS refocus first; for example, if a picker
        /// showing item 3 is focused, cleared and left without a choice, its text is not empty or
        /// it was not undefined, so SelectedIndex -1 is set back to the view model's MarkIndex of
        /// 3.
        /// </summary>
        private void MarksUnfocused(object sender, FocusEventArgs e)
        {
            if (e.IsFocused) return;

            if (Device.RuntimePlatform == Device.iOS && !_isMarksCanClose)
                Marks.Focus();

            else if (string.IsNullOrEmpty(Marks.Text) && _isMarkUndefinedSelected)
                _equipmentCardViewModel.MarkIndex = 0;

            else if (Marks.SelectedIndex == -1)
                Marks.SelectedIndex = _equipmentCardViewModel.MarkIndex;

            else 
                Marks.SelectedIndex = Marks.SelectedIndex;
        }

        /// <summary>
        /// Same as MarksFocused, for the Types picker.
        /// </summary>
        private void TypesFocused(object sender, FocusEventArgs e)
        {
            if (!e.IsFocused) return;
            
            _isTypeUndefinedSelected = Types.SelectedIndex == -1;

            if (Device.RuntimePlatform != Device.iOS) 
                Types.SelectedItem = null;
        }
        /// <summary>
        /// Same order of branches as MarksUnfocused, using the view model's TypeIndex.
        /// </summary>
        private void TypesUnfocused(object sender, FocusEventArgs e)
        {
            if (e.IsFocused) return;

            if (Device.RuntimePlatform == Device.iOS && !_isTypesCanClose)
                Types.Focus();

            else if (string.IsNullOrEmpty(Types.Text) && _isTypeUndefinedSelected)
                _equipmentCardViewModel.TypeIndex = 0;

            else if (Types.SelectedIndex == -1)
                Types.SelectedIndex = _equipmentCardViewModel.TypeIndex;

            else 
                Types.SelectedIndex = Types.SelectedIndex;
        }

        /// <summary>
        /// Same as MarksFocused, for the Categories picker.
        /// </summary>
        private void CategoriesFocused(object sender, FocusEventArgs e)
        {
            if (!e.IsFocused) return;
            
            _isCategoryUndefinedSelected = Categories.SelectedIndex == -1;
            
            if (Device.RuntimePlatform != Device.iOS) 
                Categories.SelectedItem = null;
        }
        /// <summary>
        /// Same order of branches as MarksUnfocused, using the view model's CategoryIndex.
        /// </summary>
        private void CategoriesUnfocused(object sender, FocusEventArgs e)
        {
            if (e.IsFocused) return;

            if (Device.RuntimePlatform == Device.iOS && !_isCategoriesCanClose)
                Categories.Focus();

            else if (string.IsNullOrEmpty(Categories.Text) && _isCategoryUndefinedSelected)
                _equipmentCardViewModel.CategoryIndex = 0;

            else if (Categories.SelectedIndex == -1)
                Categories.SelectedIndex = _equipmentCardViewModel.CategoryIndex;

            else 
                Categories.SelectedIndex = Categories.SelectedIndex;
        }

        /// <summary>
        /// Allows the picker to close before the view model adds the new entry, so the iOS unfocus
        /// handler does not pull focus back.
        /// </summary>
        private void AddEquipmentMarkClicked(object sender, EventArgs e)
        {
            _isMarksCanClose = true;
            _equipmentCardViewModel.AddEquipmentMark();
        }
        private void AddEquipmentTypeClicked(object sender, EventArgs e)
        {
            _isTypesCanClose = true;
            _equipmentCardViewModel.AddEquipmentType();
        }
        private void AddEquipmentCategoryClicked(object sender, EventArgs e)
        {
            _isCategoriesCanClose = true;
            _equipmentCardViewModel.AddEquipmentCategory();
        }

        /// <summary>
        /// The work is posted to the main thread because it changes layout and bindable properties.
        /// </summary>
        private void CalculateEditorHeight()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_isKeyboardVisible && RichEditor.IsFocused)
                {
                    IsObservationsEditing = true;
                    // The editor fills what the keyboard leaves of the page; for example, a page
                    // height of 800 with a 300 keyboard gives an editor 500 high.
                    RichEditor.HeightRequest = Height - _keyboardHeight;
                    return;
                }
                
                // The earlier state is kept so the scroll below runs only when the editor leaves
                // its expanded state, not on every collapse call.
                var isEditorEnabled = IsObservationsEditing;

                IsObservationsEditing = false;
                // Collapsed editor height is a fixed 300 units.
                RichEditor.HeightRequest = 300; 
                
                // Scrolls down by the page height without animation, and the returned task is not
                // awaited.
                if (isEditorEnabled)
                    ScrollView.ScrollToAsync(0, Height, false);
            });
        }
    }
}
