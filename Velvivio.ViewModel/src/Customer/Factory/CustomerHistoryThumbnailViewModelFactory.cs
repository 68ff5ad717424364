/*
 * Builds history thumbnail view models for a customer's history entries. The user-message,
 * navigation, intervention, invoice item, report item and part services are injected once. The
 * factory passes all of them, plus a reference to itself, to every view model it creates. It keeps
 * no per-call state, so one instance can serve any number of entries.
 */
using System.Collections.Generic;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Intervention.Type;
using Velvivio.Service.Intervention;
using Velvivio.Service.Invoice;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Part;
using Velvivio.ViewModel.Customer.History;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Customer.Factory
{
    public class CustomerHistoryThumbnailViewModelFactory : ICustomerHistoryThumbnailViewModelFactory
    {
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        /// <summary>
        /// The factory never uses these four data services itself; they are only forwarded to the
        /// view models it creates.
        /// </summary>
        private readonly IInterventionService _interventionService;
        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IPartService _partService;

        public CustomerHistoryThumbnailViewModelFactory(IUserMessageManager userMessageManager, INavigationManager navigationManager,
                                                        IInterventionService interventionService,
                                                        IInvoiceItemService invoiceItemService,
                                                        IInterventionReportItemService interventionReportItemService,
                                                        IPartService partService)
        {
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            _interventionService = interventionService;
            _invoiceItemService = invoiceItemService;
            _interventionReportItemService = interventionReportItemService;
            _partService = partService;
        }

        /// <summary>
        /// Creation is synchronous and performs no lookups. The history entry and the intervention
        /// type list are passed straight through, together with the shared services.
        /// </summary>
        public ICustomerHistoryThumbnailViewModel CreateViewModel(ICustomerHistory customerHistory, IList<IInterventionType> interventionTypes)
        {
            // Passing this gives each view model this same factory instance, with its shared
            // services, rather than a new one.
            return new CustomerHistoryThumbnailViewModel(customerHistory, _userMessageManager, _navigationManager,
                                                         _interventionService, _invoiceItemService,
                                                         _interventionReportItemService, _partService, this, interventionTypes);
        }
    }
}
