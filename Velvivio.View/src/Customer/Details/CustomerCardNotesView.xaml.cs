/*
 * Hosts a Syncfusion rich text editor and a header layout declared in XAML, and exposes both as
 * read-only properties so other code can work with those named controls directly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Syncfusion.XForms.RichTextEditor;


namespace Velvivio.View.Customer.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCardNotesView : ContentView
    {
        public CustomerCardNotesView ()
		{
			InitializeComponent ();
		}

        public SfRichTextEditor Editor
        {
            // The named element only exists after InitializeComponent has run in the constructor.
            get { return (RichEditor); }
        }

        public StackLayout Header
        {
            get { return (StackLayoutHeader); }
        }        
	}
}
