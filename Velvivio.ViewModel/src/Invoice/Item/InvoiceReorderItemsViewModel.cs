/*
 * Lets the user put an invoice's lines into a new order and save it. Initialize wraps each line,
 * in the given order, in a summary view model inside the bound Items collection. Save numbers the
 * lines by their current position in Items, sends that order to the item service, regenerates the
 * invoice PDF, broadcasts the new order and navigates back. Initialize must run before Save, since
 * the invoice id stays Guid.Empty until then.
 */
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Invoice;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Invoice.Factory;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Invoice.Item
{
    /// <seealso cref="IInvoiceReorderItemsViewModel"/>
    /// <seealso cref="ViewModelBase" />
    public class InvoiceReorderItemsViewModel : ViewModelBase, IInvoiceReorderItemsViewModel
    {
        #region Fields

        private readonly IInvoiceItemSummaryViewModelFactory _invoiceItemSummaryViewModelFactory;
        private readonly IInvoiceService _invoiceService;
        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;


        /// <summary>
        /// Holds Guid.Empty until Initialize supplies the invoice whose lines are reordered.
        /// </summary>
        private Guid _invoiceId;
        private bool _isActionRunning;
        private ObservableCollection<IInvoiceItemSummaryViewModel> _items;

        #endregion

        /// <summary>Initializes a new instance of the <see cref="InvoiceReorderItemsViewModel"/> class.</summary>
        /// <param name="invoiceItemSummaryViewModelFactory">The invoice item summary view model factory.</param>
        /// <param name="invoiceService">The invoice service.</param>
        /// <param name="invoiceItemService">The invoice item service.</param>
        /// <param name="invoiceMessagingService">The invoice messaging service.</param>
        /// <param name="userMessageManager">The user message manager.</param>
        /// <param name="navigationManager">The navigation manager.</param>
        public InvoiceReorderItemsViewModel(IInvoiceItemSummaryViewModelFactory invoiceItemSummaryViewModelFactory, IInvoiceService invoiceService, IInvoiceItemService invoiceItemService, IInvoiceMessagingService invoiceMessagingService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            this._invoiceItemSummaryViewModelFactory = invoiceItemSummaryViewModelFactory;
            this._invoiceService = invoiceService;
            this._invoiceItemService = invoiceItemService;
            this._invoiceMessagingService = invoiceMessagingService;
            this._userMessageManager = userMessageManager;
            this._navigationManager = navigationManager;

            this._invoiceId = Guid.Empty;
            this._items = new ObservableCollection<IInvoiceItemSummaryViewModel>();
            this.SaveCommand = new AsyncCommand(Save);
        }

        #region Properties

        /// <summary>
        /// Gets the save command.
        /// </summary>
        /// <value>
        /// The save command.
        /// </value>
        public IAsyncCommand SaveCommand { get; }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Initializes the specified information.
        /// </summary>
        /// <param name="invoiceId">The identifier.</param>
        /// <param name="items">The items.</param>
        /// <param name="connectedUser">The connected user.</param>
        public void Initialize(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser)
        {
            this._invoiceId = invoiceId;

            // Clears the existing collection instead of replacing it, so the same
            // ObservableCollection instance and its listeners are kept.
            Items.Clear();
            // Summary view models are created with the multi-repairmen and detail-visibility flags
            // both false, whatever the caller's settings.
            foreach (var item in items)
                this.Items.Add(this._invoiceItemSummaryViewModelFactory.CreateViewModel(item, connectedUser, false, false));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is action running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is action running; otherwise, <c>false</c>.
        /// </value>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        /// <summary>Gets the items.</summary>
        /// <value>The items.</value>
        public ObservableCollection<IInvoiceItemSummaryViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        #endregion

        #region Private Methods

        private async Task Save()
        {
            // Line numbers start at 1 and follow the current order of Items; three lines arranged
            // as C, A, B get 1, 2 and 3 respectively. The numbers are written into the existing
            // item objects before the request is sent.
            var items = new List<IInvoiceItem>();
            var index = 1;
            foreach (var item in Items)
            {
                item.Item.LineNumber = index;
                items.Add(item.Item);
                index++;
            }

            // Reset in the finally block, so it turns false whether the reorder succeeds, fails or
            // throws.
            IsActionRunning = true;

            try
            {
                var result = await this._invoiceItemService.Reorder(_invoiceId, items).RunOnThread();

                // The PDF is regenerated and the renumbered list broadcast only after the service
                // accepts the new order. Otherwise an error alert is shown and the view stays
                // open.
                if (result)
                {
                    await this._invoiceService.GeneratePdf(_invoiceId).RunOnThread();

                    this._invoiceMessagingService.OnReorderItems(this, items);
                    await this._navigationManager.ShowPrevious();
                }
                else
                    await this._userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.UnableReorganizeLines, AppResources.Ok);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        #endregion
    }
}
