/*
 * Content view built from compiled XAML that adds one bindable boolean, IsCollapsed, so a parent
 * page or its view model can bind to the view's collapsed state and change it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Velvivio.View.Customer.Details
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerCardNameView : ContentView
    {
        /// <summary>
        /// The default is false, so the view starts not collapsed. TwoWay as the default mode means
        /// a change made by the view also flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsCollapsedProperty =
            BindableProperty.Create(propertyName: nameof(IsCollapsed),
                                    returnType: typeof(bool),
                                    declaringType: typeof(CustomerCardNameView),
                                    defaultValue: false,
                                    defaultBindingMode: BindingMode.TwoWay);       

        public CustomerCardNameView ()
		{
			InitializeComponent ();
		}

        public bool IsCollapsed
        {
            // Goes only through GetValue and SetValue, so a binding and this property always read
            // and write the same stored value.
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }
	}
}
