/*
 * Lets the user put the lines of one intervention report in a new order and save it. Initialize
 * stores the report id and fills Items with one summary view model per line. Save numbers the
 * lines in the current order of Items and sends them to the item service. On success it
 * regenerates the report PDF, publishes the new order and goes back one page. IsActionRunning is
 * true while the save runs.
 */
using System;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Service.InterventionReport;
using Velvivio.ViewModel.Messaging.InterventionReport;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.User;
using System.Collections.ObjectModel;
using Velvivio.Resource;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.InterventionReport.Item.Factory;
using Velvivio.ViewModel.Navigation;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public class InterventionReportReorderItemsViewModel : ViewModelBase, IInterventionReportReorderItemsViewModel
    {
        private readonly IInterventionReportItemSummaryViewModelFactory _interventionReportItemSummaryViewModelFactory;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private Guid _interventionReportId;
        private bool _isActionRunning;
        private ObservableCollection<IInterventionReportItemSummaryViewModel> _items;

        public InterventionReportReorderItemsViewModel(IInterventionReportItemSummaryViewModelFactory interventionReportItemSummaryViewModelFactory,
            IInterventionReportService interventionReportService,
            IInterventionReportItemService interventionReportItemService,
            IInterventionReportMessagingService interventionReportMessagingService,
            IUserMessageManager userMessageManager,
            INavigationManager navigationManager)
        {
            _interventionReportItemSummaryViewModelFactory = interventionReportItemSummaryViewModelFactory;
            _interventionReportService = interventionReportService;
            _interventionReportItemService = interventionReportItemService;
            _interventionReportMessagingService = interventionReportMessagingService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            _interventionReportId = Guid.Empty;
            // Created once; Initialize clears and refills this same collection instead of
            // replacing it.
            _items = new ObservableCollection<IInterventionReportItemSummaryViewModel>();

            SaveCommand = new AsyncCommand(Save);
        }

        public IAsyncCommand SaveCommand { get; }

        public void Initialize(Guid interventionReportId, IList<IInterventionReportItem> items, IUser connectedUser)
        {
            _interventionReportId = interventionReportId;

            // Clearing first means a repeated Initialize shows only the lines passed in the last
            // call.
            Items.Clear();
            foreach (var item in items)
            {
                // Summaries are built with the multi-repairmen and detail flags both false.
                Items.Add(_interventionReportItemSummaryViewModelFactory.CreateViewModel(item, connectedUser, false, false));
            }
        }

        public bool IsActionRunning
        {
            get => _isActionRunning;
            // Raises the change notification on every set, even for an unchanged value.
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        public ObservableCollection<IInterventionReportItemSummaryViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        private async Task Save()
        {
            //récupérer la liste des items
            var items = new List<IInterventionReportItem>();
            // Line numbers start at 1 and follow the current order of Items: three rows get 1, 2
            // and 3. They are written onto the items before the request, so they stay changed even
            // if the reorder fails.
            var index = 1;
            foreach (var x in Items)
            {
                x.Item.LineNumber = index;
                items.Add(x.Item);
                index++;
            }
            
            IsActionRunning = true;
            try
            {
                //exécution de la requête de sauvegarde
                var isReorganizeOk = await _interventionReportItemService.Reorder(_interventionReportId, items)
                    .RunOnThread();

                // The PDF is regenerated and the reorder message sent only when the service
                // reports success; otherwise an error dialog is shown and the page stays open.
                if (isReorganizeOk)
                {
                    // mise à jour du pdf
                    await _interventionReportService.GeneratePdf(_interventionReportId)
                        .RunOnThread();
                    //relance la page du spv item liste
                    _interventionReportMessagingService.OnReorderItems(this, items);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.UnableReorganizeLines, AppResources.Ok);
            }
            finally
            {
                // Runs on every exit, including the success return after navigation and any
                // exception from the awaited calls.
                IsActionRunning = false;
            }
        }
    }
}
