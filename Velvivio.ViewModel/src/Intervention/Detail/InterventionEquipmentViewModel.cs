/*
 * Represents one piece of customer equipment in an intervention as a row with display texts and
 * one action command. The constructor copies the equipment name and the mark, type, category,
 * energy and reference names into properties, using " - " where a value is missing.
 * ActionEquipment chooses its path from the intervention-equipment id. With a default id it links
 * the equipment, and it publishes the busy state and the result through the messaging services.
 * With an id that is set, it opens an action sheet to show the equipment or, if allowed, to unlink
 * it.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Equipment;
using Velvivio.Model.User;
using Velvivio.Resource;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Intervention.Equipment;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Intervention.Detail
{
    public class InterventionEquipmentViewModel : ViewModelBase, IInterventionEquipmentViewModel
    {
        private readonly IUser _connectedUser;
        private readonly IIntervention _intervention;
        private readonly IInterventionEquipmentInfo _interventionEquipment;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionEquipmentMessagingService _equipmentMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;

        #region Constructor

        /// <summary>
        /// The mark, type, category and energy infos may be null. Each one then shows as " - "
        /// instead of its name.
        /// </summary>
        public InterventionEquipmentViewModel(IUser connectedUser, IIntervention intervention, IInterventionEquipmentInfo interventionEquipment,
            ICustomerEquipmentMarkInfo markInfo, ICustomerEquipmentTypeInfo typeInfo, ICustomerEquipmentCategoryInfo categoryInfo, ICustomerEquipmentEnergyInfo energyInfo,
            IInterventionEquipmentService equipmentService, IInterventionEquipmentMessagingService equipmentMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService, IUserMessageManager userMessageManager, INavigationManager navigationManager)
        {
            _equipmentService = equipmentService;
            _equipmentMessagingService = equipmentMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;

            _connectedUser = connectedUser;
            _intervention = intervention;
            _interventionEquipment = interventionEquipment;
            EquipmentId = interventionEquipment.Equipment.Id;
            Name = interventionEquipment.Equipment.Name;
            MarkName = markInfo?.Name ?? " - ";
            TypeName = typeInfo?.Name ?? " - ";
            CategoryName = categoryInfo?.Name ?? " - ";
            EnergyName = energyInfo?.Name ?? " - ";
            // The reference text is always prefixed with the resource label and " : ". A null
            // reference therefore shows as the label followed by " :  - ".
            Reference = AppResources.EquipmentReference + " : " + (interventionEquipment.Equipment.Reference ?? " - ");

            ActionEquipmentCommand = new AsyncCommand(ActionEquipment);
        }

        #endregion

        #region Properties

        public Guid EquipmentId { get; }

        private string _name;
        public string Name
        {
            get => _name;
            private set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        private string _markName;
        public string MarkName
        {
            get => _markName;
            private set
            {
                _markName = value;
                RaisePropertyChanged(nameof(MarkName));
            }
        }

        private string _typeName;
        public string TypeName
        {
            get => _typeName;
            private set
            {
                _typeName = value;
                RaisePropertyChanged(nameof(TypeName));
            }
        }

        private string _categoryName;
        public string CategoryName
        {
            get => _categoryName;
            private set
            {
                _categoryName = value;
                RaisePropertyChanged(nameof(CategoryName));
            }
        }

        private string _energyName;
        public string EnergyName
        {
            get => _energyName;
            private set
            {
                _energyName = value;
                RaisePropertyChanged(nameof(EnergyName));
            }
        }

        private string _reference;
        public string Reference
        {
            get => _reference;
            private set
            {
                _reference = value;
                RaisePropertyChanged(nameof(Reference));
            }
        }

        #endregion

        public IAsyncCommand ActionEquipmentCommand { get; }

        #region Methods

        #region Action

        /// <summary>
        /// The value of InterventionEquipmentId decides the path. A default Guid means the
        /// equipment is not linked yet, so it is linked directly with no dialog. Any other value
        /// leads to the action-sheet menu.
        /// </summary>
        private async Task ActionEquipment()
        {
            if (_interventionEquipment.InterventionEquipmentId == default)
            {
                // The busy state is set to true before the link and to false after it on both the
                // success path and the failure path. Listeners that filter by sender type, such as
                // the validation list, can follow it.
                _actionInProgressMessagingService.OnAction(this, true);

                // The new link gets a fresh Guid built from the same equipment. The stored
                // _interventionEquipment is left unchanged, and the linked copy travels only in
                // the OnEquipmentLinked message.
                var newInterventionEquipment = new InterventionEquipmentInfo(Guid.NewGuid(), _interventionEquipment.Equipment);
                if (await _equipmentService.Link(_intervention.Id, newInterventionEquipment))
                    _equipmentMessagingService.OnEquipmentLinked(this, newInterventionEquipment);
                else
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableLinkEquipment);

                _actionInProgressMessagingService.OnAction(this, false);
            }
            else
            {
                var buttons = CreateButtonsAction();
                // Convert maps the chosen button text to an ActionSheetEnum. If the user cancels
                // with ActionNothing, or the result matches no case, the switch does nothing.
                var actionSheet = (await _userMessageManager.Dialog.DisplayActionSheet(AppResources.CustomerEquipment, AppResources.ActionNothing, null, buttons)).Convert();

                switch (actionSheet)
                {
                    case ActionSheetEnum.EquipmentShowEquipment:
                        // The edit popup receives the equipment and its ClientId.
                        await _navigationManager.ShowEditCustomerEquipmentPopup(_interventionEquipment.Equipment.ClientId, _interventionEquipment.Equipment);
                        break;
                    case ActionSheetEnum.EquipmentUnlinkEquipment:
                        // Unlinking requires a Yes in this confirmation. A No leaves everything
                        // unchanged and shows no message.
                        if (await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerEquipment, AppResources.ConfirmUnlinkEquipment, AppResources.Yes, AppResources.No))
                        {
                            // On success, OnEquipmentUnlinked is published with the existing
                            // intervention-equipment info. On failure, only a snackbar is shown.
                            if (await _equipmentService.Unlink(_intervention.Id, _interventionEquipment).RunOnThread())
                                _equipmentMessagingService.OnEquipmentUnlinked(this, _interventionEquipment);
                            else
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableUnlinkEquipment);
                        }

                        break;
                }
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// "Show equipment" is always offered. "Unlink" is added only when all of these hold: the
        /// app is not read-only, the intervention allows equipment changes, and the user either has
        /// the EditEquipmentsInterventionsMobile action or owns the intervention. Example: a user
        /// who has no such action and does not own the intervention sees only "Show equipment".
        /// </summary>
        private string[] CreateButtonsAction()
        {
            IList<string> buttons = new List<string>
            {
                AppResources.ActionShowEquipment
            };

            // When Owner is null, Owner?.Id evaluates to null, so the ownership check fails and
            // the user's authorized actions alone decide.
            if (!Configuration.IsReadonly && _intervention.CanChangeEquipment &&
                (_connectedUser.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditEquipmentsInterventionsMobile) ||
                 _intervention.Owner?.Id == _connectedUser.Id))
            {
                buttons.Add(AppResources.ActionUnlinkEquipment);
            }

            return buttons.ToArray();
        }

        #endregion

        #endregion
    }
}
