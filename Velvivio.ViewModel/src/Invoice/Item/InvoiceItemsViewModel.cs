/*
 * Drives the invoice lines screen: it loads the connected user, the invoice, the general settings
 * and any linked intervention, builds one summary view model per invoice line, and keeps formatted
 * totals and the validation flags in step with that list. Adding, updating, reordering and
 * validating lines each go through a page whose result comes back through a messaging service
 * handler bound just before navigating. Each successful save, delete or validation regenerates the
 * invoice PDF. Totals and validation flags are then recomputed from Items, except after a
 * validation, which redirects instead. Initialize has to run first, because almost every other
 * path reads _invoice, _connectedUser, _taxRates and the multi-repairmen flag that it sets.
 */
using Velvivio.Model.Customer;
using Velvivio.Model.Document;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Model.Travel;
using Velvivio.Model.User;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Model.UserSummary;
using Velvivio.Model.Validator;
using Velvivio.Model.View;
using Velvivio.Resource;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Intervention;
using Velvivio.Service.Invoice;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Settings;
using Velvivio.Service.Travel;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Invoice.Factory;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Messaging.Signature;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Service = Velvivio.Service;

namespace Velvivio.ViewModel.Invoice.Item
{
    /// <summary>
    /// In multi-repairmen mode each line carries a creator, a modifier and a validator, and the
    /// ValidateInvoicesInMultiRepairmen right lets a user act on lines that others touched once
    /// those lines are validated.
    /// </summary>
    public class InvoiceItemsViewModel : ViewModelBase, IInvoiceItemsViewModel
    {
        #region Fields

        private readonly IInterventionService _interventionService;
        private readonly Service.Invoice.IInvoiceService _invoiceService;
        private readonly Service.Invoice.IInvoiceItemService _invoiceItemService;
        private readonly IInvoiceItemSummaryViewModelFactory _invoiceItemSummaryViewModelFactory;
        private readonly INavigationManager _navigationManager;
        private readonly IUserMessageManager _userMessageManager;
        private readonly Service.User.IUserService _userService;
        private readonly IInvoiceMessagingService _invoiceMessagingService;
        private readonly IDocumentItemMessagingService _documentItemMessagingService;
        private readonly ISignatureMessagingService _signatureMessagingService;
        private readonly IActionInProgressMessagingService _actionInProgressMessagingService;
        private readonly INetworkRequestCacheService _networkRequestCacheService;
        private readonly ISettingsService _settingsService;
        private readonly IInterventionTypeService _interventionTypeService;
        private readonly ITravelPackageService _travelPackageService;

        /// <summary>
        /// Font size shared by every span of the totals labels and values.
        /// </summary>
        private const double FONT_SIZE = 14;
        private IInvoice _invoice;
        /// <summary>
        /// Records where the screen was opened from; RedirectBehavior reads it to decide where to
        /// go after validation.
        /// </summary>
        private ViewSourceEnum _viewSource;
        private IUser _connectedUser;
        /// <summary>
        /// Tax rates from the general settings, handed to the add and update item pages.
        /// </summary>
        private IList<float> _taxRates;
        /// <summary>
        /// Matched by name against the intervention types list. It is null when no name matches or
        /// the invoice has no intervention, and calculated travel packages are then refused.
        /// </summary>
        private IInterventionType _interventionType;

        private ObservableCollection<IInvoiceItemSummaryViewModel> _items;
        private FormattedString _allAmountsLabel;
        private FormattedString _allAmountsValue;
        /// <summary>
        /// Contact of the linked intervention, needed for the distance-based travel package lookup.
        /// </summary>
        private IContact _contact;
        /// <summary>
        /// Name shown on the signature page when the client validates.
        /// </summary>
        private string _customerName;
        private bool _isActionRunning;
        private bool _isExpanded;
        private bool _isInitialized;
        /// <summary>
        /// True when the linked intervention status is done, or when the invoice has no
        /// intervention. Invoice validation is refused while it is false.
        /// </summary>
        private bool _isInterventionDone;
        /// <summary>
        /// Switches edit, drag and validation rules to the per-line creator, modifier and validator
        /// model.
        /// </summary>
        private bool _isMultiRepairmen;

        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the injected services; nothing is loaded here, so Initialize must complete
        /// before the commands can do useful work.
        /// </summary>
        public InvoiceItemsViewModel(IInterventionService interventionService,
            Service.Invoice.IInvoiceService invoiceService,
            IInvoiceItemService invoiceItemService,
            IInvoiceItemSummaryViewModelFactory invoiceItemSummaryViewModelFactory,
            IInvoiceMessagingService invoiceMessagingService,
            Service.User.IUserService userService,
            IDocumentItemMessagingService documentItemMessagingService,
            ISignatureMessagingService signatureMessagingService,
            IActionInProgressMessagingService actionInProgressMessagingService,
            INetworkRequestCacheService networkRequestCacheService,
            ITravelPackageService travelPackageService,
            INavigationManager navigationManager,
            IUserMessageManager userMessageManager,
            ISettingsService settingsService,
            IInterventionTypeService interventionTypeService)
        {
            _interventionService = interventionService;
            _invoiceService = invoiceService;
            _invoiceItemService = invoiceItemService;
            _invoiceItemSummaryViewModelFactory = invoiceItemSummaryViewModelFactory;
            _invoiceMessagingService = invoiceMessagingService;
            _userService = userService;
            _documentItemMessagingService = documentItemMessagingService;
            _signatureMessagingService = signatureMessagingService;
            _actionInProgressMessagingService = actionInProgressMessagingService;
            _networkRequestCacheService = networkRequestCacheService;
            _navigationManager = navigationManager;
            _userMessageManager = userMessageManager;
            _settingsService = settingsService;
            _interventionTypeService = interventionTypeService;
            _travelPackageService = travelPackageService;

            // Created once so bindings and handlers never see a null collection. Later loads clear
            // and refill this same instance rather than replacing it, and only ReorderItems resets
            // its content.
            Items = new ObservableCollection<IInvoiceItemSummaryViewModel>();

            AddItemCommand = new AsyncCommand(AddItem);
            ReorderItemsCommand = new AsyncCommand(ReorderItems);
            ValidateItemsCommand = new AsyncCommand(ValidateItems);
            ValidateCommand = new AsyncCommand(Validate);
            ShowPdfCommand = new AsyncCommand(ShowPdf);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Loads in a fixed order: the connected user, the invoice, the general settings, the
        /// intervention types, then the intervention if the invoice has one, and finally the lines.
        /// A failed load shows an alert and goes back one page. The finally block still clears the
        /// busy flag and marks the view initialized, so the page unlocks even after an early
        /// return.
        /// </summary>
        public async Task Initialize(Guid invoiceId, ViewSourceEnum viewSource)
        {
            IsActionRunning = true;
            IsInitialized = false;
            // Validation stays disabled while loading. After an early failure it remains disabled,
            // because UpdateValidation is only reached once every load has succeeded.
            DisableValidation();

            try
            {
                var user = await _userService.GetConnectedUser().RunOnThread();
                if (user.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, user.L, AppResources.Ok);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                _connectedUser = user.R;

                var invoice = await _invoiceService.Get(invoiceId).RunOnThread();
                if (invoice.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, invoice.L, AppResources.Ok);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                _invoice = invoice.R;
                _viewSource = viewSource;

                var settings = await _settingsService.GetGeneral().RunOnThread();
                if (settings.IsLeft)
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, settings.L, AppResources.Ok);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                // An empty tax rate list leaves the add and update pages with nothing to offer, so
                // the screen is left instead of being shown.
                if (!settings.R.TaxRates.Any())
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.YouHaveNoTaxesAvailable, AppResources.Ok);
                    await _navigationManager.ShowPrevious(1);
                    return;
                }

                // Fetched in every case, but only read when the invoice is linked to an
                // intervention.
                var interventionTypes = await _interventionTypeService.Get().RunOnThread();
                if (invoice.R.InterventionId.HasValue)
                {
                    var intervention = await _interventionService.Get(invoice.R.InterventionId.Value, true).RunOnThread(); 
                    if (intervention.IsLeft)
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, intervention.L, AppResources.Ok);
                        await _navigationManager.ShowPrevious(1);
                        return;
                    }
                    _customerName = GetCustomerName(intervention.R);
                    _contact = intervention.R.Contact;
                    // Lookup is by type name; FirstOrDefault gives null when no type in the list
                    // has that name.
                    _interventionType = interventionTypes.FirstOrDefault(x => x.Name == intervention.R.Type.Name);
                    _isInterventionDone = intervention.R.Status.IsDone();
                    _isMultiRepairmen = intervention.R.IsMultiRepairmen;
                }
                else
                {
                    // With no intervention there is no status to wait for, so validation is not
                    // blocked, and the single-repairman rules apply.
                    _isInterventionDone = true; 
                    _isMultiRepairmen = false;
                }

                _taxRates = settings.R.TaxRates;

                // Lines must be loaded before UpdateValidation, which reads Items and the computed
                // totals.
                await LoadView();
                UpdateValidation();

                // The reopen notice appears after the lines are shown, with the date printed as
                // day/month/year.
                if (_invoice.ReopenDate.HasValue)
                {
                    var message = string.Format(AppResources.EditInvoiceReopened, _invoice.ReopenDate.Value.ToString("dd/MM/yyyy"));
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, message, AppResources.Ok);
                }
            }
            finally
            {
                IsActionRunning = false;
                IsInitialized = true;
                // CanDraggable depends on _connectedUser and Items but has no setter raising it,
                // so it is raised here once both are in place.
                RaisePropertyChanged(nameof(CanDraggable));
            }
        }

        #endregion

        #region Properties
        
        /// <summary>
        /// Both flags change only in UpdateValidation and DisableValidation, which raise the change
        /// notifications themselves.
        /// </summary>
        public bool CanValidateItems { get; private set; }
        public bool CanValidate { get; private set; }

        public IAsyncCommand AddItemCommand { get; }
        public IAsyncCommand ReorderItemsCommand { get; }
        public IAsyncCommand ValidateItemsCommand { get; }
        public IAsyncCommand ValidateCommand { get; }
        public IAsyncCommand ShowPdfCommand { get; }

        public ObservableCollection<IInvoiceItemSummaryViewModel> Items
        {
            get => _items;
            private set
            {
                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public FormattedString AllAmountsLabel
        {
            get => _allAmountsLabel;
            private set
            {
                _allAmountsLabel = value;
                RaisePropertyChanged(nameof(AllAmountsLabel));
            }
        }

        public FormattedString AllAmountsValue
        {
            get => _allAmountsValue;
            private set
            {
                _allAmountsValue = value;
                RaisePropertyChanged(nameof(AllAmountsValue));
            }
        }

        /// <summary>
        /// Also re-raises both validation flags, so bound controls re-read them each time the busy
        /// state changes.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
                RaisePropertyChanged(nameof(CanValidateItems));
                RaisePropertyChanged(nameof(CanValidate));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            set
            {
                _isInitialized = value;
                RaisePropertyChanged(nameof(IsInitialized));
            }
        }

        /// <summary>
        /// Decides whether lines may be reordered. In multi-repairmen mode &amp;&amp; binds tighter
        /// than ||. It is true when the user has the multi-repairmen right and every line is
        /// validated or last modified by them. It is also true when every line passes
        /// CheckIfUserIsCreatorOrItemValidated. Outside that mode the right alone is enough, or the
        /// user must have created or last modified every line. With no user, every line must lack a
        /// creator. An empty list makes each All true.
        /// </summary>
        public bool CanDraggable
        {
            get
            {
                if (_connectedUser != null)
                {
                    if (_isMultiRepairmen)
                    {
                        return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
                               && Items.All(i => CheckIfUserIsModifierOrItemValidated(i.Item))
                               || Items.All(i => CheckIfUserIsCreatorOrItemValidated(i.Item));
                    }

                    return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
                           || Items.All(i => CheckIfUserIsCreatorOrModifier(i.Item));
                }
                return Items.All(i => i.Item.Creator == null);
            }
        }

        #endregion

        #region Command call

        /// <summary>
        /// Shows the per-line action sheet and runs the chosen update or delete after checking the
        /// matching permission. When the permission is refused, the reason is shown instead. The
        /// sheet only appears when CreateButtonsAction returns at least one label.
        /// </summary>
        public async Task DisplayActionForLine(IInvoiceItemSummaryViewModel invoiceItemSummaryViewModel)
        {
            var buttons = CreateButtonsAction(invoiceItemSummaryViewModel.Item);

            if (buttons.Any())
            {
                // The tapped label is mapped back to an ActionSheetEnum. Any other result,
                // including dismissal, matches no case and does nothing.
                var action = ActionSheetHelper.Convert(await _userMessageManager.Dialog.DisplayActionSheet(AppResources.EditInvoice, AppResources.ActionNothing, null, buttons));

                switch (action)
                {
                    case ActionSheetEnum.Update:
                        if (CanEdit(invoiceItemSummaryViewModel.Item))
                        {
                            IsActionRunning = true;
                            try
                            {
                                // Bound before navigating so the update page's result reaches
                                // UpdateItemCallback. The busy flag only covers the navigation
                                // itself, not the later save.
                                _invoiceMessagingService.BindUpdateItem(async (sender, arg) => await UpdateItemCallback(arg));
                                await _navigationManager.ShowInvoiceUpdateItem(invoiceItemSummaryViewModel.Item.InvoiceId, invoiceItemSummaryViewModel.Item.Id, invoiceItemSummaryViewModel.Item.Type.ItemType, _taxRates, _interventionType, _isMultiRepairmen);
                            }
                            finally
                            {
                                IsActionRunning = false;
                            }
                        }
                        else
                        {
                            await _userMessageManager.Dialog.DisplayAlert(AppResources.EditInvoice, ReasonCannotEdit(invoiceItemSummaryViewModel.Item), AppResources.Ok);
                        }
                        break;
                    case ActionSheetEnum.Delete:
                        if (CanDelete(invoiceItemSummaryViewModel.Item))
                        {
                            IsActionRunning = true;

                            try
                            {
                                // After a successful delete the PDF is regenerated first; then the
                                // line leaves Items and the remaining lines are renumbered.
                                if (await _invoiceItemService.Delete(invoiceItemSummaryViewModel.Item).RunOnThread())
                                {
                                    await _invoiceService.GeneratePdf(_invoice.Id).RunOnThread();
                                    Items.Remove(invoiceItemSummaryViewModel);

                                    // A renumbering failure only shows a notice; the delete itself
                                    // stands.
                                    if (!(await UpdateLineNumberOfAllItems()))
                                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInvoiceWithExpectedState);

                                    UpdateAllAmounts();
                                }
                                else
                                {
                                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                                }
                            }
                            finally
                            {
                                IsActionRunning = false;
                                // In finally so the flags match the list after a delete, and are
                                // recomputed for the unchanged list after a failure.
                                UpdateValidation();
                            }
                        }
                        else
                        {
                            await _userMessageManager.Dialog.DisplayAlert(AppResources.EditInvoice, ReasonCannotDelete(), AppResources.Ok);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Recomputes CanValidateItems and CanValidate from Items. In multi-repairmen mode, only
        /// line validation is offered while any line is unvalidated and either unmodified or last
        /// modified by the user. For example, one such line gives CanValidateItems true and
        /// CanValidate false. Once none remain, invoice validation needs the multi-repairmen right,
        /// at least one line, a non-negative total including tax and discounts, and a done
        /// intervention. Outside that mode line validation is never offered and no right is
        /// required.
        /// </summary>
        private void UpdateValidation()
        {
            if (_isMultiRepairmen)
            {
                if (Items.Where(i => i.Item.Validator == null && (i.Item.Modifier == null || i.Item.Modifier.UserId == _connectedUser.Id))
                         .Any())
                {
                    CanValidateItems = true;
                    CanValidate = false;
                }
                else
                {
                    CanValidateItems = false;
                    CanValidate = _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
                                && Items.Any()
                                && CalculateTotalPrice(inclTax: true, inclDiscount: true) >= 0
                                && _isInterventionDone;
                }
            }
            else
            {
                CanValidateItems = false;
                CanValidate = Items.Any()
                              && CalculateTotalPrice(inclTax: true, inclDiscount: true) >= 0
                              && _isInterventionDone;
            }

            RaisePropertyChanged(nameof(CanValidateItems));
            RaisePropertyChanged(nameof(CanValidate));
        }

        /// <summary>
        /// Turns both validation actions off and notifies the view; Initialize calls it before
        /// loading.
        /// </summary>
        private void DisableValidation()
        {
            CanValidateItems = false;
            CanValidate = false;
            RaisePropertyChanged(nameof(CanValidateItems));
            RaisePropertyChanged(nameof(CanValidate));
        }

        /// <summary>
        /// In read-only mode no labels are returned, so DisplayActionForLine shows no sheet.
        /// </summary>
        private string[] CreateButtonsAction(IInvoiceItem invoiceItem)
        {
            if (Configuration.IsReadonly) return Array.Empty<string>();

            var buttons = new List<string>();
            switch (invoiceItem.Type.ItemType)
            {
                case InvoiceItemTypeEnum.TravelPackage:
                    buttons
                        .Append(AppResources.ActionUpdateTravelPackage)
                        .Append(AppResources.ActionDeleteTravelPackage);
                    break;
                case InvoiceItemTypeEnum.ServiceDelivery:
                    buttons
                        .Append(AppResources.ActionUpdateServiceDelivery)
                        .Append(AppResources.ActionDeleteServiceDelivery);
                    break;
                case InvoiceItemTypeEnum.Part:
                    buttons
                        .Append(AppResources.ActionUpdatePart)
                        .Append(AppResources.ActionDeletePart);
                    break;
                case InvoiceItemTypeEnum.LaborPrice:
                    buttons
                        .Append(AppResources.ActionUpdateLaborPrice)
                        .Append(AppResources.ActionDeleteLaborPrice);
                    break;
                case InvoiceItemTypeEnum.Discount:
                    buttons
                        .Append(AppResources.ActionUpdateDiscount)
                        .Append(AppResources.ActionDeleteDiscount);
                    break;
                case InvoiceItemTypeEnum.Comment:
                    buttons
                        .Append(AppResources.ActionUpdateComment)
                        .Append(AppResources.ActionDeleteComment);
                    break;
                default:
                    buttons
                        .Append(AppResources.ActionUpdateItem)
                        .Append(AppResources.ActionDeleteItem);
                    break;
            }
            return buttons.ToArray();
        }

        /// <summary>
        /// Starts adding a line: it shows an item type sheet, then opens the matching search page
        /// or add page. Two handlers are bound first. One receives the type picked on a search page
        /// and either opens the add page or, for a calculated travel package, builds the line
        /// itself. The other receives the line produced by an add page and passes it to
        /// AddItemCallback.
        /// </summary>
        private async Task AddItem()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            // Comment lines open the add page straight from the sheet below, so this switch has no
            // comment case. Any type without a case goes back one page.
            _documentItemMessagingService.BindSelectItemType(async (sender, arg) =>
            {
                switch (InvoiceItemTypeHelper.ToEnum(arg.ItemType))
                {
                    case InvoiceItemTypeEnum.TravelPackage:
                        // A calculated travel package is priced from the contact's distance and
                        // saved without opening the add page. The lookup needs the contact, the
                        // line needs the user as its creator, and the VAT needs the intervention
                        // type.
                        if (arg.IsCalculated)
                        {
                            if (_contact != null && _connectedUser != null && _interventionType != null)
                            {
                                    IsActionRunning = true;
                                    var travelResult = await _travelPackageService.GetByDistance(_contact).RunOnThread();
                                    IsActionRunning = false;
                                    if (travelResult.IsLeft)
                                    {
                                        await _navigationManager.ShowPrevious(1);
                                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddCalculatedTravelPackage);
                                    }
                                    else
                                    {
                                        // The package VAT is passed with the intervention type to
                                        // InvoiceItemService.GetVatByInterventionType, which gives
                                        // the rate actually applied.
                                        var vatToApply = InvoiceItemService.GetVatByInterventionType(_interventionType, InvoiceItemTypeEnum.TravelPackage, travelResult.R.Vat);
                                        var newInvoiceItemType = new InvoiceItemType(InvoiceItemTypeEnum.TravelPackage, travelResult.R.TravelPackageId);
                                        var creatorUserSummary = new UserSummary(_connectedUser);
                                        // Outside multi-repairmen mode the line is validated by
                                        // the user at creation. In that mode it starts unvalidated
                                        // and has to go through ValidateItems.
                                        var validatorValidatorSummary = _isMultiRepairmen ? null : new ValidatorSummary(DateTime.Now, _connectedUser);
                                        // Line number 0 is replaced in AddItemCallback by
                                        // Items.Count + 1. The quantity is 1, and the user is both
                                        // creator and modifier.
                                        var invoiceItem = new InvoiceItem(Guid.NewGuid(), 
                                                                            _invoice.Id, 
                                                                            0,
                                                                          newInvoiceItemType, 
                                                                            travelResult.R.Description, 
                                                                            1, 
                                                                            travelResult.R.Price, 
                                                                            vatToApply, 
                                                                            creatorUserSummary, 
                                                                            creatorUserSummary, 
                                                                            validatorValidatorSummary);
                                        await AddItemCallback(invoiceItem);
                                    }
                            }
                            else
                            {
                                await _navigationManager.ShowPrevious(1);
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableAddCalculatedTravelPackage);
                            }
                        }
                        else
                        {
                            await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.TravelPackage, _taxRates, _interventionType, _isMultiRepairmen);
                        }
                        // Reports the travel package action as finished, whichever branch ran.
                        _actionInProgressMessagingService.OnAction(this, false);
                        break;
                    case InvoiceItemTypeEnum.LaborPrice:
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.LaborPrice, _taxRates, _interventionType, _isMultiRepairmen);
                        break;
                    case InvoiceItemTypeEnum.Part:
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.Part, _taxRates, _interventionType, _isMultiRepairmen);
                        break;
                    case InvoiceItemTypeEnum.ServiceDelivery:
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.ServiceDelivery, _taxRates, _interventionType, _isMultiRepairmen);
                        break;
                    case InvoiceItemTypeEnum.Discount:
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.Discount, _taxRates, _interventionType, _isMultiRepairmen);
                        break;
                    default:
                        await _navigationManager.ShowPrevious(1);
                        break;
                }

                // After every branch the invoice id is set on the argument and the selection is
                // forwarded through OnAddItemType.
                arg.DocumentItemId = _invoice.Id;
                _documentItemMessagingService.OnAddItemType(this, arg);
            });
            _invoiceMessagingService.BindAddItem(async (sender, item) =>
            {
                await AddItemCallback(item);
            });

            // These labels make up the sheet. Convert maps the tapped one back to an
            // ActionSheetEnum, and cancelling matches no case.
            var action = ActionSheetHelper.Convert(await _userMessageManager.Dialog.DisplayActionSheet(
                AppResources.WhichItemTypeToAdd,
                AppResources.ActionNothing,
                null,
                new[]{
                    AppResources.ActionPart,
                    AppResources.ActionLaborPrice,
                    AppResources.ActionTravelPackage,
                    AppResources.ActionServiceDelivery,
                    AppResources.ActionComment,
                    AppResources.ActionDiscount }));

            switch (action)
            {
                case ActionSheetEnum.Part:
                    await _navigationManager.ShowPartSearch(true);
                    break;
                case ActionSheetEnum.LaborPrice:
                    await _navigationManager.ShowLaborPricesSearchView(true);
                    break;
                case ActionSheetEnum.TravelPackage:
                    await _navigationManager.ShowTravelPackagesSearchView(true, true);
                    break;
                case ActionSheetEnum.Comment:
                    // Comment and discount lines skip the search step and open the add page
                    // directly, holding the busy flag during navigation.
                    IsActionRunning = true;
                    try
                    {
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.Comment, _taxRates, _interventionType, _isMultiRepairmen);
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }
                    break;
                case ActionSheetEnum.ServiceDelivery:
                    await _navigationManager.ShowServiceDeliveriesSearchView(true);
                    break;
                case ActionSheetEnum.Discount:
                    IsActionRunning = true;
                    try
                    {
                        await _navigationManager.ShowInvoiceAddItem(_invoice.Id, InvoiceItemTypeEnum.Discount, _taxRates, _interventionType, _isMultiRepairmen); 
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the reorder page only when CanDraggable allows it and there are at least two
        /// lines. When it is refused, a user who holds the multi-repairmen right is told the lines
        /// must be validated first; other users are told a right is required.
        /// </summary>
        private async Task ReorderItems()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            if (!CanDraggable)
            {
                if (_connectedUser != null 
                    && _connectedUser.AuthorizedActions
                        .Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen))
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle, AppResources.AllLinesMustBeValidatedToReorganize, AppResources.Ok);
                else
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle, AppResources.LinesReorganizationRequiresRight, AppResources.Ok);
            }
            else if (Items.Count < 2)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.ReorderLinesTitle, AppResources.LinesReorganizationRequiresItems, AppResources.Ok);
            }
            else
            {
                // The reorder page returns the lines in their new order. Items is refilled with
                // fresh view models in that order, reading the line details setting again.
                _invoiceMessagingService.BindReorderItems((sender, arg) =>
                {
                    Items.ResetContent(arg.Select(i => _invoiceItemSummaryViewModelFactory.CreateViewModel(i, _connectedUser, _isMultiRepairmen, Velvivio.Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled)));
                });

                // The current lines are passed as a new list, so the page works on a snapshot of
                // the present order.
                await _navigationManager.ShowReorderInvoiceItems(_invoice.Id, Items.Select(i => i.Item).ToList(), _connectedUser);
            }
        }

        /// <summary>
        /// Handles an edited line from the update page. A temporary view model is built only to
        /// check that the invoice total stays non-negative. After a successful save and PDF
        /// regeneration, the existing entry in Items keeps its view model and only has the new item
        /// assigned, then the page closes. On failure the handler is bound again and the page stays
        /// open for another try.
        /// </summary>
        private async Task UpdateItemCallback(IInvoiceItem item)
        {
            var newItem = _invoiceItemSummaryViewModelFactory.CreateViewModel(item, _connectedUser, _isMultiRepairmen, false);
            // With isUpdate true the line's old values are left out of the sum, so the new values
            // replace them instead of being counted twice.
            if (CheckTotalPrice(newItem, isUpdate: true) >= 0)
                {
                    if (await _invoiceItemService.Update(item).RunOnThread())
                    {
                        await _invoiceService.GeneratePdf(_invoice.Id).RunOnThread();
                        // SingleOrDefault expects ids to be unique in Items. When the id is absent
                        // the save still stands and the list is left as it was.
                        var invoiceItemSummaryViewModel = Items.SingleOrDefault(x => x.Item.Id == item.Id);
                        if (invoiceItemSummaryViewModel != null)
                        {
                            invoiceItemSummaryViewModel.Item = item;
                            UpdateValidation();
                            UpdateAllAmounts();
                        }
                        await _navigationManager.ShowPrevious(1);
                    }
                    else
                    {
                        _invoiceMessagingService.BindUpdateItem(async (sender, arg) => await UpdateItemCallback(arg));
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                    }
                }
            else
            {
                _invoiceMessagingService.BindUpdateItem(async (sender, arg) => await UpdateItemCallback(arg));
                _userMessageManager.Notifier.ShowSnackbar(AppResources.TotalAmountCannotBeNegative);
            }
            // Reports the action as finished whatever the outcome.
            _actionInProgressMessagingService.OnAction(this, false);
        }

        /// <summary>
        /// Saves a new line at the end of the list. The total with the new line included must not
        /// be negative. The line then gets number Items.Count + 1 (4 when three lines exist) and is
        /// saved before the invoice is moved to in progress.
        /// </summary>
        private async Task AddItemCallback(IInvoiceItem item)
        {
            var newItem = _invoiceItemSummaryViewModelFactory.CreateViewModel(item, _connectedUser, _isMultiRepairmen, Velvivio.Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled);
            if (CheckTotalPrice(newItem, isUpdate: false) >= 0)
            {
                item.LineNumber = Items.Count + 1;
                var newStepSuccess = await _invoiceItemService.New(item);

                // BecomesInProgress only runs after a successful save. It returns false for any
                // status other than to-charge or in-progress, and the add is then reported as
                // failed.
                if (newStepSuccess) newStepSuccess = await BecomesInProgress(); // No pass here if previous step fail.

                if (newStepSuccess)
                {
                    await _invoiceService.GeneratePdf(_invoice.Id).RunOnThread();
                    Items.Add(newItem);
                    UpdateValidation();
                    UpdateAllAmounts();
                    // Returns to the invoice view itself rather than one page back, because a
                    // search page may sit between it and the add page.
                    await _navigationManager.ShowPrevious<IInvoiceView>();
                }
                else
                {
                    // The handler is bound again, and the page is not left, so the add page can
                    // submit once more.
                    _invoiceMessagingService.BindAddItem(async (sender, arg) => await AddItemCallback(arg));
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                }
            }
            else
            {
                _invoiceMessagingService.BindAddItem(async (sender, arg) => await AddItemCallback(arg));
                _userMessageManager.Notifier.ShowSnackbar(AppResources.TotalAmountCannotBeNegative);
            }
            _actionInProgressMessagingService.OnAction(this, false);
        }

        /// <summary>
        /// Ensures the invoice is in progress before lines change. A to-charge invoice is switched
        /// through the service, and the local copy is updated only when that succeeds. An
        /// in-progress invoice needs nothing. Any other status returns false without calling the
        /// service.
        /// </summary>
        private async Task<bool> BecomesInProgress()
        {
            if (_invoice.Status == InvoiceStatusEnum.ToCharge)
            {
                if (!await _invoiceService.BecomesInProgress(_invoice).RunOnThread())
                    return false;

                _invoice.UpdateStatus(InvoiceStatusEnum.InProgress);
                return true;
            }

            return _invoice.Status == InvoiceStatusEnum.InProgress;
        }

        /// <summary>
        /// After confirmation, validates in one call every line the user may validate: unvalidated,
        /// and either never modified or last modified by them, the same filter UpdateValidation
        /// uses. A shared ValidatorSummary is written onto each selected item before the service
        /// call.
        /// </summary>
        private async Task ValidateItems()
        {
            if (Configuration.IsReadonly)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.ActionNotAvailableWhenReadonlyEnabled);
                return;
            }

            if (await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.ConfirmValidateItems, AppResources.Yes, AppResources.No))
            {
                IsActionRunning = true;

                try
                {
                    var validator = new ValidatorSummary(DateTime.Now, _connectedUser);
                    var items = Items.Where(i => i.Item.Validator == null && (i.Item.Modifier == null || i.Item.Modifier.UserId == _connectedUser.Id))
                                     .Select(i =>
                                     {
                                         var invoiceItem = i.Item;
                                         invoiceItem.Validator = validator;
                                         return invoiceItem;
                                     })
                                     .ToList();
                    if (await _invoiceItemService.Validate(_invoice.Id, items, validator).RunOnThread())
                    {
                        // Each summary whose line was validated gets its item reassigned so that
                        // line refreshes; other lines are left untouched.
                        foreach (var item in Items)
                        {
                            var updatedItem = items.FirstOrDefault(i => i.Id == item.Item.Id);

                            if (updatedItem != null)
                                item.Item = updatedItem;
                        }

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
        /// Entry point for invoice validation. When CanValidate is false, the alert names the first
        /// failing check in this order: intervention not done, no lines, negative total, otherwise
        /// an operation in progress. Multi-repairmen invoices need an empty pending-request queue
        /// and internet access, then ask the server whether validation is available.
        /// Single-repairman invoices go straight to Validating.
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
                if (!_isInterventionDone)
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoiceBecauseTheInterventionMustBeEnded, AppResources.Ok);
                else if (!Items.Any())
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoiceBecauseAtLeastOneItemIsRequired, AppResources.Ok);
                else if (CalculateTotalPrice(inclTax: true, inclDiscount: true) < 0)
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoiceBecauseAmountIsNegative, AppResources.Ok);
                else
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoiceBecauseOperationInProgress, AppResources.Ok);
                return;
            }

            if (_isMultiRepairmen)
            {
                IsActionRunning = true;

                try
                {
                    // Check if there is no network request in progress.
                    var isNetworkRequestEmpty = await _networkRequestCacheService.IsEmpty().RunOnThread();
                    // Queued offline requests must be sent first, because this path validates
                    // online only.
                    if (!isNetworkRequestEmpty)
                    {
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoiceValidation, AppResources.MustConnectToNetworkToExecutePendingData, AppResources.Ok);
                        return;
                    }

                    // Check if the network is available.
                    if (!Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet))
                    {
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoiceValidation, AppResources.MustConnectToNetworkToContinue, AppResources.Ok);
                        return;
                    }

                    var validateAvailable = await _invoiceService.GetValidateAvailable(_invoice.Id).RunOnThread();

                    // As we entered in a long and cpu-bublish phasis, let's update item container to avoid resync later.
                    await LoadView();       
                    // Flags are recomputed from the freshly loaded lines, which may differ from
                    // the ones shown before.
                    UpdateValidation();

                    // Check if validation service is not available.
                    if (validateAvailable.IsLeft)
                    {
                        IsActionRunning = false;
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoiceValidation, validateAvailable.L, AppResources.Ok);
                        return;
                    }

                    // Check item validation data
                    if ( !validateAvailable.R 
                         && !(await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoiceValidation, 
                                                AppResources.ConfirmValidationForceItems,
                                                AppResources.Ok,
                                                AppResources.Cancel)) ) 
                     {
                        IsActionRunning = false;
                        return;
                    }

                    // When the server reports validation as unavailable and the user confirms
                    // anyway, the multi-repairmen prerequisites are ignored; this path is always
                    // online only.
                    await Validating(ignoreMultiRepairmenPrerequisites: ! validateAvailable.R, onlineOnly: true);
                }
                catch
                {
                    // Any exception in the checks or in Validating clears the busy flag and shows
                    // a generic failure alert.
                    IsActionRunning = false;
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.InvoiceValidation, AppResources.UnableFinalizeDocumentValidation, AppResources.Ok);
                }
            }
            else
            {
                // Single-repairman invoices always skip the multi-repairmen prerequisites and may
                // validate offline.
                await Validating(ignoreMultiRepairmenPrerequisites: true, 
                                 onlineOnly: false);
            }
        }

        /// <summary>
        /// Asks whether the client or the repairman validates, then validates the invoice with
        /// every still-unvalidated line. Client validation goes through the signature page and
        /// finishes in the bound handler, while repairman validation runs directly with the user's
        /// id. On success with a regenerated PDF the user is redirected according to the view
        /// source, and the PDF opens only when the network request cache holds no entry for this
        /// invoice.
        /// </summary>
        private async Task Validating(bool ignoreMultiRepairmenPrerequisites, bool onlineOnly)
        {
            var validator = new ValidatorSummary(DateTime.Now, _connectedUser);
            // Lines are collected and given the new validator before the sheet appears, so both
            // choices send the same list.
            var items = Items.Where(i => i.Item.Validator == null)
                .Select(i =>
                {
                    var invoiceItem = i.Item;
                    invoiceItem.Validator = validator;
                    return invoiceItem;
                })
                .ToList();
            var actionSheetButtons = new List<string>
                                        {AppResources.ActionValidationByClient, AppResources.ActionValidationByRepairman};
            var action = ActionSheetHelper.Convert(await _userMessageManager.Dialog.DisplayActionSheet(AppResources.InvoiceValidation, AppResources.ActionNothing, null, actionSheetButtons.ToArray()));
            
            switch (action)
            {
                case ActionSheetEnum.Client:
                    _signatureMessagingService.BindValidateSignature(async (sender, arg) =>
                    {
                        var (signature, signedBy) = arg;
                        // A to-charge invoice is moved to in progress before the validation call.
                        await BecomesInProgress();
                        if (await _invoiceService.ValidateByClient(_invoice, items, DateTime.Now, signature, signedBy, ignoreMultiRepairmenPrerequisites, onlineOnly).RunOnThread())
                        {
                            if ( await _invoiceService.GeneratePdf(_invoice.Id).RunOnThread() )
                            {
                                await RedirectBehavior();
                                if (! await _networkRequestCacheService.IsInvoiceExist(_invoice.Id).RunOnThread()) {
                                    await _navigationManager.ShowInvoicePdf(_invoice.Id);
                                            }
                            }
                            else 
                            {
                                // A failed PDF still leaves the invoice validated: the user is
                                // warned and redirected, but no PDF opens.
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInvoiceWithExpectedState);
                                await RedirectBehavior();
                            }
                        }
                        else
                        {
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveChanges);
                        }
                        _actionInProgressMessagingService.OnAction(this, false);
                    });

                    IsActionRunning = true;
                    try
                    {
                        await _navigationManager.ShowSignature(_customerName);
                    }
                    finally
                    {
                        IsActionRunning = false;
                    }
                    break;
                case ActionSheetEnum.Repairman:
                    IsActionRunning = true;
                    try
                    {
                        // Without a user there is no id for company validation. Here break leaves
                        // the switch, and finally still clears the busy flag.
                        if (_connectedUser == null)
                        {
                            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableGetConnectedUser);
                            break;
                        }

                        await BecomesInProgress();
                        if (await _invoiceService.ValidateByCompany(_invoice, items, DateTime.Now, _connectedUser.Id, ignoreMultiRepairmenPrerequisites, onlineOnly).RunOnThread())
                        {
                            if (await _invoiceService.GeneratePdf(_invoice.Id).RunOnThread())
                            {
                                await RedirectBehavior();
                                if (!await _networkRequestCacheService.IsInvoiceExist(_invoice.Id).RunOnThread())
                                {
                                    await _navigationManager.ShowInvoicePdf(_invoice.Id);
                                }
                            }
                            else
                            {
                                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSaveInvoiceWithExpectedState);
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
                // Dismissing the sheet only clears the busy flag that Validate may have set.
                case ActionSheetEnum.Nothing:
                case ActionSheetEnum.Cancel:
                    IsActionRunning = false;
                    break;
            }
        }

        #endregion
        
        #region Private method

        /// <summary>
        /// Reloads every line of the invoice from the service, rebuilding Items in the returned
        /// order, then recomputes totals. It leaves the validation flags alone, so callers run
        /// UpdateValidation afterwards.
        /// </summary>
        private async Task LoadView()
        {
            var artifactCompletes = await _invoiceItemService.Get(_invoice.Id).RunOnThread();

            // Clearing the existing collection keeps the view bound to the same instance.
            Items.Clear();

            foreach (var item in artifactCompletes)
                Items.Add(_invoiceItemSummaryViewModelFactory.CreateViewModel(item, _connectedUser, _isMultiRepairmen, Velvivio.Toolkit.AppSettings.AdvancedSettings.ShowLineDetailsInDocumentsEnabled));

            UpdateAllAmounts();
        }

        private async Task ShowPdf()
        {
            IsActionRunning = true;
            try
            {
                await _navigationManager.ShowInvoicePdf(_invoice.Id);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        private async Task<bool> UpdateLineNumberOfAllItems()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                var lineNumber = i + 1;
                var item = Items.ElementAt(i).Item;
                if (item.LineNumber != lineNumber)
                {
                    item.LineNumber = lineNumber;
                    if (!(await _invoiceItemService.Update(item).RunOnThread()))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds two parallel formatted strings, one for labels and one for values, adding a
        /// newline before each later entry in both so the two columns line up. The rows are, in
        /// order: total excluding tax and discounts; one tax row per distinct non-zero rate on
        /// non-discount lines; total tax; a discount row when any discount exists; and total
        /// including tax and discounts.
        /// </summary>
        private void UpdateAllAmounts()
        {
            var label = new FormattedString();
            var value = new FormattedString();

            BuildFormattedLabel(label, false, AppResources.TotalAmountExclTax);
            BuildFormattedValue(value, false, CalculateTotalPrice(inclTax: false, inclDiscount: false));

            // The epsilon test drops zero rates. For example, lines at 20, 5.5, 0 and 20 give the
            // rates 5.5 and 20, in ascending order.
            var taxRates = Items
                .Where(i => Math.Abs(i.Item.TaxRate) >= double.Epsilon && i.Item.Type.ItemType != InvoiceItemTypeEnum.Discount)
                .GroupBy(i => i.Item.TaxRate)
                .Select(i => i.Key)
                .OrderBy(t => t)
                .ToList();
            foreach (var taxRate in taxRates)
            {
                // Each rate row reads as the context's tax name, the rate, then a percent sign,
                // such as "<tax name> 5.5 %".
                BuildFormattedLabel(label, true, string.Format("{0} {1} %", Service.Context.Instance.TaxName, taxRate));
                BuildFormattedValue(value, true, CalculateTaxByRate(taxRate));
            }

            BuildFormattedLabel(label, true, AppResources.Total + " " + Service.Context.Instance.TaxName);
            BuildFormattedValue(value, true, CalculateTotalTax());

            if (Items.Any(i => i.Item.Type.ItemType == InvoiceItemTypeEnum.Discount))
            {
                BuildFormattedLabel(label, true, AppResources.TotalDiscountInclTax);
                BuildFormattedValue(value, true, CalculateTotalDiscount(inclTax: true));
            }

            BuildFormattedLabel(label, true, AppResources.TotalAmountInclTax);
            BuildFormattedValue(value, true, CalculateTotalPrice(inclTax: true, inclDiscount: true));

            AllAmountsLabel = label;
            AllAmountsValue = value;
        }

        /// <summary>
        /// Appends a bold label followed by " :", optionally after a newline span.
        /// </summary>
        private static void BuildFormattedLabel(FormattedString fs, bool addNewLineBefore, string label)
        {
            if (addNewLineBefore)
                fs.Spans.Add(new Span { Text = Environment.NewLine, FontSize = FONT_SIZE });

            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = label, FontSize = FONT_SIZE });
            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = " :", FontSize = FONT_SIZE });
        }

        /// <summary>
        /// Appends the amount in bold, with a leading space and the currency symbol from the shared
        /// context. The newline option must match the one used for the label so the rows stay
        /// aligned.
        /// </summary>
        private static void BuildFormattedValue(FormattedString fs, bool addNewLineBefore, float totalAmount)
        {
            if (addNewLineBefore)
                fs.Spans.Add(new Span { Text = Environment.NewLine, FontSize = FONT_SIZE });

            fs.Spans.Add(new Span { FontAttributes = FontAttributes.Bold, Text = " " + totalAmount.ToHumanReadable(CurrencyTypeHelper.ToSymbol(Service.Context.Instance.CurrencyType)), FontSize = FONT_SIZE });
        }

        /// <summary>
        /// Sums discount lines only, rounded to two decimals. For example, discounts of -10 and -5
        /// excluding tax, with -2 and -1 tax, give -15 without tax and -18 with it.
        /// </summary>
        private float CalculateTotalDiscount(bool inclTax)
        {
            double total = 0;
            var discounts = Items
                .Where(i => i.Item.Type.ItemType == InvoiceItemTypeEnum.Discount);
            foreach (var discount in discounts)
            {
                total += discount.TotalPriceExcludingTax;
                if (inclTax) total += discount.TotalTax;
            }
            return (float)Math.Round(total, 2);
        }
        
        /// <summary>
        /// Returns the invoice total including tax and discounts as it would be with itemSummary
        /// applied, rounded to two decimals. For an add, every line is summed plus the new one; for
        /// an update, the line with the same id is left out and replaced. For example, with lines
        /// of 100 and 50, changing the 50 line to -200 gives 100 - 200 = -100, which the callers
        /// reject.
        /// </summary>
        private double CheckTotalPrice(IInvoiceItemSummaryViewModel itemSummary, bool isUpdate) 
        {
            return Math.Round(
                Items.Where(i => i.Item.Id != itemSummary.Item.Id || !isUpdate)
                .Aggregate(0d, (current, item) => current + item.TotalPriceExcludingTax + item.TotalTax)
                + itemSummary.TotalPriceExcludingTax + itemSummary.TotalTax
                , 2);
        }
        
        /// <summary>
        /// Sums the lines excluding tax, adds their tax when inclTax is set, and leaves discount
        /// lines out unless inclDiscount is set; the result is rounded to two decimals. For
        /// example, a 100 line with 20 tax and a -10 discount with -2 tax give 120 without
        /// discounts and 108 with them.
        /// </summary>
        private float CalculateTotalPrice(bool inclTax, bool inclDiscount)
        {
            double total = 0;
            var items = Items
                .Where(i => i.Item.Type.ItemType != InvoiceItemTypeEnum.Discount || inclDiscount);
            foreach (var item in items)
            {
                total += item.TotalPriceExcludingTax;
                if (inclTax) total += item.TotalTax;
            }
            return (float)Math.Round(total, 2);
        }

        /// <summary>
        /// Counts tax from non-discount lines only, so discount tax appears in the discount row
        /// instead.
        /// </summary>
        private float CalculateTotalTax()
        {
            var invoiceItems = Items.Where(i => i.Item.Type.ItemType != InvoiceItemTypeEnum.Discount);
            return (float)Math.Round(invoiceItems
                .Aggregate(0d, (current, item) => current + item.TotalTax), 2);
        }

        /// <summary>
        /// Uses an exact float match. The rates passed in come from the same TaxRate values, so
        /// each rate finds its own lines.
        /// </summary>
        private float CalculateTaxByRate(float taxRate)
        {
            var invoiceItems = Items.Where(i => i.Item.TaxRate.Equals(taxRate) && i.Item.Type.ItemType != InvoiceItemTypeEnum.Discount);
            return (float)Math.Round(invoiceItems
                .Aggregate(0d, (current, item) => current + item.TotalTax), 2);
        }

        /// <summary>
        /// Uses the contact's readable name when there is a contact, otherwise the customer's, cast
        /// to ICustomerContact. A null intervention gives an empty name.
        /// </summary>
        private string GetCustomerName(IIntervention intervention)
        {
            if (intervention == null) return string.Empty;

            return intervention.Contact == null
                ? ((ICustomerContact)intervention.Customer).ReadableName
                : intervention.Contact.ReadableName;
        }

        /// <summary>
        /// Activity goes back to the activity view and Planning goes home; any other source leaves
        /// navigation where it is.
        /// </summary>
        private async Task RedirectBehavior()
        {
            switch (_viewSource)
            {
                case ViewSourceEnum.Activity:
                    await _navigationManager.ShowPrevious<IActivityView>();
                    break;
                case ViewSourceEnum.Planning:
                    await _navigationManager.ShowHome(true);
                    break;
            }
        }

        /// <summary>
        /// In multi-repairmen mode, editing is allowed in five cases. The user has the
        /// multi-repairmen right and the line is validated. The user has the right and is the
        /// line's last modifier. The line has no creator. The user created and last modified it.
        /// The user created it, someone else modified it, and it is validated. For example, a user
        /// with the right still cannot edit an unvalidated line last modified by someone else.
        /// Missing ids compare as Guid.Empty.
        /// </summary>
        private bool CanEdit(IInvoiceItem item)
        {
            var creatorUserId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            var modifierUserId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            if (_connectedUser != null)
            {
                if (_isMultiRepairmen)
                    return (_connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen) && _connectedUser.Id != modifierUserId && item.Validator != null)
                          || (_connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen) && _connectedUser.Id == modifierUserId)
                          || item.Creator == null
                          || (_connectedUser.Id == creatorUserId && creatorUserId == modifierUserId)
                          || (_connectedUser.Id == creatorUserId && creatorUserId != modifierUserId && item.Validator != null);

                return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
                   || item.Creator == null
                   || _connectedUser.Id == creatorUserId;
            }

            // With no connected user, only lines without a creator can be edited.
            return item.Creator == null;
        }

        /// <summary>
        /// Deleting needs the DeleteEntriesOtherCollaborators right, a line with no creator, or
        /// being its creator. Without a user only creator-less lines qualify, and multi-repairmen
        /// mode changes nothing here.
        /// </summary>
        private bool CanDelete(IInvoiceItem item)
        {
            var creatorUserId = item.Creator != null ? item.Creator.UserId : Guid.Empty;

            if (_connectedUser != null)
                return _connectedUser.AuthorizedActions.Contains(UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators)
                   || item.Creator == null
                   || _connectedUser.Id == creatorUserId;

            return item.Creator == null;
        }

        /// <summary>
        /// The first matching reason wins: the user lacks the multi-repairmen right, then the line
        /// is unvalidated in multi-repairmen mode, then a generic message.
        /// </summary>
        private string ReasonCannotEdit(IInvoiceItem item)
        {
            if (_connectedUser != null 
                    && ! _connectedUser
                       .AuthorizedActions
                       .Contains(UserAuthorizedActionEnum.ValidateInvoicesInMultiRepairmen)
               )
                return AppResources.ProhibitEditItemsOtherCollaborators;

            if (item.Validator == null && _isMultiRepairmen)
                return AppResources.ItemMustBeValidatedToBeEdited;
            
            return AppResources.CannotEditItem;
        }

        /// <summary>
        /// A user without the delete right gets a specific message; anything else, including no
        /// user, gets the generic one.
        /// </summary>
        private string ReasonCannotDelete()
        {
            if (_connectedUser != null
                    && ! _connectedUser
                        .AuthorizedActions
                        .Contains(UserAuthorizedActionEnum.DeleteEntriesOtherCollaborators)
            )
                return AppResources.ProhibitDeleteItemsOtherCollaborators;
            
            return AppResources.CannotDeleteItem;
        }

        /// <summary>
        /// This amounts to: the line is validated, or the user is its last modifier. A missing
        /// modifier compares as Guid.Empty. It reads _connectedUser.Id, so callers check for a user
        /// first.
        /// </summary>
        private bool CheckIfUserIsModifierOrItemValidated(IInvoiceItem item)
        {
            var modifierUserId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            return (_connectedUser.Id != modifierUserId && item.Validator != null)
                    || _connectedUser.Id == modifierUserId;
        }
        
        /// <summary>
        /// True for lines with no creator, lines the user created and last modified, and lines the
        /// user created that someone else modified but that are validated.
        /// </summary>
        private bool CheckIfUserIsCreatorOrItemValidated(IInvoiceItem item)
        {
            var creatorUserId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            var modifierUserId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            return item.Creator == null
                  || (_connectedUser.Id == creatorUserId && creatorUserId == modifierUserId)
                  || (_connectedUser.Id == creatorUserId && creatorUserId != modifierUserId && item.Validator != null);
        }

        /// <summary>
        /// True when the line has no creator, or when the user created or last modified it.
        /// </summary>
        private bool CheckIfUserIsCreatorOrModifier(IInvoiceItem item)
        {
            var creatorUserId = item.Creator != null ? item.Creator.UserId : Guid.Empty;
            var modifierUserId = item.Modifier != null ? item.Modifier.UserId : Guid.Empty;

            return item.Creator == null 
                   || _connectedUser.Id == modifierUserId
                   || _connectedUser.Id == creatorUserId;
        }

        #endregion
    }
}
