// Stand-in for Syncfusion SfRichTextEditor: a plain Xamarin.Forms Editor whose text is the HTML content; its toolbar is kept beside it, not drawn, since an Editor holds no children.
using System.Collections.Generic;
using Syncfusion.SfButtons.XForms;
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    public class SfRichTextEditor : Editor
    {
        /// <summary>
        /// HtmlText is shown as raw markup in a plain Editor here, unlike Syncfusion
        /// SfRichTextEditor, which renders the HTML as formatted text.
        /// </summary>
        public static readonly BindableProperty HtmlTextProperty =
            BindableProperty.Create(nameof(HtmlText), typeof(string), typeof(SfRichTextEditor), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfRichTextEditor)bindable).Text = (string)newValue);

        public static readonly BindableProperty ShowToolbarProperty =
            BindableProperty.Create(nameof(ShowToolbar), typeof(bool), typeof(SfRichTextEditor), true,
                propertyChanged: (bindable, oldValue, newValue) => ((SfRichTextEditor)bindable).GetToolbarContainer().IsVisible = (bool)newValue);

        internal Button leftButton;
        internal Button rightButton;

        private readonly ToolbarContainer _toolbarContainer;
        private ToolbarSettings _toolbarSettings;

        public SfRichTextEditor()
        {
            Toolbar = new RichTextToolbar();
            // No toolbar item gets a Clicked handler, so Bold, Italic, Underline, the font sizes
            // and the lists change nothing in the text, unlike Syncfusion's toolbar, which formats
            // the selected text.
            Toolbar.AddItem(new SfButtonItemExt(RichTextEditorResourceManager.GetString("Bold", "Bold")));
            Toolbar.AddItem(new SfButtonItemExt(RichTextEditorResourceManager.GetString("Italic", "Italic")));
            Toolbar.AddItem(new SfButtonItemExt(RichTextEditorResourceManager.GetString("Underline", "Underline")));
            Toolbar.AddSeparator();
            Toolbar.AddItem(new SfComboBoxExt(RichTextEditorResourceManager.GetString("FontSize", "Font size"), new List<string> { "8", "10", "12", "14", "18", "24", "36" }));
            Toolbar.AddSeparator();
            Toolbar.AddItem(new SfButtonItemExt(RichTextEditorResourceManager.GetString("BulletList", "Bullet list")));
            Toolbar.AddItem(new SfButtonItemExt(RichTextEditorResourceManager.GetString("NumberList", "Number list")));

            var toolbarScroll = new ScrollView { Orientation = Xamarin.Forms.ScrollOrientation.Horizontal, Content = Toolbar };
            leftButton = new SfButton { Text = "<", IsVisible = false };
            rightButton = new SfButton { Text = ">", IsVisible = false };
            leftButton.Clicked += (sender, e) => toolbarScroll.ScrollToAsync(toolbarScroll.ScrollX - toolbarScroll.Width / 2, 0, false);
            rightButton.Clicked += (sender, e) => toolbarScroll.ScrollToAsync(toolbarScroll.ScrollX + toolbarScroll.Width / 2, 0, false);

            _toolbarContainer = new ToolbarContainer(leftButton, toolbarScroll, rightButton);
            ToolbarSettings = new ToolbarSettings();
        }

        /// <summary>
        /// The HTML content; the same value as Text.
        /// </summary>
        public string HtmlText
        {
            get => (string)GetValue(HtmlTextProperty);
            set => SetValue(HtmlTextProperty, value);
        }

        public bool ShowToolbar
        {
            get => (bool)GetValue(ShowToolbarProperty);
            set => SetValue(ShowToolbarProperty, value);
        }

        /// <summary>
        /// The colours of the toolbar. Settings given here are applied at once and then follow
        /// their own changes.
        /// </summary>
        public ToolbarSettings ToolbarSettings
        {
            get => _toolbarSettings;
            set
            {
                if (_toolbarSettings != null)
                    _toolbarSettings.Parent = null;

                _toolbarSettings = value;

                if (_toolbarSettings != null)
                {
                    _toolbarSettings.Parent = this;
                    ApplyToolbarSettings();
                }
            }
        }

        internal RichTextEditorView SFRTEView { get; } = new RichTextEditorView();

        internal bool IsThemeApplied { get; set; }

        internal RichTextToolbar Toolbar { get; }

        internal ToolbarContainer GetToolbarContainer() => _toolbarContainer;

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Written back only when it differs, so a one-way binding that set it stays.
            if (propertyName == TextProperty.PropertyName && HtmlText != Text)
                HtmlText = Text;
        }

        private void ApplyToolbarSettings()
        {
            var settings = _toolbarSettings;

            _toolbarContainer.ToolbarGridBorder.BackgroundColor = settings.ToolbarBorderColor;
            _toolbarContainer.ToolbarGridBottomBorder.BackgroundColor = settings.ToolbarBorderColor;
            _toolbarContainer.ToolbarGrid.BackgroundColor = settings.ToolbarBackgroundColor;
            _toolbarContainer.SubToolbarGrid.BackgroundColor = settings.ToolbarBackgroundColor;
            _toolbarContainer.SubToolbar.BackgroundColor = settings.ToolbarBackgroundColor;
            Toolbar.BackgroundColor = settings.ToolbarBackgroundColor;

            foreach (var item in Toolbar.ToolbarItems)
            {
                item.Button.BackgroundColor = settings.BackgroundColor;
                item.Button.TextColor = settings.TextColor;
            }

            var showScrollButtons = settings.IsScrollButtonVisible && ShowToolbar;
            leftButton.IsVisible = showScrollButtons;
            rightButton.IsVisible = showScrollButtons;
        }
    }
}
