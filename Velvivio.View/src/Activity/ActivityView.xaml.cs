/*
 * Shows the activity list bound to the view model and adds an administrator-only toolbar toggle
 * for ended appointments. After the page is created, the post-init step looks up the connected
 * user, builds the toolbar and then loads the data. Intervention update messages reload every
 * listed activity whose intervention id matches the message. Taps and the toggle are both ignored
 * while the view model is refreshing. The toggle flips a stored advanced setting, swaps the icon
 * and reloads.
 */
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.User;
using Velvivio.Model.View;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.User;
using Velvivio.Toolkit.AppSettings;
using Velvivio.Toolkit.Command;
using Velvivio.ViewModel.Activity;
using System;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Velvivio.View.Activity
{
    public partial class ActivityView : IActivityView
    {
        readonly IUserService _userService;
        readonly IActivityViewModel _activityViewModel;

        /// <summary>
        /// Created only in BuildToolbar, so it stays null until the post-init step has run; the
        /// toggle command checks for that and does nothing before then.
        /// </summary>
        private ToolbarItem _toggleShowAllAppointmentsEndedToolbar;

        public ActivityView(IUserService userService, IInterventionMessagingService interventionMessagingService, IActivityViewModel activityViewModel)
        {
            InitializeComponent();

            _userService = userService;
            _activityViewModel = activityViewModel;

            BindingContext = activityViewModel;

            ToggleShowAllAppointmentsEndedCommand = new AsyncCommand(ToggleShowAllAppointmentsEnded);

            // Subscriber is static, so every instance of this view binds under the same key; the
            // handler reloads each activity whose Intervention.Id equals the id in the message.
            interventionMessagingService.BindUpdateIntervention(Subscriber, async (_, arg) =>
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    Task.WhenAll(_activityViewModel.Activities.Where(c => c.Intervention.Id == arg.Id).Select(e => e.Reload()));
                });
            });
        }

        public CustomInitialization Initialization()
        {
            return CustomInitialization.CreatePostInit(async () =>
            {
                var result = await _userService.GetConnectedUser();
                // The toggle is added only when the lookup's IsRight is true and its user is an
                // administrator; in every other case the toolbar is left empty.
                BuildToolbar(result.IsRight && result.R.IsAdministrator);

                await _activityViewModel.LoadData();
            });
        }

        private IAsyncCommand ToggleShowAllAppointmentsEndedCommand { get; }

        async void OnActivityTapped(object sender, ItemTapEventArgs itemTapEventArgs)
        {
            // Taps that arrive during a refresh are dropped rather than queued.
            if (_activityViewModel.IsRefreshing)
            {
                return;
            }

            if (itemTapEventArgs.Item is not ActivityThumbnailViewModel item)
            {
                return;
            }

            // The list is disabled while DisplayAction is awaited, so a second tap cannot start
            // another action; afterwards the selection is cleared so the same row can be tapped
            // again.
            Activities.IsEnabled = false;

            await _activityViewModel.DisplayAction(item);

            Activities.SelectedItem = null;
            Activities.IsEnabled = true;
        }

        async void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            await _activityViewModel.LoadData();
        }

        private async Task ToggleShowAllAppointmentsEnded()
        {
            if (_toggleShowAllAppointmentsEndedToolbar is null || _activityViewModel.IsRefreshing)
            {
                return;
            }

            // The inverted value is written to AdvancedSettings first, and the icon below reads
            // the same local, so the icon matches the stored state: fa_users.png when enabled,
            // fa_user.png when disabled.
            bool isEnabled = !AdvancedSettings.ShowAllAppointmentsEndedEnabled;

            AdvancedSettings.ShowAllAppointmentsEndedEnabled = isEnabled;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                _toggleShowAllAppointmentsEndedToolbar.IconImageSource = isEnabled ? "fa_users.png" : "fa_user.png";

                _activityViewModel.LoadData();
            });
        }

        private void BuildToolbar(bool isUserIsAdmin)
        {
            // The toolbar is rebuilt on the main thread because it is called from the post-init
            // continuation; clearing first keeps repeated calls from adding the item twice.
            Device.BeginInvokeOnMainThread(() =>
            {
                _toggleShowAllAppointmentsEndedToolbar = new ToolbarItem
                {
                    Command = ToggleShowAllAppointmentsEndedCommand,
                    IconImageSource = AdvancedSettings.ShowAllAppointmentsEndedEnabled ? "fa_users.png" : "fa_user.png",
                    Order = ToolbarItemOrder.Primary
                };

                ToolbarItems.Clear();

                if (isUserIsAdmin)
                {
                    ToolbarItems.Add(_toggleShowAllAppointmentsEndedToolbar);
                }
            });
        }

        /// <summary>
        /// One key shared by all instances, used to bind the intervention update handler.
        /// </summary>
        static readonly object Subscriber = new();
    }
}
