/*
 * Shows a customer's equipment list and keeps it in step with equipment created, updated or
 * deleted elsewhere through the messaging service. The post-init task loads the customer's
 * equipment from the service, wraps each item in a view model from the factory, and publishes the
 * list on the main thread. Equipments, IsResultFound and CountEquipments are shared by the load
 * and the three message handlers. The handlers keep CountEquipments as an empty string, not "0",
 * when the list is empty. CreateEquipmentCommand navigates to the creation page for the loaded
 * customer.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentsViewModel : ViewModelBase, ICustomerEquipmentsViewModel
    {
        /// <summary>
        /// Holds its default value until the post-init task runs, and it is the customer passed on
        /// by CreateEquipment.
        /// </summary>
        private Guid _customerId;
        private bool _isActionRunning;
        private bool _isResultFound;
        private string _countEquipments;

        private readonly ICustomerEquipmentInfoViewModelFactory _equipmentFactory;
        private readonly ICustomerEquipmentService _equipmentService;
        private readonly ICustomerEquipmentMessagingService _customerEquipmentMessagingService;
        private readonly INavigationManager _navigationManager;

        public CustomerEquipmentsViewModel(
            ICustomerEquipmentInfoViewModelFactory equipmentFactory,
            ICustomerEquipmentService equipmentService,
            ICustomerEquipmentMessagingService customerEquipmentMessagingService,
            INavigationManager navigationManager)
        {
            _equipmentFactory = equipmentFactory;
            _equipmentService = equipmentService;
            _customerEquipmentMessagingService = customerEquipmentMessagingService;
            _navigationManager = navigationManager;

            Equipments = new ExtendedObservableCollection<ICustomerEquipmentInfoViewModel>();
            _countEquipments = string.Empty;

            // Disabled when Configuration.IsReadonly is true and while IsActionRunning is set
            // during loading.
            CreateEquipmentCommand = new AsyncCommand(CreateEquipment, () => !Configuration.IsReadonly && !IsActionRunning);

            customerEquipmentMessagingService.BindEquipmentUpdated(async (sender, arg) =>
            {
                // Each handler edits a copy made with ToList and passes the whole copy back to
                // AddRange with the true flag.
                var equipments = Equipments.ToList();

                var indexBook = equipments.FindIndex(x => x.CustomerEquipmentInfo.Id == arg.Id);

                // Updates for equipment not in this list are ignored.
                if (indexBook == -1)
                    return;

                // The count is left unchanged because the list size does not change.
                equipments[indexBook] = await _equipmentFactory.CreateViewModel(arg);
                Equipments.AddRange(equipments, true);
            });

            _customerEquipmentMessagingService.BindEquipmentCreated(async (sender, arg) =>
            {
                var equipments = Equipments.ToList();
                var equipment = await _equipmentFactory.CreateViewModel(arg);

                equipments.Add(equipment);
                Equipments.AddRange(equipments, true);

                // At least one item now exists, so results are shown and the count is refreshed,
                // for example from "2" to "3".
                IsResultFound = true;
                CountEquipments = equipments.Count.ToString();
            });

            customerEquipmentMessagingService.BindEquipmentDeleted((sender, arg) =>
            {
                var equipments = Equipments.ToList();
                var indexBook = equipments.FindIndex(x => x.CustomerEquipmentInfo.Id == arg.Id);

                if (indexBook == -1)
                    return;

                equipments.RemoveAt(indexBook);
                Equipments.AddRange(equipments, true);

                IsResultFound = equipments.Any();
                // Removing the last item gives IsResultFound false and an empty count.
                CountEquipments = equipments.Count > 0 ? equipments.Count.ToString() : string.Empty;
            });
        }

        public IAsyncCommand CreateEquipmentCommand { get; }

        public ExtendedObservableCollection<ICustomerEquipmentInfoViewModel> Equipments { get; }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;

                RaisePropertyChanged(nameof(IsActionRunning));

                // Re-evaluated here because the command's CanExecute depends on IsActionRunning.
                CreateEquipmentCommand?.ChangeCanExecute();
            }
        }

        public bool IsResultFound
        {
            get => _isResultFound;
            private set
            {
                _isResultFound = value;
                RaisePropertyChanged(nameof(IsResultFound));
            }
        }

        public string CountEquipments
        {
            get => _countEquipments;
            set
            {
                _countEquipments = value;
                RaisePropertyChanged(nameof(CountEquipments));
            }
        }

        public CustomInitialization Initialization(Guid customerId)
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                // Sets flags on the main thread before the load; IsActionRunning true disables
                // CreateEquipmentCommand until loading ends.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsResultFound = true;
                    IsActionRunning = true;
                });

                _customerId = customerId;

                var viewModels = new List<ICustomerEquipmentInfoViewModel>();
                var equipments = await _equipmentService
                    .Select(customerId)
                    .RunOnThread();

                // View models are built one at a time, so they keep the order returned by the
                // service.
                foreach (var equipment in equipments)
                    viewModels.Add(await _equipmentFactory.CreateViewModel(equipment));

                Device.BeginInvokeOnMainThread(() =>
                {
                    // For example, 3 items give "3" with IsResultFound true, and 0 items give an
                    // empty string with IsResultFound false.
                    CountEquipments = viewModels.Count > 0 ? viewModels.Count.ToString() : string.Empty;

                    Equipments.AddRange(viewModels);
                    IsResultFound = viewModels.Any();
                    IsActionRunning = false;
                });
            });
        }

        private async Task CreateEquipment()
        {
            await _navigationManager.ShowCreateCustomerEquipment(_customerId);
        }
    }
}
