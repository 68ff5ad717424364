/*
 * A Xamarin.Forms Entry subclass that holds a settable SfRichTextEditor reference.
 */
namespace Syncfusion.XForms.RichTextEditor
{
    class CustomEntry : Xamarin.Forms.Entry
    {
        internal CustomEntry()
        {

        }

        internal SfRichTextEditor RichTextEditor { get; set; }
    }
}
