/*
 * Page for one intervention report item that loads its view model through Initialize and reloads
 * it whenever the cache update signal fires. Initialize stores the report id, item id, type and
 * multi-repairmen flag so the cache callback can repeat the same Load later. The callback is bound
 * on each appearance and released on disappearance only when the navigation manager's IsLast check
 * for this view and IPlanningView passes. The comment editing state raised by the embedded comment
 * view is copied into IsCommentEditing.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Messaging.Cache;
using Velvivio.View.Effects;
using Velvivio.ViewModel.InterventionReport.Item;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.InterventionReport.Item
{
    public partial class InterventionReportItemView : ContentPage, IInterventionReportItemView
    {
        #region Properties

        public static readonly BindableProperty IsCommentEditingProperty = 
            BindableProperty.Create(propertyName: nameof(IsCommentEditing),
                returnType: typeof(bool),
                declaringType: typeof(InterventionReportItemView),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);
        
        public bool IsCommentEditing
        {
            get => (bool) GetValue(IsCommentEditingProperty);
            set => SetValue(IsCommentEditingProperty, value);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so every instance of this page binds and unbinds the cache callback under the
        /// same key.
        /// </summary>
        private static readonly object Subscriber = new();
        private readonly IInterventionReportItemViewModel _interventionReportItemViewModel;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly INavigationManager _navigationManager;
        /// <summary>
        /// These four values are written by Initialize and reused by the cache callback; before
        /// Initialize runs they hold their type defaults.
        /// </summary>
        private Guid _interventionReportId;
        private Guid _interventionReportItemId;
        private InterventionReportItemTypeEnum _type;
        private bool _isMultiRepairmen;

        #endregion

        #region Constructors

        public InterventionReportItemView(IInterventionReportItemViewModel interventionReportItemViewModel, 
            ICacheMessagingService cacheMessagingService, INavigationManager navigationManager)
        {
            InitializeComponent();

            _interventionReportItemViewModel = interventionReportItemViewModel;
            _cacheMessagingService = cacheMessagingService;
            _navigationManager = navigationManager;
            BindingContext = _interventionReportItemViewModel;
            ItemCommentView.CommentEditing += CommentEditing;
        }

        #endregion

        #region Methods

        public async Task Initialize(Guid interventionReportId, Guid interventionReportItemId, 
            InterventionReportItemTypeEnum type, bool isMultiRepairmen)
        {
            _interventionReportId = interventionReportId;
            _interventionReportItemId = interventionReportItemId;
            _type = type;
            _isMultiRepairmen = isMultiRepairmen;
            await _interventionReportItemViewModel.Load(_interventionReportId, _interventionReportItemId, _type, _isMultiRepairmen);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first, and always uses the same Subscriber
            // key.
            _cacheMessagingService.BindUpdateCache(Subscriber, sender =>
            {
                // The callback starts Load without awaiting it, using the arguments stored by the
                // latest Initialize call.
                _interventionReportItemViewModel.Load(_interventionReportId, _interventionReportItemId, _type, _isMultiRepairmen);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (_navigationManager.IsLast<IInterventionReportItemView, IPlanningView>())
            {
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
            }
        }

        #endregion
        
        #region Events
        
        /// <summary>
        /// Copies the flag raised by ItemCommentView into the two-way bindable property.
        /// </summary>
        private void CommentEditing(object sender, bool e)
        {
            IsCommentEditing = e;
        }

        #endregion
    }
}
