using Velvivio.Toolkit.ViewModel;
using Xamarin.Forms;

namespace Velvivio.ViewModel
{
    /// <summary>
    /// Kind of item in Main List
    /// </summary>
    public class MenuItem : ViewModelBase
    {
        /// <summary>
        /// Initialize new instance of <see cref="MenuItem"/>
        /// </summary>
        /// <param name="identifier">
        /// The identifier of the Menu item
        /// </param>
        /// <param name="title">
        /// Title of element
        /// </param>
        /// <param name="icon">
        /// Icon
        /// </param>
        /// <param name="hasSeparatorAfter">
        /// Check if the item has a separator just after it
        /// </param>
        /// <param name="hasCheckbox">
        /// Check if the item has a checkbox
        /// </param>
        /// <param name="isChecked">
        /// Check if the item is checked
        /// </param>
        public MenuItem(MenuItemIdentifierEnum identifier, string title, string icon, bool hasSeparatorAfter = false, bool hasCheckbox = false, bool isChecked = false)
        {
            // Identifier, title, icon and separator are fixed after construction; only HasCheckbox
            // and Checked can change.
            Identifier = identifier;
            Title = title;
            IconSource = icon;
            HasSeparatorAfter = hasSeparatorAfter;
            HasCheckbox = hasCheckbox;
            Checked = isChecked;
        }

        /// <summary>
        /// Check if the item is checked
        /// </summary>
        private bool _checked;

        /// <summary>
        /// Get the identifier
        /// </summary>
        public MenuItemIdentifierEnum Identifier { get; }

        /// <summary>
        /// Get the title of element
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Get the icon
        /// </summary>
        public string IconSource { get; }

        /// <summary>
        /// Check if the item has a separator just after it
        /// </summary>
        public bool HasSeparatorAfter { get; }

        /// <summary>
        /// Check if the item has a checkbox
        /// </summary>
        public bool HasCheckbox { get; set; }

        /// <summary>
        /// Check if the item is checked
        /// </summary>
        public bool Checked
        {
            get => _checked;
            // Raises change notification on every set, even when the value is unchanged.
            set
            {
                _checked = value;
                RaisePropertyChanged();
            }
        }
    }
}
