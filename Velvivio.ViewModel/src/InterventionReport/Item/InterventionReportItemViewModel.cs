/*
 * Hosts the add/edit screen for one intervention report line and delegates the type-specific
 * fields to the per-type view models held in ViewModels. Load fetches the connected user, then
 * either builds a new item or fetches an existing one, selects its type index and has the manager
 * reset or load the matching view. It then computes whether the line type may be changed. The
 * _isLoading flag marks that sequence, so that setting TypeSelectedIndex from code does not stamp
 * the item with the current user; only a type change outside Load does.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Resource;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.InterventionReport.Item.Manager;
using Velvivio.ViewModel.Navigation;
using UserAuthorizedActionEnum = Velvivio.Model.User.AuthorizedAction.UserAuthorizedActionEnum;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    public class InterventionReportItemViewModel : ViewModelBase, IInterventionReportItemViewModel
    {
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IUserService _userService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Summary of the connected user, or null when that user could not be fetched; used as
        /// creator and modifier of new or retyped lines.
        /// </summary>
        private IUserSummary? _currentUser;
        private IInterventionReportItem? _item;
        private bool _isLoading;
        private bool _isNewItem;
        private bool _canEditLineType;
        private int _typeSelectedIndex;
        private bool _isMultiRepairmen;

        public InterventionReportItemViewModel(IInterventionReportItemViewModelManager interventionReportItemViewModelManager,
            IUserService userService,
            IInterventionReportItemService interventionReportItemService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager)
        {
            ViewModels = interventionReportItemViewModelManager;
            _interventionReportItemService = interventionReportItemService;
            _userService = userService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            // -1 means no type is selected; TypeIcon then returns an empty string.
            _typeSelectedIndex = -1;
        }

        public IInterventionReportItemViewModelManager ViewModels { get; }

        public string CreatorFullName
        {
            get
            {
                if (_item?.Creator == null)
                {
                    return string.Empty;
                }
                
                return !string.IsNullOrEmpty(_item.Creator.Fullname)
                    ? $"{AppResources.Creator} : {_item.Creator.Fullname}" 
                    : string.Empty;
            }
        }

        public string ModifierFullName
        {
            get
            {
                if (_item?.Modifier == null)
                {
                    return string.Empty;
                }

                return !string.IsNullOrEmpty(_item.Modifier.Fullname)
                    ? $"{AppResources.Modifier} : {_item.Modifier.Fullname}"
                    : string.Empty;
            }
        }

        public int TypeSelectedIndex
        {
            get => _typeSelectedIndex;
            set
            {
                // Any index past the last entry of Types clears the selection: if Types held five
                // entries, setting 7 stores -1 and no view is reset.
                if (value > InterventionReportItemTypeHelper.Types.Count - 1)
                {
                    _typeSelectedIndex = -1;
                    RaisePropertyChanged(nameof(TypeSelectedIndex));
                    RaisePropertyChanged(nameof(TypeIcon));
                    return;
                }

                if (value != _typeSelectedIndex)
                {
                    // A type change made outside Load restamps the item with the current user as
                    // creator and modifier and, in multi-repairmen mode, drops its validator.
                    if (!_isLoading)
                    {
                        _item.Creator = _currentUser;
                        _item.Modifier = _currentUser;
                        if (_isMultiRepairmen)
                        {
                            _item.Validator = null;
                        }

                        RaisePropertyChanged(nameof(CreatorFullName));
                        RaisePropertyChanged(nameof(ModifierFullName));
                    }

                    // Resets the view of the newly selected type before the field is updated; the
                    // index is stored and notified even when it did not change.
                    ResetView(InterventionReportItemTypeHelper.ConvertIndexToEnum(value));
                }
                
                _typeSelectedIndex = value;
                RaisePropertyChanged(nameof(TypeSelectedIndex));
                RaisePropertyChanged(nameof(TypeIcon));
            }
        }

        public bool CanEditLineType 
        {
            get => _canEditLineType;
            private set
            {
                _canEditLineType = value;
                RaisePropertyChanged(nameof(CanEditLineType));
            }
        }

        public string Title
        {
            get
            {
                if (_isNewItem)
                {
                    return AppResources.AddInterventionReportItemTitle;
                }

                return AppResources.EditInterventionReportItemTitle;
            }
        }

        public string TypeIcon
        {
            get
            {
                if (_typeSelectedIndex == -1)
                {
                    return string.Empty;
                }

                return InterventionReportItemTypeHelper.GetIcon(InterventionReportItemTypeHelper.ConvertIndexToEnum(_typeSelectedIndex));
            }
        }

        public async Task Load(Guid interventionReportId, Guid interventionReportItemId, InterventionReportItemTypeEnum type, bool isMultiRepairmen)
        {
            // Stays true until the end of Load so the TypeSelectedIndex assignments below skip the
            // user stamping.
            _isLoading = true;
            _isMultiRepairmen = isMultiRepairmen;
            // Every type view is initialized before any of them is reset or loaded.
            InitializeAllView();

            var connectedUser = await _userService
                .GetConnectedUser()
                .RunOnThread();

            _currentUser = connectedUser.IsRight ? new Velvivio.Model.UserSummary.UserSummary(connectedUser.R) : null;

            if (interventionReportItemId == Guid.Empty)
            {
                // A new line is validated at creation by the connected user only when a single
                // repairman works on the report.
                var validator = connectedUser.IsRight && !isMultiRepairmen 
                    ? new Velvivio.Model.Validator.ValidatorSummary(DateTime.Now, connectedUser.R) 
                    : null;

                _isNewItem = true;
                _item = new InterventionReportItem(interventionReportId, _currentUser, _currentUser, validator);
                TypeSelectedIndex = InterventionReportItemTypeHelper.Types.IndexOf(type.GetFriendlyName());
                // Called explicitly because the setter resets the view only when the index
                // changes, and IndexOf yields -1 for an unknown type name; when the index did
                // change, the view is reset twice.
                ResetView(type);
            }
            else
            {
                var item = await _interventionReportItemService
                    .GetItem(interventionReportItemId)
                    .RunOnThread();

                if (item.IsLeft)
                {
                    // A failed fetch shows the returned message and goes back one page, so no view
                    // is loaded.
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport, item.L, AppResources.Ok);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                _isNewItem = false;
                _item = item.R;

                // An item whose type name is not in Types gets no selection and an empty icon.
                if (InterventionReportItemTypeHelper.Types.Contains(_item.Type.ItemType.GetFriendlyName()))
                {
                    TypeSelectedIndex = InterventionReportItemTypeHelper.Types.IndexOf(_item.Type.ItemType.GetFriendlyName());
                }
                else
                {
                    TypeSelectedIndex = -1;
                }

                // Runs after the index assignment so the stored item values are loaded over any
                // defaults a reset just applied.
                LoadView();
            }
            
            // The line type can be changed only by a user allowed both to delete and to edit the
            // item.
            CanEditLineType = CanDelete(connectedUser, _item) && CanEdit(connectedUser, _item);
            RaisePropertyChanged(nameof(CreatorFullName));
            RaisePropertyChanged(nameof(ModifierFullName));
            _isLoading = false;
        }

        private void LoadView()
        {
            ViewModels.LoadView(_item, _isNewItem, _currentUser, _isMultiRepairmen);
        }

        private void ResetView(InterventionReportItemTypeEnum interventionReportItemTypeEnum)
        {
            ViewModels.ResetView(_item, _isNewItem, _currentUser, _isMultiRepairmen, interventionReportItemTypeEnum);
        }

        private void InitializeAllView()
        {
            ViewModels.InitializeAllView();
        }

        private bool CanEdit(IEither<string, IUser> connectedUser, IInterventionReportItem item)
        {
            // A missing creator or modifier becomes Guid.Empty in the id comparisons below.
            var createdBy = item.Creator?.UserId ?? Guid.Empty;
            var modifiedBy = item.Modifier?.UserId ?? Guid.Empty;

            if (connectedUser.IsRight)
            {
                if (_isMultiRepairmen)
                {
                    // Because && binds tighter than ||, this reads: the permission to edit others'
                    // entries together with either (someone else last modified the item and it has
                    // a validator) or (the user last modified it); or no creator; or the user
                    // created it and either also last modified it or it has a validator. Example:
                    // created by the user, modified by another, no validator and no permission
                    // gives false.
                    return connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                       && connectedUser.R.Id != modifiedBy
                       && item.Validator != null
                           || connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                       && connectedUser.R.Id == modifiedBy
                           || item.Creator == null
                           || item.Creator != null && connectedUser.R.Id == createdBy
                       && createdBy == modifiedBy
                           || item.Creator != null && connectedUser.R.Id == createdBy
                           && createdBy != modifiedBy 
                       && item.Validator != null;
                }

                // Outside multi-repairmen mode, the permission, a missing creator or being the
                // creator each suffice.
                return connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                    || item.Creator == null || connectedUser.R.Id == createdBy;
            }

            // Without a connected user, only an item with no modifier can be edited.
            return item.Modifier == null; // cas de la création
        }

        private bool CanDelete(IEither<string, IUser> connectedUser, IInterventionReportItem item)
        {
            var createdBy = item.Creator?.UserId ?? Guid.Empty;
            
            if (connectedUser.IsRight)
            {
                // Mirrors the single-repairman edit rule with the delete permission; without a
                // connected user only an item lacking a creator qualifies.
                return connectedUser.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators)
                    || item.Creator == null || connectedUser.R.Id == createdBy;
            }

            return item.Creator == null; // cas de la création
        }
    }
}
