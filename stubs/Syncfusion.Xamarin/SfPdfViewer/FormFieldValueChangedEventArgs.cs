// Stand-in for Syncfusion SfPdfViewer's form field event data (the app reads none of its members).
using System;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class FormFieldValueChangedEventArgs : EventArgs
    {
    }
}
