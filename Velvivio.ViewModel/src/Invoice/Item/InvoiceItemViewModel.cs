/*
 * Hosts the editor for one invoice line. Load fetches the connected user and then either creates a
 * blank line or loads an existing one, handing it to the per-type detail view models held by
 * ViewModels. Setting TypeSelectedIndex resets the detail view of the chosen type; outside
 * loading, it also makes the current user creator and modifier of the line. The _isLoading flag
 * separates these two cases, so Load must raise it before assigning the index. Edit and delete
 * rights, derived from the user's authorized actions and the line's creator, modifier and
 * validator, decide whether the line type may be changed.
 */
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Velvivio.Resource;
using Velvivio.Service.Invoice;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Invoice.Item.Manager;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Invoice.Item
{
    public class InvoiceItemViewModel : ViewModelBase, IInvoiceItemViewModel
    {
        #region Fields

        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IUserService _userService;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Summary of the connected user, or null when the user could not be fetched; becomes
        /// creator and modifier of new or re-typed lines.
        /// </summary>
        private IUserSummary _currentUser;
        private IInvoiceItem _item;
        private bool _isLoading;
        private bool _isNewItem;
        private bool _canEditLineType;
        /// <summary>
        /// Position in InvoiceItemTypeHelper.Types; -1 means no type is selected, and TypeIcon is
        /// then empty.
        /// </summary>
        private int _typeSelectedIndex;
        private bool _isMultiRepairmen;

        #endregion

        public InvoiceItemViewModel(IInvoiceItemViewModelManager invoiceItemViewModelManager, IInvoiceItemService invoiceItemService, IUserService userService, INavigationManager navigationManager, IUserMessageManager userMessageManager)
        {
            ViewModels = invoiceItemViewModelManager;
            _invoiceItemService = invoiceItemService;
            _userService = userService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            this._typeSelectedIndex = -1;
        }

        public async Task Load(Guid invoiceId, Guid invoiceItemId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen)
        {
            // Raised first so that assigning TypeSelectedIndex below does not overwrite the
            // creator and modifier of the line being loaded.
            _isLoading = true;
            _isMultiRepairmen = isMultiRepairmen;

            // Every detail view model receives the tax rates and intervention type before any of
            // them is loaded or reset.
            InitializeAllView(taxRates,interventionType);

            var connectedUser = await _userService.GetConnectedUser().RunOnThread();
            // A Left result leaves the current user null, which later allows editing only lines
            // that have no creator.
            _currentUser = connectedUser.IsRight ? new Velvivio.Model.UserSummary.UserSummary(connectedUser.R) : default;

            if (invoiceItemId == Guid.Empty)
            {
                // A new line is pre-validated by the connected user only in single-repairman mode;
                // in multi-repairmen mode, or without a user, it starts unvalidated.
                var validator = connectedUser.IsRight && !isMultiRepairmen ? new ValidatorSummary(DateTime.Now, connectedUser.R) : default;

                _isNewItem = true;
                _item = new InvoiceItem(invoiceId, _currentUser, _currentUser, validator);
                // IndexOf gives -1 when the type's name is not in Types. The setter resets only on
                // a changed index, so the explicit ResetView below also covers an index that stays
                // at -1.
                TypeSelectedIndex = InvoiceItemTypeHelper.Types.IndexOf(type.GetFriendlyName());
                ResetView(type);
            }
            else
            {
                var item = await _invoiceItemService.GetItem(invoiceItemId).RunOnThread();

                if (item.IsLeft)
                {
                    // The service's error text is shown, and the editor closes without loading a
                    // line.
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, item.L, AppResources.Ok);
                    await this._navigationManager.ShowPrevious();
                    return;
                }

                _isNewItem = false;
                _item = item.R;
                // A type name missing from Types gives -1. Since the setter may reset that type's
                // detail view, LoadView has to come after it so the loaded values replace the
                // reset ones.
                TypeSelectedIndex = InvoiceItemTypeHelper.Types.Contains(_item.Type.ItemType.GetFriendlyName()) ? InvoiceItemTypeHelper.Types.IndexOf(_item.Type.ItemType.GetFriendlyName()) : -1;
                LoadView();
            }

            // Changing the line type requires both the delete right and the edit right on this
            // line.
            CanEditLineType = CanDelete(connectedUser, _item) && CanEdit(connectedUser, _item);

            RaisePropertyChanged(nameof(CreatorFullName));
            RaisePropertyChanged(nameof(ModifierFullName));
            _isLoading = false;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the type selected index.
        /// </summary>
        /// <value>
        /// The type selected index.
        /// </value>
        public int TypeSelectedIndex
        {
            get => _typeSelectedIndex;
            set
            {
                // Indices past the end of Types fall back to -1 without resetting any view; with
                // six entries, for example, 6 or more becomes -1.
                if (value > InvoiceItemTypeHelper.Types.Count - 1)
                {
                    this._typeSelectedIndex = -1;
                }
                else
                {
                    if (value != _typeSelectedIndex)
                    {
                        // Only a change made outside Load counts as a user edit. The current user
                        // becomes creator and modifier, and in multi-repairmen mode the validation
                        // is dropped.
                        if (!_isLoading)
                        {
                            _item.Creator = _currentUser;
                            _item.Modifier = _currentUser;

                            if (_isMultiRepairmen)
                            {
                                _item.Validator = default;
                            }

                            RaisePropertyChanged(nameof(CreatorFullName));
                            RaisePropertyChanged(nameof(ModifierFullName));
                        }

                        // The new type's detail view is reset with the same item object, so its
                        // form starts from that view's reset state.
                        ResetView(InvoiceItemTypeHelper.ConvertIndexToEnum(value));
                    }

                    // Stored after the reset, so the field still holds the previous index while
                    // ResetView runs.
                    this._typeSelectedIndex = value;
                }

                RaisePropertyChanged(nameof(TypeSelectedIndex));
                RaisePropertyChanged(nameof(TypeIcon));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can edit line type.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can edit line type; otherwise, <c>false</c>.
        /// </value>
        public bool CanEditLineType
        {
            get => _canEditLineType;

            private set
            {
                _canEditLineType = value;
                RaisePropertyChanged(nameof(CanEditLineType));
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title => _isNewItem ? AppResources.AddInvoiceItemTitle : AppResources.EditInvoiceItemTitle;

        /// <summary>Gets the detail view models.</summary>
        /// <value>The detail view models.</value>
        public IInvoiceItemViewModelManager ViewModels { get; }

        /// <summary>Gets the creator full name.</summary>
        /// <value>The creator full name.</value>
        public string CreatorFullName => _item?.Creator == null || string.IsNullOrEmpty(_item.Creator.Fullname) ? string.Empty : $"{AppResources.Creator} : {_item.Creator.Fullname}";


        /// <summary>Gets the modifier full name.</summary>
        /// <value>The modifier full name.</value>
        public string ModifierFullName => _item?.Modifier == null || string.IsNullOrEmpty(_item.Modifier.Fullname) ? string.Empty : $"{AppResources.Modifier} : {_item.Modifier.Fullname}";


        /// <summary>Gets the type icon.</summary>
        /// <value>The type icon.</value>
        public string TypeIcon => this._typeSelectedIndex != -1 ? InvoiceItemTypeHelper.GetIcon(InvoiceItemTypeHelper.ConvertIndexToEnum(this._typeSelectedIndex)) : string.Empty;

        #endregion


        #region Private Methods

        private void LoadView()
        {
            ViewModels.LoadView(_item, _isNewItem, _currentUser, _isMultiRepairmen);
        }

        private void ResetView(InvoiceItemTypeEnum invoiceItemType)
        {
            ViewModels.ResetView(_item, _isNewItem, _currentUser, _isMultiRepairmen, invoiceItemType);
        }

        private void InitializeAllView(IEnumerable<float> taxRates, IInterventionType interventionType)
        {
            // Each rate becomes an entry whose label is the rate followed by " %"; for example, 20
            // gives "20 %". ToDictionary throws if two rates produce the same key.
            var newTaxRates = taxRates.ToDictionary(FunctionHelper.Id, taxRate => $"{taxRate} %");
            ViewModels.InitializeAllView(newTaxRates, interventionType);
        }

        private bool CanEdit(IEither<string, IUser> connectedUser, IInvoiceItem item)
        {
            // A missing creator or modifier counts as Guid.Empty so the id comparisons below still
            // work.
            var creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            var modifierId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            // Outside multi-repairmen mode, any one of these suffices: the edit-others right, a
            // line with no creator, or being its creator.
            if (connectedUser.IsRight)
            {
                // Here && binds tighter than ||, which gives five ways to edit: holding the
                // edit-others right on a validated line last modified by someone else; holding
                // that right and being the last modifier; the line having no creator; being both
                // its creator and last modifier; or being its creator on a validated line someone
                // else modified. For example, a creator without the right cannot edit an
                // unvalidated line that another user modified.
                return _isMultiRepairmen
                    ?
                    connectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditEntriesOtherCollaborators) && connectedUser.R.Id != modifierId && item.Validator != null ||
                    connectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditEntriesOtherCollaborators) && connectedUser.R.Id == modifierId ||
                    item.Creator == null || connectedUser.R.Id == creatorId && creatorId == modifierId ||
                    connectedUser.R.Id == creatorId && creatorId != modifierId && item.Validator != null
                    :
                    connectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.EditEntriesOtherCollaborators) ||
                    item.Creator == null ||
                    connectedUser.R.Id == creatorId;
            }

            // Without a connected user, only a line with no creator may be edited.
            return item.Creator == null;
        }

        private bool CanDelete(IEither<string, IUser> connectedUser, IInvoiceItem item)
        {
            var creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;

            if (connectedUser.IsRight)
            {
                // Deleting needs the delete-others right, a line with no creator, or being its
                // creator; the last modifier and the validator play no part.
                return connectedUser.R.AuthorizedActions.Contains(Model.User.AuthorizedAction.UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators) ||
                       item.Creator == null ||
                       connectedUser.R.Id == creatorId;
            }

            return item.Creator == null;
        }

        #endregion
    }
}
