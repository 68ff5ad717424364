// Stand-in for the Syncfusion rich text editor's platform view holder: the native editor object a platform renderer would attach (none off a device).
namespace Syncfusion.XForms.RichTextEditor
{
    internal class RichTextEditorView
    {
        /// <summary>
        /// The platform editor the IFormatter calls act on; stays null off a device.
        /// </summary>
        internal object NativeObject { get; set; }
    }
}
