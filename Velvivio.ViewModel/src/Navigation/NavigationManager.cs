/*
 * Routes the view models' navigation requests to pages and popups. Each Show method resolves a
 * view or popup interface through IResolverService, runs the caller's initializer on it, and
 * pushes it onto INavigationContainer. The private ShowView and ShowPopup overloads hold the
 * shared steps: they skip the push when the same type is already on top, and for
 * CustomInitialization initializers they run PreInit before the push, cancel on false, and run
 * PostInit after it. A private flag shared by several modal popup methods blocks a second of those
 * popups until a Close method or ShowHome clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using Velvivio.Model.Appointment;
using Velvivio.Model.Appointment.Calendar;
using Velvivio.Model.Catalog;
using Velvivio.Model.Country;
using Velvivio.Model.Customer;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Document;
using Velvivio.Model.Event;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Attachment;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Attachment;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.InterventionReport.Attachment;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.Part;
using Velvivio.Model.User;
using Velvivio.Model.Version;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.Model.View.RgPopup;
using Velvivio.Service.Dependency;
using Velvivio.Service.Navigation;
using Velvivio.Toolkit;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using IView = Velvivio.Model.View.IView;

namespace Velvivio.ViewModel.Navigation
{
  /// <summary>
  /// Keeps no page stack of its own. Apart from the two popup flags, all navigation state sits in
  /// the injected container.
  /// </summary>
  public class NavigationManager : INavigationManager
  {
    /// <summary>
    /// Builds views and popups by interface type. A null result makes the Show methods return
    /// without pushing anything.
    /// </summary>
    private readonly IResolverService _resolverService;
    /// <summary>
    /// Holds the page and modal stacks that the pushes, pops and IsLast checks below act on.
    /// </summary>
    private readonly INavigationContainer _navigationContainer;
    /// <summary>
    /// Set once ShowEventCommentPopup, ShowInterventionSummaryPopup,
    /// ShowInterventionMapDetailPopup, ShowInterventionDetailPopup or ShowChangelogPopup has pushed
    /// its popup. While it is true, those five methods return without doing anything. ClosePopup,
    /// CloseChangelogPopup, CloseInterventionMapDetailPopup and ShowHome clear it.
    /// </summary>
    private bool _isAPopupDisplayed;

    /// <summary>
    /// True from ShowInterventionMapDetailPopup until ShowHome, or until
    /// CloseInterventionMapDetailPopup is called with isOnlyHidden false.
    /// </summary>
    public bool IsInterventionMapDetailPopupDisplayed { get; private set; }

    /// <summary>
    /// Both dependencies are stored as given. No popup flag is set at construction, so the first
    /// guarded popup request always gets through.
    /// </summary>
    public NavigationManager(IResolverService resolverService, INavigationContainer navigationContainer)
    {
      _resolverService = resolverService;
      _navigationContainer = navigationContainer;
    }

    // ===== generic part =====

    public bool IsLast<T1>() where T1 : class => _navigationContainer.IsLast<T1>();
    public bool IsLast<T1, T2>() where T1 : class where T2 : class => _navigationContainer.IsLast<T1, T2>();

    /// <summary>
    /// The value from GetIndexOfPreviousViewOf&lt;T&gt; is passed straight to PopAsync as the pop
    /// count, the same argument that ShowPrevious(int) passes.
    /// </summary>
    public async Task ShowPrevious<T>() => await _navigationContainer.PopAsync(_navigationContainer.GetIndexOfPreviousViewOf<T>());
    /// <summary>
    /// Pops backCounter pages from the regular stack. With the default of 1 it goes back one view.
    /// </summary>
    public async Task ShowPrevious(int backCounter = 1) => await _navigationContainer.PopAsync(backCounter);
    /// <summary>
    /// Same count rule as ShowPrevious, but applied to the modal stack, where the popups below are
    /// pushed.
    /// </summary>
    public async Task ShowModalPrevious(int backCounter = 1) => await _navigationContainer.PopModalAsync(backCounter);
    public async Task ShowHome(bool animated = true)
    {
      // Both popup flags are cleared before leaving, so that after returning home the guarded
      // popup methods are no longer blocked by a popup shown earlier.
      _isAPopupDisplayed = false;
      IsInterventionMapDetailPopupDisplayed = false;

      // RenewFlyoutPage supplies a new flyout root. When it gives null, the existing stack is
      // popped back to its root instead.
      var flyoutPage = await Service.LocatorPage.RenewFlyoutPage();

      if (flyoutPage is null)
        await _navigationContainer.PopToRootAsync(animated);
      else
        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
        {
          // Setting MainPage swaps the whole page tree, so the old navigation stack goes with it.
          // The assignment is queued on the UI thread and not awaited, so ShowHome can complete
          // before the swap happens.
          Xamarin.Forms.Application.Current.MainPage = flyoutPage;
        });
    }

    // ===== views =====

    // general menu
    public async Task ShowRegister() => await ShowView<IRegisterView>();

    // search customer
    public async Task ShowSearchCustomer(Func<ICustomerInfo, Task> callbackCustomerSelected) => await ShowView<ICustomerSearchView>(p => p.Initialization(callbackCustomerSelected), true);

    // create intervention
    public async Task ShowCreateIntervention(ICustomerInfo customerSelected, ICalendarDate calendarDate, Func<Task> callbackGoToView = null) => await ShowView<ICreateInterventionView>(p => p.Initialize(customerSelected, calendarDate, callbackGoToView));

    // create event
    public async Task ShowCreateEvent(ICalendarDate calendarDate) => await ShowView<ICreateEventView>(p => p.Initialize(calendarDate));

    // invoice edit item
    public async Task ShowInvoiceUpdateItem(Guid invoiceId, Guid invoiceItemId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen)
      => await ShowView<IInvoiceItemView>(p => p.Initialize(invoiceId, invoiceItemId, type, taxRates, interventionType, isMultiRepairmen));

    // invoice add item
    public async Task ShowInvoiceAddItem(Guid invoiceId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen)
      => await ShowView<IInvoiceItemView>(p => p.Initialize(invoiceId, Guid.Empty, type, taxRates, interventionType, isMultiRepairmen));

    // edit invoice
    public async Task ShowEditInvoice(Guid invoiceId, ViewSourceEnum viewSource) => await ShowView<IInvoiceView>(p => p.Initialization(invoiceId, viewSource), false);

    // invoice pdf
    public async Task ShowInvoicePdf(Guid invoiceId) => await ShowView<IInvoicePdfView>(p => p.Initialization(invoiceId), true);

    // invoice reorder item view
    public async Task ShowReorderInvoiceItems(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser)
      => await ShowView<IInvoiceReorderItemsView>(p => p.Initialize(invoiceId, items, connectedUser));

    // invoice attachment add view
    public async Task ShowInvoiceAttachmentValidation(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments)
      => await ShowView<IInvoiceAttachmentValidationView>(p => p.Initialize(path, name, isPicture, attachments));

    // invoice attachment edit view
    public async Task ShowEditInvoiceAttachment(IInvoiceAttachmentInfo attachment, bool replaceCurrentView = false)
      => await ShowView<IInvoiceAttachmentValidationView, IInvoiceAttachmentDetailsView>(p => p.Initialization(attachment), replaceCurrentView);

    // invoice attachments
    public async Task ShowInvoiceAttachments(Guid invoiceId) => await ShowView<IInvoiceAttachmentsView>(p => p.Initialize(invoiceId));

    // edit intervention report
    public async Task ShowEditInterventionReport(Guid interventionReportId, ViewSourceEnum viewSource) => await ShowView<IInterventionReportView>(p => p.Initialization(interventionReportId, viewSource), false);

    // intervention report pdf
    public async Task ShowInterventionReportPdf(Guid interventionReportId) => await ShowView<IInterventionReportPdfView>(p => p.Initialization(interventionReportId), true);

    // intervention report reorder item view
    public async Task ShowReorderInterventionReportItems(Guid interventionReportId, IList<IInterventionReportItem> items, IUser connectedUser)
      => await ShowView<IInterventionReportReorderItemsView>(p => p.Initialize(interventionReportId, items, connectedUser));

    // intervention report edit item
    public async Task ShowInterventionReportUpdateItem(Guid interventionReportId, Guid interventionReportItemId, InterventionReportItemTypeEnum type, bool isMultiRepairmen)
      => await ShowView<IInterventionReportItemView>(p => p.Initialize(interventionReportId, interventionReportItemId, type, isMultiRepairmen));

    // intervention report add item
    public async Task ShowInterventionReportAddItem(Guid interventionReportId, InterventionReportItemTypeEnum type, bool isMultiRepairmen)
      => await ShowView<IInterventionReportItemView>(p => p.Initialize(interventionReportId, Guid.Empty, type, isMultiRepairmen));

    // intervention report attachment add view
    public async Task ShowInterventionReportAttachmentValidation(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments)
      => await ShowView<IInterventionReportAttachmentValidationView>(p => p.Initialize(path, name, isPicture, attachments));

    // intervention report attachment edit view
    public async Task ShowEditInterventionReportAttachment(IInterventionReportAttachmentInfo attachment, bool replaceCurrentView = false)
      => await ShowView<IInterventionReportAttachmentValidationView, IInterventionReportAttachmentDetailsView>(p => p.Initialization(attachment), replaceCurrentView);

    // intervention report attachments
    public async Task ShowInterventionReportAttachments(Guid interventionReportId) => await ShowView<IInterventionReportAttachmentsView>(p => p.Initialize(interventionReportId));

    // attachment content edit view
    public async Task ShowEditAttachmentContentPdf(System.IO.Stream content, bool showAsPopup)
    {
      // One view type and one initializer serve both cases. showAsPopup chooses the modal stack
      // through ShowPopup or the regular stack through ShowView, and is also passed on to
      // Initialization.
      if (showAsPopup)
        await ShowPopup<IAttachmentEditContentPdfView>(p => p.Initialization(content, showAsPopup));
      else
        await ShowView<IAttachmentEditContentPdfView>(p => p.Initialization(content, showAsPopup), true);
    }
    
    // customer
    public async Task ShowCustomer(Guid customerId) => await ShowView<ICustomerView>(p => p.Initialization(customerId), true);

    // customer creation
    public async Task ShowCreateCustomer() => await ShowView<ICustomerCardView>(p => p.Initialization(Guid.Empty), true);
    
    // customer map
    public async Task ShowCustomerMap(ICustomerInfo customer) => await ShowView<ICustomerMapView>(p => p.Initialize(customer));
    
    // equipment attachments
    public async Task ShowEquipmentAttachments(Guid customerId, Guid equipmentId, bool showAsPopup)
    { 
      // Same split as ShowEditAttachmentContentPdf: the flag picks ShowPopup or ShowView, and
      // Initialize receives it too.
      if (showAsPopup)
        await ShowPopup<ICustomerEquipmentAttachmentsView>(p => p.Initialize(customerId, equipmentId, showAsPopup));
      else
        await ShowView<ICustomerEquipmentAttachmentsView>(p => p.Initialize(customerId, equipmentId, showAsPopup));
    }

    // add equipment
    public async Task ShowCreateCustomerEquipment(Guid customerId) => await ShowView<ICustomerEquipmentCardView>(p => p.Initialization(customerId, null));

    // update equipment
    public async Task ShowEditCustomerEquipment(Guid customerId, ICustomerEquipmentInfo info, bool isEditing)
      => await ShowView<ICustomerEquipmentCardView>(p => p.Initialization(customerId, info, isEditing));
    
    // equipment attachment validation
    public async Task ShowEquipmentAttachmentValidation(string path, string name, IList<ICustomerEquipmentAttachmentInfo> attachments, bool showAsPopup)
    {
      // Chooses modal or regular display in the same way as the other showAsPopup methods.
      if (showAsPopup)
        await ShowPopup<ICustomerEquipmentAttachmentValidationView>(p => p.Initialize(path, name, attachments, showAsPopup));
      else
        await ShowView<ICustomerEquipmentAttachmentValidationView>(p => p.Initialize(path, name, attachments, showAsPopup));
    }
    
    // add mark
    public async Task ShowAddEquipmentMark() => await ShowView<ICustomerEquipmentMarkView>(p => p.Initialize());

    // add equipment type
    public async Task ShowAddEquipmentType(Guid markId, string markName) => await ShowView<ICustomerEquipmentTypeView>(p => p.Initialize(markId, markName));

    // add equipment category
    public async Task ShowAddEquipmentCategory() => await ShowView<ICustomerEquipmentCategoryView>(p => p.Initialize());

    // settings menu
    public async Task ShowSettings() => await ShowView<ISettingsView>(p => p.Initialize());
    
    // advanced settings
    public async Task ShowAdvancedSettings() => await ShowView<IAdvancedSettingsView>(p => p.Initialize());

    // advanced customer search settings
    public async Task ShowAdvancedCustomerSearchSettings() => await ShowView<IAdvancedCustomerSearchSettingsView>(p => p.Initialize());
    
    // activity menu
    public async Task ShowActivity() => await ShowView<IActivityView>(p => p.Initialization(), true);

    // calendar for intervention
    public async Task ShowCalendarForIntervention(IIntervention intervention, IAppointment appointmentToUpdate, bool showCurrentIntervention, bool showAppointmentIsInParameter)
      => await ShowView<IAppointmentView>(p => p.InitializeForIntervention(intervention, appointmentToUpdate, showCurrentIntervention, showAppointmentIsInParameter));
    
    // calendar
    public async Task ShowCalendarForEvent() => await ShowView<IAppointmentView>(p => p.InitializeForEvent());
    /// <summary>
    /// All three calendar methods resolve IAppointmentView and differ only in the initializer they
    /// call. Because TryGetView refuses a type already on top, asking for the event calendar while
    /// any IAppointmentView is last does nothing.
    /// </summary>
    public async Task ShowCalendar() => await ShowView<IAppointmentView>(p => p.Initialize());

    // map views
    public async Task ShowInterventionsMap() => await ShowView<IInterventionMapView>();
    
    // signature screen
    public async Task ShowSignature(string customerName) => await ShowView<ISignatureView>(p => p.Initialize(customerName));
    
    // catalogs menu
    public async Task ShowCatalogs() => await ShowView<ICatalogsView>(p => p.Initialization(), true);

    // catalog display
    public async Task ShowCatalog(ICatalog catalog, bool replaceCurrentView = false)
      => await ShowView<ICatalogsView, ICatalogView>(
        p => p.Initialization(catalog, replaceCurrentView),
        replaceCurrentView,
        new NamedParameter("isPictureMode", Toolkit.AppSettings.AdvancedSettings.CatalogPictureViewEnabled));

    // search part
    public async Task ShowPartSearch(bool isSelectMode)
      => await ShowView<IPartSearchView>(
        p => p.Initialize(isSelectMode), 
        new NamedParameter("isPictureMode", Toolkit.AppSettings.AdvancedSettings.CatalogPictureViewEnabled));
    
    // part card
    public async Task ShowPartCard(IPart part) => await ShowView<IPartCardView>(p => p.Initialization(part), true);
    
    // search part manufacturers
    public async Task ShowPartManufacturers(string manufacturerSearched) => await ShowView<IPartSearchFilterByManufacturerView>(p => p.Initialize(manufacturerSearched));

    // search service delivery
    public async Task ShowServiceDeliveriesSearchView(bool isSelectMode) => await ShowView<IServiceDeliveryListView>(p => p.Initialize(isSelectMode));
    
    // search labor prices
    public async Task ShowLaborPricesSearchView(bool isSelectMode) => await ShowView<ILaborPriceListView>(p => p.Initialize(isSelectMode));

    // search travel packages
    public async Task ShowTravelPackagesSearchView(bool isSelectMode, bool showCalcuatedPackage)
      => await ShowView<ITravelPackageListView>(p => p.Initialization(isSelectMode, showCalcuatedPackage), true);

    // add appointment view
    public async Task ShowAddAppointmentForIntervention(IIntervention intervention, IAppointment appointmentToUpdate, DateTime selectedDate, IList<CalendarScheduledTask> appointments)
      => await ShowView<IAddAppointmentView>(p => p.InitializeForIntervention(intervention, appointmentToUpdate, selectedDate, appointments));
    /// <summary>
    /// Shares IAddAppointmentView with ShowAddAppointmentForIntervention. This variant passes no
    /// intervention, only the selected date and the existing appointments.
    /// </summary>
    public async Task ShowAddAppointmentForEvent(DateTime selectedDate, IList<CalendarScheduledTask> appointments)
      => await ShowView<IAddAppointmentView>(p => p.InitializeForEvent(selectedDate, appointments));
    
    // logs history view
    public async Task ShowLogs() => await ShowView<ILogsView>(p => p.Initialize());
    
    // cache view
    public async Task ShowNetworkRequestCache() => await ShowView<INetworkRequestCacheView>();
    
    // ===== popups =====

    // equipment edit popup
    public async Task ShowEditCustomerEquipmentPopup(Guid customerId, ICustomerEquipmentInfo info) => await ShowPopup<ICustomerEquipmentCardView>(p => p.Initialization(customerId, info, false, true));

    // intervention equipments validation popup
    public async Task ShowInterventionEquipmentValidationPopup(IUser connectedUser, IIntervention intervention, IList<Guid> equipmentIds)
      => await ShowPopup<IInterventionEquipmentValidationPopup>(p => p.Initialization(connectedUser, intervention, equipmentIds));

    // intervention attachment validation popup
    public async Task ShowInterventionAttachmentValidationPopup(string path, string name, IList<IInterventionAttachmentInfo> attachments)
      => await ShowPopup<IInterventionAttachmentValidationPopup>(p => p.Initialize(path, name, attachments));

    // intervention attachment edit popup
    public async Task ShowEditInterventionAttachmentPopup(IInterventionAttachmentInfo attachment)
      => await ShowPopup<IInterventionAttachmentDetailsPopup>(p => p.Initialization(attachment));

    // country selector popup
    public async Task ShowCountrySelectorPopup(CountryModel countrySelected, System.Windows.Input.ICommand countrySelectedCommand)
    {
      // Bypasses ShowPopup and the container. The popup is resolved here and pushed through
      // Rg.Plugins.Popup's PopupNavigation, and _isAPopupDisplayed is neither checked nor set.
      var popup = _resolverService.Get<ICountrySelectorPopup>();
      if (popup is null)
        return;

      popup.Initialize(countrySelected, countrySelectedCommand);
      // Only a resolved popup that is a PopupPage can go on PopupNavigation; any other
      // implementation is initialized but not shown. The push is marshalled to the main thread and
      // awaited.
      if (popup is PopupPage p)
        await Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => PopupNavigation.Instance.PushAsync(p));
    }

    // event comment popup
    public void ShowEventCommentPopup(IUser connectedUser, IEvent @event)
    {
      // If any guarded popup is open, this request is dropped, not queued.
      if (_isAPopupDisplayed)
        return;

      // No IsLastModal check is made here; the shared flag is the only duplicate guard.
      var popup = _resolverService.Get<IEventCommentPopup>();
      if (popup is null)
        return;

      popup.Initialize(connectedUser, @event);
      // The push task is not awaited, so the flag below is set as soon as the push starts and the
      // method returns synchronously.
      _navigationContainer.PushModalAsync(popup);
      _isAPopupDisplayed = true;
    }

    // intervention summary popup
    public async Task ShowInterventionSummaryPopup(IIntervention intervention)
    {
      if (_isAPopupDisplayed)
        return;

      var popup = _resolverService.Get<IInterventionSummaryPopup>();
      if (popup is null)
        return;

      // Unlike the synchronous popup methods, initialization and the push are both awaited here,
      // so the flag is set only after the popup is on the modal stack.
      await popup.Initialize(intervention);
      await _navigationContainer.PushModalAsync(popup);
      _isAPopupDisplayed = true;
    }

    // intervention overview popup
    public void ShowInterventionMapDetailPopup(IIntervention intervention)
    {
      if (_isAPopupDisplayed)
        return;

      var popup = _resolverService.Get<IInterventionMapDetailPopup>();
      if (popup is null)
        return;

      popup.Initialize(intervention);
      _navigationContainer.PushModalAsync(popup);
      // Tracked apart from the shared flag so callers can tell whether the map detail popup in
      // particular is up.
      IsInterventionMapDetailPopupDisplayed = true;
      _isAPopupDisplayed = true;
    }

    // intervention detail popup
    public void ShowInterventionDetailPopup(IIntervention intervention)
    {
      if (_isAPopupDisplayed)
        return;

      var popup = _resolverService.Get<IInterventionDetailPopup>();
      if (popup is null)
        return;

      popup.Initialize(intervention);
      // Same pattern as the other synchronous popups: the push is started but not awaited, then
      // the shared flag is set.
      _navigationContainer.PushModalAsync(popup);
      _isAPopupDisplayed = true;
    }

    public void CloseInterventionMapDetailPopup(bool isOnlyHidden = false)
    {
      // With isOnlyHidden true the map flag keeps its value; with false it becomes false. For
      // example, true &= true stays true, true &= false gives false, and false stays false either
      // way.
      IsInterventionMapDetailPopupDisplayed &= isOnlyHidden;
      // The shared flag is cleared in both cases, so another guarded popup can open even while the
      // map flag still reads true.
      _isAPopupDisplayed = false;
      // Pops whatever is on top of the modal stack, without checking that it is the map detail
      // popup.
      _navigationContainer.PopModalAsync();
    }
    
    public void ClosePopup()
    {
      // Clears the shared guard and pops the top modal without checking which popup it is.
      _isAPopupDisplayed = false;
      _navigationContainer.PopModalAsync();
    }

    // changelogs popup
    public void ShowChangelogPopup(UpdateTypeEnum type)
    {
      if (_isAPopupDisplayed)
        return;

      var popup = _resolverService.Get<IChangelogPopup>();
      if (popup is null)
        return;

      popup.Initialize(type, false);
      _navigationContainer.PushModalAsync(popup);
      // Set after the push is started, like the other guarded popups, so a second changelog
      // request is ignored until a close.
      _isAPopupDisplayed = true;
    }

    public void CloseChangelogPopup()
    {
      // Same steps as ClosePopup: clear the shared flag, then pop the top modal.
      _isAPopupDisplayed = false;
      _navigationContainer.PopModalAsync();
    }

    // pop last displayed popup
    public async Task CloseLastPopupDisplayed() => await _navigationContainer.PopModalAsync();

    // ===== utils =====
    private async Task ShowView<T>(Action<T> fnInitialize = null, params NamedParameter[] parameters) where T : class, IView
    {
      // Used for initializers that return nothing and for calls passing Autofac NamedParameters.
      // Those parameters go to the resolver, so the view's constructor can receive them by
      // parameter name. A null fnInitialize pushes the view uninitialized.
      if (!TryGetView<T>(out var view, parameters))
        return;

      fnInitialize?.Invoke(view);
      await PushView(view);
    }

    /// <summary>
    /// Selected when the initializer returns a CustomInitialization. It is the only view overload
    /// with a bool second parameter, so calls passing true or false land here.
    /// </summary>
    private async Task ShowView<T>(Func<T, CustomInitialization> fnCustomInitialization, bool animated = true) where T : class, IView
    {
      if (!TryGetView<T>(out var view))
        return;

      var customInitialization = fnCustomInitialization.Invoke(view);

      // A false PreInit cancels the navigation after the view was resolved, and the view is never
      // pushed.
      if (!await customInitialization.PreInit())
        return;

      await PushView(view, animated);
      // PostInit runs only after the view is on the stack, so work that needs the displayed page
      // belongs there.
      await customInitialization.PostInit();
    }

    /// <summary>
    /// Shows TNew either on top of the stack or, when replaceCurrentView is true, in place of a
    /// TOld view. The CustomInitialization steps are optional here.
    /// </summary>
    private async Task ShowView<TOld, TNew>(Func<TNew, CustomInitialization> fnCustomInitialization = null, bool replaceCurrentView = false, params NamedParameter[] parameters)
      where TOld : class, IView
      where TNew : class, IView
    {
      // The IsLast check uses TNew, so requesting a view that is already on top does nothing even
      // when a replacement was asked for.
      if (!TryGetView<TNew>(out var view, parameters))
        return;

      // A null initializer, or one returning null, skips both PreInit and PostInit and only the
      // push or replace happens.
      var customInitialization = fnCustomInitialization?.Invoke(view);
      if (customInitialization != null && !await customInitialization.PreInit())
        return;

      // ReplaceView passes TOld to the container's ReplaceAsync to identify the page being swapped
      // out. For example, ShowEditInvoiceAttachment with replaceCurrentView true targets the
      // attachment validation view.
      if (replaceCurrentView)
        await ReplaceView<TOld>(view);
      else
        await PushView(view);

      if (customInitialization != null)
        await customInitialization.PostInit();
    }

    /// <summary>
    /// Selected for initializers returning a plain Task. The push waits for that task, so an
    /// exception from it propagates and the view is not shown.
    /// </summary>
    private async Task ShowView<T>(Func<T, Task> fnInitialize) where T : class, IView
    {
      if (!TryGetView<T>(out var view))
        return;

      if (fnInitialize != null)
        await fnInitialize(view);

      await PushView(view);
    }
    
    /// <summary>
    /// Selected for initializers returning Task&lt;bool&gt;. A false result drops the view after it
    /// was resolved and initialized.
    /// </summary>
    private async Task ShowView<T>(Func<T, Task<bool>> fnInitialize) where T : class, IView
    {
      if (!TryGetView<T>(out var view))
        return;

      if (fnInitialize != null && !await fnInitialize(view))
        return;

      await PushView(view);
    }

    /// <summary>
    /// Popup counterpart of the Action view overload. Like every ShowPopup path, it leaves
    /// _isAPopupDisplayed untouched.
    /// </summary>
    private async Task ShowPopup<T>(Action<T> fnInitialize = null) where T : class, IPopup
    {
      if (!TryGetPopup(out T popup))
        return;

      fnInitialize?.Invoke(popup);
      await PushModal(popup);
    }

    /// <summary>
    /// Same PreInit, push, PostInit order as the view overload, applied to the modal stack.
    /// </summary>
    private async Task ShowPopup<T>(Func<T, CustomInitialization> fnCustomInitialization) where T : class, IPopup
    {
      if (!TryGetPopup(out T popup))
        return;

      var customInitialization = fnCustomInitialization.Invoke(popup);

      if (!await customInitialization.PreInit())
        return;

      await PushModal(popup);
      await customInitialization.PostInit();
    }

    /// <summary>
    /// Shared entry check for all ShowView overloads. On a false result the out value is null.
    /// </summary>
    private bool TryGetView<T>(out T view, params NamedParameter[] parameters) where T : class, IView
    {
      view = null;

      // Refusing when T is already the last view stops repeated taps or duplicate calls from
      // stacking the same view twice.
      if (_navigationContainer.IsLast<T>())
        return false;

      // NamedParameters are passed through as given. When a caller supplies none, the params array
      // is empty, not null.
      view = _resolverService.Get<T>(parameters);

      return view != null;
    }

    private bool TryGetPopup<T>(out T popup) where T : class, IPopup
    {
      popup = null;

      // Checks the modal stack rather than the page stack, because popups are pushed there.
      if (_navigationContainer.IsLastModal<T>())
        return false;

      // Popups are resolved without NamedParameters; no popup caller supplies any.
      popup = _resolverService.Get<T>();

      return popup != null;
    }

    /// <summary>
    /// Animation is on by default. Only the CustomInitialization overload passes a caller's value.
    /// </summary>
    private async Task PushView(IView page, bool animated = true) => await _navigationContainer.PushAsync(page, animated);
    /// <summary>
    /// T names the page type the container looks for when swapping in the new page.
    /// </summary>
    private async Task ReplaceView<T>(IView page) where T : class => await _navigationContainer.ReplaceAsync<T>(page, true);

    /// <summary>
    /// Goes through the container's modal stack, unlike the country selector, which uses
    /// PopupNavigation directly.
    /// </summary>
    private async Task PushModal(IPopup popup) => await _navigationContainer.PushModalAsync(popup);
  }
}
