/*
 * Adapts one customer history entry (intervention, invoice, part, comment or archived document)
 * into display strings, colours and icons for a list cell, and handles taps on the details and
 * documents buttons. The constructor wraps the entry's children in nested view models made by the
 * supplied factory, dropping archived items the user may not view, so a root entry carries its
 * sub-entries as a tree. Permission checks read the entry's own AuthorizedActions. They gate what
 * is shown and decide between opening a PDF, showing an alert or offering an action sheet. Detail
 * lookups go through the intervention, invoice item, report item and part services, which return
 * results with IsRight/R for success and IsLeft/L for an error message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velvivio.Model.Customer.History;
using Velvivio.Model.Customer.History.Type;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Part;
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service;
using Velvivio.Service.Intervention;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.Invoice;
using Velvivio.Service.Part;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.UserMessage;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Navigation;
using Xamarin.Forms;

namespace Velvivio.ViewModel.Customer.History
{
    /// <summary>
    /// Every property is computed on each read from the wrapped entry. The only property that
    /// raises change notification is Children, set once in the constructor.
    /// </summary>
    public class CustomerHistoryThumbnailViewModel : Toolkit.ViewModel.ViewModelBase,
        ICustomerHistoryThumbnailViewModel
    {
        #region Fields

        private readonly ICustomerHistory _customerHistory;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private readonly IInterventionService _interventionService;
        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IPartService _partService;
        /// <summary>
        /// This is the full list of intervention types. It is used to look up a colour by name, and
        /// the same list is passed down to every child view model.
        /// </summary>
        private readonly IList<IInterventionType> _interventionTypes;

        /// <summary>
        /// This stays null when the entry has no children. Readers should go through HasChildren,
        /// which allows for that.
        /// </summary>
        private ObservableCollection<ICustomerHistoryThumbnailViewModel> _children;

        #endregion

        #region Constructor

        public CustomerHistoryThumbnailViewModel(ICustomerHistory customerHistory, IUserMessageManager userMessageManager,
            INavigationManager navigationManager, IInterventionService interventionService, 
            IInvoiceItemService invoiceItemService, IInterventionReportItemService interventionReportItemService, 
            IPartService partService, ICustomerHistoryThumbnailViewModelFactory customerHistoryThumbnailViewModelFactory,
            IList<IInterventionType> interventionTypes)
        {
            _customerHistory = customerHistory;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            _interventionService = interventionService;
            _invoiceItemService = invoiceItemService;
            _interventionReportItemService = interventionReportItemService;
            _partService = partService;
            _interventionTypes = interventionTypes;

            ShowDocumentsCommand = new AsyncCommand(ShowDocuments);
            ShowDetailsCommand = new AsyncCommand(ShowDetails);

            // Children is only created when there is at least one child. An entry with an empty or
            // null Children list keeps a null collection rather than an empty one.
            if (_customerHistory.Children != null && _customerHistory.Children.Count > 0)
            {
                Children = new ObservableCollection<ICustomerHistoryThumbnailViewModel>();
                // The filter runs per child. Archived reports and invoices survive only if that
                // child's own AuthorizedActions pass the OneOf check for the matching view
                // permission, and all other types are kept unconditionally.
                var childrens = _customerHistory.Children.Where(i =>
                {
                    switch (i.Type)
                    {
                        case CustomerHistoryTypeEnum.ArchivedInterventionReport:
                            return i.AuthorizedActions.OneOf(
                                UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ViewInterventionReports);
                        case CustomerHistoryTypeEnum.ArchivedInvoice:
                            return i.AuthorizedActions.OneOf(
                                UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ViewInvoices);
                        default:
                            return true;
                    }
                });
                // Each child is built through the factory with the same intervention type list, so
                // grandchildren, if present, are filtered and wrapped the same way recursively.
                foreach (var child in childrens)
                {
                    Children.Add(customerHistoryThumbnailViewModelFactory.CreateViewModel(child, interventionTypes));
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// For interventions the title is the raw entry title, which is also the key used to find
        /// the intervention type colour. Other types get a fixed localized label.
        /// </summary>
        public string Title => ToReadableTitle();

        public Color TitleBackgroundColor
        {
            get
            {
                // This applies only to interventions, where the title names an intervention type.
                // An unknown name falls back to the grey used in
                // GetInterventionTypeBackgroundColor.
                if (_customerHistory.Type == CustomerHistoryTypeEnum.Intervention)
                {
                    return GetInterventionTypeBackgroundColor(_customerHistory.Title);
                }
                return Color.Transparent;
            }
        }

        public Color TitleTextColor
        {
            get
            {
                if (_customerHistory.Type == CustomerHistoryTypeEnum.Intervention)
                {
                    // The text colour is derived from the same background colour through
                    // GetTextColor, so the two always stay paired.
                    return GetInterventionTypeBackgroundColor(_customerHistory.Title).GetTextColor();
                }
                // Non-intervention titles have a transparent background, so they use a fixed dark
                // grey text instead.
                return Color.FromHex("676A6C");
            }
        }

        public string TitleIcon
        {
            get
            {
                switch (_customerHistory.Type)
                {
                    case CustomerHistoryTypeEnum.Part:
                        return "fa-wrench";
                    case CustomerHistoryTypeEnum.Comment:
                        return "fa-pencil";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// This is false for every type except Part and Comment, because TitleIcon returns an empty
        /// string for the others.
        /// </summary>
        public bool TitleIconVisible => !TitleIcon.IsNullOrEmpty();

        /// <summary>
        /// The date is rendered as day/month/year. Elapsed time is appended only when present and
        /// is read as minutes, so for example 135 becomes "dd/MM/yyyy | &lt;ElapsedTime label&gt; :
        /// 02:15".
        /// </summary>
        public string Date => _customerHistory.Date.ToString("dd/MM/yyyy") + (_customerHistory.ElapsedTime.HasValue ? " | " + AppResources.ElapsedTime + " : " + GetElapsedTime(_customerHistory.ElapsedTime.Value) : string.Empty);

        public bool HasClientLinked => _customerHistory.ClientLinkId.HasValue;

        public string ClientLinkDetails
        {
            get
            {
                // TryTrim is used because the detail text may be null. Blank or whitespace-only
                // text yields an empty string, so the view can collapse the line instead of
                // showing a lone bullet.
                var text = _customerHistory.ClientLinkDetails.TryTrim();
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }
                return "• " + AppResources.At + " " + text;
            }
        }

        public string Content
        {
            get
            {
                var text = _customerHistory.Description.TryTrim();
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }
                return "• " + text;
            }
        }

        public string Repairman
        {
            get
            {
                var text = _customerHistory.RepairmanName.TryTrim();
                if (string.IsNullOrEmpty(text))
                {
                    return string.Empty;
                }
                // The RealisedBy resource is joined directly to the name with no added space.
                return "• " + AppResources.RealisedBy + text;
            }
        }

        public string Icon => GetIcon(_customerHistory.Type);

        /// <summary>
        /// An entry with no LinkId is treated as a top-level item. One that links to another entry
        /// is a child.
        /// </summary>
        public bool IsParent => !_customerHistory.LinkId.HasValue;

        public String Status => ToReadableStatus();

        /// <summary>
        /// DisplayId is optional on the entry. When it is absent, an empty string is returned so
        /// bindings never receive null.
        /// </summary>
        public string DisplayId => _customerHistory.DisplayId.GetValueOrDefault(string.Empty);

        public Color StatusBackgroundColor
        {
            get
            {
                // Status values are matched as exact lowercase strings. Any other value, including
                // null or different casing, gets a transparent background and, through
                // ToReadableStatus, an empty label.
                switch (_customerHistory.Status)
                {
                    case "toschedule":
                        return Color.FromHex("FFC107");
                    case "planned":
                        return Color.FromHex("1AB394");
                    case "ongoing":
                        return Color.FromHex("D1DADE");
                    case "waitingforpayment":
                        return Color.FromHex("1C84C6");
                    case "paid":
                        return Color.FromHex("23C6C8");
                    case "processed":
                        return Color.FromHex("811453");
                    default:
                        return Color.Transparent;
                }
            }
        }

        public Color StatusTextColor
        {
            get
            {
                // The light grey "ongoing" badge needs dark text. Every other status, including
                // unknown ones on a transparent background, gets white.
                if (_customerHistory.Status == "ongoing")
                {
                    return Color.FromHex("5E5E5E");
                }
                return Color.White;
            }
        }

        public string ReopenDate
        {
            get
            {
                if (!_customerHistory.ReopenDate.HasValue)
                {
                    return string.Empty;
                }
                // ReopenedOn is a format string whose placeholder receives the reopen date as
                // day/month/year.
                return "• " + string.Format(AppResources.ReopenedOn, _customerHistory.ReopenDate.Value.ToString("dd/MM/yyyy"));
            }
        }

        public Guid? InterventionReportId => _customerHistory.InterventionReportId;

        public Guid? InvoiceId => _customerHistory.InvoiceId;

        public IAsyncCommand ShowDocumentsCommand { get; }

        public IAsyncCommand ShowDetailsCommand { get; }

        /// <summary>
        /// A report counts only when the user may view reports and an id exists. If not, the result
        /// depends on the invoice only when invoices are viewable, so an existing invoice id with
        /// no invoice permission yields false.
        /// </summary>
        public bool HasDocuments
        {
            get
            {
                if (CanShowInterventionReport && InterventionReportId.HasValue)
                {
                    return true;
                }
                if (CanShowInvoice)
                {
                    return InvoiceId.HasValue;
                }
                return false;
            }
        }

        public Color DetailsIconColor
        {
            get
            {
                // Archived documents open a PDF when tapped, so they get an orange PDF icon. Every
                // other type gets a green magnifier icon for an in-app detail view.
                if (_customerHistory.Type.OneOf(CustomerHistoryTypeEnum.ArchivedInterventionReport, CustomerHistoryTypeEnum.ArchivedInvoice))
                {
                    return Color.FromHex("#CE6126");
                }
                return Color.FromHex("#1AB394");
            }
        }

        public string DetailsIcon
        {
            get
            {
                if (_customerHistory.Type.OneOf(CustomerHistoryTypeEnum.ArchivedInterventionReport, CustomerHistoryTypeEnum.ArchivedInvoice))
                {
                    return "fa-file-pdf-o";
                }
                return "fa-search";
            }
        }

        public ObservableCollection<ICustomerHistoryThumbnailViewModel> Children
        {
            get
            {
                return _children;
            }
            private set
            {
                _children = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// This checks for null first because Children is never assigned for entries that had no
        /// children.
        /// </summary>
        public bool HasChildren => Children != null && Children.Any();

        #endregion

        #region Methods

        /// <summary>
        /// The match is an exact comparison between the intervention type name and the entry title.
        /// The type's Color string goes straight to Color.FromHex, and a missing type gives the
        /// default grey.
        /// </summary>
        private Color GetInterventionTypeBackgroundColor(string name)
        {
            var type = _interventionTypes.FirstOrDefault(x => x.Name == name);
            if (type == null)
            {
                return Color.FromHex("D1DADE");
            }
            return Color.FromHex(type.Color);
        }

        /// <summary>
        /// The action is chosen by entry type. Any type not listed falls through the switch and
        /// does nothing.
        /// </summary>
        private async Task ShowDetails()
        {
            switch (_customerHistory.Type)
            {
                case CustomerHistoryTypeEnum.Intervention:
                    await ShowInterventionDetails();
                    break;
                case CustomerHistoryTypeEnum.Invoice:
                case CustomerHistoryTypeEnum.Comment:
                    await ShowContentDetails();
                    break;
                case CustomerHistoryTypeEnum.Part:
                    await ShowPartDetails();
                    break;
                // Archived items open the PDF using ItemId, not InterventionReportId or InvoiceId,
                // because here the entry itself is the document. Without permission, a forbidden
                // alert is shown instead.
                case CustomerHistoryTypeEnum.ArchivedInterventionReport:
                    if (CanShowInterventionReport)
                    {
                        await _navigationManager.ShowInterventionReportPdf(_customerHistory.ItemId);
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.ForbiddenViewInterventionReport, AppResources.Ok);
                    }
                    break;
                case CustomerHistoryTypeEnum.ArchivedInvoice:
                    if (CanShowInvoice)
                    {
                        await _navigationManager.ShowInvoicePdf(_customerHistory.ItemId);
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.ForbiddenViewInvoice, AppResources.Ok);
                    }
                    break;
            }
        }

        /// <summary>
        /// This is the same permission test the constructor uses to filter archived report
        /// children, here applied to this entry's own actions.
        /// </summary>
        private bool CanShowInterventionReport => _customerHistory.AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInterventionReports, UserAuthorizedActionEnum.ViewInterventionReports);

        private bool CanShowInvoice =>  _customerHistory.AuthorizedActions.OneOf(UserAuthorizedActionEnum.ViewInvoices, UserAuthorizedActionEnum.ViewInvoices);

        private async Task ShowContentDetails()
        {
            await _userMessageManager.Dialog.DisplayAlert(AppResources.Details, Content, AppResources.Ok);
        }

        private async Task ShowInterventionDetails()
        {
            // On failure the error text in L is shown as an alert. On success the loaded
            // intervention is shown in a popup without awaiting it.
            var result = await _interventionService.Get(_customerHistory.ItemId, false).RunOnThread();
            if (result.IsRight)
            {
                _navigationManager.ShowInterventionDetailPopup(result.R);
            }
            else
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, result.L, AppResources.Ok);
            }
        }

        /// <summary>
        /// A part history entry's ItemId may point to either an invoice line or an intervention
        /// report line. So the invoice item is tried first, and the report item only if that lookup
        /// fails.
        /// </summary>
        private async Task ShowPartDetails()
        {
            Guid? partId = null;

            // If the invoice lookup succeeds, its ItemTypeAssocId is used. If it fails and the
            // report lookup also fails, partId stays null.
            var invoiceItem = await _invoiceItemService.GetItem(_customerHistory.ItemId).RunOnThread();
            if (invoiceItem.IsLeft)
            {
                var reportItem = await _interventionReportItemService.GetItem(_customerHistory.ItemId).RunOnThread();
                if (reportItem.IsRight)
                {
                    partId = reportItem.R.Type.ItemTypeAssocId;
                }
            }
            else
            {
                partId = invoiceItem.R.Type.ItemTypeAssocId;
            }

            // A null partId means neither line could be resolved or the line had no associated
            // part. The user then gets the generic UnableGetPart alert rather than a service
            // error.
            if (partId.HasValue)
            {
                var result = await _partService.Get(partId.Value).RunOnThread();
                if (result.IsRight)
                {
                    await _userMessageManager.Dialog.DisplayAlert(result.R.Designation, BuildPartInformations(result.R), AppResources.Ok);
                }
                else
                {
                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, result.L, AppResources.Ok);
                }
            }
            else
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.UnableGetPart, AppResources.Ok);
            }
        }

        /// <summary>
        /// Each section is a localized label line followed by a value line, with sections separated
        /// by a blank line.
        /// </summary>
        private string BuildPartInformations(IPart part)
        {
            var builder = new StringBuilder();
            builder.AppendLine(AppResources.Reference).AppendLine(part.Reference);
            builder.AppendLine();
            builder.AppendLine(AppResources.Manufacturer).AppendLine(part.Manufacturer);

            // The public price belongs with invoicing, so it is added only when the entry allows
            // viewing invoices. It is formatted with the symbol of the app-wide currency held in
            // Context.Instance.
            if (CanShowInvoice)
            {
                builder.AppendLine();
                builder.AppendLine(AppResources.PublicPrice).AppendLine(part.PublicPrice.ToHumanReadable(CurrencyTypeHelper.ToSymbol(Context.Instance.CurrencyType)));
            }

            return builder.ToString();
        }

        /// <summary>
        /// The steps pick the only document available when possible. For example, with invoice
        /// permission and an InvoiceId but no report id, the invoice opens directly. The action
        /// sheet appears only when both documents exist and both are permitted.
        /// </summary>
        private async Task ShowDocuments()
        {
            if (!CanShowInterventionReport && !CanShowInvoice)
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.ForbiddenViewDocuments, AppResources.Ok);
                return;
            }
            // The invoice opens directly when it is viewable and present, and the report is either
            // missing or forbidden.
            if (CanShowInvoice && InvoiceId.HasValue && (!InterventionReportId.HasValue || !CanShowInterventionReport))
            {
                await _navigationManager.ShowInvoicePdf(InvoiceId.Value);
                return;
            }
            // This mirrors the invoice branch for the report. Because of the previous branch, it
            // runs only when the invoice is absent or forbidden.
            if (CanShowInterventionReport && InterventionReportId.HasValue && (!InvoiceId.HasValue || !CanShowInvoice))
            {
                await _navigationManager.ShowInterventionReportPdf(InterventionReportId.Value);
                return;
            }
            // This is reached when permission exists but no permitted document has an id, for
            // example invoice rights with no InvoiceId and report rights with no report id. That
            // case gets the same forbidden alert.
            if (!(CanShowInvoice && InvoiceId.HasValue && CanShowInterventionReport && InterventionReportId.HasValue))
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Error, AppResources.ForbiddenViewDocuments, AppResources.Ok);
                return;
            }
            // The action sheet's cancel button is ActionNothing and it has no destructive button.
            // The two labels come from CreateButtonsActionForDocuments.
            var labels = CreateButtonsActionForDocuments();
            var result = await _userMessageManager.Dialog.DisplayActionSheet(AppResources.VisualizeDocuments, AppResources.ActionNothing, null, labels);
            // The chosen label is mapped back to an action enum by ActionSheetHelper. The ids are
            // rechecked before opening even though this point is only reached when both exist.
            var action = ActionSheetHelper.Convert(result);
            switch (action)
            {
                case ActionSheetEnum.ActionShowInvoice:
                    if (InvoiceId.HasValue)
                    {
                        await _navigationManager.ShowInvoicePdf(InvoiceId.Value);
                    }
                    return;
                case ActionSheetEnum.ActionShowInterventionReport:
                    if (InterventionReportId.HasValue)
                    {
                        await _navigationManager.ShowInterventionReportPdf(InterventionReportId.Value);
                    }
                    return;
                case ActionSheetEnum.ActionNothing:
                case ActionSheetEnum.ActionCancel:
                    return;
            }
            // This is reached only when the selection maps to none of the handled actions. The
            // alert's title is the raw selected text.
            await _userMessageManager.Dialog.DisplayAlert(result, AppResources.FeatureNotYetImplemented, AppResources.Ok);
        }

        /// <summary>
        /// The labels must match what ActionSheetHelper.Convert recognizes, so adding a button here
        /// means also handling its action in ShowDocuments.
        /// </summary>
        private static string[] CreateButtonsActionForDocuments()
        {
            var buttons = new List<string>
            {
                AppResources.ActionShowInvoice,
                AppResources.ActionShowInterventionReport
            };

            return buttons.ToArray();
        }

        /// <summary>
        /// This is used by Title. Types not listed, or added later to the enum, get an empty title.
        /// </summary>
        private string ToReadableTitle()
        {
            switch (_customerHistory.Type)
            {
                case CustomerHistoryTypeEnum.Intervention:
                    return _customerHistory.Title;
                case CustomerHistoryTypeEnum.Invoice:
                    return AppResources.Invoice;
                case CustomerHistoryTypeEnum.Part:
                    return AppResources.Part;
                case CustomerHistoryTypeEnum.Comment:
                    return AppResources.Comment;
                case CustomerHistoryTypeEnum.ArchivedInterventionReport:
                    return AppResources.ArchivedInterventionReport;
                case CustomerHistoryTypeEnum.ArchivedInvoice:
                    return AppResources.AchivedInvoice;
                default:
                    return string.Empty;
            }
        }

        private string ToReadableStatus()
        {
            switch (_customerHistory.Status)
            {
                case "toschedule":
                    return AppResources.ToSchedule;
                case "planned":
                    return AppResources.Planned;
                case "ongoing":
                    return AppResources.OnGoing;
                case "waitingforpayment":
                    return AppResources.WaitingForPayment;
                case "paid":
                    return AppResources.Paid;
                case "processed":
                    return AppResources.Processed;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// These are image file names for the row icon. Only interventions and invoices have one,
        /// and every other type gets an empty string.
        /// </summary>
        private static string GetIcon(CustomerHistoryTypeEnum type)
        {
            switch (type)
            {
                case CustomerHistoryTypeEnum.Intervention:
                    return "fa_calendar_dark.png";
                case CustomerHistoryTypeEnum.Invoice:
                    return "fa_file_pdf_dark.png";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The value is treated as minutes and shown as hours and minutes, for example 90 becomes
        /// 01:30.
        /// </summary>
        private static string GetElapsedTime(double elapsedTime)
        {
            return TimeSpan.FromMinutes(elapsedTime).ToString(@"hh\:mm");
        }

        #endregion
    }
}
