using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.User;
using Velvivio.Toolkit.Controls;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.ViewModel.Intervention.Factory;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Messaging.Intervention.Equipment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Intervention.Detail
{
    /// <summary>
    /// Represents the view model of the intervention equipments view.
    /// </summary>
    public class InterventionDetailEquipmentsViewModel : ViewModelBase, IInterventionDetailEquipmentsViewModel
    {
        #region Fields

        private readonly IUserService _userService;

        private readonly IInterventionEquipmentService _equipmentService;

        private readonly IInterventionEquipmentViewModelFactory _equipmentViewModelFactory;

        private IIntervention _intervention;

        private IUser _connectedUser;

        private IList<IInterventionEquipmentInfo> _interventionEquipments;

        private string _countEquipments;

        private bool _isActionRunning;

        private bool _canAdd;

        private bool _canEditEquipments;

        private bool _hasEquipments;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InterventionDetailEquipmentsViewModel"/> class.
        /// </summary>
        /// <param name="userService">The service of user.</param>
        /// <param name="equipmentService">The service of intervention equipment.</param>
        /// <param name="equipmentViewModelFactory">The factory of equipment view model.</param>
        /// <param name="interventionMessagingService">The messaging service of intervention.</param>
        /// <param name="equipmentMessagingService">The messaging service of intervention equipment.</param>
        /// <param name="customerEquipmentMessagingService">The messaging service of customer equipment.</param>
        /// <param name="navigationManager">The service to manage the navigation.</param>
        public InterventionDetailEquipmentsViewModel(
            IUserService userService,
            IInterventionEquipmentService equipmentService,
            IInterventionEquipmentViewModelFactory equipmentViewModelFactory,
            IInterventionMessagingService interventionMessagingService,
            IInterventionEquipmentMessagingService equipmentMessagingService,
            ICustomerEquipmentMessagingService customerEquipmentMessagingService,
            INavigationManager navigationManager)
        {
            this._userService = userService;
            this._equipmentService = equipmentService;
            this._equipmentViewModelFactory = equipmentViewModelFactory;

            this.Equipments = new ExtendedObservableCollection<IInterventionEquipmentViewModel>();
            this._countEquipments = string.Empty;
            // The list of linked equipment ids goes to the popup with the current intervention and
            // user.
            this.LinkEquipmentCommand = new Command(
                (x) => navigationManager.ShowInterventionEquipmentValidationPopup(this._connectedUser, this._intervention, this.Equipments.Select(a => a.EquipmentId).ToList()),
                (_) => !Configuration.IsReadonly && !this.IsActionRunning && (this._intervention?.CanChangeEquipment ?? false));
            this.ClosePopupCommand = new Command(navigationManager.ClosePopup);

            customerEquipmentMessagingService.BindEquipmentUpdated(
                async (sender, arg) =>
                {
                    // Updates that arrive before the equipment list is loaded are ignored.
                    if (this._intervention == null || this._interventionEquipments == null)
                    {
                        return;
                    }

                    // Only equipment linked to this intervention is handled; its link id is kept
                    // to rebuild the info.
                    var invE = this._interventionEquipments.FirstOrDefault(x => x.Equipment.Id == arg.Id);
                    if (invE == null)
                    {
                        return;
                    }

                    var equipments = this.Equipments.ToList();
                    var index = equipments.FindIndex(x => x.EquipmentId == arg.Id);
                    if (index == -1)
                    {
                        return;
                    }

                    // Combines the existing link id with the updated equipment data.
                    var eqpt = new InterventionEquipmentInfo(invE.InterventionEquipmentId, arg);

                    equipments[index] = await this._equipmentViewModelFactory.CreateViewModel(this._connectedUser, this._intervention, eqpt);

                    // The whole list is replaced from a copy so only one refresh reaches the view.
                    this.Equipments.AddRange(equipments, true);
                });

            equipmentMessagingService.BindEquipmentLinked(
                async (sender, arg) =>
                {
                    if (this._intervention == null)
                    {
                        return;
                    }

                    // A copy is built and swapped in whole, keeping a single collection reset per
                    // change.
                    var equipments = this.Equipments.ToList();
                    var viewModel = await this._equipmentViewModelFactory.CreateViewModel(this._connectedUser, this._intervention, arg);
                    equipments.Add(viewModel);
                    this.Equipments.AddRange(equipments, true);

                    // Update the view model
                    this.HasEquipments = true;
                    // Unlike the unlink handler, the count is always a number here since the list
                    // holds at least the new item.
                    this.CountEquipments = equipments.Count.ToString();
                    // The link popup is closed only after the list shows the new equipment.
                    await navigationManager.CloseLastPopupDisplayed();

                    // Update the intervention detail
                    interventionMessagingService.OnUpdateIntervention(this, this._intervention);
                });

            equipmentMessagingService.BindEquipmentUnlinked(
                (sender, arg) =>
                {
                    var equipments = this.Equipments.ToList();
                    // Matched by equipment id; an unlink for equipment not shown is ignored.
                    var index = equipments.FindIndex(x => x.EquipmentId == arg.Equipment.Id);
                    if (index == -1)
                    {
                        return;
                    }

                    // Update the view model
                    equipments.RemoveAt(index);
                    this.Equipments.AddRange(equipments, true);
                    this.HasEquipments = equipments.Any();
                    // An empty list shows no badge rather than "0".
                    this.CountEquipments = equipments.Count > 0 ? equipments.Count.ToString() : string.Empty;

                    // Update the intervention detail
                    if (this._intervention != null)
                    {
                        interventionMessagingService.OnUpdateIntervention(this, this._intervention);
                    }
                });
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command to link an equipment to the intervention.
        /// </summary>
        public ICommand LinkEquipmentCommand { get; }

        /// <summary>
        /// Gets the command to close the popup.
        /// </summary>
        public ICommand ClosePopupCommand { get; }

        /// <summary>
        /// Gets the order model view of equipments linked to the intervention.
        /// </summary>
        public ExtendedObservableCollection<IInterventionEquipmentViewModel> Equipments { get; }

        /// <summary>
        /// Gets the number of equipments linked to the intervention.
        /// </summary>
        public string CountEquipments
        {
            get
            {
                return this._countEquipments;
            }

            set
            {
                this._countEquipments = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets a value that indicates whether an action is running.
        /// </summary>
        public bool IsActionRunning
        {
            get
            {
                return this._isActionRunning;
            }

            private set
            {
                this._isActionRunning = value;
                this.RaisePropertyChanged();
                // Re-evaluates whether linking is allowed each time the running state changes.
                this.LinkEquipmentCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets the value to indicate whether the user can link an equipment to the intervention.
        /// </summary>
        public bool CanAdd
        {
            get
            {
                return this._canAdd;
            }

            private set
            {
                this._canAdd = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the value that indicates whether the connected user can edit equipments of an intervention.
        /// </summary>
        public bool CanEditEquipments
        {
            get
            {
                return this._canEditEquipments;
            }

            private set
            {
                this._canEditEquipments = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the value that indicates whether the view has equipments.
        /// </summary>
        public bool HasEquipments
        {
            get
            {
                return this._hasEquipments;
            }

            private set
            {
                this._hasEquipments = value;
                this.RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the equipments of the specified intervention.
        /// </summary>
        /// <param name="intervention">The intervention.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task LoadEquipments(IIntervention intervention)
        {
            // We load equipments only when they are displayed
            this.HasEquipments = true;
            this.IsActionRunning = true;
            try
            {
                this._intervention = intervention;
                this.Equipments.Clear();

                // Whether an equipment can be added follows the intervention alone, not the user's
                // rights.
                this.CanAdd = this._intervention.CanChangeEquipment;

                // Gets the connected user
                var connectedUser = await this._userService.GetConnectedUser().RunOnThread();
                // If the connected user cannot be read, the list stays empty and the header stays
                // shown from the earlier step.
                if (connectedUser.IsRight)
                {
                    // Kept for the link command and for rebuilding view models when messages
                    // arrive.
                    this._connectedUser = connectedUser.R;
                    this.CanEditEquipments = this._intervention.Owner?.Id == connectedUser.R.Id
                        || connectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditEquipmentsInterventionsMobile);

                    // Loads list of equipments
                    List<IInterventionEquipmentViewModel> viewModels = new List<IInterventionEquipmentViewModel>();
                    // Kept so update messages can find the link id of an equipment.
                    this._interventionEquipments = await this._equipmentService.Get(this._intervention.Id).RunOnThread();
                    foreach (var interventionEquipment in this._interventionEquipments)
                    {
                        var viewModel = await this._equipmentViewModelFactory.CreateViewModel(connectedUser.R, this._intervention, interventionEquipment);
                        viewModels.Add(viewModel);
                    }

                    // All view models are added at once after creation, so the view refreshes
                    // once.
                    this.Equipments.AddRange(viewModels, true);

                    // Displays the section header
                    this.HasEquipments = viewModels.Any();
                    this.CountEquipments = viewModels.Count > 0 ? viewModels.Count.ToString() : string.Empty;
                }
            }
            finally
            {
                this.IsActionRunning = false;
            }
        }

        #endregion
    }
}
