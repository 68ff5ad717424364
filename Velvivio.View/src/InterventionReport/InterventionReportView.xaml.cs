/*
 * Shows an intervention report as two tabs, items and attachments, and loads both for a given
 * report id and view source. Initialization records the id and source and returns a
 * post-initialization step that loads both tabs. While the page is displayed, cache update
 * messages reload the tabs with the same stored values. The cache subscription is added on every
 * appearance and removed on disappearance only when the navigation manager's IsLast check for this
 * view and IPlanningView is true.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;
using Velvivio.Model.View;
using Velvivio.View.InterventionReport.Attachment;
using Velvivio.View.InterventionReport.Item;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport
{
    public partial class InterventionReportView : TabbedPage, IInterventionReportView
    {
        /// <summary>
        /// One static key shared by every instance, so binding and unbinding refer to the same
        /// subscription across pages of this type.
        /// </summary>
        private static readonly object Subscriber = new object();

        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly INavigationManager _navigationManager;
        private readonly InterventionReportItemsView _itemsView;
        private readonly InterventionReportAttachmentsView _attachmentsView;
        private Guid _interventionReportId;
        private ViewSourceEnum _viewSource;

        public InterventionReportView(ICacheMessagingService cacheMessagingService, INavigationManager navigationManager, InterventionReportItemsView itemsView, InterventionReportAttachmentsView attachmentsView)
        {
            InitializeComponent();
            _cacheMessagingService = cacheMessagingService;
            _navigationManager = navigationManager;
            _itemsView = itemsView;
            _attachmentsView = attachmentsView;
            Children.Add(_itemsView);
            Children.Add(_attachmentsView);
            CurrentPage = _itemsView;
        }

        public CustomInitialization Initialization(Guid interventionReportId, ViewSourceEnum viewSource)
        {
            _interventionReportId = interventionReportId;
            _viewSource = viewSource;
            return CustomInitialization.CreatePostInit(async () => await LoadData(interventionReportId, viewSource));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The reload task is not awaited, so the callback returns before loading ends.
            _cacheMessagingService.BindUpdateCache(Subscriber, sender => { LoadData(_interventionReportId, _viewSource); });
        }
        
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_navigationManager.IsLast<IInterventionReportView, IPlanningView>())
            {
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
            }
        }

        /// <summary>
        /// Starts both tab initializations together; the returned task ends when both finish and
        /// faults if either one fails.
        /// </summary>
        private Task LoadData(Guid interventionReportId, ViewSourceEnum viewSource)
        {
            return Task.WhenAll(
                _itemsView.Initialize(interventionReportId, viewSource),
                _attachmentsView.Initialize(interventionReportId)
            );
        }
    }
}
