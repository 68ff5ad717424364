/*
 * Page code-behind that binds a scheduled-task list to an IPlanningToScheduleViewModel and passes
 * user input on to it. When the user completes the search field, the view model's search command
 * runs. Pull-to-refresh reloads tasks with the Connect refresh type. Tapping a task thumbnail asks
 * the view model to show actions for that task, and the list stays disabled until that finishes.
 * RefreshScheduledTasks and IsMustBeUpdated let outside callers start a reload and decide when one
 * is due.
 */
using System.Threading.Tasks;
using Velvivio.Model.Planning;
using Velvivio.Service.Planning.Manager;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Planning;
using Velvivio.ViewModel.ScheduledTask;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvivio.View.Planning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningToScheduleView : ContentPage
    {
        #region Properties

        private readonly IPlanningViewManager _planningViewManager;

        public IPlanningToScheduleViewModel ViewModel { get; }

        #endregion



        #region Initialisation

        /// <summary>
        ///     Public constructor
        /// </summary>
        public PlanningToScheduleView(IPlanningToScheduleViewModel planningToScheduleViewModel,
            IPlanningViewManager planningViewManager)
        {
            // Must run before InterventionSearch is used below, because it builds the XAML
            // elements that the named fields refer to.
            InitializeComponent();
            _planningViewManager = planningViewManager;
            ViewModel = planningToScheduleViewModel;
            // From here on, bindings in the XAML resolve against the view model.
            BindingContext = ViewModel;

            InterventionSearch.Completed += (sender, e) =>
            {
                // Completing the search field runs the search command with no parameter.
                planningToScheduleViewModel.SearchCommand.Execute(null);
            };
        }

        #endregion



        #region Methods

        /// <summary>
        /// True once local time passes the view model's next refresh time: with NextDateRefresh at
        /// 10:00, it reads false at 09:59 and true at 10:01.
        /// </summary>
        public bool IsMustBeUpdated => System.DateTime.Now > ViewModel.NextDateRefresh;


        /// <summary>
        ///     Refresh scheduled tasks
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

            // close keyboard
            InterventionSearch.Unfocus();

            // disable events per security
            ScheduledTasksList.IsEnabled = false;

            // action
            await ViewModel.DisplayActionForTask(scheduledTaskThumbnailViewModel).ConfigureAwait(true);

            // Clearing the selection leaves no row selected after the action; the list is enabled
            // again only after the awaited action has completed.
            ScheduledTasksList.SelectedItem = null;

            ScheduledTasksList.IsEnabled = true;
        }

        #endregion
    }
}
