// Stand-in for Syncfusion SfAutoComplete's selection event data: the selected item, or the text left when the selection is cleared.
using System;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
