/*
 * Creates an activity thumbnail view model from the connected user and one activity.
 */
namespace Velvivio.ViewModel.Activity
{
    using Velvivio.Model.Activity;
    using Velvivio.Model.User;

    public interface IActivityThumbnailViewModelFactory
    {
        ActivityThumbnailViewModel CreateViewModel(IUser connectedUser, IActivity activity);
    }
}
