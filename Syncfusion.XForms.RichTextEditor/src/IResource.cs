/*
 * Lets an implementation supply a CultureInfo through one call.
 */
using System.Globalization;

namespace Syncfusion.XForms.RichTextEditor
{
    internal interface IResource
    {
        CultureInfo GetCulture();
    }
}
