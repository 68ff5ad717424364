/*
 * Code-behind for the page of completed planning tasks. Its data reloads come from
 * pull-to-refresh, from date changes and from external calls to RefreshScheduledTasks, and all of
 * them are delegated to the view model. On appearing, the page marks itself as the current
 * planning view in the shared planning view manager, which the date handler then checks before
 * reloading. Taps on list items are routed to the view model to display actions for a task.
 */
using System;

using Velvivio.Model.Planning;
using Velvivio.Service.Planning.Manager;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Planning;
using Velvivio.ViewModel.Planning;
using Velvivio.ViewModel.ScheduledTask;

using Telerik.XamarinForms.DataControls.ListView;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Planning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningDoneView : ContentPage
    {
        private readonly IPlanningViewManager _planningViewManager;

        public IPlanningDoneViewModel ViewModel { get; }

        #region Properties

        /// <summary>
        /// True once the current local time has passed the view model's NextDateRefresh, meaning
        /// the data is considered stale.
        /// </summary>
        public bool IsMustBeUpdated => DateTime.Now > ViewModel.NextDateRefresh;
        
        #endregion
        
        #region Constructor

        public PlanningDoneView(IPlanningDoneViewModel planningDoneViewModel, IPlanningViewManager planningViewManager)
        {
            InitializeComponent();
            
            _planningViewManager = planningViewManager;

            ViewModel = planningDoneViewModel;

            BindingContext = ViewModel;

            // Records this page as the active planning view each time it appears; OnDateSelected
            // relies on this value to skip reloads while another planning view is in front.
            Appearing += (sender, e) => _planningViewManager.CurrentView = PlanningViewEnum.Done;
        }

        #endregion

        /// <summary>
        ///     Refresh data
        /// </summary>
        public async System.Threading.Tasks.Task RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum refreshType)
        {
            // ConfigureAwait(true) resumes on the captured context, so code following the await
            // can keep touching UI state.
            await ViewModel.RefreshScheduledTasks(refreshType).ConfigureAwait(true);
        }
        
        #region Handles methods

        private async void RefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            await ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Connect).RunOnThread();
            // Called after the refresh completes so the list's pull-to-refresh indicator is
            // dismissed.
            ScheduledTasksList.EndRefresh(false);
        }

        private async void OnInterventionTapped(object sender, ItemTapEventArgs itemTapEventArgs)
        {
            // Taps are ignored while a refresh is in progress, and items that are not scheduled
            // task thumbnails are ignored as well.
            if (ViewModel.IsRefreshing)
                return;

            if (itemTapEventArgs.Item is not ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel)
                return;

            // The list stays disabled while the task actions are shown, so a second tap cannot
            // start another action. It is re-enabled only after the view model call returns, and
            // if that call throws, the list remains disabled.
            ScheduledTasksList.IsEnabled = false;

            await ViewModel.DisplayActionForTask(scheduledTaskThumbnailViewModel);

            ScheduledTasksList.SelectedItem = null;
            ScheduledTasksList.IsEnabled = true;
        }

        private async void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // Reloads on a date change only while the done view is the active planning view.
            if (_planningViewManager.CurrentView != PlanningViewEnum.Done)
                return;

            await RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.DateSelected);
        }

        #endregion
    }
}
