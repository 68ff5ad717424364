/*
 * Hosts an invoice's items view and attachments view as two child pages and shows the items view
 * first. Initialization stores the invoice id and view source, then returns a post-init step that
 * loads both children. While the page is visible, cache-update messages reload both children with
 * the stored values.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Document;
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Cache;
using Velvivio.View.Invoice.Attachment;
using Velvivio.View.Invoice.Item;
using Velvivio.ViewModel.Navigation;
namespace Velvivio.View.Invoice;

public partial class InvoiceView : IInvoiceView
{
    /// <summary>
    /// Static, so every InvoiceView instance binds and unbinds under this same subscriber key.
    /// </summary>
    private static readonly object Subscriber = new object();
    private readonly ICacheMessagingService _cacheMessagingService;
    private readonly INavigationManager _navigationManager;
    private readonly InvoiceItemsView _itemsView;
    private readonly InvoiceAttachmentsView _attachmentsView;
    private Guid _invoiceId;
    private ViewSourceEnum _viewSource;

    public InvoiceView(ICacheMessagingService cacheMessagingService, INavigationManager navigationManager, InvoiceItemsView itemsView, InvoiceAttachmentsView attachmentsView)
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

    public CustomInitialization Initialization(Guid invoiceId, ViewSourceEnum viewSource)
    {
        _invoiceId = invoiceId;
        _viewSource = viewSource;
        return CustomInitialization.CreatePostInit(async () => await LoadData(invoiceId, viewSource));
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The reload reads the fields when the message arrives, so it uses whatever Initialization
        // last stored.
        _cacheMessagingService.BindUpdateCache(Subscriber, sender => LoadData(_invoiceId, _viewSource));
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // If the condition is false, the binding stays, so later cache updates still reload this
        // page.
        if (_navigationManager.IsLast<IInvoiceView, IPlanningView>()) _cacheMessagingService.UnbindUpdateCache(Subscriber);
    }

    /// <summary>
    /// Both children load at the same time, and the returned task finishes only after both have
    /// finished.
    /// </summary>
    private Task LoadData(Guid invoiceId, ViewSourceEnum viewSource) =>
        Task.WhenAll(_itemsView.Initialize(invoiceId, viewSource), _attachmentsView.Initialize(invoiceId));
}
