/*
 * Holds the services that every activity thumbnail needs and builds one ActivityThumbnailViewModel
 * per activity, passing those services along with the connected user and the activity. The
 * returned view model still has to be initialized by the caller through Initialize.
 */
using Autofac;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.User;
using Velvivio.Model.Activity;
using Velvivio.Model.User;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.Activity
{
    public class ActivityThumbnailViewModelFactory : IActivityThumbnailViewModelFactory
    {
        readonly INavigationManager _navigationManager;
        readonly IUserService _userService;
        readonly IInterventionService _interventionService;
        readonly IInterventionEquipmentService _equipmentService;
        readonly IInterventionAttachmentService _attachmentService;
        readonly IInterventionCustomFieldService _customFieldService;

        public ActivityThumbnailViewModelFactory(INavigationManager navigationManager, IUserService userService, IInterventionService interventionService, IInterventionEquipmentService equipmentService, IInterventionAttachmentService attachmentService, IInterventionCustomFieldService customFieldService)
        {
            _navigationManager = navigationManager;
            _userService = userService;
            _interventionService = interventionService;
            _equipmentService = equipmentService;
            _attachmentService = attachmentService;
            _customFieldService = customFieldService;
        }

        /// <summary>
        /// Each call returns a new instance with no caching. Two view models created for the same
        /// activity share that activity object, so a Reload on one replaces the intervention that
        /// the other also reads.
        /// </summary>
        public ActivityThumbnailViewModel CreateViewModel(IUser connectedUser, IActivity activity)
        {
            return new ActivityThumbnailViewModel(_navigationManager, _userService, _interventionService, _equipmentService, _attachmentService, _customFieldService, connectedUser, activity);
        }

    }
}
