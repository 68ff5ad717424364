// Stand-in for Syncfusion SfAutoComplete (Syncfusion.SfAutoComplete.XForms): a plain Xamarin.Forms Entry whose typed text selects the matching item of its data source.
using System;
using System.Collections;
using System.Reflection;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SfAutoComplete : Entry
    {
        public static readonly BindableProperty DataSourceProperty =
            BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete), null,
                propertyChanged: OnDataSourceChanged);

        public static readonly BindableProperty DisplayMemberPathProperty =
            BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(SfAutoComplete), null);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfAutoComplete), -1, BindingMode.TwoWay,
                propertyChanged: OnSelectedIndexChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay,
                propertyChanged: OnSelectedItemChanged);

        private bool _isShowingSelection;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>
        /// Name of the item property shown as text; the item's ToString() when empty.
        /// </summary>
        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Typed text that equals an item's display text (case ignored) selects that item; text
        /// that no longer matches the selected item clears the selection.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName != TextProperty.PropertyName || _isShowingSelection)
                return;

            // Only typed text that equals an item's display text, case ignored, selects that item,
            // and no list of suggestions is ever shown, unlike Syncfusion SfAutoComplete, which
            // drops down the items that match the typed text.
            var match = FindItem(Text);
            if (match != null)
                SelectedItem = match;
            else if (SelectedItem != null)
                SelectedItem = null;
        }

        private static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var autoComplete = (SfAutoComplete)bindable;
            autoComplete.SelectedItem = autoComplete.ItemAt(autoComplete.SelectedIndex);
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var autoComplete = (SfAutoComplete)bindable;
            autoComplete.SelectedItem = autoComplete.ItemAt((int)newValue);
        }

        /// <summary>
        /// The selection shows its text in the field. A cleared selection keeps the text and reports
        /// it as the value, so an emptied field reports an empty string.
        /// </summary>
        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var autoComplete = (SfAutoComplete)bindable;
            autoComplete.SelectedIndex = autoComplete.IndexOf(newValue);

            if (newValue != null)
            {
                autoComplete._isShowingSelection = true;
                autoComplete.Text = autoComplete.DisplayText(newValue);
                autoComplete._isShowingSelection = false;
            }

            autoComplete.SelectionChanged?.Invoke(autoComplete, new SelectionChangedEventArgs(newValue ?? autoComplete.Text ?? string.Empty));
        }

        private object ItemAt(int index)
        {
            if (DataSource == null || index < 0)
                return null;

            var i = 0;
            foreach (var item in DataSource)
            {
                if (i++ == index)
                    return item;
            }
            return null;
        }

        private int IndexOf(object value)
        {
            if (DataSource == null || value == null)
                return -1;

            var i = 0;
            foreach (var item in DataSource)
            {
                if (Equals(item, value))
                    return i;
                i++;
            }
            return -1;
        }

        private object FindItem(string text)
        {
            if (DataSource == null || string.IsNullOrEmpty(text))
                return null;

            foreach (var item in DataSource)
            {
                if (string.Equals(DisplayText(item), text.Trim(), StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            return null;
        }

        private string DisplayText(object item)
        {
            if (item == null)
                return string.Empty;
            if (string.IsNullOrEmpty(DisplayMemberPath))
                return item.ToString();

            var property = item.GetType().GetRuntimeProperty(DisplayMemberPath);
            return property?.GetValue(item)?.ToString() ?? string.Empty;
        }
    }
}
