/*
 * Shows the planning list of scheduled tasks with pull-to-refresh and tap actions, bound to its
 * view model. Callers can use IsMustBeUpdated to decide whether to call RefreshScheduledTasks with
 * a chosen refresh type. A tap is ignored while a refresh runs or when the item is not a task
 * thumbnail. Otherwise the list is disabled while the view model shows the task's actions, then
 * its selection is cleared and the list is enabled again.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Velvivio.Model.Planning;
using Velvivio.Service.Planning.Manager;
using Velvivio.Toolkit.Ioc;
using Velvivio.ViewModel.Planning;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Network;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.Resource;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;
using TaskExtension = Velvivio.Toolkit.Extensions.TaskExtension;
namespace Velvivio.View.Planning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanningWipView : ContentPage
    {
        private readonly IPlanningViewManager _planningViewManager;
        
        public IPlanningWipViewModel ViewModel { get; }
        /// <summary>
        /// True once the local clock has passed the view model's NextDateRefresh.
        /// </summary>
        public bool IsMustBeUpdated => DateTime.Now > ViewModel.NextDateRefresh;

        public PlanningWipView(IPlanningWipViewModel planningWipViewModel,
                               IPlanningViewManager planningViewManager)
        {
            InitializeComponent();
            _planningViewManager = planningViewManager;
            ViewModel = planningWipViewModel;
            BindingContext = ViewModel;
        }
        
        public async Task RefreshScheduledTasks(ScheduledTaskRefreshTypeEnum refreshType)
        {
            await ViewModel.RefreshScheduledTasks(refreshType);
        }

        private async void RefreshRequested(object sender, PullToRefreshRequestedEventArgs e)
        {
            // Awaits the refresh through the RunOnThread extension, then ends the list's
            // pull-to-refresh state.
            await ViewModel.RefreshScheduledTasks().RunOnThread();
            ScheduledTasksList.EndRefresh(false);
        }

        private async void OnInterventionTapped(object sender, ItemTapEventArgs itemTapEventArgs)
        {
            if (ViewModel.IsRefreshing)
            {
                return;
            }
            
            var tappedItem = itemTapEventArgs.Item as ScheduledTaskThumbnailViewModel;

            if (tappedItem == null)
            {
                return;
            }

            // Disabling the list stops further taps from opening a second action while the first
            // is still awaited.
            ScheduledTasksList.IsEnabled = false;
            
            await ViewModel.DisplayActionForTask(tappedItem);
            
            // Clears the tapped item's selection before the list is enabled again.
            ScheduledTasksList.SelectedItem = null;
            ScheduledTasksList.IsEnabled = true;
        }
    }
}
