/*
 * Stores the toolbar's colors and scroll-button visibility as bindable properties and applies each
 * change to the toolbar views of the owning editor. Every change callback has two paths. When the
 * property was set on an SfRichTextEditor, the callback copies the value onto that editor's
 * ToolbarSettings, and that assignment fires the same callback again with the settings object as
 * sender. When the property was set on the settings object, the callback recolors toolbar children
 * through Parent, and on iOS several callbacks also pass the settings to the native view through
 * the IFormatter dependency service.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BindableObject = Xamarin.Forms.BindableObject;
using BindingMode = Xamarin.Forms.BindingMode;
using Syncfusion.SfButtons.XForms;
using Syncfusion.SfComboBox.XForms;
using IFormatter = Syncfusion.XForms.RichTextEditor.IFormatter;

namespace Syncfusion.XForms.RichTextEditor
{
    /// <summary>
    /// The <see cref="ToolbarSettings"/> class defines the customization options available for the toolbar 
    /// of the <see cref="SfRichTextEditor"/> control, enabling you to modify its background and border colors,
    /// divider and popup border colors, and other visual properties according to your application's requirements.
    /// </summary>
    public class ToolbarSettings : BindableObject
    {
        /// <summary>
        /// Identifies the <see cref="ToolbarBackgroundColor"/> bindable property. For more details, refer to 
        /// <see cref="BindableProperty"/>.
        /// </summary>
        public static readonly BindableProperty ToolbarBackgroundColorProperty =

            BindableProperty.Create(nameof(ToolbarBackgroundColor), typeof(Color), typeof(ToolbarSettings), Color.FromHex("#FAFAFA"),
                propertyChanged: OnToolbarBackgroundColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="BackgroundColor"/> bindable property. For more details, refer to 
        /// <see cref="BindableProperty"/>.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =

            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(ToolbarSettings), Color.FromHex("#FAFAFA"),
                propertyChanged: OnBackgroundColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="TextColor"/> bindable property. For more details, refer to 
        /// <see cref="BindableProperty"/>.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =

            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ToolbarSettings), Color.FromHex("#DE333333"),
                propertyChanged: OnTextColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The property of the toggle color for the toolbar buttons.
        /// </summary>
        internal static readonly BindableProperty ButtonToggleColorProperty =

            BindableProperty.Create(nameof(ButtonToggleColor), typeof(Color), typeof(ToolbarSettings), Color.FromHex("#DE333333"),
                propertyChanged: OnButtonSelectionColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The property of toolbar border
        /// </summary>
        internal static readonly BindableProperty ToolbarBorderColorProperty =

            BindableProperty.Create(nameof(ToolbarBorderColor), typeof(Color), typeof(ToolbarSettings), Color.FromRgba(0, 0, 0, 0.12),
                BindingMode.OneWay, null, OnToolbarBorderColorChanged);

        /// <summary>
        /// The property of the divider color.
        /// </summary>
        internal static readonly BindableProperty ToolbarLineSeparatorColorProperty =

            BindableProperty.Create(nameof(ToolbarLineSeparatorColor), typeof(Color), typeof(ToolbarSettings), Color.LightGray, propertyChanged: OnToolbarDividerColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The property of the popup border color.
        /// </summary>
        internal static readonly BindableProperty PopupBorderColorProperty =

            BindableProperty.Create(nameof(ToolbarLineSeparatorColor), typeof(Color), typeof(ToolbarSettings), Color.LightGray, propertyChanged: OnPopupBorderColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// The property of the color button selection color.
        /// </summary>
        internal static readonly BindableProperty ColorButtonSelectionColorProperty =

            BindableProperty.Create(nameof(ColorButtonSelectionColor), typeof(Color), typeof(ToolbarSettings), Color.FromHex("#DE333333"),
                propertyChanged: OnColorButtonSelectionColorChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="IsScrollButtonVisible"/> bindable property. For more details, refer to 
        /// <see cref="BindableProperty"/>.
        /// </summary>
        public static readonly BindableProperty IsScrollButtonVisibleProperty =

            BindableProperty.Create(nameof(IsScrollButtonVisible), typeof(bool), typeof(ToolbarSettings), false,
                propertyChanged: IsScrollButtonVisiblePropertyChanged, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Gets or sets the background color of the toolbar.
        /// </summary>
        /// <value>
        /// The background color of the toolbar.
        /// </value>
        /// <code>
        /// this.richTextEditor.ToolbarSettings.ToolbarBackgroundColor = Color.FromHex("#FAFAFA");
        /// </code>
        public Color ToolbarBackgroundColor
        {
            get
            {
                return (Color)GetValue(ToolbarBackgroundColorProperty);
            }

            set
            {
                // Going through SetValue lets Xamarin.Forms run OnToolbarBackgroundColorChanged,
                // which it calls only when the new color differs from the stored one, so the
                // default color is never applied by the callback.
                SetValue(ToolbarBackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the background color of the toolbar items in the toolbar, 
        /// including the <b>Bold</b>, <b>Italic</b>, <b>Underline</b>, <b>Strikethrough</b>, 
        /// <b>Unordered list</b>, <b>Ordered list</b>, <b>Text alignment</b>, and <b> Indent </b>.
        /// </summary>
        /// <value>
        /// The background color of the toolbar items in the toolbar.
        /// </value>
        /// <code>
        /// this.richTextEditor.ToolbarSettings.BackgroundColor = Color.White;
        /// </code>
        public Color BackgroundColor
        {
            get
            {
                return (Color)GetValue(BackgroundColorProperty);
            }

            set
            {
                // Triggers OnBackgroundColorChanged, which repaints each toolbar item button whose
                // background differs from the new color and leaves the rest alone.
                SetValue(BackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the text 
        /// <see cref="SfToolbarItem"/> in the toolbar.
        /// </summary>
        /// <value>
        /// The color of the text of the toolbar.
        /// </value>
        /// <remarks>
        /// The <see cref="TextColor"/> of the underlying <see cref="SfToolbarItem"/> 
        /// is displayed by the <see cref="TextColor"/> property. 
        /// </remarks>
        /// <code>
        /// this.richTextEditor.ToolbarSettings.TextColor = Color.Black;
        /// </code>
        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }

            set
            {
                // Triggers OnTextColorChanged. Items whose button text already has this color are
                // skipped there, so assigning the current color repaints nothing.
                SetValue(TextColorProperty, value);
            }
        }

        /// <summary>
        /// The editor these settings belong to. Most callbacks below act only when Parent and its
        /// Toolbar are both non-null, so values assigned before the toolbar exists are stored but
        /// not painted until they change again.
        /// </summary>
        internal SfRichTextEditor Parent { get; set; }

        /// <summary>
        /// Backed by a bindable property, so an assignment runs OnToolbarBorderColorChanged. When
        /// the assignment is made on a settings object, only the iOS native refresh happens and no
        /// managed view is recolored.
        /// </summary>
        internal Color ToolbarBorderColor
        {
            get { return (Color)GetValue(ToolbarBorderColorProperty); }
            set { SetValue(ToolbarBorderColorProperty, value); }
        }

        /// <summary>
        /// Only the editor-side path of OnToolbarDividerColorChanged paints anything. Setting this
        /// on the settings object itself just stores the value.
        /// </summary>
        internal Color ToolbarLineSeparatorColor
        {
            get { return (Color)GetValue(ToolbarLineSeparatorColorProperty); }
            set { SetValue(ToolbarLineSeparatorColorProperty, value); }
        }

        /// <summary>
        /// OnPopupBorderColorChanged has no settings-object branch, so assigning this property only
        /// stores the color and redraws nothing.
        /// </summary>
        internal Color PopupBorderColor
        {
            get
            {
                return (Color)GetValue(PopupBorderColorProperty);
            }

            set
            {
                SetValue(PopupBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the scroll buttons in the toolbar.
        /// </summary>
        /// <value>
        /// The visibility of the scroll buttons in the toolbar.
        /// </value>
        /// <remarks>
        /// The <see cref="IsScrollButtonVisible"/> property determines the visibility of the scroll buttons on the 
        /// <see cref="SfRichTextEditor"/>. The default value is <see langword="false"/>.
        /// </remarks>
        /// <code>
        /// this.richTextEditor.ToolbarSettings.IsScrollButtonVisible = true;
        /// </code>
        public bool IsScrollButtonVisible
        {
            get
            {
                return (bool)GetValue(IsScrollButtonVisibleProperty);
            }

            set
            {
                // Fires IsScrollButtonVisiblePropertyChanged, which shows or hides the managed
                // scroll buttons on non-iOS platforms and calls EnableScroll on the native view on
                // iOS.
                SetValue(IsScrollButtonVisibleProperty, value);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification. It is filled from
        /// ButtonToggleColorProperty when that property is set on an editor, and assigning it
        /// directly triggers nothing.
        /// </summary>
        internal Color ButtonToggleColor { get; set; }

        /// <summary>
        /// A plain auto-property like ButtonToggleColor. It mirrors
        /// ColorButtonSelectionColorProperty only when that property is set on an editor whose
        /// toolbar exists.
        /// </summary>
        internal Color ColorButtonSelectionColor { get; set; }

        /// <summary>
        /// Acts only when the property is set on an editor. It copies the color into the
        /// ButtonToggleColor auto-property and redraws nothing. A value set on the settings object
        /// itself is left in the bindable store and not copied.
        /// </summary>
        private static void OnButtonSelectionColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                // Requires the editor's settings, their Parent and the toolbar. Before the toolbar
                // is built, the value stays only on the editor.
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    toolbarSettings.ButtonToggleColor = (Color)newValue;
                }
            }
        }

        /// <summary>
        /// On the editor path, paints the toolbar grid's border and bottom border, then stores the
        /// color on the settings object. On the settings-object path, only refreshes the iOS native
        /// view.
        /// </summary>
        private static void OnToolbarBorderColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    (toolbarSettings.Parent.GetToolbarContainer().ToolbarGridBorder).BackgroundColor = (Color)newValue;
                    (toolbarSettings.Parent.GetToolbarContainer().ToolbarGridBottomBorder).BackgroundColor = (Color)newValue;
                    // Writing the settings object's bindable property re-enters this method on the
                    // else path. That path sends the settings to the native view on iOS, so a
                    // single editor-side change both recolors the managed borders and updates iOS.
                    toolbarSettings.Parent.ToolbarSettings.ToolbarBorderColor = (Color)newValue;
                }
            }
            else
            {
                var toolbarSettings = bindable as ToolbarSettings;
                // This path recolors no managed view. The IFormatter call runs only on iOS, once
                // the settings are attached to an editor whose toolbar exists.
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null && Device.RuntimePlatform == Device.iOS)
                {
                    DependencyService.Get<IFormatter>().SetToolbarSettings(toolbarSettings.Parent.SFRTEView.NativeObject);
                }
            }
        }

        /// <summary>
        /// Reacts only when the property is set on an editor. It walks the toolbar's direct
        /// children and has no settings-object branch.
        /// </summary>
        private static void OnToolbarDividerColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    foreach (var item in toolbarSettings.Parent.Toolbar.Children)
                    {
                        // Only Label children take the new color. Buttons, combo boxes and any
                        // other children keep their current background.
                        if (item is Label)
                        {
                            (item as Label).BackgroundColor = (Color)newValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the color from the editor onto its settings object. That assignment re-enters
        /// this method with the settings object as sender, which matches neither branch and so ends
        /// without drawing.
        /// </summary>
        private static void OnPopupBorderColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    toolbarSettings.PopupBorderColor = (Color)newValue;
                }
            }
        }

        /// <summary>
        /// Copies the editor-level value into the ColorButtonSelectionColor auto-property once the
        /// toolbar exists. Nothing is repainted here.
        /// </summary>
        private static void OnColorButtonSelectionColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    toolbarSettings.ColorButtonSelectionColor = (Color)newValue;
                }
            }
        }

        /// <summary>
        /// The editor path forwards the color to the settings object. The settings path then paints
        /// the toolbar, the toolbar grid, the sub-toolbar grid and the sub-toolbar so that they
        /// share one background.
        /// </summary>
        private static void OnToolbarBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    // Assigning through the settings object re-enters this method on the else
                    // path, which does the actual painting. The editor path itself touches no
                    // view.
                    toolbarSettings.ToolbarBackgroundColor = (Color)newValue;
                }
            }
            else
            {
                var toolbarSettings = bindable as ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    (toolbarSettings.Parent.Toolbar).BackgroundColor = (Color)newValue;
                    (toolbarSettings.Parent.GetToolbarContainer().ToolbarGrid).BackgroundColor = (Color)newValue;
                    (toolbarSettings.Parent.GetToolbarContainer().SubToolbarGrid).BackgroundColor = (Color)newValue;
                    (toolbarSettings.Parent.GetToolbarContainer().SubToolbar).BackgroundColor = (Color)newValue;
                    // After the managed views are painted, iOS also needs the native view
                    // refreshed. That happens only when SFRTEView and its NativeObject exist,
                    // otherwise the managed colors alone change.
                    if (Device.RuntimePlatform == Device.iOS && toolbarSettings != null && toolbarSettings.Parent != null 
                        && toolbarSettings.Parent.SFRTEView != null && toolbarSettings.Parent.SFRTEView.NativeObject != null)
                    {
                        DependencyService.Get<IFormatter>().SetToolbarSettings(toolbarSettings.Parent.SFRTEView.NativeObject);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the item background color. It changes each toolbar item button and, when a theme
        /// is applied or the platform is UWP, also that item's borders or combo-box parts, then
        /// refreshes the iOS native view.
        /// </summary>
        private static void OnBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    toolbarSettings.BackgroundColor = (Color)newValue;
                }
            }
            else
            {
                var toolbarSettings = bindable as ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    // Items whose Button is null, or whose button already has the new background,
                    // are skipped. This way a repeated assignment of the same color does no work.
                    foreach (var item in toolbarSettings.Parent.Toolbar.ToolbarItems)
                    {
                        if (item.Button != null && item.Button.BackgroundColor != (Color)newValue)
                        {
                            item.Button.BackgroundColor = (Color)newValue;
                            item.Button.BackgroundColor = (Color)newValue;
                            // With a theme applied, or on UWP, borders are painted in the same
                            // color as the background. Button items set both their Border and the
                            // button border. Combo boxes set their field, drop-down list and
                            // drop-down button instead.
                            if (toolbarSettings.Parent.IsThemeApplied || Device.RuntimePlatform == Device.UWP)
                            {
                                if (item is SfButtonItemExt)
                                {
                                    (item as SfButtonItemExt).Border.BorderColor = (Color)newValue;
                                    (item as SfButtonItemExt).Border.BackgroundColor = (Color)newValue;
                                    item.Button.BorderColor = (Color)newValue;
                                }
                                else if (item is SfComboBoxExt)
                                {
                                    (item as SfComboBoxExt).ComboBox.BackgroundColor = (Color)newValue;
                                    (item as SfComboBoxExt).ComboBox.DropDownBackgroundColor = (Color)newValue;
                                    (item as SfComboBoxExt).ComboBox.DropDownButtonSettings.BackgroundColor = (Color)newValue;
                                }
                                else if (item != null)
                                    item.Button.BorderColor = (Color)newValue;
                            }
                        }
                    }
                }
                // This iOS refresh sits outside the toolbar check above and has its own null
                // checks. It runs whenever Parent, SFRTEView and NativeObject exist, even if
                // Toolbar is null.
                if (Device.RuntimePlatform == Device.iOS && toolbarSettings != null && toolbarSettings.Parent != null
                    && toolbarSettings.Parent.SFRTEView != null && toolbarSettings.Parent.SFRTEView.NativeObject != null)
                {
                    DependencyService.Get<IFormatter>().SetToolbarSettings(toolbarSettings.Parent.SFRTEView.NativeObject);
                }
            }
        }

        /// <summary>
        /// Mirrors OnBackgroundColorChanged for text. The editor path forwards the value, and the
        /// settings path recolors each button's text and, under a theme or on UWP, combo-box text,
        /// then refreshes iOS.
        /// </summary>
        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    toolbarSettings.TextColor = (Color)newValue;
                }
            }
            else
            {
                var toolbarSettings = bindable as ToolbarSettings;
                if (toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.Toolbar != null)
                {
                    foreach (var item in toolbarSettings.Parent.Toolbar.ToolbarItems)
                    {
                        // Buttons that are missing or already use this text color are skipped, so
                        // only items that actually change are touched.
                        if (item.Button != null && item.Button.TextColor != (Color)newValue)
                        {
                            item.Button.TextColor = (Color)newValue;
                            // Under a theme or on UWP, combo boxes also get the color for both
                            // their field text and their drop-down list text.
                            if (toolbarSettings.Parent.IsThemeApplied || Device.RuntimePlatform == Device.UWP)
                            {
                                if (item is SfComboBoxExt)
                                {
                                    (item as SfComboBoxExt).ComboBox.TextColor = (Color)newValue;
                                    (item as SfComboBoxExt).ComboBox.DropDownTextColor = (Color)newValue;
                                }
                                else if (item != null)
                                    item.Button.TextColor = (Color)newValue;
                            }
                        }
                    }
                    // Unlike the background callback, this iOS refresh sits inside the toolbar
                    // check. It therefore runs only once the toolbar exists and SFRTEView has a
                    // native object.
                    if (Device.RuntimePlatform == Device.iOS && toolbarSettings != null && toolbarSettings.Parent != null && toolbarSettings.Parent.SFRTEView != null && toolbarSettings.Parent.SFRTEView.NativeObject != null)
                    {
                        DependencyService.Get<IFormatter>().SetToolbarSettings(toolbarSettings.Parent.SFRTEView.NativeObject);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the scroll buttons. Non-iOS platforms toggle the editor's managed left
        /// and right buttons, and iOS passes the flag to the native view.
        /// </summary>
        private static void IsScrollButtonVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SfRichTextEditor)
            {
                var toolbarSettings = (bindable as SfRichTextEditor).ToolbarSettings;

                if (toolbarSettings != null)
                {
                    // Forwarding to the settings object re-enters this method on the else path.
                    // Unlike the color callbacks, this branch does not wait for Parent or Toolbar.
                    toolbarSettings.IsScrollButtonVisible = (bool)newValue;
                }
            }
            else
            {
                var toolbarSettings = bindable as ToolbarSettings;
                // Nothing happens until the settings are attached to an editor through Parent.
                if (toolbarSettings.Parent != null)
                {
                    // Non-iOS platforms drive the managed leftButton and rightButton. iOS uses the
                    // native view instead, and only when its NativeObject exists.
                    if (Device.RuntimePlatform != Device.iOS)
                    {
                        // Buttons are shown only when this flag and the editor's ShowToolbar are
                        // both true. For example, IsScrollButtonVisible true with ShowToolbar
                        // false falls to the hide path below.
                        if (toolbarSettings.IsScrollButtonVisible == true && toolbarSettings.Parent.ShowToolbar == true)
                        {
                            // Both buttons must exist before either one is touched, so a partly
                            // built editor is left unchanged.
                            if (toolbarSettings.Parent.leftButton != null && toolbarSettings.Parent.rightButton != null)
                            {
                                toolbarSettings.Parent.rightButton.IsVisible = true;
                                toolbarSettings.Parent.leftButton.IsVisible = true;
                            }
                        }
                        else if (toolbarSettings.Parent.leftButton != null && toolbarSettings.Parent.rightButton != null)
                        {
                            // The hide path also disables both buttons. The show path above
                            // changes only their visibility.
                            toolbarSettings.Parent.rightButton.IsVisible = false;
                            toolbarSettings.Parent.leftButton.IsVisible = false;
                            toolbarSettings.Parent.rightButton.IsEnabled = false;
                            toolbarSettings.Parent.leftButton.IsEnabled = false;
                        }
                    }
                    else if (toolbarSettings.Parent.SFRTEView.NativeObject != null)
                    {
                        // Calls EnableScroll with the new flag, so iOS turns scrolling on or off
                        // without touching any managed button.
                        DependencyService.Get<IFormatter>().EnableScroll(toolbarSettings.Parent.SFRTEView.NativeObject, (bool)newValue);
                    }
                }
            }
        }
    }
}
