/*
 * Represents one part as a list entry whose title is the part's designation. Details is a
 * Xamarin.Forms FormattedString built once in the constructor from the reference, the manufacturer
 * and, for users with invoice rights, the public price in the context currency. Each non-empty
 * value becomes three 12-point spans in one fixed color: a bold label, a bold " : " and the plain
 * value. Every entry after the first is preceded by a newline span. IsExpanded is the only state
 * that changes, and it notifies only when the value actually differs.
 */
namespace Velvivio.ViewModel.Part
{
    using Velvivio.Model.Part;
    using Velvivio.Model.Settings.CurrencyType;
    using Velvivio.Resource;
    using Velvivio.Service;
    using Velvivio.Toolkit.Extensions;
    using Velvivio.Toolkit.ViewModel;
    using System;
    using Xamarin.Forms;

    public class PartViewModel : ViewModelBase, IPartViewModel
    {
        private const double FONT_SIZE = 12;

        #region Attributes
        private bool _isExpanded;
        /// <summary>
        /// Foreground color shared by every label, separator and value span.
        /// </summary>
        private readonly Color _color = Color.FromHex("444951");
        #endregion

        #region Constructor
        public PartViewModel(IPart part, bool userHasInvoiceRights)
        {
            Part = part;
            Details = BuildDetails(userHasInvoiceRights);
        }
        #endregion

        #region Properties
        public IPart Part
        {
            get;
        }
        public string Title
        {
            get => Part.Designation;
        }
        public FormattedString Details
        {
            get;
        }
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }
        #endregion
        #region Methods

        private FormattedString BuildDetails(bool userHasInvoiceRights)
        {
            var formatedString = new FormattedString();
            // Records whether any line has been written yet, so that later lines know to prepend a
            // newline. With an empty Reference and a set Manufacturer, the first call returns
            // false and the manufacturer line starts without a newline.
            bool added = false;

            added |= BuildFormattedString(formatedString, false, AppResources.Reference, Part.Reference);
            added |= BuildFormattedString(formatedString, added, AppResources.Manufacturer, Part.Manufacturer);

            if (userHasInvoiceRights)
            {
                // The return value is not needed because nothing follows; the price gets a leading
                // newline only if a reference or manufacturer line was written.
                BuildFormattedString(formatedString, added, AppResources.UnitPriceExclTax, Part.PublicPrice!.ToHumanReadable(Context.Instance.CurrencyType.ToSymbol()));
            }

            return formatedString;
        }

        /// <summary>
        /// Build a formatted string with 2 values formatted in the <paramref name="fs"/>
        /// <br/>Signature with new line: [new line]<paramref name="label"/> : <paramref name="value"/>
        /// <br/>Signature without the new line: <paramref name="label"/> : <paramref name="value"/>
        /// </summary>
        private bool BuildFormattedString(FormattedString fs, bool addNewLineBefore, string label, string value)
        {
            // A null or empty value adds no spans and returns false, leaving the caller's flag
            // unchanged.
            if (value.IsNullOrEmpty())
                return false;

            if (addNewLineBefore)
            {
                fs.Spans.Add(new Span { Text = Environment.NewLine, FontSize = FONT_SIZE });
            }
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = label, ForegroundColor = _color, FontSize = FONT_SIZE });
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = " : ", ForegroundColor = _color, FontSize = FONT_SIZE });
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.None, Text = value, ForegroundColor = _color, FontSize = FONT_SIZE });

            return true;

        }
        #endregion
    }
}
