/*
 * Code-behind for a content view whose layout comes from compiled XAML, with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Details
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCardInterventionAddressView : ContentView
    {
        public CustomerCardInterventionAddressView()
        {
            // Builds the controls declared in the XAML; nothing else is set up here.
            InitializeComponent();
        }
    }
}
