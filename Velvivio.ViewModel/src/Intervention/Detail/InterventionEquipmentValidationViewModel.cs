/*
 * Loads the customer's equipment that is not yet on an intervention and shows each piece as a row
 * that can be linked. Initialization returns two steps: the first only marks the list as
 * non-empty, and the second fetches the customer's equipment, leaves out the given ids, builds a
 * row view model for each remaining piece through the factory and adds the rows to Equipments in
 * one call. IsActionRunning is set by this load and also by busy messages that equipment row view
 * models publish while they link.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Intervention;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Intervention.Factory;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionEquipmentValidationViewModel : ViewModelBase, IInterventionEquipmentValidationViewModel
    {
        /// <summary>
        /// A single static key, shared by every instance of this class, is passed to BindAction as
        /// the subscriber identity.
        /// </summary>
        private static readonly object Subscriber = new object();

        private readonly ICustomerEquipmentService _equipmentService;
        private readonly IInterventionEquipmentViewModelFactory _equipmentViewModelFactory;

        #region Constructor

        public InterventionEquipmentValidationViewModel(ICustomerEquipmentService equipmentService, IInterventionEquipmentViewModelFactory equipmentViewModelFactory,
            IActionInProgressMessagingService actionInProgressMessagingService, INavigationManager navigationManager)
        {
            _equipmentService = equipmentService;
            _equipmentViewModelFactory = equipmentViewModelFactory;
            Equipments = new ExtendedObservableCollection<IInterventionEquipmentViewModel>();
            ClosePopupCommand = new AsyncCommand(() => navigationManager.CloseLastPopupDisplayed());

            // Only messages sent by equipment row view models change the busy flag; messages from
            // any other sender are ignored.
            actionInProgressMessagingService.BindAction(Subscriber, (sender, arg) =>
            {
                if (sender is IInterventionEquipmentViewModel)
                    IsActionRunning = arg;
            });
        }

        #endregion

        #region Properties

        public IAsyncCommand ClosePopupCommand { get; }
        public ExtendedObservableCollection<IInterventionEquipmentViewModel> Equipments { get; }

        private bool _isActionRunning;
        public bool IsActionRunning
        {
            get => _isActionRunning;
            private set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        private bool _hasEquipments;
        public bool HasEquipments
        {
            get => _hasEquipments;
            private set
            {
                _hasEquipments = value;
                RaisePropertyChanged(nameof(HasEquipments));
            }
        }

        #endregion

        #region Methods

        public CustomInitialization Initialization(IUser connectedUser, IIntervention intervention, IList<Guid> equipmentIds) =>
            CustomInitialization.Create(async () =>
            {
                // The list reports equipment as present before anything is loaded, so an empty
                // state can appear only after the second step has filtered the list.
                HasEquipments = true;
                await Task.FromResult(true);
                return true;
            }, async () =>
            {
                IsActionRunning = true;

                var interventionEquipments = new List<IInterventionEquipmentViewModel>();

                // Example: if the customer owns A, B and C and equipmentIds holds B's id, only A
                // and C become rows.
                var equipments = await _equipmentService.Select(intervention.Customer.Id).RunOnThread();
                foreach (var equipment in equipments.Where(x => !equipmentIds.Contains(x.Id)))
                {
                    // Guid.Empty is the default Guid, and
                    // InterventionEquipmentViewModel.ActionEquipment takes its link path when
                    // InterventionEquipmentId is default, so tapping one of these rows links it.
                    var interventionEquipment = new Model.Intervention.Equipment.InterventionEquipmentInfo(Guid.Empty, equipment);
                    var viewModel = await _equipmentViewModelFactory.CreateViewModel(connectedUser, intervention, interventionEquipment);
                    interventionEquipments.Add(viewModel);
                }

                // Rows are first collected in a local list and then handed over in a single
                // AddRange call, not added one by one inside the loop.
                Equipments.AddRange(interventionEquipments);

                // If every piece of equipment was filtered out, or the customer has none, this
                // switches HasEquipments to false.
                HasEquipments = Equipments.Any();
                IsActionRunning = false;
            });

        #endregion
    }
}
