/*
 * Code-behind for a page listing cached network requests: the view model comes in through the
 * constructor and becomes the binding context, and every appearance asks it to reload the list.
 */
using Autofac;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.NetworkRequestCache;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Velvivio.View.NetworkRequestCache
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkRequestCacheView : ContentPage, INetworkRequestCacheView
    {
        private readonly INetworkRequestCacheViewModel _networkRequestCacheViewModel;

        public NetworkRequestCacheView(INetworkRequestCacheViewModel networkRequestCacheViewModel)
        {
            InitializeComponent();
            _networkRequestCacheViewModel = networkRequestCacheViewModel;
            // The field and the binding context hold the same instance, so the GetList call in
            // OnAppearing changes what the XAML bindings display.
            BindingContext = networkRequestCacheViewModel;
        }
        
        /// <summary>
        /// The list is reloaded on every appearance, so returning to the page shows requests cached
        /// since the last visit.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _networkRequestCacheViewModel.GetList();
        }
    }
}
