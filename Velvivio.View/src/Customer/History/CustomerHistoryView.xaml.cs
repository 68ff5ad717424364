/*
 * Builds a customer's history as a stack of thumbnail views inside the Container layout, with a
 * "load more" label kept as the last child. Initialization only stores the customer id and returns
 * a post-init step. That step resets the view model and the container on the main thread, loads
 * the first page, and then appends the thumbnails and the label. Tapping the label loads further
 * pages through the same view model and inserts them above the label. The view model is shared by
 * both paths, and LoadHistory is called each time without an explicit offset.
 */
using System;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.View.Controls;
using Velvivio.ViewModel.Customer.History;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Customer.History
{
    public partial class CustomerHistoryView : ContentPage, ICustomerHistoryView
    {
        private readonly ICustomerHistoryViewModel _customerHistoryViewModel;
        /// <summary>
        /// Stored by Initialization so the load-more tap can ask for more history of the same
        /// customer.
        /// </summary>
        private System.Guid _customerId;

        public CustomerHistoryView(ICustomerHistoryViewModel customerHistoryViewModel)
        {
            InitializeComponent();

            _customerHistoryViewModel = customerHistoryViewModel;
            BindingContext = _customerHistoryViewModel;
        }

        public CustomInitialization Initialization(System.Guid customerId)
        {
            _customerId = customerId;

            return CustomInitialization.CreatePostInit(async () =>
            {
                // The reset runs on the main thread, so the background flow waits on this
                // completion source. This keeps LoadHistory from starting until StartItems is 0
                // and the old children are gone.
                var resetDone = new System.Threading.Tasks.TaskCompletionSource<bool>();
                Device.BeginInvokeOnMainThread(() =>
                {
                    _customerHistoryViewModel.IsResultFound = true;
                    _customerHistoryViewModel.ShowItems = false;
                    _customerHistoryViewModel.IsActionRunning = true;
                    _customerHistoryViewModel.StartItems = 0;
                    Container.Children.Clear();
                    resetDone.SetResult(true);
                });
                await resetDone.Task;

                var (count, items) = await _customerHistoryViewModel.LoadHistory(customerId);

                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var item in items)
                    {
                        var customerHistoryThumbnailView = new CustomerHistoryThumbnailView(item);
                        Container.Children.Add(customerHistoryThumbnailView);
                    }

                    // The label is added after the thumbnails and must stay the last child,
                    // because later inserts and the count checks depend on that position.
                    Container.Children.Add(BuildLoadMoreLabel());

                    // Children.Count - 1 is the number of thumbnails, not counting the label. For
                    // example, with 10 thumbnails shown and a count of 25, 10 != 25, so "load
                    // more" stays visible. Once the two values are equal, the label is hidden.
                    _customerHistoryViewModel.ShowLoadMore = Container.Children.Count - 1 != count;
                    _customerHistoryViewModel.IsResultFound = items.Any();
                    _customerHistoryViewModel.ShowItems = true;
                    _customerHistoryViewModel.IsActionRunning = false;

                    Container.ForceLayout();
                });
            });
        }

        /// <summary>
        /// Runs when the "load more" label is tapped. It marks the view model busy, loads the next
        /// batch for the stored customer, and adds the results on the main thread.
        /// </summary>
        private async void OnLabelTapped(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => { _customerHistoryViewModel.IsActionRunning = true; });

            var (count, items) = await _customerHistoryViewModel.LoadHistory(_customerId);
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var item in items)
                {
                    var customerHistoryThumbnailView = new CustomerHistoryThumbnailView(item);
                    // Each new thumbnail is inserted at the index just before the last child,
                    // which keeps the label at the bottom.
                    Container.Children.Insert(Container.Children.Count - 1, customerHistoryThumbnailView);
                }

                // Uses the same thumbnail-count check as the first load, so the label hides once
                // the shown count reaches the count that LoadHistory returned.
                _customerHistoryViewModel.ShowLoadMore = Container.Children.Count - 1 != count;
                _customerHistoryViewModel.IsActionRunning = false;
            });
        }

        private Label BuildLoadMoreLabel()
        {
            var showLoadMoreTriedTapGestureRecognizer = new TapGestureRecognizer();
            showLoadMoreTriedTapGestureRecognizer.Tapped += OnLabelTapped;

            var label = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.LoadMore,
                FontSize = 16,
                Padding = new Thickness(0, 15, 0, 15),
                TextColor = Color.FromHex("1AB394"),
                BackgroundColor = Color.White
            };
            // The label's visibility is bound to the view model's ShowLoadMore by property name,
            // which works because the page's BindingContext is that view model.
            label.SetBinding(IsVisibleProperty, nameof(_customerHistoryViewModel.ShowLoadMore));
            label.GestureRecognizers.Add(showLoadMoreTriedTapGestureRecognizer);


            return label;
        }
    }
}
