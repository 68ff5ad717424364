/*
 * A page for editing one invoice line that loads its data through the view model. Initialize
 * stores every load parameter, then loads. While the page is showing, a cache-update subscription
 * repeats that same load with the stored values. On disappearing, the subscription is removed only
 * when the navigation manager's IsLast check for this view and the planning view passes; otherwise
 * it stays bound. The comment subview's editing event is mirrored into the IsCommentEditing
 * bindable flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.ViewModel.Invoice.Item;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.View.Invoice.Item
{
    public partial class InvoiceItemView : ContentPage, IInvoiceItemView
	{
	    private readonly IInvoiceItemViewModel _invoiceItemViewModel;
	    private readonly ICacheMessagingService _cacheMessagingService;
	    private readonly INavigationManager _navigationManager;
        /// <summary>
        /// These fields keep the Initialize arguments so that a cache update can reload the same
        /// line with the same parameters.
        /// </summary>
        private Guid _invoiceId;
        private Guid _invoiceItemId;
        private InvoiceItemTypeEnum _type;
        private IInterventionType _interventionType;
        private IList<float> _taxRates;
        private bool _isMultiRepairmen;
        
        /// <summary>
        /// Static, so every instance of this page binds and unbinds with the same subscriber key.
        /// </summary>
        private static readonly object Subscriber = new object();
        
        public InvoiceItemView(
            IInvoiceItemViewModel invoiceItemViewModel, 
            ICacheMessagingService cacheMessagingService,
            INavigationManager navigationManager)
		{
			InitializeComponent();
		    _invoiceItemViewModel = invoiceItemViewModel;
		    _cacheMessagingService = cacheMessagingService;
		    _navigationManager = navigationManager;
            BindingContext = _invoiceItemViewModel;
            ItemCommentView.CommentEditing += CommentEditing;
        }

        public async Task Initialize(
            Guid invoiceId, 
            Guid invoiceItemId, 
            InvoiceItemTypeEnum type, 
            IList<float> taxRates,
            IInterventionType interventionType,
            bool isMultiRepairmen)
        {
            _invoiceId = invoiceId;
            _invoiceItemId = invoiceItemId;
            _type = type;
            _taxRates = taxRates;
            _interventionType = interventionType;
            _isMultiRepairmen = isMultiRepairmen;
            
            // Initialize should run before the page appears, or a cache reload would run with the
            // fields' default values.
            await _invoiceItemViewModel.Load(invoiceId, invoiceItemId, _type, _taxRates, _interventionType, _isMultiRepairmen);
        }

        public static readonly BindableProperty IsCommentEditingProperty = BindableProperty.Create(
            nameof(IsCommentEditing), 
            typeof(bool), 
            typeof(InvoiceItemView), 
            default(bool),
            BindingMode.TwoWay);
        
	    public bool IsCommentEditing
	    {
	        get => (bool)GetValue(IsCommentEditingProperty);
	        set => SetValue(IsCommentEditingProperty, value);
	    }
	    
	    protected override void OnAppearing()
	    {
	        base.OnAppearing();
	        
	        // The subscription is bound on every appearance, but unbound only under the condition
	        // in OnDisappearing.
	        _cacheMessagingService.BindUpdateCache(Subscriber, sender =>
	        {
                // The reload is started without being awaited, so the handler returns before the
                // load finishes.
                _invoiceItemViewModel.Load(_invoiceId, _invoiceItemId, _type, _taxRates, _interventionType, _isMultiRepairmen);
            });
	    }

	    protected override void OnDisappearing()
	    {
	        base.OnDisappearing();
	        
            if (_navigationManager.IsLast<IInvoiceItemView, IPlanningView>())
                _cacheMessagingService.UnbindUpdateCache(Subscriber);
	    }

	    /// <summary>
	    /// Copies the comment view's editing state into the two-way bindable property.
	    /// </summary>
	    private void CommentEditing(object sender, bool e)
	    {
	        IsCommentEditing = e;
	    }
    }
}
