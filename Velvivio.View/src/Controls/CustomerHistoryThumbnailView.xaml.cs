/*
 * Renders a history view model and all its descendants as nested views: each view binds to its
 * model, then recursively adds one child view per entry in Children to ChildrenContainer.
 */
using Xamarin.Forms;
using Velvivio.ViewModel.Customer.History;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Controls
{
    public partial class CustomerHistoryThumbnailView : ContentView
    {
        public CustomerHistoryThumbnailView(ICustomerHistoryThumbnailViewModel customerHistoryThumbnailViewModel)
        {
            InitializeComponent();

            this.BindingContext = customerHistoryThumbnailViewModel;

            // Null Children makes this view a leaf with an empty container.
            if (customerHistoryThumbnailViewModel.Children == null) return;

            foreach (ICustomerHistoryThumbnailViewModel item in customerHistoryThumbnailViewModel.Children)
            {
                var view = new CustomerHistoryThumbnailView(item) { Margin = 3 };
                this.ChildrenContainer.Children.Add(view);
            }
        }
    }
}
