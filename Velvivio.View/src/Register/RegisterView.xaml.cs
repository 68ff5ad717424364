/*
 * Page that builds its XAML layout, then binds it to the supplied register view model.
 */
using Velvivio.Model.View;
using Velvivio.ViewModel.Register;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Register
{
    public partial class RegisterView : Xamarin.Forms.ContentPage, IRegisterView
    {
        public RegisterView(IRegisterViewModel registerViewModel)
        {
            InitializeComponent();

            // Set after InitializeComponent so the XAML-created elements inherit this view model
            // as binding source.
            this.BindingContext = registerViewModel;
        }
    }
}
