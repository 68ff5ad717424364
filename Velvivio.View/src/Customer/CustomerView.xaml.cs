/*
 * Shows three customer tabs (card, equipment, history) in one tabbed page and reloads whichever
 * tab becomes current, using a stored customer id. Initialization saves that id, starts an
 * equipment query whose result count becomes the equipment tab's badge, and returns the card tab's
 * own initialization. Tab switches later reuse the saved id, so Initialization needs to run before
 * the user changes tabs.
 */
using Velvivio.Model.View;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.Extensions;
using Velvivio.View.Customer.Details;
using Velvivio.View.Customer.Equipment;
using Velvivio.View.Customer.History;
using System;
using Xamarin.Forms;

namespace Velvivio.View.Customer
{
    public partial class CustomerView : TabbedPage, ICustomerView
    {
        private readonly ICustomerEquipmentService _equipmentService;
        private readonly CustomerCardView _customerCardView;
        private readonly CustomerEquipmentsView _customerEquipmentsView;
        private readonly CustomerHistoryView _customerHistoryView;
        /// <summary>
        /// Set only by Initialization; read by LoadCurrentPage for every tab switch.
        /// </summary>
        private Guid _customerId;

        public CustomerView(
            ICustomerEquipmentService equipmentService,
            CustomerCardView customerCardView,
            CustomerEquipmentsView customerEquipmentsView,
            CustomerHistoryView customerHistoryView)
        {
            InitializeComponent();

            _customerCardView = customerCardView;
            _customerEquipmentsView = customerEquipmentsView;
            _customerHistoryView = customerHistoryView;
            _equipmentService = equipmentService;

            // Assigned before the handler is attached, so this first selection does not trigger
            // LoadCurrentPage.
            CurrentPage = _customerCardView;
            CurrentPageChanged += OnCurrentPageChanged;

            Children.Add(_customerCardView);
            Children.Add(_customerEquipmentsView);
            Children.Add(_customerHistoryView);
        }


        public CustomInitialization Initialization(Guid customerId)
        {
            _customerId = customerId;

            // Not awaited, so Initialization returns before the count arrives; a faulted or
            // cancelled query leaves the badge unchanged.
            _equipmentService.Select(customerId).ContinueWith(e => 
            {
                if(e.IsCompletedSuccessfully)
                    _customerEquipmentsView.SetBadge(e.Result.Count);
            });

            // The card tab is the starting page, so its initialization is what the caller
            // receives.
            return _customerCardView.Initialization(customerId);
        }

        private void OnCurrentPageChanged(object sender, EventArgs e)
        {
            LoadCurrentPage();
        }

        private void LoadCurrentPage()
        {
            // Pages are matched by reference; any other page leads to no load.
            if (CurrentPage == _customerCardView)
            {
                _customerCardView.Initialization(_customerId).PostInit().RunOnThread();
            }
            else if (CurrentPage == _customerEquipmentsView)
            {
                _customerEquipmentsView.Initialization(_customerId).PostInit().RunOnThread();
            }
            else if (CurrentPage == _customerHistoryView)
            {
                _customerHistoryView.Initialization(_customerId).PostInit().RunOnThread();
            }
        }
    }
}
