/*
 * Shows one customer equipment record as display strings and runs the actions offered for it. The
 * constructor turns the passed infos into label properties, falling back to " - " for any missing
 * info, and keeps the equipment, mark, type and energy infos for binding. ActionEquipmentCommand
 * builds an action sheet whose buttons depend on read-only configuration and usage. It then opens
 * the editor, duplicates or deletes through the equipment service, publishing each created or
 * deleted record through the messaging service.
 */
using Velvivio.Model.Customer.Equipment;
using Velvivio.Resource;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Navigation;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Customer.Equipment
{
    public class CustomerEquipmentInfoViewModel
        : ViewModelBase, ICustomerEquipmentInfoViewModel
    {
        private readonly ICustomerEquipmentService _equipmentService;
        private readonly ICustomerEquipmentMessagingService _equipmentMessagingService;

        private readonly IUserMessageManager _userMessageManager;

        private readonly INavigationManager _navigationManager;

        private string _name;
        private string _markName;
        private string _typeName;
        private string _categoryName;
        private string _energyName;
        private string _reference;

        public CustomerEquipmentInfoViewModel(
            ICustomerEquipmentInfo equipmentInfo,
            ICustomerEquipmentMarkInfo markInfo,
            ICustomerEquipmentTypeInfo typeInfo,
            ICustomerEquipmentCategoryInfo categoryInfo,
            ICustomerEquipmentEnergyInfo energyInfo,
            ICustomerEquipmentService equipmentService,
            ICustomerEquipmentMessagingService equipmentMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _equipmentService = equipmentService;
            _equipmentMessagingService = equipmentMessagingService;

            _userMessageManager = userMessageManager;

            _navigationManager = navigationManager;

            CustomerEquipmentInfo = equipmentInfo;
            CustomerEquipmentMarkInfo = markInfo;
            CustomerEquipmentTypeInfo = typeInfo;
            CustomerEquipmentEnergyInfo = energyInfo;

            // Labels are computed once here; their setters are private, so they never change after
            // construction.
            Name = equipmentInfo?.Name ?? " - ";
            MarkName = markInfo?.Name ?? " - ";
            TypeName = typeInfo?.Name ?? " - ";
            CategoryName = categoryInfo?.Name ?? " - ";
            EnergyName = energyInfo?.Name ?? " - ";
            // Example: with reference "R12" the text is the localized label, " : ", then "R12";
            // with no equipment info the suffix is " - ".
            Reference = AppResources.EquipmentReference + " : " + (equipmentInfo?.Reference ?? " - ");

            ActionEquipmentCommand = new AsyncCommand(ActionEquipment);
        }

        public string Name
        {
            get => _name;
            private set
            {
                _name = value;
                RaisePropertyChanged(nameof(Name));
            }
        }

        public string MarkName
        {
            get => _markName;
            private set
            {
                _markName = value;
                RaisePropertyChanged(nameof(MarkName));
            }
        }

        public string TypeName
        {
            get => _typeName;
            private set
            {
                _typeName = value;
                RaisePropertyChanged(nameof(TypeName));
            }
        }

        public string CategoryName
        {
            get => _categoryName;
            private set
            {
                _categoryName = value;
                RaisePropertyChanged(nameof(CategoryName));
            }
        }

        public string EnergyName
        {
            get => _energyName;
            private set
            {
                _energyName = value;
                RaisePropertyChanged(nameof(EnergyName));
            }
        }

        public string Reference
        {
            get => _reference;
            private set
            {
                _reference = value;
                RaisePropertyChanged(nameof(Reference));
            }
        }

        /// <summary>
        /// Raw infos kept for the actions below; the category info is used only for its name and is
        /// not kept.
        /// </summary>
        public ICustomerEquipmentInfo CustomerEquipmentInfo { get; }
        public ICustomerEquipmentMarkInfo CustomerEquipmentMarkInfo { get; }
        public ICustomerEquipmentTypeInfo CustomerEquipmentTypeInfo { get; }
        public ICustomerEquipmentEnergyInfo CustomerEquipmentEnergyInfo { get; }

        public IAsyncCommand ActionEquipmentCommand { get; }

        private async Task ActionEquipment()
        {
            string[] buttonsDisplayed = CreateButtonsAction();
            // The sheet has ActionNothing as cancel and no destructive button. The chosen text is
            // mapped by Convert to an ActionSheetEnum value, and the NoElement and NoAction
            // results leave everything unchanged.
            var action = (await _userMessageManager.Dialog.DisplayActionSheet(AppResources.CustomerEquipment, AppResources.ActionNothing, null, buttonsDisplayed)).Convert();

            switch (action)
            {
                case ActionSheetEnum.NoElement:
                case ActionSheetEnum.NoAction:
                    break;

                case ActionSheetEnum.Edit:
                    // Opens the editor on the existing record, passing false where the duplicate
                    // path passes true.
                    await _navigationManager.ShowEditCustomerEquipment(CustomerEquipmentInfo.ClientId, CustomerEquipmentInfo, false);
                    break;

                case ActionSheetEnum.Duplicate:
                    if (await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerEquipment, AppResources.ConfirmDuplicateEquipment, AppResources.Yes, AppResources.No))
                    {
                        // IsRight selects the branch where R holds the new record. On success the
                        // editor opens on the copy first and the creation is published afterwards;
                        // otherwise a fixed message is shown.
                        var result = await _equipmentService.Duplicate(CustomerEquipmentInfo).RunOnThread();
                        if (result.IsRight)
                        {
                            await _navigationManager.ShowEditCustomerEquipment(result.R.ClientId, result.R, true);
                            _equipmentMessagingService.OnEquipmentCreated(this, result.R);
                        }
                        else
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableDuplicateEquipment);
                    }
                    break;

                case ActionSheetEnum.Delete:
                    if (await _userMessageManager.Dialog.DisplayAlert(AppResources.CustomerEquipment, AppResources.ConfirmDeleteEquipment, AppResources.Yes, AppResources.No))
                    {
                        // Deletion is published only on success, and this view does not navigate;
                        // on failure the L value itself is shown as the snackbar text.
                        var result = await _equipmentService.Delete(CustomerEquipmentInfo).RunOnThread();
                        if (result.IsRight)
                            _equipmentMessagingService.OnEquipmentDeleted(this, CustomerEquipmentInfo);
                        else
                            _userMessageManager.Notifier.ShowSnackbar(result.L);
                    }
                    break;
            }
        }

        /// <summary>
        /// Show is always offered. Duplicate needs a writable configuration, and delete also needs
        /// the equipment to be unused. Example: writable with IsUsed true gives show and duplicate
        /// only; read-only gives show alone.
        /// </summary>
        private string[] CreateButtonsAction()
        {
            return new System.Collections.Generic.List<string>()
                .Append(AppResources.ActionShowEquipment)
                .AppendIf(!Configuration.IsReadonly, AppResources.ActionDuplicateEquipment)
                .AppendIf(!Configuration.IsReadonly && !CustomerEquipmentInfo.IsUsed, AppResources.ActionDeleteEquipment)
                .ToArray();
        }
    }
}
