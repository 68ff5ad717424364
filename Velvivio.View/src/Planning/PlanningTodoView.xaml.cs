/*
 * Page code-behind that binds a to-do list of scheduled tasks to an IPlanningTodoViewModel and
 * passes user input on to it. Each time the page appears, it records PLANNING_TODO as the current
 * view in the shared IPlanningViewManager. A date change refreshes tasks only while that mark is
 * still set. Pull-to-refresh reloads with the Connect refresh type. Tapping a task thumbnail asks
 * the view model to show actions for it, and the list stays disabled until the action completes.
 * Outside callers use RefreshScheduledTasks and IsMustBeUpdated to reload tasks and to check
 * whether a reload is due.
 */
using System;
using System.Threading.Tasks;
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
    public partial class PlanningTodoView : ContentPage
    {
        #region Properties

        private readonly IPlanningViewManager _planningViewManager;

        public IPlanningTodoViewModel ViewModel { get; }

        #endregion



        #region Initialisation

        /// <summary>
        ///     Public constructor
        /// </summary>
        public PlanningTodoView(IPlanningTodoViewModel planningTodoViewModel,
            IPlanningViewManager planningViewManager)
        {
            InitializeComponent();
            this._planningViewManager = planningViewManager;
            ViewModel = planningTodoViewModel;
            BindingContext = ViewModel;
            // Runs on every appearance, not just the first, so the manager's mark is set again
            // whenever the user comes back to this page.
            Appearing += (sender, e) => _planningViewManager.CurrentView = PlanningViewEnum.PLANNING_TODO;
        }

        #endregion



        #region Methods

        /// <summary>
        /// True once local time passes the view model's next refresh time: with NextDateRefresh at
        /// 10:00, it reads false at 09:59 and true at 10:01.
        /// </summary>
        public bool IsMustBeUpdated => DateTime.Now > ViewModel.NextDateRefresh;

        /// <summary>
        ///     Refresh data
        /// </summary>
        public async Task RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum refreshType)
        {
            await ViewModel.RefreshScheduledTasks(refreshType).ConfigureAwait(true);
        }

        /// <summary>
        ///     Method called for refresh action (pull to refresh)
        /// </summary>
        private async void RefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            // ConfigureAwait(true) resumes on the captured context, so EndRefresh runs on the UI
            // context after the reload finishes.
            await ViewModel.RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.Connect).RunOnThread().ConfigureAwait(true);
            ScheduledTasksList.EndRefresh(false);
        }

        /// <summary>
        ///     Method called for tap on Intervention
        /// </summary>
        private async void OnInterventionTapped(object sender, ItemTapEventArgs itemTapEventArgs)
        {
            // if data is refreshing: ignore tap
            if (ViewModel.IsRefreshing)
            {
                return;
            }

            // Taps on items that are not task thumbnails do nothing.
            if (!(itemTapEventArgs.Item is ScheduledTaskThumbnailViewModel scheduledTaskThumbnailViewModel))
            {
                return;
            }

            // disable events per security
            ScheduledTasksList.IsEnabled = false;

            // action
            await ViewModel.DisplayActionForTask(scheduledTaskThumbnailViewModel).ConfigureAwait(true);

            // Clearing the selection leaves no row selected; the list is enabled again only after
            // the awaited action has completed.
            ScheduledTasksList.SelectedItem = null;

            ScheduledTasksList.IsEnabled = true;
        }

        /// <summary>
        ///     Update displayed data
        /// </summary>
        private async void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // no changs if not Todo view
            if (_planningViewManager.CurrentView != PlanningViewEnum.PLANNING_TODO)
            {
                // Any value other than PLANNING_TODO in the manager, which this page sets on
                // Appearing, makes the date change skip the refresh.
                return;
            }

            // Passes DateSelected rather than Connect, so the view model receives a date-change
            // reload instead of a pull-to-refresh one.
            await RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum.DateSelected).ConfigureAwait(true);
        }

        #endregion
    }
}
