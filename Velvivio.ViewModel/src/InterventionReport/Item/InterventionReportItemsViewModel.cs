/*
 * Manages the lines of one intervention report on screen. Initialize loads the connected user, the
 * report, its intervention and the report's lines; after that, commands add, edit, delete, reorder
 * and validate lines, and validate the whole report by client signature or by repairman. Stored
 * changes go through the report and line services, usually followed by PDF regeneration, while
 * Items is updated in place so its order follows the line numbers. Several flows bind a callback
 * on a messaging service and then open another page, whose result later arrives through that
 * callback. Edit, delete and reorder rights depend on the user's authorized actions and on each
 * line's creator, last modifier and validator, with separate rules when the intervention has
 * several repairmen, and UpdateValidation recomputes the two validation flags after each change.
 */
using Velvivio.Model.Document;
using Velvivio.Model.Document.Attachment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.InterventionReport;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Service.Cache.Network;
using Velvivio.Service;
using Velvivio.Service.Intervention;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Cache;
using Velvivio.Service.Travel;
using Velvivio.Service.User;
using Velvivio.ViewModel.InterventionReport.Item.Factory;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.InterventionReport;
using Velvivio.ViewModel.Messaging.Signature;
using Velvivio.ViewModel.Navigation;
using Velvivio.ViewModel.Signature;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Velvivio.Model.Validator;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.Model.Customer;
using Velvivio.Model.UserSummary;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.InterventionReport.Item
{
    /// <summary>
    /// Holds one report's lines as row view models in Items, together with the connected user, the
    /// report, its intervention and the multi-repairmen flag, all filled by Initialize. The command
    /// methods and the messaging callbacks they bind all read and change this shared state. Most of
    /// them end by calling UpdateValidation so CanValidateItems and CanValidate follow the current
    /// lines.
    /// </summary>
    public class InterventionReportItemsViewModel : ViewModelBase, IInterventionReportItemsViewModel
    {
        /// <summary>
        /// The services below are set once in the constructor. The data services load and save the
        /// user, the report with its PDF, the intervention and the lines. The messaging services
        /// carry results back from the pages this view opens.
        /// </summary>
        private readonly IInterventionService _interventionService;
        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly ITravelPackageService _travelPackageService;
        private readonly IInterventionReportItemSummaryViewModelFactory _interventionReportItemSummaryViewModelFactory;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        /// <summary>
        /// Carries edited, added and reordered lines back from the update, add and reorder pages to
        /// the callbacks bound just before each page is opened.
        /// </summary>
        private readonly IInterventionReportMessagingService _interventionReportMessagingService;
        private readonly IUserService _userService;
        /// <summary>
        /// Delivers the item type picked on a search page to the handler bound in AddItem, which
        /// then relays it onward through OnAddItemType.
        /// </summary>
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        /// <summary>
        /// Delivers the signature and comment entered on the signature page to the
        /// client-validation handler bound in Validating.
        /// </summary>
        private readonly ISignatureMessagingService _signatureMessagingService;
        /// <summary>
        /// OnAction is called at the end of each messaging callback, whatever its outcome, with
        /// this view model as sender.
        /// </summary>
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        /// <summary>
        /// Consulted in two ways. Multi-repairmen validation stops while the cache holds pending
        /// requests, and after a validation the PDF page opens only when the report is not queued
        /// in it.
        /// </summary>
        private readonly INetworkRequestCacheService _networkRequestCacheService;

        /// <summary>
        /// Assigned only when the report lookup in Initialize succeeds. Most commands and callbacks
        /// read its Id, so they depend on Initialize having loaded it.
        /// </summary>
        private IInterventionReport _interventionReport;
        /// <summary>
        /// Kept from Initialize and read only by RedirectBehavior after a successful validation.
        /// </summary>
        private ViewSourceEnum _viewSource;
        /// <summary>
        /// Set by the first load step. CanDraggable, CanEdit, CanDelete and ReasonCannotEdit each
        /// have a branch for null. The line checks and the multi-repairmen validation rules read
        /// its Id directly.
        /// </summary>
        private IUser? _connectedUser;
        /// <summary>
        /// Loaded from the report's InterventionId. Its status decides whether the report can be
        /// validated, and its contact is used for calculated travel packages and for the name on
        /// the signature page.
        /// </summary>
        private IIntervention? _intervention;
        /// <summary>
        /// Backing list for Items. The permission and validation rules read this field while the
        /// commands change the same collection through Items.
        /// </summary>
        private ObservableCollection<IInterventionReportItemSummaryViewModel> _items;

        /// <summary>
        /// Busy flag for bindings. The commands set it around their awaited work and clear it in a
        /// finally block or just before returning.
        /// </summary>
        private bool _isActionRunning;
        private bool _isExpanded;
        /// <summary>
        /// Copied from the intervention in Initialize and passed to the row factory and to the add
        /// and update pages. It switches every permission and validation rule between its two
        /// modes.
        /// </summary>
        private bool _isMultiRepairmen;

        /// <summary>
        /// Only stores dependencies and builds the commands. No data is loaded until Initialize is
        /// awaited.
        /// </summary>
        public InterventionReportItemsViewModel(IInterventionService interventionService,
                                                IInterventionReportService interventionReportService,
                                                IInterventionReportItemService interventionReportItemService,
                                                ITravelPackageService travelPackageService,
                                                IInterventionReportItemSummaryViewModelFactory interventionReportItemSummaryViewModelFactory,
                                                IInterventionReportMessagingService interventionReportMessagingService,
                                                IUserService userService,
                                                IDocumentItemMessagingService documentItemMessagingService,
                                                ISignatureMessagingService signatureMessagingService,
                                                IActionInProgressMessagingService actionInProgressMessagingService,
                                                INetworkRequestCacheService networkRequestCacheService,
                                                INavigationManager navigationManager,
                                                IUserMessageManager userMessageManager) : base()
        {
            _interventionService = interventionService;
            _interventionReportService = interventionReportService;
            _interventionReportItemService = interventionReportItemService;
            _travelPackageService = travelPackageService;
            _interventionReportItemSummaryViewModelFactory = interventionReportItemSummaryViewModelFactory;
            _interventionReportMessagingService = interventionReportMessagingService;
            _userService = userService;
            _documentItemMessagingService = documentItemMessagingService;
            _signatureMessagingService = signatureMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _networkRequestCacheService = networkRequestCacheService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;

            // Starts empty rather than null so CanDraggable and the LINQ rules work before any
            // lines load. With no user and no lines, CanDraggable reads true, because All over an
            // empty list is true.
            Items = new ObservableCollection<IInterventionReportItemSummaryViewModel>();

            // Each command wraps its method with no can-execute predicate. The readonly,
            // permission and count checks therefore happen inside the methods, and any refusal is
            // reported to the user there.
            AddItemCommand = new AsyncCommand(AddItem);
            ReorderItemsCommand = new AsyncCommand(ReorderItems);
            ValidateItemsCommand = new AsyncCommand(ValidateItems);
            ValidateCommand = new AsyncCommand(Validate);
            ShowPdfCommand = new AsyncCommand(ShowPdf);
        }

        /// <summary>
        /// Loads the user, then the report, then the intervention, because the intervention lookup
        /// needs the report's InterventionId; LoadView then fills the lines. Each lookup result has
        /// IsLeft, with L holding the error message shown and R the loaded value.
        /// </summary>
        public async Task Initialize(Guid interventionReportId, ViewSourceEnum viewSource)
        {
            IsActionRunning = true;
            // Both validation commands stay off while loading. They are recomputed only after
            // every load step succeeds.
            DisableValidation();

            try
            {
                {
                    var eitherUser = await _userService.GetConnectedUser().RunOnThread();

                    if (eitherUser.IsLeft)
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error,
                                                                      eitherUser.L,
                                                                      AppResources.Ok);

                        await _navigationManager.ShowPrevious();
                        // Each failed step alerts, goes back and returns. The finally still clears
                        // the running flag.
                        return;
                    }
                    _connectedUser = eitherUser.R;
                }
                {
                    var eitherInterventionReport = await _interventionReportService.Get(interventionReportId).RunOnThread();

                    if (eitherInterventionReport.IsLeft)
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error,
                                                                      eitherInterventionReport.L,
                                                                      AppResources.Ok);

                        await _navigationManager.ShowPrevious();
                        return;
                    }
                    _interventionReport = eitherInterventionReport.R;
                    // The view source is kept only once the report loads. RedirectBehavior uses it
                    // after validation.
                    _viewSource = viewSource;
                }
                {
                    var eitherIntervention = await _interventionService.Get(_interventionReport.InterventionId,
                                                                            true).RunOnThread();

                    if (eitherIntervention.IsLeft)
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error,
                                                                      eitherIntervention.L,
                                                                      AppResources.Ok);

                        await _navigationManager.ShowPrevious();
                        return;
                    }
                    _intervention = eitherIntervention.R;
                    // Read once here. Every later rule uses this copy rather than asking the
                    // intervention again.
                    _isMultiRepairmen = _intervention.IsMultiRepairmen;
                }
                // Lines must be in Items before UpdateValidation runs, because it decides both
                // flags from them and from the intervention status.
                await LoadView();
                UpdateValidation();

                // A reopened report is announced after the lines load, with its reopen date as
                // day/month/year.
                if (_interventionReport.ReopenDate != null)
                {
                    string message = string.Format(AppResources.EditInterventionReportReopened,
                                                   _interventionReport.ReopenDate.Value.ToString("dd/MM/yyyy"));

                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport,
                                                                  message,
                                                                  AppResources.Ok);
                }
            }
            finally
            {
                IsActionRunning = false;
                // CanDraggable depends on the user and the lines, which are known only now, so
                // bindings are told to re-read it.
                RaisePropertyChanged(nameof(CanDraggable));
            }
        }

        #region Property

        /// <summary>
        /// The setter raises change on every assignment, even when the value does not change.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            // Validation flags are raised too, so bindings re-read them whenever an action starts
            // or ends.
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                RaisePropertyChanged(nameof(CanValidateItems));
                RaisePropertyChanged(nameof(CanValidate));
            }
        }

        /// <summary>
        /// Plain bindable flag; nothing in this class reads it.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Set only by UpdateValidation and DisableValidation. Those methods raise the change
        /// themselves, because this setter does not.
        /// </summary>
        public bool CanValidateItems { get; private set; }

        /// <summary>
        /// Does not gate ValidateCommand itself. Validate runs anyway and, when this is false,
        /// explains the reason instead of validating.
        /// </summary>
        public bool CanValidate { get; private set; }

        /// <summary>
        /// Computed on every read from the user's rights and the current lines, with no cached
        /// value, and ReorderItems uses it as its permission check. Example with one repairman: a
        /// user without EditEntriesOtherCollaborators has two lines, one they created and one
        /// someone else created but they last modified. Both lines meet
        /// CheckIfUserIsCreatorOrModifier, so the result is true.
        /// </summary>
        public bool CanDraggable
        {
            get
            {
                if (_connectedUser != null)
                {
                    // The && binds tighter than ||. Either the user has IgnoreLinesChecking and
                    // every line passes the modifier-or-validated check, or every line passes the
                    // creator-or-validated check.
                    if (_isMultiRepairmen)
                    {
                        // Example with several repairmen: a user holds
                        // EditEntriesOtherCollaborators and has one line they last modified and
                        // one unvalidated line another user modified. The first All fails, so the
                        // result depends on every line passing
                        // CheckIfUserIsCreatorOrItemValidated.
                        return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                            && _items.All(i => CheckIfUserIsModifierOrItemValidated(i.Item))
                            || _items.All(i => CheckIfUserIsCreatorOrItemValidated(i.Item));
                    }

                    // With a single repairman, IgnoreLinesChecking alone allows reordering.
                    // Otherwise every line must have no creator, or have the user as creator or
                    // last modifier.
                    return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                        || _items.All(i => CheckIfUserIsCreatorOrModifier(i.Item));
                }

                // With no connected user, reordering is allowed only when no line has a creator.
                return _items.All(i => i.Item.Creator == null);
            }
        }

        #endregion Property

        #region Command

        public IAsyncCommand AddItemCommand { get; }

        public IAsyncCommand ReorderItemsCommand { get; }

        public IAsyncCommand ValidateItemsCommand { get; }

        public IAsyncCommand ValidateCommand { get; }

        public IAsyncCommand ShowPdfCommand { get; }

        #endregion Command

        /// <summary>
        /// The setter is used only by the constructor. Afterwards the collection is changed in
        /// place with Add, Remove, Clear and ResetContent, so bindings see collection events rather
        /// than a new Items instance.
        /// </summary>
        public ObservableCollection<IInterventionReportItemSummaryViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Shows the per-line action sheet and runs the chosen update or delete. Permission is
        /// checked only after the choice, so a refused action ends in an alert giving the reason.
        /// </summary>
        public async Task DisplayActionForLine(IInterventionReportItemSummaryViewModel interventionReportItemSummaryViewModel)
        {
            string[] buttons = CreateButtonsAction(interventionReportItemSummaryViewModel.Item);

            // Without buttons no sheet is shown and nothing happens.
            if (buttons.Any())
            {
                // Convert turns the tapped label into an ActionSheetEnum. Cancelling, or any value
                // other than Update and Delete, falls to default and does nothing.
                ActionSheetEnum action =
                    (await _userMessageManager.Dialog.DisplayActionSheet(AppResources.EditInterventionReport,
                                                                         AppResources.ActionNothing,
                                                                         null,
                                                                         buttons)).Convert();

                switch (action)
                {
                    case ActionSheetEnum.Update:
                        {
                            if (CanEdit(interventionReportItemSummaryViewModel.Item))
                            {
                                IsActionRunning = true;
                                try
                                {
                                    // The callback is bound before the edit page opens, so the
                                    // item saved on that page reaches UpdateItemCallback. The busy
                                    // flag clears when navigation returns, not when the edit is
                                    // saved.
                                    _interventionReportMessagingService.BindUpdateItem(async (sender,
                                                                                              arg) => await UpdateItemCallback(arg));

                                    // The page gets the report id, the line id, the line's item
                                    // type and the multi-repairmen flag.
                                    await _navigationManager.ShowInterventionReportUpdateItem(interventionReportItemSummaryViewModel.Item.InterventionReportId,
                                                                                              interventionReportItemSummaryViewModel.Item.Id,
                                                                                              interventionReportItemSummaryViewModel.Item.Type.ItemType,
                                                                                              _isMultiRepairmen);
                                }
                                finally
                                {
                                    IsActionRunning = false;
                                }
                            }
                            else
                            {
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.EditInterventionReport,
                                                                              ReasonCannotEdit(interventionReportItemSummaryViewModel.Item),
                                                                              AppResources.Ok);
                            }
                        }
                        break;

                    case ActionSheetEnum.Delete:
                        {
                            if (CanDelete(interventionReportItemSummaryViewModel.Item))
                            {
                                IsActionRunning = true;
                                try
                                {
                                    // The PDF is regenerated after a successful delete, then the
                                    // row is removed and the remaining lines are renumbered.
                                    if (await _interventionReportItemService.Delete(interventionReportItemSummaryViewModel.Item).RunOnThread())
                                    {
                                        // The result of PDF generation is not checked here. The
                                        // row is removed either way once the delete is stored.
                                        await _interventionReportService.GeneratePdf(_interventionReport.Id).RunOnThread();
                                        // The row leaves Items before renumbering, because
                                        // UpdateLineNumberOfAllItems numbers lines by their
                                        // position in Items.
                                        Items.Remove(interventionReportItemSummaryViewModel);

                                        // The early return still runs the finally, so the flags
                                        // are reset.
                                        if (!await UpdateLineNumberOfAllItems())
                                        {
                                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInterventionReportWithExpectedState);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // When the delete fails, the row stays and no PDF or
                                        // renumbering call is made.
                                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                                    }
                                }
                                finally
                                {
                                    IsActionRunning = false;
                                    // Runs on every outcome, including the renumber failure, so
                                    // the flags reflect the remaining lines. Deleting the last
                                    // line turns CanValidate off in both modes, since each mode
                                    // requires at least one line.
                                    UpdateValidation();
                                }
                            }
                            else
                            {
                                // ReasonCannotDelete depends only on the user's rights, not on the
                                // line.
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.EditInterventionReport,
                                                                              ReasonCannotDelete(),
                                                                              AppResources.Ok);
                            }
                        }
                        break;

                    default: break;
                }
            }
        }

        /// <summary>
        /// Recomputes both validation flags from the current lines and raises change for them. It
        /// is called after each load, add, update, delete and item validation. Example with several
        /// repairmen: three lines where one has no validator and was last modified by the connected
        /// user give CanValidateItems true and CanValidate false.
        /// </summary>
        private void UpdateValidation()
        {
            if (_isMultiRepairmen)
            {
                // Lines still to validate are those without a validator that are unmodified or
                // last modified by the connected user. While any remain, only item validation is
                // offered and report validation is off.
                if (_items.Where(i => i.Item.Validator == null
                    && (i.Item.Modifier == null || i.Item.Modifier.UserId == _connectedUser.Id)).Any())
                {
                    CanValidateItems = true;
                    CanValidate = false;
                }
                else
                {
                    // Example: all lines are validated, the user holds
                    // ValidateInterventionReportsInMultiRepairmen and the intervention is done, so
                    // CanValidate becomes true. With zero lines it stays false.
                    CanValidateItems = false;
                    // Report validation with several repairmen also needs the ValidateTask right,
                    // at least one line, and a finished intervention.
                    CanValidate = _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInterventionReportsInMultiRepairmen)
                        && _items.Any()
                        && _intervention.Status.IsDone();
                }
            }
            else
            {
                // Example: one line and a done intervention give CanValidate true. An intervention
                // that is not done gives false, whatever the lines.
                CanValidateItems = false;
                // With a single repairman, lines are stamped as validated when added, so there is
                // never a separate item validation step.
                CanValidate = _items.Any() && _intervention.Status.IsDone();
            }

            RaisePropertyChanged(nameof(CanValidateItems));
            RaisePropertyChanged(nameof(CanValidate));
        }

        /// <summary>
        /// Turns both flags off without reading any state, so Initialize can call it before the
        /// user, report and intervention exist.
        /// </summary>
        private void DisableValidation()
        {
            CanValidateItems = false;
            CanValidate = false;

            RaisePropertyChanged(nameof(CanValidateItems));
            RaisePropertyChanged(nameof(CanValidate));
        }

        /// <summary>
        /// Returns the labels offered in the per-line sheet, selected by the line's item type.
        /// DisplayActionForLine shows the sheet only when the returned array is non-empty.
        /// </summary>
        private string[] CreateButtonsAction(IInterventionReportItem interventionReportItem)
        {
            // In read-only mode no buttons are returned, so DisplayActionForLine shows no sheet.
            if (Configuration.IsReadonly)
            {
                return Array.Empty<string>();
            }

            List<string> buttons = new List<string> { };

            switch (interventionReportItem.Type.ItemType)
            {
                case InterventionReportItemTypeEnum.TravelPackage:
                    {
                        buttons.Append(AppResources.ActionUpdateTravelPackage)
                               .Append(AppResources.ActionDeleteTravelPackage);
                    }
                    break;

                case InterventionReportItemTypeEnum.ServiceDelivery:
                    {
                        buttons.Append(AppResources.ActionUpdateServiceDelivery)
                               .Append(AppResources.ActionDeleteServiceDelivery);
                    }
                    break;

                case InterventionReportItemTypeEnum.Part:
                    {
                        buttons.Append(AppResources.ActionUpdatePart)
                               .Append(AppResources.ActionDeletePart);
                    }
                    break;

                case InterventionReportItemTypeEnum.LaborPrice:
                    {
                        buttons.Append(AppResources.ActionUpdateLaborPrice)
                               .Append(AppResources.ActionDeleteLaborPrice);
                    }
                    break;

                case InterventionReportItemTypeEnum.Comment:
                    {
                        buttons.Append(AppResources.ActionUpdateComment)
                               .Append(AppResources.ActionDeleteComment);
                    }
                    break;

                default:
                    {
                        buttons.Append(AppResources.ActionUpdateItem)
                               .Append(AppResources.ActionDeleteItem);
                    }
                    break;
            }

            return buttons.ToArray();
        }

        /// <summary>
        /// Sets up adding in two stages. It binds a handler for the type picked on a search page
        /// and a handler for the item returned by an add page. It then asks which type to add and
        /// opens the matching search page, or for a comment the add page directly.
        /// </summary>
        private async Task AddItem()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            _documentItemMessagingService.BindSelectItemType(async (sender,
                                                                    arg) =>
                                                             {
                                                                 // The selected type decides the next step. A
                                                                 // calculated travel package is priced by distance
                                                                 // and saved at once. The other listed types, and a
                                                                 // non-calculated travel package, open the add page,
                                                                 // whose item comes back through the BindAddItem
                                                                 // handler.
                                                                 switch (InterventionReportItemTypeHelper.ToEnum(arg.ItemType))
                                                                 {
                                                                     case InterventionReportItemTypeEnum.TravelPackage:
                                                                        {
                                                                            if (arg.IsCalculated)
                                                                            {
                                                                                // A calculated package needs the intervention's
                                                                                // contact to measure the distance and a connected
                                                                                // user to stamp as creator. Without either, the
                                                                                // search page is closed and a message is shown.
                                                                                if (_intervention.Contact != null && _connectedUser != null)
                                                                                {
                                                                                    // On success, R carries the package id and
                                                                                    // description used to build the line below.
                                                                                    var eitherTravelPackage = await _travelPackageService.GetByDistance(_intervention.Contact)
                                                                                                                                         .RunOnThread();

                                                                                    // On a failed distance lookup, the search page is
                                                                                    // closed before the message is shown.
                                                                                    if (eitherTravelPackage.IsLeft)
                                                                                    {
                                                                                        await _navigationManager.ShowPrevious();
                                                                                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddCalculatedTravelPackage);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // The line's type pairs the TravelPackage kind with
                                                                                        // the id of the package found.
                                                                                        InterventionReportItemType type = new InterventionReportItemType(InterventionReportItemTypeEnum.TravelPackage,
                                                                                                                                                          eitherTravelPackage.R.TravelPackageId);

                                                                                        // The same summary is stored as both creator and
                                                                                        // modifier, so the new line counts as created and
                                                                                        // last modified by the connected user.
                                                                                        UserSummary userSummary = new UserSummary(_connectedUser);
                                                                                        // Only single-repairman lines are validated at
                                                                                        // creation. With several repairmen the line waits
                                                                                        // for item validation.
                                                                                        ValidatorSummary? validatorSummary = _isMultiRepairmen
                                                                                            ? null
                                                                                            : new ValidatorSummary(DateTime.Now, _connectedUser);

                                                                                        // Line number 0 is replaced in AddItemCallback, and
                                                                                        // the quantity is 1.
                                                                                        IInterventionReportItem item = new InterventionReportItem(Guid.NewGuid(),
                                                                                                                                                  _interventionReport.Id,
                                                                                                                                                  0,
                                                                                                                                                  DateTime.Today,
                                                                                                                                                  type,
                                                                                                                                                  eitherTravelPackage.R.Description,
                                                                                                                                                  1,
                                                                                                                                                  userSummary,
                                                                                                                                                  userSummary,
                                                                                                                                                  validatorSummary);

                                                                                        // Uses the same save path as lines returned by an
                                                                                        // add page, so numbering, PDF generation and
                                                                                        // navigation stay identical.
                                                                                        await AddItemCallback(item);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    await _navigationManager.ShowPrevious();
                                                                                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddCalculatedTravelPackage);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // Without calculation, the user fills the package in
                                                                                // on the add page, and its item arrives in
                                                                                // AddItemCallback.
                                                                                await _navigationManager.ShowInterventionReportAddItem(_interventionReport.Id,
                                                                                                                                       InterventionReportItemTypeEnum.TravelPackage,
                                                                                                                                       _isMultiRepairmen);
                                                                            }
                                                                            // Signalled after every travel-package path, whether
                                                                            // it added, failed or opened the add page.
                                                                            _actionInProgressMessagingService.OnAction(this);
                                                                        }
                                                                        break;

                                                                     // Labor price, part and service delivery each open
                                                                     // the add page for their own type after the search
                                                                     // page has returned a selection.
                                                                     case InterventionReportItemTypeEnum.LaborPrice:
                                                                         {
                                                                             await _navigationManager.ShowInterventionReportAddItem(_interventionReport.Id,
                                                                                                                                    InterventionReportItemTypeEnum.LaborPrice,
                                                                                                                                    _isMultiRepairmen);
                                                                         }
                                                                         break;

                                                                     case InterventionReportItemTypeEnum.Part:
                                                                         {
                                                                             await _navigationManager.ShowInterventionReportAddItem(_interventionReport.Id,
                                                                                                                                    InterventionReportItemTypeEnum.Part,
                                                                                                                                    _isMultiRepairmen);
                                                                         }
                                                                         break;

                                                                     case InterventionReportItemTypeEnum.ServiceDelivery:
                                                                         {
                                                                             await _navigationManager.ShowInterventionReportAddItem(_interventionReport.Id,
                                                                                                                                    InterventionReportItemTypeEnum.ServiceDelivery,
                                                                                                                                    _isMultiRepairmen);
                                                                         }
                                                                         break;

                                                                     // Any other type, Comment included, only closes the
                                                                     // search page.
                                                                     default:
                                                                         await _navigationManager.ShowPrevious();
                                                                         break;
                                                                 }

                                                                 // The report id is written into the argument before
                                                                 // it is passed on to add-item-type listeners.
                                                                 arg.DocumentItemId = _interventionReport.Id;
                                                                 // Runs after every branch, including the default, so
                                                                 // add-item-type listeners are told even when nothing
                                                                 // was added.
                                                                 _documentItemMessagingService.OnAddItemType(this, arg);
                                                             });

            // Bound on each add attempt, so the item from the add page, whatever its type, is
            // saved by AddItemCallback.
            _interventionReportMessagingService.BindAddItem(async (sender,
                                                                   arg) => await AddItemCallback(arg));

            // The sheet lists five types. Cancelling maps to default, which opens no page but
            // leaves both handlers bound.
            ActionSheetEnum action = (await _userMessageManager.Dialog.DisplayActionSheet(AppResources.WhichItemTypeToAdd,
                                                                                          AppResources.ActionNothing,
                                                                                          null,
                                                                                          AppResources.ActionPart,
                                                                                          AppResources.ActionLaborPrice,
                                                                                          AppResources.ActionTravelPackage,
                                                                                          AppResources.ActionServiceDelivery,
                                                                                          AppResources.ActionComment)).Convert();

            switch (action)
            {
                case ActionSheetEnum.Part:
                    {
                        // Each search page is opened with true as its first argument, and the
                        // selection made there returns through the BindSelectItemType handler
                        // above.
                        await _navigationManager.ShowPartSearch(true);
                    }
                    break;

                case ActionSheetEnum.LaborPrice:
                    {
                        await _navigationManager.ShowLaborPricesSearchView(true);
                    }
                    break;

                case ActionSheetEnum.TravelPackage:
                    {
                        await _navigationManager.ShowTravelPackagesSearchView(true, true);
                    }
                    break;

                case ActionSheetEnum.ServiceDelivery:
                    {
                        await _navigationManager.ShowServiceDeliveriesSearchView(true);
                    }
                    break;

                case ActionSheetEnum.Comment:
                    {
                        // Only the comment path shows a busy state and recomputes validation. The
                        // other types go through search pages and the add-item-type binding.
                        IsActionRunning = true;
                        try
                        {
                            // Comments need no search step, so the add page opens directly and its
                            // item returns through the BindAddItem handler.
                            await _navigationManager.ShowInterventionReportAddItem(_interventionReport.Id,
                                                                                   InterventionReportItemTypeEnum.Comment,
                                                                                   _isMultiRepairmen);
                        }
                        finally
                        {
                            IsActionRunning = false;
                            // Recomputed when navigation returns. Saving the comment also updates
                            // the flags inside AddItemCallback.
                            UpdateValidation();
                        }
                    }
                    break;

                default: break;
            }
        }

        /// <summary>
        /// Checks readonly mode, then CanDraggable, then the line count, before binding the reorder
        /// handler and opening the reorder page. Each failed check ends with its own message.
        /// </summary>
        private async Task ReorderItems()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            // Example: in multi-repairmen mode, a user with EditEntriesOtherCollaborators has an
            // unvalidated line that another user both created and modified. That line fails both
            // line checks, so the user gets AllLinesMustBeValidatedToReorganize.
            if (!CanDraggable)
            {
                // A user holding the right but failing the line checks is told lines must be
                // validated. Without the right, the user is told the right is needed.
                if (_connectedUser != null
                    && _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators))
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle,
                                                                  AppResources.AllLinesMustBeValidatedToReorganize,
                                                                  AppResources.Ok);

                    return;
                }

                await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle,
                                                              AppResources.LinesReorganizationRequiresRight,
                                                              AppResources.Ok);
                return;
            }

            // Reordering needs at least two lines.
            if (Items.Count < 2)
            {
                // Example: with one line, or none, the user is told reordering needs lines, and
                // nothing is bound.
                await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle,
                                                              AppResources.LinesReorganizationRequiresItems,
                                                              AppResources.Ok);
                return;
            }

            // Bound just before the reorder page opens. The page hands back the items in their new
            // order, and those items become new rows.
            _interventionReportMessagingService.BindReorderItems((sender,
                                                                  arg) =>
                                                                 {
                                                                     var items = arg.Select(i => _interventionReportItemSummaryViewModelFactory.CreateViewModel(i,
                                                                                                                                                                _connectedUser,
                                                                                                                                                                _isMultiRepairmen,
                                                                                                                                                                Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled));
                                                                     // The reordered result replaces the whole list,
                                                                     // building new row view models.
                                                                     Items.ResetContent(items);
                                                                 });

            // The page receives a new list of the current line items in screen order, together
            // with the connected user.
            await _navigationManager.ShowReorderInterventionReportItems(_interventionReport.Id,
                                                                        Items.Select(i => i.Item).ToList(),
                                                                        _connectedUser);
        }

        /// <summary>
        /// Saves an edited line returned by the update page. On success it regenerates the PDF,
        /// puts the saved item into its existing row so the row keeps its place, recomputes the
        /// flags and closes the edit page.
        /// </summary>
        private async Task UpdateItemCallback(IInterventionReportItem item)
        {
            if (await _interventionReportItemService.Update(item).RunOnThread())
            {
                // The PDF result is not checked, and the row is updated either way.
                await _interventionReportService.GeneratePdf(_interventionReport.Id).RunOnThread();
                // SingleOrDefault throws if two rows share the id. A missing row is simply
                // skipped.
                IInterventionReportItemSummaryViewModel? viewModel = Items.SingleOrDefault(x => x.Item.Id == item.Id);
                if (viewModel != null)
                {
                    viewModel.Item = item;
                }

                UpdateValidation();
                await _navigationManager.ShowPrevious();
            }
            else
            {
                // The update binding is registered again on failure so that a retry from the
                // still-open edit page reaches this callback. On success it is not rebound, and
                // the next edit binds it again in DisplayActionForLine.
                _interventionReportMessagingService.BindUpdateItem(async (sender,
                                                                           arg) => await UpdateItemCallback(arg));
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
            }

            // Called on success and on failure alike.
            _actionInProgressMessagingService.OnAction(this);
        }

        /// <summary>
        /// Numbers, saves and displays a new line coming from an add page or from a calculated
        /// travel package. On success it regenerates the PDF, appends the row, recomputes the flags
        /// and returns to the report view.
        /// </summary>
        private async Task AddItemCallback(IInterventionReportItem item)
        {
            // A new line always goes last, so it gets Count + 1 (three lines present gives 4).
            // This is set before saving so the stored line carries its number; any value the
            // caller set, such as 0, is replaced.
            item.LineNumber = Items.Count + 1;
            if (await _interventionReportItemService.New(item).RunOnThread())
            {
                await _interventionReportService.GeneratePdf(_interventionReport.Id).RunOnThread();

                // The row is appended last, matching the number just given, so the order of Items
                // and the line numbers agree.
                Items.Add(_interventionReportItemSummaryViewModelFactory.CreateViewModel(item,
                                                                                         _connectedUser,
                                                                                         _isMultiRepairmen,
                                                                                         Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled));
                UpdateValidation();

                // Goes back to the report view itself, not just one page, so any search and add
                // pages are closed.
                await _navigationManager.ShowPrevious<IInterventionReportView>();
            }
            else
            {
                // The add binding is registered again on failure so that a retry from the
                // still-open add page is handled. On success it is not rebound, and AddItem binds
                // it again for the next add.
                _interventionReportMessagingService.BindAddItem(async (sender,
                                                                       arg) => await AddItemCallback(arg));
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
            }

            _actionInProgressMessagingService.OnAction(this);
        }

        /// <summary>
        /// Reads the report's lines from the service and rebuilds every row. Rows appear in the
        /// order the service returns them, and their line numbers are not rewritten here.
        /// </summary>
        private async Task LoadView()
        {
            var items = await _interventionReportItemService.Get(_interventionReport.Id).RunOnThread();

            // Clearing first means rows are rebuilt from stored data, dropping any in-memory
            // changes.
            Items.Clear();
            foreach (IInterventionReportItem item in items)
            {
                // Each row is built with the connected user, the multi-repairmen flag and the
                // current line-details setting.
                Items.Add(_interventionReportItemSummaryViewModelFactory.CreateViewModel(item,
                                                                                         _connectedUser,
                                                                                         _isMultiRepairmen,
                                                                                         Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled));
            }
        }

        /// <summary>
        /// Validates the lines still pending for the connected user, after a yes/no confirmation.
        /// UpdateValidation enables this command only in multi-repairmen mode.
        /// </summary>
        private async Task ValidateItems()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            bool result = await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport,
                                                                        AppResources.ConfirmValidateItems,
                                                                        AppResources.Yes,
                                                                        AppResources.No);

            if (result)
            {
                IsActionRunning = true;
                try
                {
                    // One validator with one timestamp is shared by every line validated in this
                    // call.
                    ValidatorSummary validator = new ValidatorSummary(DateTime.Now, _connectedUser);

                    // Uses the same selection rule as UpdateValidation, so the lines validated
                    // here are exactly the ones that enabled this command.
                    var items =
                    _items.Where(i => i.Item.Validator == null
                                   && (i.Item.Modifier == null
                                       || i.Item.Modifier.UserId == _connectedUser.Id))
                          .Select(i =>
                          {
                              IInterventionReportItem item = i.Item;
                              // The validator is set on the row's own item object before the
                              // service call is made.
                              item.Validator = validator;
                              return item;
                          })
                          .ToList();

                    // The whole batch goes in one call with the report id and the shared
                    // validator. A false result means no row is reassigned and a message is shown.
                    bool isValidated = await _interventionReportItemService.Validate(_interventionReport.Id,
                                                                                     items,
                                                                                     validator)
                                                                           .RunOnThread();

                    if (isValidated)
                    {
                        foreach (var item in Items)
                        {
                            // The validated instances replace the lines' items so each row shows
                            // its validator.
                            IInterventionReportItem? refreshedItem = items.FirstOrDefault(i => i.Id == item.Item.Id);

                            // Rows whose line was not in the batch keep their item.
                            if (refreshedItem != null)
                            {
                                item.Item = refreshedItem;
                            }
                        }

                        // Example: once both pending lines are validated, no line remains pending
                        // for this user. CanValidateItems turns off, and CanValidate is recomputed
                        // from the right, the line count and the intervention status.
                        UpdateValidation();
                    }
                    else
                    {
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                    }
                }
                finally
                {
                    IsActionRunning = false;
                }
            }
        }

        /// <summary>
        /// Validates the whole report. Readonly mode or a false CanValidate stops it with a
        /// message. With several repairmen it then requires an empty request cache, network access
        /// and a server availability check before Validating runs.
        /// </summary>
        private async Task Validate()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            if (!CanValidate)
            {
                // Reasons are checked in order: the intervention is not finished, there are no
                // lines, or otherwise another operation blocks validation.
                if (!_intervention.Status.IsDone())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport,
                                                                  AppResources.UnableValidateInterventionReportBecauseTheInterventionMustBeEnded,
                                                                  AppResources.Ok);
                }
                else if (!_items.Any())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport,
                                                                  AppResources.UnableValidateInterventionReportBecauseAtLeastOneItemIsRequired,
                                                                  AppResources.Ok);
                }
                else
                {
                    // In multi-repairmen mode this message also covers a missing
                    // ValidateInterventionReportsInMultiRepairmen right and lines still pending
                    // item validation, since both leave CanValidate false.
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReport,
                                                                  AppResources.UnableValidateInterventionReportBecauseOperationInProgress,
                                                                  AppResources.Ok);
                }

                return;
            }

            if (_isMultiRepairmen)
            {
                IsActionRunning = true;
                try
                {
                    // Multi-repairmen validation needs pending cached network requests to be sent
                    // first, so validation stops while the cache still holds any.
                    if (!await _networkRequestCacheService.IsEmpty().RunOnThread())
                    {
                        // Every early return resets IsActionRunning itself, because this try block
                        // has no finally.
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReportValidation,
                                                                      AppResources.MustConnectToNetworkToExecutePendingData,
                                                                      AppResources.Ok);
                        return;
                    }

                    // Validation with several repairmen runs online only, so only Internet or
                    // ConstrainedInternet access lets it go on.
                    if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                    {
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReportValidation,
                                                                      AppResources.MustConnectToNetworkToContinue,
                                                                      AppResources.Ok);
                        return;
                    }

                    // L carries a message to show; R says whether validation is available now.
                    var validateAvailableResult = await _interventionReportService.GetValidateAvailable(_interventionReport.Id).RunOnThread();

                    // The lines are reloaded and the validation flags recomputed before the
                    // availability result is checked, so the list shows current data even when
                    // validation is refused.
                    await LoadView();
                    UpdateValidation();

                    if (validateAvailableResult.IsLeft)
                    {
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReportValidation,
                                                                      validateAvailableResult.L,
                                                                      AppResources.Ok);
                        return;
                    }
                    // When validation is not available, the user may force it. Confirming passes
                    // ignoreMultiRepairmenPrerequisites = true to Validating; cancelling ends the
                    // command.
                    if (!validateAvailableResult.R)
                    {
                        // The dialog returns true for Ok and false for Cancel.
                        bool result = await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReportValidation,
                                                                                    AppResources.ConfirmValidationForceItems,
                                                                                    AppResources.Ok,
                                                                                    AppResources.Cancel);

                        if (!result)
                        {
                            IsActionRunning = false;
                            return;
                        }
                    }

                    // The first argument is true only when availability was false and the user
                    // confirmed. The second is true because this path needs the network.
                    await Validating(!validateAvailableResult.R, true);
                }
                catch
                {
                    // Any exception thrown in this path, including from Validating, clears the
                    // flag and shows a generic failure message.
                    IsActionRunning = false;
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InterventionReportValidation,
                                                                  AppResources.UnableFinalizeDocumentValidation,
                                                                  AppResources.Ok);
                }
            }
            else
            {
                // With a single repairman the multi-repairmen prerequisites never apply, and
                // validation is not restricted to online.
                await Validating(true, false);
            }
        }

        /// <summary>
        /// Stamps the pending lines, then asks who validates. The client choice opens the signature
        /// page; the repairman choice validates at once. Both paths regenerate the PDF, redirect by
        /// view source and open the PDF page unless the report is still queued in the request
        /// cache.
        /// </summary>
        private async Task Validating(bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            // One timestamp and validator for all lines in this validation.
            ValidatorSummary validator = new ValidatorSummary(DateTime.Now, _connectedUser);

            // Only lines not yet validated are stamped. The validator is written into the existing
            // item objects, so the lines on screen carry it even before the service call returns.
            var items = _items.Where(i => i.Item.Validator == null)
                              .Select(i =>
                              {
                                  IInterventionReportItem item = i.Item;
                                  item.Validator = validator;
                                  return item;
                              })
                              .ToList();

            // Two choices are offered; cancelling maps to default.
            List<string> buttons = new List<string>
                                   {
                                       AppResources.ActionValidationByClient,
                                       AppResources.ActionValidationByRepairman
                                   };

            ActionSheetEnum action =
                (await _userMessageManager.Dialog.DisplayActionSheet(AppResources.InterventionReportValidation,
                                                                     AppResources.ActionNothing, null,
                                                                     buttons.ToArray())).Convert();

            switch (action)
            {
                case ActionSheetEnum.ValidationByClient:
                    {
                        // The callback is bound before the signature page opens and runs later,
                        // when the signature is submitted. It captures the items and flags
                        // computed above.
                        _signatureMessagingService.BindValidateSignature(async (sender,
                                                                                arg) =>
                                                                         {
                                                                             // The signature page's argument is a pair of
                                                                             // signature and comment.
                                                                             var (signature,
                                                                                  comment) = arg;

                                                                             // The validation date is taken when the signature
                                                                             // arrives, so it can differ from the validator
                                                                             // timestamp set above.
                                                                             if (await _interventionReportService.ValidateByClient(_interventionReport,
                                                                                                                                   items,
                                                                                                                                   DateTime.Now,
                                                                                                                                   signature,
                                                                                                                                   comment,
                                                                                                                                   ignoreMultiRepairmenPrerequisites,
                                                                                                                                   onlineOnly).RunOnThread())
                                                                             {
                                                                                 if (await _interventionReportService.GeneratePdf(_interventionReport.Id).RunOnThread())
                                                                                 {
                                                                                     await RedirectBehavior();

                                                                                     // The PDF page opens only when the report is not
                                                                                     // waiting in the network request cache. While it is
                                                                                     // still queued, the user is only redirected.
                                                                                     if (!await _networkRequestCacheService.IsInterventionReportExist(_interventionReport.Id).RunOnThread())
                                                                                     {
                                                                                         await _navigationManager.ShowInterventionReportPdf(_interventionReport.Id);
                                                                                     }
                                                                                 }
                                                                                 else
                                                                                 {
                                                                                     // A failed PDF still redirects, but the PDF page is
                                                                                     // not opened.
                                                                                     _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInterventionReportWithExpectedState);
                                                                                     await RedirectBehavior();
                                                                                 }
                                                                             }
                                                                             else
                                                                             {
                                                                                 // When client validation is not stored, no redirect
                                                                                 // happens.
                                                                                 _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                                                                             }
                                                                             _actionInProgressMessagingService.OnAction(this);
                                                                         });

                        IsActionRunning = true;
                        // This finally clears the flag once the signature page is shown, not when
                        // the signature is submitted.
                        try
                        {
                            // The name passed to the signature page comes from the intervention's
                            // contact, or from its customer when there is no contact.
                            string customerName = GetCustomerName(_intervention);
                            await _navigationManager.ShowSignature(customerName);
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }

                case ActionSheetEnum.ValidationByRepairman:
                    {
                        IsActionRunning = true;
                        try
                        {
                            // Only the repairman path checks for a connected user, because
                            // ValidateByCompany needs its Id.
                            if (_connectedUser == null)
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetConnectedUser);
                                // A return inside the try still runs the finally, so the running
                                // flag is cleared.
                                return;
                            }

                            // The connected user's Id is passed as the validating repairman, with
                            // the same items and flags as the client path.
                            bool isValidated = await _interventionReportService.ValidateByCompany(_interventionReport,
                                                                                                  items,
                                                                                                  DateTime.Now,
                                                                                                  _connectedUser.Id,
                                                                                                  ignoreMultiRepairmenPrerequisites,
                                                                                                  onlineOnly).RunOnThread();

                            if (isValidated)
                            {
                                // Ends the same way as the client path: PDF, then redirect, then
                                // the PDF page only when the report is not still queued.
                                if (await _interventionReportService.GeneratePdf(_interventionReport.Id).RunOnThread())
                                {
                                    await RedirectBehavior();

                                    if (!await _networkRequestCacheService.IsInterventionReportExist(_interventionReport.Id).RunOnThread())
                                    {
                                        await _navigationManager.ShowInterventionReportPdf(_interventionReport.Id);
                                    }
                                }
                                else
                                {
                                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInterventionReportWithExpectedState);
                                    await RedirectBehavior();
                                }
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                            }
                        }
                        finally
                        {
                            IsActionRunning = false;
                        }

                        break;
                    }

                // Covers a dismissed sheet or any other choice. Nothing is validated, although the
                // lines selected above already carry the validator in memory.
                default:
                    IsActionRunning = false;
                    break;
            }
        }

        /// <summary>
        /// Runs after a validation. A Planning source goes to the home view with true as argument,
        /// and an Activity source goes back to the activity view.
        /// </summary>
        private async Task RedirectBehavior()
        {
            // Only Home and Activity sources navigate. For any other source the view stays where
            // it is.
            switch (_viewSource)
            {
                case ViewSourceEnum.Planning:
                    {
                        await _navigationManager.ShowHome(true);
                    }
                    break;

                case ViewSourceEnum.Activity:
                    {
                        await _navigationManager.ShowPrevious<IActivityView>();
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the stored PDF without regenerating it; the busy flag covers the navigation.
        /// </summary>
        private async Task ShowPdf()
        {
            IsActionRunning = true;
            try
            {
                await _navigationManager.ShowInterventionReportPdf(_interventionReport.Id);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// Rewrites line numbers so they run 1..Count in list order and saves only lines whose
        /// number changed. For example, deleting line 2 of 4 leaves lines numbered 1,3,4; they
        /// become 1,2,3, and two updates are sent. It stops at the first failed update and returns
        /// false; lines already saved keep their new numbers.
        /// </summary>
        private async Task<bool> UpdateLineNumberOfAllItems()
        {
            // The index is zero-based; realLineNumber shifts it to the one-based numbers stored on
            // lines.
            for (int lineNumber = 0; lineNumber < Items.Count; lineNumber++)
            {
                int realLineNumber = lineNumber + 1;
                // Position in Items is the source of truth; the stored number follows it.
                IInterventionReportItem item = Items.ElementAt(lineNumber).Item;

                // Lines already at the right number are skipped. For example, renumbering after
                // deleting the last line sends no update.
                if (item.LineNumber != realLineNumber)
                {
                    item.LineNumber = realLineNumber;

                    // Each changed line is saved on its own call.
                    if (!await _interventionReportItemService.Update(item).RunOnThread())
                    {
                        return false;
                    }
                }
            }
            // Reached only when every needed update succeeded, including when nothing needed
            // changing.
            return true;
        }

        /// <summary>
        /// Used only to name the customer on the signature page during client validation.
        /// </summary>
        private string GetCustomerName(IIntervention intervention)
        {
            // When there is no contact, the customer's readable name is used instead. With no
            // intervention, the name is empty.
            return intervention == null ? string.Empty
                : intervention.Contact == null ? ((ICustomerContact)intervention.Customer).ReadableName
                : intervention.Contact.ReadableName;
        }

        #region CanEdit

        /// <summary>
        /// Decides whether a line may be edited from the user's rights and the line's creator, last
        /// modifier and validator. DisplayActionForLine calls it after Update is chosen.
        /// </summary>
        private bool CanEdit(IInterventionReportItem item)
        {
            Guid creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            Guid lastModifierId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            if (_connectedUser != null)
            {
                if (_isMultiRepairmen)
                {
                    // Example: a user holding EditEntriesOtherCollaborators may edit a line
                    // another user last modified only once it is validated, and may edit any line
                    // they last modified themselves, validated or not.
                    bool canIgnoreLinesChecking = _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators);

                    // With several repairmen, IgnoreLinesChecking allows an edit when the user
                    // last modified the line, or when another user did and the line is validated.
                    if ((canIgnoreLinesChecking && _connectedUser.Id != lastModifierId && item.Validator != null)
                        || (canIgnoreLinesChecking && _connectedUser.Id == lastModifierId))
                    {
                        return true;
                    }

                    // Without that right, the line must have no creator, or the user must be its
                    // creator. A line the user created but someone else modified can be edited
                    // only once it is validated.
                    return item.Creator == null
                        || (_connectedUser.Id == creatorId && creatorId == lastModifierId)
                        || (_connectedUser.Id == creatorId && creatorId != lastModifierId && item.Validator != null);
                }

                // With a single repairman, validation state does not matter. The right, a missing
                // creator or being the creator is enough.
                return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators)
                    || item.Creator == null
                    || _connectedUser.Id == creatorId;
            }

            // With no connected user, only lines never modified can be edited.
            return item.Modifier == null;
        }

        /// <summary>
        /// Decides whether a line may be deleted. Unlike CanEdit, it looks only at the creator,
        /// never the modifier or validator, and the multi-repairmen flag plays no part.
        /// </summary>
        private bool CanDelete(IInterventionReportItem item)
        {
            Guid creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;

            if (_connectedUser != null)
            {
                // Deletion uses its own right, IgnoreLinesDeletionChecking, and never looks at
                // validation.
                return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators)
                    || item.Creator == null
                    || _connectedUser.Id == creatorId;
            }

            // Without a connected user, only lines with no recorded creator can be deleted.
            return item.Creator == null;
        }

        /// <summary>
        /// Picks the message shown when CanEdit refuses. It checks only the right and the
        /// validator, in that order, and does not repeat CanEdit's creator tests.
        /// </summary>
        private string ReasonCannotEdit(IInterventionReportItem item)
        {
            // The missing right is reported first. The unvalidated-line reason is given only to
            // users who hold the right.
            if (_connectedUser != null && !_connectedUser.AuthorizedActions
                                                         .Contains(UserAuthorizedActionEnum.EditEntriesOtherCollaborators))
            {
                return AppResources.ProhibitEditItemsOtherCollaborators;
            }

            // Example: a user holding the right, with several repairmen and an unvalidated line
            // another user modified, gets ItemMustBeValidatedToBeEdited.
            if (item.Validator == null && _isMultiRepairmen)
            {
                return AppResources.ItemMustBeValidatedToBeEdited;
            }

            // Reached when neither earlier case applies: the user holds the right or is absent,
            // and the line is validated or there is one repairman.
            return AppResources.CannotEditItem;
        }

        /// <summary>
        /// Message for a refused delete. A user without DeleteEntriesOtherCollaborators is told the
        /// right is missing; otherwise, including when no user is connected, a generic message is
        /// returned.
        /// </summary>
        private string ReasonCannotDelete()
        {
            if (_connectedUser != null && !_connectedUser.AuthorizedActions
                                                         .Contains(UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators))
            {
                return AppResources.ProhibitDeleteItemsOtherCollaborators;
            }

            return AppResources.CannotDeleteItem;
        }

        /// <summary>
        /// Line test for CanDraggable with several repairmen and the EditEntriesOtherCollaborators
        /// right. It is called only from CanDraggable's non-null user branch, so _connectedUser is
        /// set here.
        /// </summary>
        private bool CheckIfUserIsModifierOrItemValidated(IInterventionReportItem item)
        {
            Guid lastModifierId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            // The line passes when the user is its last modifier, or when it is validated.
            return (_connectedUser.Id != lastModifierId && item.Validator != null)
            || _connectedUser.Id == lastModifierId;
        }

        /// <summary>
        /// Line test for CanDraggable with several repairmen. It follows the same creator rules
        /// that CanEdit applies without the right.
        /// </summary>
        private bool CheckIfUserIsCreatorOrItemValidated(IInterventionReportItem item)
        {
            Guid creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            Guid lastModifierId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            // A line with no creator, or one created and last modified by the user, passes.
            // Otherwise it passes only if the user created it, someone else modified it, and it is
            // validated.
            if (item.Creator != null && !(_connectedUser.Id == creatorId && creatorId == lastModifierId))
            {
                // Example: a line the user created and another user then modified fails before
                // validation and passes once validated.
                return _connectedUser.Id == creatorId && creatorId != lastModifierId
                    && item.Validator != null;
            }
            return true;
        }

        /// <summary>
        /// Line test for CanDraggable with one repairman. Unlike CanEdit without the right, being
        /// the last modifier is also enough here.
        /// </summary>
        private bool CheckIfUserIsCreatorOrModifier(IInterventionReportItem item)
        {
            Guid creatorId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            Guid lastModifierId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            return item.Creator == null
                || _connectedUser.Id == lastModifierId
                || _connectedUser.Id == creatorId;
        }

        #endregion CanEdit
    }
}
