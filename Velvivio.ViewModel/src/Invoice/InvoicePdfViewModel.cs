/*
 * Backs a screen that shows one invoice as a PDF and lets the user share, print or mail it and
 * record its payment. Initialize must run first: it stores the invoice id, sets the permission
 * flags from the connected user and the invoice status, keeps the PDF bytes in _pdfStream and
 * returns a document source for the viewer. Each later action reads the invoice again by that id
 * and reuses the stored stream. Printing or mailing an invoice still in ToSend can, after the user
 * confirms, move it to WaitingForPayment and open payment validation at once. Payment validation
 * marks the invoice and its intervention paid and refreshes the local caches.
 */
using Velvivio.DataSource;
using Velvivio.Model.Customer;
using Velvivio.Model.File;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Json;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Status;
using Velvivio.Model.Invoice;
using Velvivio.Model.Invoice.PaymentMethod;
using Velvivio.Model.Invoice.Status;
using Velvivio.Model.User.AuthorizedAction;
using Velvivio.Resource;
using Velvivio.Service.Appointment;
using Velvivio.Service.Customer;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Invoice;
using Velvivio.Service.Mail;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Permissions;
using Velvivio.Service.Print;
using Velvivio.Service.User;
using Velvivio.Toolkit;
using Velvivio.Toolkit.ActionSheet;
using Velvivio.Toolkit.Command;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.Planning;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.ViewModel;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.Windows.Documents.Fixed.FormatProviders.Pdf;
using Telerik.Windows.Documents.Fixed.Model;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;
using static Velvivio.Toolkit.Extensions.ViewExtension;
using static Xamarin.Essentials.Permissions;

namespace Velvivio.ViewModel.Invoice
{
    /// <summary>
    /// State is exposed through properties that raise change notifications, and actions are exposed
    /// as commands. No action keeps the invoice between calls: each one fetches it through
    /// _invoiceService, so it starts from the stored status.
    /// </summary>
    public class InvoicePdfViewModel : ViewModelBase, IInvoicePdfViewModel
    {
        #region Members

        private readonly IInvoiceService _invoiceService;
        private readonly IInterventionService _interventionService;
        private readonly IInterventionAttachmentService _attachmentService;
        private readonly IInterventionEquipmentService _equipmentService;
        private readonly IInterventionCustomFieldService _customFieldService;
        private readonly IAppointmentService _appointmentService;
        private readonly ICustomerService _customerService;
        private readonly IUserService _userService;
        private readonly IPrintService _printService;
        private readonly IMailService _mailService;
        private readonly IInvoicePaymentMessagingService _invoicePaymentMessagingService;
        private readonly ICacheMessagingService _cacheMessagingService;
        private readonly IPermissionService _permissionService;
        private readonly IUserMessageManager _userMessageManager;
        private readonly INavigationManager _navigationManager;
        private readonly IEnvironment _environment;
        /// <summary>
        /// Set only by Initialize when the PDF content loads. Share, Print and SendMail read it,
        /// and their commands can run only while CanSend is true, which Initialize sets in the same
        /// step.
        /// </summary>
        private Stream _pdfStream;

        private bool _isLoading = true;
        private bool _isInitialized;
        private bool _isActionRunning;
        private bool _canValidatePayment;
        private bool _canManageInvoice;
        private bool _canSend;
        /// <summary>
        /// Set by Initialize and read by every action; until Initialize runs it is Guid.Empty.
        /// </summary>
        private Guid _invoiceId;

        #endregion

        #region Constructor

        public InvoicePdfViewModel(IInvoiceService invoiceService,
                                   IInterventionService interventionService,
                                   IInterventionAttachmentService attachmentService,
                                   IInterventionEquipmentService equipmentService,
                                   IInterventionCustomFieldService customFieldService,
                                   IAppointmentService appointmentService,
                                   ICustomerService customerService,
                                   IUserService userService,
                                   IPrintService printService,
                                   IMailService mailService,
                                   IInvoicePaymentMessagingService invoicePaymentMessagingService,
                                   ICacheMessagingService cacheMessagingService,
                                   IPermissionService permissionService,
                                   IUserMessageManager userMessageManager,
                                   INavigationManager navigationManager,
                                   IEnvironment environment)
        {
            _invoiceService = invoiceService;
            _interventionService = interventionService;
            _attachmentService = attachmentService;
            _equipmentService = equipmentService;
            _customFieldService = customFieldService;
            _appointmentService = appointmentService;
            _customerService = customerService;
            _userService = userService;
            _printService = printService;
            _mailService = mailService;
            _invoicePaymentMessagingService = invoicePaymentMessagingService;
            _cacheMessagingService = cacheMessagingService;
            _permissionService = permissionService;
            _userMessageManager = userMessageManager;
            _navigationManager = navigationManager;
            _environment = environment;

            // All capability flags start off, and Initialize turns them on once the user and the
            // invoice are known.
            IsInitialized = false;
            IsActionRunning = false;

            CanValidatePayment = false;
            CanManageInvoice = false;

            // Share, Print and SendMail can run only while CanSend is true, and the CanSend setter
            // refreshes them. Payment validation depends only on the app not being read-only, not
            // on CanValidatePayment.
            ShareCommand = new Command<View>(Share, _ => CanSend);
            PrintCommand = new AsyncCommand(Print, () => CanSend);
            SendMailCommand = new AsyncCommand(SendMail, () => CanSend);
            ShowAttachmentsCommand = new AsyncCommand(ShowAttachments);
            ValidatePaymentCommand = new AsyncCommand(ValidatePayment, () => !Configuration.IsReadonly);
        }

        #endregion

        #region Properties

        public ICommand ShareCommand { get; }

        public IAsyncCommand PrintCommand { get; }

        public IAsyncCommand SendMailCommand { get; }

        public IAsyncCommand ShowAttachmentsCommand { get; }

        public IAsyncCommand ValidatePaymentCommand { get; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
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
        /// True only while UpdatePaymentMethod is running its service calls.
        /// </summary>
        public bool IsActionRunning
        {
            get => _isActionRunning;
            set
            {
                _isActionRunning = value;
                RaisePropertyChanged(nameof(IsActionRunning));
            }
        }

        public bool CanValidatePayment
        {
            get => _canValidatePayment;
            set
            {
                _canValidatePayment = value;
                RaisePropertyChanged(nameof(CanValidatePayment));
            }
        }

        public bool CanManageInvoice
        {
            get => _canManageInvoice;
            set
            {
                _canManageInvoice = value;
                RaisePropertyChanged(nameof(CanManageInvoice));
            }
        }

        public bool CanSend
        {
            get => _canSend;
            set
            {
                _canSend = value;
                RaisePropertyChanged(nameof(CanSend));

                // Re-evaluates the three send commands so that bound buttons update. The null
                // checks let the setter run even if the commands have not been built yet.
                ShareCommand?.ChangeCanExecute();
                PrintCommand?.ChangeCanExecute();
                SendMailCommand?.ChangeCanExecute();
            }

        }
        #endregion
        #region Methods

        /// <summary>
        /// Every path returns a Right. It holds the document source when the PDF loads and null
        /// when the invoice or its PDF cannot be fetched, so callers detect failure by the null
        /// value rather than by a Left. A failed user lookup leaves CanManageInvoice false, which
        /// in turn forces CanValidatePayment to false.
        /// </summary>
        public async Task<IRight<DocumentSource>> Initialize(Guid invoiceId)
        {
            _invoiceId = invoiceId;

            var userResult = await _userService.GetConnectedUser();

            if (userResult.IsRight)
            {
                // Without the manage-invoices right, the invoice cannot be managed.
                CanManageInvoice = userResult.R.AuthorizedActions.Contains(UserAuthorizedActionEnum.ManageInvoices);
            }

            var invoiceResult = await _invoiceService.Get(invoiceId);

            if (invoiceResult.IsLeft)
            {
                return Either.Right<DocumentSource>(null);
            }

            // Payment can be recorded only by a user with the manage right and only while the invoice is
            // WaitingForPayment.
            CanValidatePayment = CanManageInvoice && invoiceResult.R.Status == InvoiceStatusEnum.WaitingForPayment;

            // GetPdfContent takes the full invoice object, so this step is reached only after the
            // lookup above succeeded.
            var contentResult = await _invoiceService.GetPdfContent(invoiceResult.R);

            if (contentResult.IsRight)
            {
                _pdfStream = contentResult.R;
                // With the file in hand it can be shared, printed and mailed.
                CanSend = true;

                // The PDF is parsed on a background task so the calling thread is not held while
                // the whole document is imported. The same stream object is also kept in
                // _pdfStream for later actions.
                return Either.Right<DocumentSource>(await Task.Run(() => new FixedDocumentSource(new PdfFormatProvider().Import(contentResult.R))));
            }

            return Either.Right<DocumentSource>(null);
        }

        /// <summary>
        /// Nothing awaits this async void handler, so the outer catch turns any exception into the
        /// UnableShareInvoice snackbar instead of letting it escape. The View argument is the
        /// tapped control and is used only to place the share sheet.
        /// </summary>
        private async void Share(View element)
        {
            try
            {
                // Both storage read and storage write must be granted; otherwise a snackbar is
                // shown and no file is written.
                var canReadStorageResult = await _permissionService.CheckPermissions<StorageRead, StorageWrite>().RunOnThread();

                if (!canReadStorageResult)
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.ShareNotGranted);

                    return;
                }

                var customer = default(ICustomerIntervention);

                var invoiceResult = await _invoiceService.Get(_invoiceId).RunOnThread();

                if (invoiceResult.IsLeft)
                {
                    _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableShareInvoice);

                    return;
                }

                // The customer comes from the linked intervention when there is one, and otherwise
                // from the customer record. The intervention path wins even if CustomerId is also
                // set, and a failed lookup on either path leaves customer null.
                if (invoiceResult.R.InterventionId != null)
                {
                    var interventionResult = await _interventionService.Get(invoiceResult.R.InterventionId.Value, false).RunOnThread();

                    if (interventionResult.IsRight)
                    {
                        customer = interventionResult.R.Customer;
                    }
                }
                else if (invoiceResult.R.CustomerId != null)
                {
                    var customerResult = await _customerService.Get(invoiceResult.R.CustomerId.Value).RunOnThread();

                    if (customerResult.IsRight)
                    {
                        customer = customerResult.R.ToCustomerIntervention();
                    }
                }

                // Without a customer no file name can be built, so the method falls through to the
                // failure snackbar.
                if (customer != null)
                {
                    var fileName = BuildInvoiceFileName(invoiceResult.R, customer.LastName);

                    // Sharing takes a file path rather than a stream, so the PDF is first written
                    // into the personal folder under the built name. File.Create replaces any
                    // earlier file with that name.
                    IOHelper.CreateDirectory(_environment.PersonalFolder);

                    var copy = _pdfStream.Copy();
                    using (var fileStream = File.Create(Path.Combine(_environment.PersonalFolder, fileName)))
                    {
                        // The position is reset so the whole content is written, whatever position
                        // the returned stream is at.
                        copy.Position = 0;

                        copy.CopyTo(fileStream);

                        copy.Close();
                    }

                    // PresentationSourceBounds is filled only on iOS tablets, using the position
                    // GetAbsoluteBounds computes for the tapped control. On every other device an
                    // empty rectangle is passed.
                    var shareFileRequest = new ShareFileRequest
                    {
                        Title = fileName,
                        File = new ShareFile(Path.Combine(_environment.PersonalFolder, fileName)),
                        PresentationSourceBounds = Device.RuntimePlatform == Device.iOS && Device.Idiom == TargetIdiom.Tablet ?
                                                   GetAbsoluteBounds(element).ToSystemRectangle() : System.Drawing.Rectangle.Empty
                    };

                    await Xamarin.Essentials.Share.RequestAsync(shareFileRequest);

                    return;
                }

                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableShareInvoice);
            }
            catch (Exception)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableShareInvoice);
            }
        }

        /// <summary>
        /// Prints the stored PDF under the name "&lt;invoice id&gt;.pdf". Then, if the app is
        /// writable and the invoice was in ToSend, it asks whether the invoice was passed on. A yes
        /// moves the invoice to WaitingForPayment, and if that succeeds for a user who may manage
        /// invoices, payment validation opens at once. The status test uses the invoice read before
        /// printing, not a fresh copy.
        /// </summary>
        private async Task Print()
        {
            var canReadStorageResult = await _permissionService.CheckPermissions<StorageRead, StorageWrite>().RunOnThread();

            if (!canReadStorageResult)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.PrintNotGranted);

                return;
            }

            var invoice = await _invoiceService.Get(_invoiceId).RunOnThread();
            if (invoice.IsLeft)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnablePrintInvoice);
                return;
            }

            // The printer receives the result of Copy rather than _pdfStream itself. Nothing from
            // the print call is checked before the status prompt.
            _printService.Print(new FileStreamExtended(_invoiceId.ToString() + ".pdf", _pdfStream.Copy()));

            if (Configuration.IsReadonly) return;

            if (invoice.R.Status != InvoiceStatusEnum.ToSend) return;

            // Declining leaves the invoice in ToSend and ends the method here.
            if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.ConfirmInvoice, AppResources.IsInvoiceTransmitted,
                AppResources.Yes, AppResources.No)) return;

            var beOk = await _invoiceService.BecomesWaitingForPayment(invoice.R).RunOnThread();

            // The flag is recomputed from the transition result, so a failed transition also turns
            // it off.
            CanValidatePayment = CanManageInvoice && beOk;

            if (!CanValidatePayment) return;
            await ValidatePayment();

        }
        /// <summary>
        /// Finds the customer the same way Share does, collects recipients along the way, and then
        /// opens the mail composer with the PDF attached. The subject and body come from resource
        /// formats. The customer name goes into the body with a leading space, or as nothing when
        /// it is empty; for example, "Ann Lee" is inserted as " Ann Lee".
        /// </summary>
        private async Task SendMail()
        {
            var canReadStorageResult = await _permissionService.CheckPermissions<StorageRead, StorageWrite>().RunOnThread();

            if (!canReadStorageResult)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.MailNotGranted);
                return;
            }

            var customer = default(ICustomerIntervention);
            var recipients = new string[] { };
            var invoice = await _invoiceService.Get(_invoiceId).RunOnThread();
            if (invoice.IsLeft)
            {
                _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSendMailInvoice);
                return;
            }

            if (invoice.R.InterventionId != null)
            {
                var interventionResult = await _interventionService.Get(invoice.R.InterventionId.Value, false).RunOnThread();

                if (interventionResult.IsRight)
                {
                    customer = interventionResult.R.Customer;
                    recipients = BuildRecipients(interventionResult.R);
                }
            }
            else if (invoice.R.CustomerId != null)
            {
                var customerResult = await _customerService.Get(invoice.R.CustomerId.Value).RunOnThread();

                if (customerResult.IsRight)
                {
                    customer = customerResult.R.ToCustomerIntervention();
                    // A customer reached without an intervention has no contact, so only the
                    // customer's address is used.
                    recipients = new[] { customer.Email };
                }
            }

            if (customer != null)
            {
                var customerName = customer.GetFullName();
                // The "/" in this custom format is replaced by the current culture's date
                // separator, so the subject can show another separator on other cultures.
                var invoiceDate = invoice.R.CreationDate.ToString("dd/MM/yyyy");
                var invoiceFileName = BuildInvoiceFileName(invoice.R, customer.LastName);

                var mailResult = _mailService.ComposeMail(new List<IFileStream>
                {
                    new FileStreamExtended(invoiceFileName, _pdfStream.Copy())
                }, recipients, string.Format(AppResources.InvoiceEmailSubject, invoiceDate),
                    string.Format(AppResources.InvoiceEmailBody, customerName.IsNullOrEmpty() ? string.Empty : " " + customerName));

                // ComposeMail returns its result without awaiting. A Sent result runs the same
                // ToSend-to-WaitingForPayment confirmation as Print, using the invoice fetched at
                // the start of this method.
                switch (mailResult)
                {
                    case MailResult.CannotSend:
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSendMailInvoice);

                        break;
                    case MailResult.NotSupported:
                        _userMessageManager.Notifier.ShowSnackbar(AppResources.SendMailUnsupported);

                        break;
                    // Status handling follows only a reported send. CannotSend and NotSupported leave
                    // the invoice as it is.
                    case MailResult.Sent:
                        if (Configuration.IsReadonly) break;

                        if (invoice.R.Status != InvoiceStatusEnum.ToSend) break;

                        if (!await _userMessageManager.Dialog.DisplayAlert(AppResources.ConfirmInvoice, AppResources.IsInvoiceTransmitted,
                            AppResources.Yes, AppResources.No)) break;

                        var beOk = await _invoiceService.BecomesWaitingForPayment(invoice.R).RunOnThread();

                        CanValidatePayment = CanManageInvoice && beOk;

                        if (!CanValidatePayment) break;

                        await ValidatePayment();

                        break;
                }

                return;
            }
            // Reached when no customer was found, either because the invoice has neither link or
            // because its lookup failed.
            _userMessageManager.Notifier.ShowSnackbar(AppResources.UnableSendMailInvoice);
        }

        private async Task ShowAttachments()
        {
            await _navigationManager.ShowInvoiceAttachments(_invoiceId);
        }

        /// <summary>
        /// The customer's address always comes first; the contact's address is added only when
        /// there is a contact whose address differs. For example, customer address A with contact
        /// address B gives [A, B], and a contact also at A gives [A]. The comparison is exact
        /// string equality, so two addresses that differ only in letter case are both kept.
        /// </summary>
        private static string[] BuildRecipients(IIntervention intervention)
        {
            if (intervention.Contact == null)
            {
                return new[] { intervention.Customer.Email };
            }

            if (intervention.Contact.Email == intervention.Customer.Email)
            {
                return new[] { intervention.Contact.Email };
            }

            return new[] { intervention.Customer.Email, intervention.Contact.Email };
        }

        /// <summary>
        /// Fetches the invoice again and offers the three payment methods in an action sheet, with
        /// ActionNothing as the cancel label. The chosen label is mapped back to an enum through
        /// ActionSheetHelper.Convert. Dismissing or cancelling does nothing, and any label that
        /// maps to no listed case becomes the title of a not-implemented alert. This method checks
        /// neither the invoice status nor the user's right; callers gate it through
        /// CanValidatePayment or the command's read-only check.
        /// </summary>
        private async Task ValidatePayment()
        {
            var invoiceResult = await _invoiceService.Get(_invoiceId).RunOnThread();

            if (invoiceResult.IsRight)
            {
                var actions = BuildInvoicePaymentValidationActions();
                var result = await _userMessageManager.Dialog.DisplayActionSheet(AppResources.InvoicePaymentValidation, AppResources.ActionNothing, null, actions);
                var selection = ActionSheetHelper.Convert(result);

                switch (selection)
                {
                    case ActionSheetEnum.ActionNothing:
                    case ActionSheetEnum.ActionCancel:
                        break;
                    case ActionSheetEnum.ActionValidateInvoiceWithCheck:
                        await UpdatePaymentMethod(invoiceResult.R, InvoicePaymentMethodEnum.Check);
                        break;
                    case ActionSheetEnum.ActionValidateInvoiceWithCash:
                        await UpdatePaymentMethod(invoiceResult.R, InvoicePaymentMethodEnum.Cash);
                        break;
                    case ActionSheetEnum.ActionValidateInvoiceWithCreditCard:
                        await UpdatePaymentMethod(invoiceResult.R, InvoicePaymentMethodEnum.CreditCard);
                        break;
                    default:
                        await _userMessageManager.Dialog.DisplayAlert(result, AppResources.FeatureNotYetImplemented, AppResources.Ok);
                        break;
                }
            }
            else
            {
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoicePayment, AppResources.Ok);
            }
        }

        /// <summary>
        /// Marks the invoice paid with the chosen method, then marks its linked intervention paid.
        /// IsActionRunning stays true for the whole sequence, and the finally block resets it on
        /// every exit, including early returns and exceptions. When the invoice has no
        /// intervention, the method stops quietly after the invoice update succeeds, with no
        /// message.
        /// </summary>
        private async Task UpdatePaymentMethod(IInvoice invoice, InvoicePaymentMethodEnum paymentMethod)
        {
            IsActionRunning = true;

            try
            {
                var result = await _invoiceService.BecomesPaid(invoice, paymentMethod).RunOnThread();

                if (result)
                {
                    if (invoice.InterventionId == null) return;

                    var interventionResult = await _interventionService.Get(invoice.InterventionId.Value, true).RunOnThread();

                    if (interventionResult.IsRight)
                    {
                        var beOk = await _interventionService.BecomesPaid(interventionResult.R).RunOnThread();

                        // Item1 is the outcome of the request; on Conflict, Item2 carries the
                        // intervention as the server holds it.
                        switch (beOk.Item1)
                        {
                            case RequestResultEnum.Success:
                                // On success the local copy is set to Paid and written to the
                                // cache before listeners are notified.
                                interventionResult.R.UpdateStatus(InterventionStatusEnum.Paid);

                                await _interventionService.UpdateCache(interventionResult.R.ToRaw()).ConfigureAwait(false);

                                _invoicePaymentMessagingService.OnSetPayment(this, interventionResult.R.Id);

                                break;
                            case RequestResultEnum.Conflict:
                                if (beOk.Item2.IsRight)
                                {
                                    // On conflict, the server's version replaces every cached part
                                    // of the intervention: its own record, custom fields,
                                    // appointments, attachments and equipment. These five updates
                                    // run in parallel, and all of them finish before the user is
                                    // told the outcome.
                                    await Task.WhenAll(
                                         _interventionService.UpdateCache(beOk.Item2.R.ToRaw()),
                                         _customFieldService.UpdateCache(beOk.Item2.R.ToCustomFieldsRaw()),
                                         _appointmentService.UpdateCache(beOk.Item2.R.Appointments.Select(a => a.ToRaw(beOk.Item2.R.Id))),
                                         _attachmentService.UpdateCache(beOk.Item2.R.Attachments.Select(a => a.ToRaw(beOk.Item2.R.Id))),
                                         _equipmentService.UpdateCache(beOk.Item2.R.Equipments.Select(e => e.ToRaw(beOk.Item2.R.Id)))).ConfigureAwait(false);

                                    // The next step follows the server's status. If it is already
                                    // Paid, the payment counts as done; Cancelled and any other
                                    // status show an alert and ask the planning cache to refresh.
                                    var status = InterventionStatusHelper.ToEnum(beOk.Item2.R.Status.Value);

                                    switch (status)
                                    {
                                        case InterventionStatusEnum.Paid:
                                            _invoicePaymentMessagingService.OnSetPayment(this, interventionResult.R.Id);

                                            return;
                                        case InterventionStatusEnum.Cancelled:
                                            await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.InterventionCurrentlyCancelled, AppResources.Ok);

                                            _cacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Default);

                                            return;
                                        default:
                                            await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UpdateInterventionIsInterrupted, AppResources.Ok);

                                            _cacheMessagingService.OnRefreshCache(this, PlanningViewEnum.Default);

                                            break;
                                    }
                                }
                                else
                                {
                                    await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoicePayment, AppResources.Ok);
                                }

                                return;
                            default:
                                await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoicePayment, AppResources.Ok);

                                break;
                        }
                    }
                    else
                    {
                        await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoicePayment, AppResources.Ok);
                    }
                    return;
                }

                // Reached only when the invoice itself could not be marked paid, in which case the
                // intervention is left untouched.
                await _userMessageManager.Dialog.DisplayAlert(AppResources.Invoice, AppResources.UnableValidateInvoicePayment, AppResources.Ok);
            }
            finally
            {
                IsActionRunning = false;
            }
        }

        /// <summary>
        /// The three labels appear in this order in the sheet. ValidatePayment turns the returned
        /// label back into an ActionSheetEnum through ActionSheetHelper.Convert.
        /// </summary>
        private static string[] BuildInvoicePaymentValidationActions()
        {
            var actions = new List<string>
            {
                AppResources.ActionValidateInvoiceWithCheck,
                AppResources.ActionValidateInvoiceWithCash,
                AppResources.ActionValidateInvoiceWithCreditCard
            };

            return actions.ToArray();
        }

        /// <summary>
        /// Builds "FA_", then up to the first three characters of the last name in upper case, then
        /// the creation date and time as day-month-year_hour-minute, then ".pdf". A last name "Li"
        /// gives "FA_LI_" plus the date, "Martin" gives "FA_MAR_", and an empty name gives "FA__".
        /// Dashes and an underscore separate the date parts, so the name contains no slashes or
        /// colons. ToUpper uses the current culture.
        /// </summary>
        private string BuildInvoiceFileName(IInvoice invoice, string customerLastName)
        {
            var invoiceDate = invoice.CreationDate.ToString("dd-MM-yyyy_HH-mm");
            var customerLastNameSize = Math.Min(3, customerLastName.Length);

            return "FA_" + customerLastName.Substring(0, (customerLastNameSize)).ToUpper() + "_" + invoiceDate + ".pdf";
        }

        /// <summary>
        /// Estimates the control's position on screen by adding the offsets of every ancestor up to
        /// the root. Toolbar ancestors also add their own height to y, which moves the point below
        /// the toolbar. Ancestors that are not Views add nothing, and the width and height returned
        /// are the control's own.
        /// </summary>
        public static Rectangle GetAbsoluteBounds(View element)
        {
            Element parent = element;
            double x = element.X + element.Margin.Top, y = element.Y + element.Margin.Left;

            // Each pass climbs one level, and the loop ends at the first element that has no
            // parent.
            while (parent.Parent != null)
            {
                parent = parent.Parent;

                switch (parent)
                {
                    case RadLayout<Telerik.XamarinForms.Primitives.ToolbarItemBase> vm:
                        x += vm.X + vm.Margin.Top;
                        y += vm.Y + vm.Margin.Left + vm.Height;
                        continue;
                    case RadPdfViewerToolbar vm:
                        x += vm.X + vm.Margin.Top;
                        y += vm.Y + vm.Margin.Left + vm.Height;
                        continue;
                    case View vm:
                        x += vm.X + vm.Margin.Top;
                        y += vm.Y + vm.Margin.Left;
                        break;
                }
            }

            return new Rectangle(x, y, element.Width, element.Height);
        }

        #endregion
    }
}
