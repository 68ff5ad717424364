/*
 * Code-behind for a content view whose whole layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Details
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCardContactView : ContentView
    {
        public CustomerCardContactView ()
		{
			InitializeComponent ();            
		}
	}
}
