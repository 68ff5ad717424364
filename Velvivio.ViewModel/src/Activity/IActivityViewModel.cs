/*
 * Activity screen contract: loading the day's activities, showing one activity's action sheet, and
 * exposing the list and refresh state.
 */
namespace Velvivio.ViewModel.Activity
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    public interface IActivityViewModel
    {
        Task LoadData();
        Task DisplayAction(ActivityThumbnailViewModel thumbnailViewModel);
        
        ObservableCollection<ActivityThumbnailViewModel> Activities { get; set; }
        bool IsRefreshing { get; }
    }
}
