/*
 * Loads a customer's history one page at a time and turns each root entry into a thumbnail view
 * model. Each call first reads the connected user's authorized actions and the intervention types.
 * It then asks the history service for a page of root entries starting at StartItems, fetches each
 * root's children, and builds view models through the factory. After each call StartItems moves
 * forward, so repeated calls page through the history. The flag properties only store a value and
 * raise change notification for the view.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Customer.History.Type;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Service.Customer.History;
using Velvivio.Service.InterventionType;
using Velvivio.Service.User;
using Velvivio.Toolkit.Extensions;
using Velvivio.ViewModel.Customer.Factory;

namespace Velvivio.ViewModel.Customer.History
{
    public class CustomerHistoryViewModel : Toolkit.ViewModel.ViewModelBase, ICustomerHistoryViewModel
    {
        #region Fields

        /// <summary>
        /// This is the page size for both the SelectRoot request and the StartItems advance.
        /// </summary>
        private const int COUNT_ITEMS = 10;

        private readonly ICustomerHistoryThumbnailViewModelFactory _customerHistoryFactory;
        private readonly ICustomerHistoryService _customerHistoryService;
        private readonly IUserService _userService;
        private readonly IInterventionTypeService _interventionTypeService;

        /// <summary>
        /// These flags are not changed by this class apart from the constructor resetting
        /// IsActionRunning. Callers set them to drive loading and visibility state.
        /// </summary>
        private bool _isActionRunning;
        private bool _isResultFound;
        private bool _showLoadMore;
        private bool _showItems;

        #endregion

        #region Constructor

        public CustomerHistoryViewModel(ICustomerHistoryThumbnailViewModelFactory customerHistoryFactory, ICustomerHistoryService customerHistoryService, IUserService userService, IInterventionTypeService interventionTypeService)
        {
            _customerHistoryFactory = customerHistoryFactory;
            _customerHistoryService = customerHistoryService;
            _userService = userService;
            _interventionTypeService = interventionTypeService;

            IsActionRunning = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is the offset of the next page. It starts at 0, and a caller can reset it to reload
        /// from the beginning.
        /// </summary>
        public int StartItems { get; set; }

        public bool IsResultFound
        {
            get
            {
                return _isResultFound;
            }
            set
            {
                _isResultFound = value;
                RaisePropertyChanged();
            }
        }

        public bool IsActionRunning
        {
            get { return _isActionRunning; }
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowItems
        {
            get
            {
                return _showItems;
            }
            set
            {
                _showItems = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowLoadMore
        {
            get
            {
                return _showLoadMore;
            }
            set
            {
                _showLoadMore = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This returns the count SelectRoot reports together with this page's view models. The
        /// count can be compared with StartItems to decide whether to offer loading more.
        /// </summary>
        public async Task<Tuple<int, IEnumerable<ICustomerHistoryThumbnailViewModel>>> LoadHistory(Guid customerId)
        {
            // If the connected user can't be loaded, an empty action list is passed on, so the
            // services receive no permissions rather than the call failing.
            IList<UserAuthorizedActionEnum> authorizedActions = new List<UserAuthorizedActionEnum>();
            var currentUserResult = await _userService.GetConnectedUser().RunOnThread();
            if (currentUserResult.IsRight)
            {
                authorizedActions = currentUserResult.R.AuthorizedActions;
            }
            var interventionTypes = await LoadInterventionTypes();

            var viewModels = new List<ICustomerHistoryThumbnailViewModel>();
            // Entries are requested from StartItems onward, at most COUNT_ITEMS of them. For
            // example, the third call asks for entries from offset 20.
            var (count, histories) = await _customerHistoryService.SelectRoot(customerId, authorizedActions, StartItems, COUNT_ITEMS).RunOnThread();
            foreach (var history in histories)
            {
                var item = history;
                // Children are fetched one root at a time and attached to the entry before the
                // factory runs. This order matters because the thumbnail constructor builds its
                // Children from entry.Children.
                var children = await _customerHistoryService.SelectChildren(history.ItemId, authorizedActions).RunOnThread();
                item.Children = children;

                viewModels.Add(_customerHistoryFactory.CreateViewModel(history, interventionTypes));
            }
            // The offset always advances by the full page size, even when fewer entries came back.
            StartItems += COUNT_ITEMS;
            return Tuple.Create(count, viewModels as IEnumerable<ICustomerHistoryThumbnailViewModel>);
        }

        private async Task<IList<IInterventionType>> LoadInterventionTypes()
        {
            return await _interventionTypeService.Get().RunOnThread();
        }

        #endregion
    }
}
