/*
 * Builds the app's object graph and starts its UI. ConfigureResolver records view models, views,
 * services, data-source classes and view model factories in an Autofac ContainerBuilder, builds it
 * once and stores the result in the static Resolver, whose IsSet flag turns any later call into a
 * no-op. ConfigureCache is a separate static step that names Akavache's store, and Run sets the
 * application's main page to the login navigation page. The private GetCurrentPage helper is
 * handed to the container as a Func<Page>, so long-lived objects can ask for the page on screen at
 * the moment they call it. The caller chooses the order of the three public calls; none of them
 * calls another.
 */
using System;
using Akavache;
using Autofac;
using Velvivio.DataSource.Appointment;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Activity;
using Velvivio.DataSource.Cache.Appointment;
using Velvivio.DataSource.Cache.Catalog;
using Velvivio.DataSource.Cache.CustomField;
using Velvivio.DataSource.Cache.Customer;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Cache.Customer.History;
using Velvivio.DataSource.Cache.Event;
using Velvivio.DataSource.Cache.EventType;
using Velvivio.DataSource.Cache.Intervention;
using Velvivio.DataSource.Cache.Intervention.Attachment;
using Velvivio.DataSource.Cache.Intervention.CustomField;
using Velvivio.DataSource.Cache.Intervention.Equipment;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.Cache.InterventionType;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Cache.LaborPrice;
using Velvivio.DataSource.Cache.Metadata;
using Velvivio.DataSource.Cache.Network;
using Velvivio.DataSource.Cache.Part;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.DataSource.Cache.ServiceDelivery;
using Velvivio.DataSource.Cache.Settings;
using Velvivio.DataSource.Cache.SQLite;
using Velvivio.DataSource.Cache.Travel;
using Velvivio.DataSource.Cache.User;
using Velvivio.DataSource.Catalog;
using Velvivio.DataSource.CustomField;
using Velvivio.DataSource.Customer;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.DataSource.Customer.History;
using Velvivio.DataSource.Data;
using Velvivio.DataSource.Event;
using Velvivio.DataSource.EventType;
using Velvivio.DataSource.Intervention;
using Velvivio.DataSource.Intervention.Attachment;
using Velvivio.DataSource.Intervention.CustomField;
using Velvivio.DataSource.Intervention.Equipment;
using Velvivio.DataSource.InterventionReport;
using Velvivio.DataSource.InterventionReport.Attachment;
using Velvivio.DataSource.InterventionType;
using Velvivio.DataSource.Invoice;
using Velvivio.DataSource.Invoice.Attachment;
using Velvivio.DataSource.LaborPrice;
using Velvivio.DataSource.Mapbox;
using Velvivio.DataSource.Part;
using Velvivio.DataSource.PartCategory;
using Velvivio.DataSource.ServiceDelivery;
using Velvivio.DataSource.Settings;
using Velvivio.DataSource.Travel;
using Velvivio.DataSource.User;
using Velvivio.DataSource.Version;
using Xamarin.Forms;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Device;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Ioc;
using Velvivio.Toolkit.Keyboard;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.Page;
using Velvivio.Toolkit.UserMessage;
using Velvivio.Toolkit.UserMessage.ApplicationBadge;
using Velvivio.Toolkit.UserMessage.Dialog;
using Velvivio.Toolkit.UserMessage.Notification;
using Velvivio.Toolkit.UserMessage.Vibration;
using Velvivio.Toolkit.Version;
using Velvivio.Service;
using Velvivio.Service.Activity;
using Velvivio.Service.Application;
using Velvivio.Service.Appointment;
using Velvivio.Service.Authentication;
using Velvivio.Service.Background;
using Velvivio.Service.Cache;
using Velvivio.Service.Cache.Appointment;
using Velvivio.Service.Cache.Authentication;
using Velvivio.Service.Cache.Catalog;
using Velvivio.Service.Cache.CustomField;
using Velvivio.Service.Cache.Customer;
using Velvivio.Service.Cache.Customer.Equipment;
using Velvivio.Service.Cache.Customer.History;
using Velvivio.Service.Cache.Event;
using Velvivio.Service.Cache.EventType;
using Velvivio.Service.Cache.Intervention;
using Velvivio.Service.Cache.Intervention.Attachment;
using Velvivio.Service.Cache.Intervention.Equipment;
using Velvivio.Service.Cache.InterventionReport;
using Velvivio.Service.Cache.InterventionReport.Attachment;
using Velvivio.Service.Cache.InterventionType;
using Velvivio.Service.Cache.Invoice;
using Velvivio.Service.Cache.Invoice.Attachment;
using Velvivio.Service.Cache.LaborPrice;
using Velvivio.Service.Cache.Metadata;
using Velvivio.Service.Cache.Network;
using Velvivio.Service.Cache.Part;
using Velvivio.Service.Cache.PartCategory;
using Velvivio.Service.Cache.Part;
using Velvivio.Service.Cache.ServiceDelivery;
using Velvivio.Service.Cache.Settings;
using Velvivio.Service.Cache.Travel;
using Velvivio.Service.Cache.User;
using Velvivio.Service.Call;
using Velvivio.Service.Catalog;
using Velvivio.Service.Customer;
using Velvivio.Service.Customer.Equipment;
using Velvivio.Service.Customer.History;
using Velvivio.Service.Data;
using Velvivio.Service.Dependency;
using Velvivio.Service.Developer;
using Velvivio.Service.Event;
using Velvivio.Service.EventType;
using Velvivio.Service.Geocoding;
using Velvivio.Service.Intervention;
using Velvivio.Service.Intervention.Attachment;
using Velvivio.Service.Intervention.CustomField;
using Velvivio.Service.Intervention.Equipment;
using Velvivio.Service.Intervention.Notifier;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Service.InterventionType;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Service.LaborPrice;
using Velvivio.Service.Mail;
using Velvivio.Service.Manager;
using Velvivio.Service.Map;
using Velvivio.Service.Media;
using Velvivio.Service.Messaging.Cache;
using Velvivio.Service.Messaging.Event;
using Velvivio.Service.Messaging.Intervention;
using Velvivio.Service.Messaging.Synchronization;
using Velvivio.Service.Navigation;
using Velvivio.Service.Part;
using Velvivio.Service.PartCategory;
using Velvivio.Service.Permissions;
using Velvivio.Service.Planning.Manager;
using Velvivio.Service.Print;
using Velvivio.Service.ScheduledTask;
using Velvivio.Service.ServiceDelivery;
using Velvivio.Service.Settings;
using Velvivio.Service.Travel;
using Velvivio.Service.User;
using Velvivio.Model.View;
using Velvivio.Model.View.Popup;
using Velvivio.Model.View.RgPopup;
using Velvivio.ViewModel;
using Velvivio.ViewModel.Activity;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Attachment;
using Velvivio.ViewModel.Catalog;
using Velvivio.ViewModel.Changelog;
using Velvivio.ViewModel.Customer;
using Velvivio.ViewModel.Customer.Details;
using Velvivio.ViewModel.Customer.Equipment;
using Velvivio.ViewModel.Customer.Factory;
using Velvivio.ViewModel.Customer.History;
using Velvivio.ViewModel.Customer.Map;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.ViewModel.Intervention.Factory;
using Velvivio.ViewModel.Intervention.Map;
using Velvivio.ViewModel.InterventionReport;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Velvivio.ViewModel.InterventionReport.Factory;
using Velvivio.ViewModel.InterventionReport.Item;
using Velvivio.ViewModel.InterventionReport.Item.Factory;
using Velvivio.ViewModel.InterventionReport.Item.Manager;
using Velvivio.ViewModel.Invoice;
using Velvivio.ViewModel.Invoice.Attachment;
using Velvivio.ViewModel.Invoice.Factory;
using Velvivio.ViewModel.Invoice.Item;
using Velvivio.ViewModel.Invoice.Item.Manager;
using Velvivio.ViewModel.LaborPrice;
using Velvivio.ViewModel.Log;
using Velvivio.ViewModel.Login;
using Velvivio.ViewModel.Messaging.ActionInProgress;
using Velvivio.ViewModel.Messaging.Appointment;
using Velvivio.ViewModel.Messaging.Attachment;
using Velvivio.ViewModel.Messaging.Customer;
using Velvivio.ViewModel.Messaging.Customer.Equipment;
using Velvivio.ViewModel.Messaging.Document;
using Velvivio.ViewModel.Messaging.Intervention.Attachment;
using Velvivio.ViewModel.Messaging.Intervention.CustomField;
using Velvivio.ViewModel.Messaging.Intervention.Equipment;
using Velvivio.ViewModel.Messaging.InterventionReport;
using Velvivio.ViewModel.Messaging.InterventionReport.Attachment;
using Velvivio.ViewModel.Messaging.Invoice;
using Velvivio.ViewModel.Messaging.Invoice.Attachment;
using Velvivio.ViewModel.Messaging.Part;
using Velvivio.ViewModel.Messaging.Signature;
using Velvivio.ViewModel.Navigation;
using NavigationManager = Velvivio.ViewModel.Navigation.NavigationManager;
using Velvivio.ViewModel.NetworkRequestCache;
using Velvivio.ViewModel.Part;
using Velvivio.ViewModel.Part.Factory;
using Velvivio.ViewModel.Part.Search;
using Velvivio.ViewModel.Planning;
using Velvivio.ViewModel.Register;
using Velvivio.ViewModel.ScheduledTask;
using Velvivio.ViewModel.ScheduledTask.Factory;
using Velvivio.ViewModel.ServiceDelivery;
using Velvivio.ViewModel.Settings;
using Velvivio.ViewModel.Signature;
using Velvivio.ViewModel.TravelPackage;
using Velvivio.View;
using Velvivio.View.Activity;
using Velvivio.View.Appointment;
using Velvivio.View.Attachment;
using Velvivio.View.Catalog;
using Velvivio.View.Changelog;
using Velvivio.View.Country;
using Velvivio.View.Customer;
using Velvivio.View.Customer.Details;
using Velvivio.View.Customer.Equipment;
using Velvivio.View.Customer.History;
using Velvivio.View.Customer.Map;
using Velvivio.View.Event;
using Velvivio.View.Intervention;
using Velvivio.View.Intervention.Detail;
using Velvivio.View.Intervention.Map;
using Velvivio.View.InterventionReport;
using Velvivio.View.InterventionReport.Attachment;
using Velvivio.View.InterventionReport.Item;
using Velvivio.View.Invoice;
using Velvivio.View.Invoice.Attachment;
using Velvivio.View.Invoice.Item;
using Velvivio.View.LaborPrice;
using Velvivio.View.Log;
using Velvivio.View.Login;
using Velvivio.View.NetworkRequestCache;
using Velvivio.View.Planning;
using Velvivio.View.Register;
using Velvivio.View.ServiceDelivery;
using Velvivio.View.Settings;
using Velvivio.View.Signature;
using Velvivio.View.TravelPackage;

namespace Velvivio.Core
{
    /// <summary>
    /// Composition root of the app. It wires the container, names the offline cache and shows the
    /// first page.
    /// </summary>
    public class Bootstrapper
    {
        /// <summary>
        /// Read only by Run. GetCurrentPage does not use this field; it reads the static
        /// Application.Current, so the page lookup follows whichever application is current rather
        /// than the one passed to the constructor.
        /// </summary>
        private readonly Application _application;

        /// <summary>
        /// The application is kept so Run can set its main page.
        /// </summary>
        public Bootstrapper(Application application)
        {
            // There is no null check. A null application is stored as is, and the failure only
            // appears later, when Run assigns MainPage through it.
            _application = application;
        }

        /// <summary>
        /// Builds the Autofac container once and installs it as the global Resolver. View models
        /// and views are created per resolve unless marked SingleInstance. Services, requests,
        /// caches and factories are shared singletons. The arguments are platform implementations
        /// supplied by the caller.
        /// </summary>
        public void ConfigureResolver(IUserNotification userNotification,
            IApplicationBadgeService applicationBadgeService,
            IPrintService print,
            IMailService mail,
            ILauncherService launcherService,
            IKeyboardService keyboardService,
            IEnvironment environment,
            IConnectivity connectivity,
            IExceptionChecker exceptionChecker,
            IApplicationStoreManager applicationStoreManager)
        {
            // A second call returns here and keeps the container built by the first, so the
            // arguments of any later call are ignored, including different platform services.
            if (Resolver.IsSet)
                return;

            // The builder only records registrations. No object is created until Build runs at the
            // end of this method, and even then only the auto-activated components. Autofac picks
            // each type's constructor by matching its parameters against these registrations. If
            // no constructor of a type can be satisfied from them, resolving that type throws. The
            // order of registrations inside this method does not matter for resolving, as long as
            // all of them come before Build.
            var autofacServiceLocatorBuilder = new ContainerBuilder();

            // ViewModel
            autofacServiceLocatorBuilder.RegisterType<InterventionSummaryViewModel>().As<IInterventionSummaryViewModel>();
            // With no lifetime call, Autofac uses instance-per-dependency, so every resolve and
            // every constructor parameter gets a fresh view model. For example, if two views each
            // take IInterventionDetailAttachmentsViewModel in their constructors, resolving both
            // builds two separate view models, and a change made through one is not seen by the
            // other.
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailCustomerRequestsViewModel>().As<IInterventionDetailCustomerRequestsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailInternalNotesViewModel>().As<IInterventionDetailInternalNotesViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailAttachmentsViewModel>().As<IInterventionDetailAttachmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailEquipmentsViewModel>().As<IInterventionDetailEquipmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailCustomFieldsViewModel>().As<IInterventionDetailCustomFieldsViewModel>();
            // The attachment validation and details view models are also per dependency. The
            // object filled in on one screen is therefore not the one another screen receives from
            // the container, and a shared instance cannot carry data between them.
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentValidationViewModel>().As<IInterventionAttachmentValidationViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentDetailsViewModel>().As<IInterventionAttachmentDetailsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentValidationViewModel>().As<IInterventionEquipmentValidationViewModel>();
            // This popup model is per dependency, while the popup view IInterventionMapDetailPopup
            // below is a single instance. If that shared popup takes this model through its
            // constructor, it keeps the model it got when it was first built, and any other
            // resolve of the model gets a new, unrelated object.
            autofacServiceLocatorBuilder.RegisterType<InterventionMapDetailPopupModel>().As<IInterventionMapDetailPopupModel>();
            autofacServiceLocatorBuilder.RegisterType<EventCommentPopupModel>().As<IEventCommentPopupModel>();
            // The login and register view models are per dependency. Each new resolve of these
            // screens starts from a fresh object, and no field values carry over from an earlier
            // visit.
            autofacServiceLocatorBuilder.RegisterType<LoginViewModel>().As<ILoginViewModel>();
            autofacServiceLocatorBuilder.RegisterType<RegisterViewModel>().As<IRegisterViewModel>();
            // Registered only as its own class, so it must be resolved by the concrete type.
            // SingleInstance means every consumer shares one menu state.
            autofacServiceLocatorBuilder.RegisterType<MainMenuViewModel>().AsSelf().SingleInstance();
            // The four planning tab view models get new instances on each resolve. If the shared
            // PlanningViewModel takes them in its constructor, it holds the set it received for
            // the whole container life, and resolves of the same interfaces elsewhere produce
            // different instances.
            autofacServiceLocatorBuilder.RegisterType<PlanningTodoViewModel>().As<IPlanningTodoViewModel>();
            autofacServiceLocatorBuilder.RegisterType<PlanningToScheduleViewModel>().As<IPlanningToScheduleViewModel>();
            autofacServiceLocatorBuilder.RegisterType<PlanningWipViewModel>().As<IPlanningWipViewModel>();
            autofacServiceLocatorBuilder.RegisterType<PlanningDoneViewModel>().As<IPlanningDoneViewModel>();
            // One planning view model is shared for the whole app, while the four tab view models
            // above are created anew on each resolve.
            autofacServiceLocatorBuilder.RegisterType<PlanningViewModel>().As<IPlanningViewModel>().SingleInstance();
            // In Autofac, when the same interface is registered twice, the later registration
            // becomes the default that a plain Resolve returns. Keeping a single entry per
            // interface, as in this block, keeps the mapping unambiguous.
            autofacServiceLocatorBuilder.RegisterType<ActivityViewModel>().As<IActivityViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentValidationViewModel>().As<IInvoiceAttachmentValidationViewModel>();
            // The items view model and the reorder view model are separate per-dependency
            // registrations. The list and the reorder screen never share one object through the
            // container, so any reordering has to be passed between them explicitly.
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemsViewModel>().As<IInvoiceItemsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceReorderItemsViewModel>().As<IInvoiceReorderItemsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentsViewModel>().As<IInvoiceAttachmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentDetailsViewModel>().As<IInvoiceAttachmentDetailsViewModel>();
            // Each invoice item kind (part, comment, labor price, travel package, service
            // delivery, discount) maps one class to one interface. Autofac never chooses among
            // them, so the code that resolves an item view model decides which interface it asks
            // for.
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemViewModel>().As<IInvoiceItemViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemPartViewModel>().As<IInvoiceItemPartViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemCommentViewModel>().As<IInvoiceItemCommentViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemLaborPriceViewModel>().As<IInvoiceItemLaborPriceViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemTravelPackageViewModel>().As<IInvoiceItemTravelPackageViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemServiceDeliveryViewModel>().As<IInvoiceItemServiceDeliveryViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemDiscountViewModel>().As<IInvoiceItemDiscountViewModel>();
            // Unlike the singleton services further down, the item view model manager is per
            // dependency. Every consumer that asks for IInvoiceItemViewModelManager gets its own
            // manager instance.
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemViewModelManager>().As<IInvoiceItemViewModelManager>();
            autofacServiceLocatorBuilder.RegisterType<InvoicePdfViewModel>().As<IInvoicePdfViewModel>();
            autofacServiceLocatorBuilder.RegisterType<SignatureViewModel>().As<ISignatureViewModel>();
            // The intervention report block follows the same pattern as the invoice block:
            // validation, items, reorder, attachments, details, PDF, then one view model per item
            // kind. It has no discount item view model.
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentValidationViewModel>().As<IInterventionReportAttachmentValidationViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemsViewModel>().As<IInterventionReportItemsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportReorderItemsViewModel>().As<IInterventionReportReorderItemsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentsViewModel>().As<IInterventionReportAttachmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentDetailsViewModel>().As<IInterventionReportAttachmentDetailsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportPdfViewModel>().As<IInterventionReportPdfViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemViewModel>().As<IInterventionReportItemViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemPartViewModel>().As<IInterventionReportItemPartViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemCommentViewModel>().As<IInterventionReportItemCommentViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemLaborPriceViewModel>().As<IInterventionReportItemLaborPriceViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemTravelPackageViewModel>().As<IInterventionReportItemTravelPackageViewModel>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemServiceDeliveryViewModel>().As<IInterventionReportItemServiceDeliveryViewModel>();
            // As on the invoice side, this manager is per dependency, so each items screen that
            // resolves it works with its own manager.
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemViewModelManager>().As<IInterventionReportItemViewModelManager>();
            // This PDF edit view model has one interface and no document-specific variant. The
            // same per-dependency registration serves any screen that resolves it.
            autofacServiceLocatorBuilder.RegisterType<AttachmentEditContentPdfViewModel>().As<IAttachmentEditContentPdfViewModel>();
            // These map view models are per dependency. The map views below use AutoActivate, so
            // one instance of each view is built during Build. If those views take their view
            // model in the constructor, one view model of each kind is also built at that point.
            autofacServiceLocatorBuilder.RegisterType<InterventionMapViewModel>().As<IInterventionMapViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerCardViewModel>().As<ICustomerCardViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerMapViewModel>().As<ICustomerMapViewModel>();
            // The customer equipment screens (list, card, mark, type, category, attachments and
            // attachment validation) each have a separate per-dependency registration. A selection
            // held by the mark, type or category view model is not visible to the card view model
            // through a shared instance.
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentsViewModel>().As<ICustomerEquipmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCardViewModel>().As<ICustomerEquipmentCardViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkViewModel>().As<ICustomerEquipmentMarkViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeViewModel>().As<ICustomerEquipmentTypeViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryViewModel>().As<ICustomerEquipmentCategoryViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentsViewModel>().As<ICustomerEquipmentAttachmentsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentValidationViewModel>().As<ICustomerEquipmentAttachmentValidationViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryViewModel>().As<ICustomerHistoryViewModel>();
            // CatalogsViewModel and CatalogViewModel are distinct registrations that take no named
            // parameter. Only the ICatalogView registration further down reads the isPictureMode
            // parameter.
            autofacServiceLocatorBuilder.RegisterType<CatalogsViewModel>().As<ICatalogsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CatalogViewModel>().As<ICatalogViewModel>();
            // The part search, part card and manufacturer filter view models are separate
            // per-dependency objects. The container gives them no shared state.
            autofacServiceLocatorBuilder.RegisterType<PartSearchViewModel>().As<IPartSearchViewModel>();
            autofacServiceLocatorBuilder.RegisterType<PartCardViewModel>().As<IPartCardViewModel>();
            autofacServiceLocatorBuilder.RegisterType<PartSearchFilterByManufacturerViewModel>().As<IPartSearchFilterByManufacturerViewModel>();
            // These three list view models are per dependency. The singleton
            // ServiceDeliveryService, LaborPriceService and TravelPackageService registered below
            // are where the container itself keeps one object for the whole app.
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryListViewModel>().As<IServiceDeliveryListViewModel>();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceListViewModel>().As<ILaborPriceListViewModel>();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageListViewModel>().As<ITravelPackageListViewModel>();
            // Both appointment view models are per dependency. AppointmentView below is
            // auto-activated, so if its constructor asks for IAppointmentViewModel, a first
            // AppointmentViewModel is created during Build.
            autofacServiceLocatorBuilder.RegisterType<AppointmentViewModel>().As<IAppointmentViewModel>();
            autofacServiceLocatorBuilder.RegisterType<AddAppointmentViewModel>().As<IAddAppointmentViewModel>();
            // The customer search and the two create view models are per dependency. Each resolve
            // of a create screen starts from a new object with no fields left over from an earlier
            // use.
            autofacServiceLocatorBuilder.RegisterType<CustomerSearchViewModel>().As<ICustomerSearchViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CreateInterventionViewModel>().As<ICreateInterventionViewModel>();
            autofacServiceLocatorBuilder.RegisterType<CreateEventViewModel>().As<ICreateEventViewModel>();
            // The logs and network request cache view models are per dependency. If they read
            // through the singleton NetworkRequestCacheService or NetworkRequestCache registered
            // below, every new instance sees the same shared store.
            autofacServiceLocatorBuilder.RegisterType<LogsViewModel>().As<ILogsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<NetworkRequestCacheViewModel>().As<INetworkRequestCacheViewModel>();
            // All three settings view models are per dependency. The settings-related service and
            // cache registrations further down are singletons, so only those can hold settings
            // shared across screens through the container.
            autofacServiceLocatorBuilder.RegisterType<SettingsViewModel>().As<ISettingsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<AdvancedSettingsViewModel>().As<IAdvancedSettingsViewModel>();
            autofacServiceLocatorBuilder.RegisterType<AdvancedCustomerSearchSettingsViewModel>().As<IAdvancedCustomerSearchSettingsViewModel>();
            // ChangelogViewModel ends the view model block. Its popup interface, IChangelogPopup,
            // is registered among the views and is also per dependency.
            autofacServiceLocatorBuilder.RegisterType<ChangelogViewModel>().As<IChangelogViewModel>();

            // View
            autofacServiceLocatorBuilder.RegisterType<CountrySelectorPopup>().As<ICountrySelectorPopup>();
            // Unlike the other popups, this one is a single shared instance, so state left on it
            // carries over between uses.
            autofacServiceLocatorBuilder.RegisterType<InterventionMapDetailPopup>().As<IInterventionMapDetailPopup>().SingleInstance();
            // The detail and summary popups have interfaces and no lifetime call, so each resolve
            // builds a new popup. This contrasts with the shared map detail popup just above.
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailPopup>().As<IInterventionDetailPopup>();
            autofacServiceLocatorBuilder.RegisterType<InterventionSummaryPopup>().As<IInterventionSummaryPopup>();
            // Each resolve of the attachment and equipment validation popups builds a fresh page
            // object. Any per-dependency constructor argument, such as a view model interface from
            // above, is also built fresh for it.
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentValidationPopup>().As<IInterventionAttachmentValidationPopup>();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentDetailsPopup>().As<IInterventionAttachmentDetailsPopup>();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentValidationPopup>().As<IInterventionEquipmentValidationPopup>();
            autofacServiceLocatorBuilder.RegisterType<EventCommentPopup>().As<IEventCommentPopup>();
            // These popups have no interface and are resolved by their class. Each resolve creates
            // a new instance.
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailCustomerRequestsPopup>().AsSelf();
            // AsSelf exposes only the concrete type. A constructor that asks for a base type such
            // as Page, or for any interface these popups implement, is not satisfied by these
            // entries.
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailInternalNotesPopup>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailAttachmentsPopup>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailEquipmentsPopup>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<InterventionDetailCustomFieldsPopup>().AsSelf();
            // ChangelogPopup is registered through IChangelogPopup only. Resolving it by its class
            // name fails, because As without AsSelf hides the concrete type from the container.
            autofacServiceLocatorBuilder.RegisterType<ChangelogPopup>().As<IChangelogPopup>();
            // MainMenuView is per dependency, while MainMenuViewModel is a single instance.
            // Several menu views built over time therefore all point at the same menu view model
            // if they take it by its class in their constructors.
            autofacServiceLocatorBuilder.RegisterType<MainMenuView>().As<IMainMenuView>();
            autofacServiceLocatorBuilder.RegisterType<LoginView>().As<ILoginView>();
            autofacServiceLocatorBuilder.RegisterType<RegisterView>().As<IRegisterView>();
            // PlanningView is per dependency, although IPlanningViewModel is shared. The four
            // planning tab views further down are AsSelf and per dependency as well.
            autofacServiceLocatorBuilder.RegisterType<PlanningView>().As<IPlanningView>();
            // Registered both as itself and as its interface, so consumers of either get a new
            // instance each time. The two do not share one object.
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemsView>().AsSelf().As<IInvoiceItemsView>();
            // The attachments view uses the same two-key registration as the items view. Resolving
            // the class and resolving the interface each build a separate view.
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentsView>().AsSelf().As<IInvoiceAttachmentsView>();
            // The remaining invoice views are registered only through their interfaces. Unlike the
            // items and attachments views, they cannot be resolved by class name.
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentValidationView>().As<IInvoiceAttachmentValidationView>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentDetailsView>().As<IInvoiceAttachmentDetailsView>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceReorderItemsView>().As<IInvoiceReorderItemsView>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceView>().As<IInvoiceView>();
            autofacServiceLocatorBuilder.RegisterType<InvoicePdfView>().As<IInvoicePdfView>();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemView>().As<IInvoiceItemView>();
            // SignatureView and ISignatureViewModel are both per dependency. If the view takes its
            // view model in its constructor, each signature screen built through the container
            // starts with a new view model.
            autofacServiceLocatorBuilder.RegisterType<SignatureView>().As<ISignatureView>();
            // The intervention report items and attachments views use the same
            // AsSelf-plus-interface pattern as their invoice counterparts. The other report views
            // below are interface only.
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemsView>().AsSelf().As<IInterventionReportItemsView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentsView>().AsSelf().As<IInterventionReportAttachmentsView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentValidationView>().As<IInterventionReportAttachmentValidationView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentDetailsView>().As<IInterventionReportAttachmentDetailsView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportReorderItemsView>().As<IInterventionReportReorderItemsView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportView>().As<IInterventionReportView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportPdfView>().As<IInterventionReportPdfView>();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemView>().As<IInterventionReportItemView>();
            // This PDF edit view has one interface registration, used by any document type that
            // resolves it. It is per dependency, like its view model.
            autofacServiceLocatorBuilder.RegisterType<AttachmentEditContentPdfView>().As<IAttachmentEditContentPdfView>();
            // AutoActivate makes Autofac create one instance when Build runs, so the constructor
            // runs at startup and an exception there fails Build. The registration is still per
            // dependency, so later resolves get new instances.
            autofacServiceLocatorBuilder.RegisterType<InterventionMapView>().As<IInterventionMapView>().AutoActivate();
            // CustomerCardView, CustomerHistoryView and CustomerEquipmentsView can be resolved by
            // class and by interface. Each key still yields a separate new instance.
            autofacServiceLocatorBuilder.RegisterType<CustomerCardView>().AsSelf().As<ICustomerCardView>();
            // Built once at container build time through AutoActivate, like the intervention map
            // view; later resolves still create new instances.
            autofacServiceLocatorBuilder.RegisterType<CustomerMapView>().As<ICustomerMapView>().AutoActivate();
            // The equipment views from the card down to the category view are interface only. They
            // correspond one to one with the equipment view model interfaces registered above.
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCardView>().As<ICustomerEquipmentCardView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentsView>().As<ICustomerEquipmentAttachmentsView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentValidationView>().As<ICustomerEquipmentAttachmentValidationView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkView>().As<ICustomerEquipmentMarkView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeView>().As<ICustomerEquipmentTypeView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryView>().As<ICustomerEquipmentCategoryView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryView>().AsSelf().As<ICustomerHistoryView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentsView>().AsSelf().As<ICustomerEquipmentsView>();
            // CatalogsView is a plain interface registration with no parameter. The single catalog
            // view is instead chosen by the ICatalogView delegate below.
            autofacServiceLocatorBuilder.RegisterType<CatalogsView>().As<ICatalogsView>();
            // CatalogListView and CatalogTreeView are not registered as ICatalogView themselves,
            // so a Resolve<ICatalogView>() always runs the delegate. The inner Resolve calls in
            // that delegate pass no parameters. The isPictureMode value is used up by the delegate
            // and never reaches the chosen view's constructor.
            autofacServiceLocatorBuilder.RegisterType<CatalogListView>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<CatalogTreeView>().AsSelf();
            // The two part search views likewise have no interface key of their own. For example,
            // resolving IPartSearchView with new NamedParameter("isPictureMode", false) runs the
            // delegate, reads false and returns a new PartSearchTreeView. Passing true returns a
            // new PartSearchListView. The delegate has no lifetime call, so it runs again on every
            // resolve.
            autofacServiceLocatorBuilder.RegisterType<PartSearchListView>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<PartSearchTreeView>().AsSelf();
            // Callers must pass a NamedParameter called "isPictureMode" of type bool; without it
            // p.Named throws when the view is resolved. true gives the list view and false gives
            // the tree view.
            autofacServiceLocatorBuilder.Register<ICatalogView>((c, p) =>
            {
                // The cast gives both branches of the conditional the common type ICatalogView.
                // Both concrete views are registered AsSelf just above, so they can be resolved by
                // their class here.
                return p.Named<bool>("isPictureMode")
                    ? (ICatalogView) c.Resolve<CatalogListView>()
                    : c.Resolve<CatalogTreeView>();
            });
            // Same rule as ICatalogView: the "isPictureMode" named bool parameter is required,
            // true gives the list view and false gives the tree view.
            autofacServiceLocatorBuilder.Register<IPartSearchView>((c, p) =>
            {
                // The cast gives both branches the type IPartSearchView. PartSearchListView and
                // PartSearchTreeView must stay registered AsSelf, or these Resolve calls fail.
                return p.Named<bool>("isPictureMode")
                    ? (IPartSearchView) c.Resolve<PartSearchListView>()
                    : c.Resolve<PartSearchTreeView>();
            });
            // The part card and manufacturer filter views need no named parameter. They resolve to
            // the same class every time, unlike IPartSearchView.
            autofacServiceLocatorBuilder.RegisterType<PartCardView>().As<IPartCardView>();
            autofacServiceLocatorBuilder.RegisterType<PartSearchFilterByManufacturerView>().As<IPartSearchFilterByManufacturerView>();
            // The three list views correspond one to one with the three list view model interfaces
            // registered above. All are per dependency.
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryListView>().As<IServiceDeliveryListView>();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceListView>().As<ILaborPriceListView>();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageListView>().As<ITravelPackageListView>();
            // Built once at container build time through AutoActivate; the instance is not reused
            // by later resolves, which each create a new view.
            autofacServiceLocatorBuilder.RegisterType<AppointmentView>().As<IAppointmentView>().AutoActivate();
            // AddAppointmentView is not auto-activated, so its constructor first runs on its first
            // resolve, not during Build. Auto-activated views are built inside Build, before
            // Resolver.SetResolver runs, so anything they construct that reads the static Resolver
            // finds it not yet set.
            autofacServiceLocatorBuilder.RegisterType<AddAppointmentView>().As<IAddAppointmentView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerSearchView>().As<ICustomerSearchView>();
            autofacServiceLocatorBuilder.RegisterType<CustomerView>().As<ICustomerView>();
            autofacServiceLocatorBuilder.RegisterType<CreateEventView>().As<ICreateEventView>();
            autofacServiceLocatorBuilder.RegisterType<CreateInterventionView>().As<ICreateInterventionView>();
            autofacServiceLocatorBuilder.RegisterType<LogsView>().As<ILogsView>();
            autofacServiceLocatorBuilder.RegisterType<NetworkRequestCacheView>().As<INetworkRequestCacheView>();
            // The three settings views correspond one to one with the three settings view model
            // interfaces above.
            autofacServiceLocatorBuilder.RegisterType<SettingsView>().As<ISettingsView>();
            autofacServiceLocatorBuilder.RegisterType<AdvancedSettingsView>().As<IAdvancedSettingsView>();
            autofacServiceLocatorBuilder.RegisterType<AdvancedCustomerSearchSettingsView>().As<IAdvancedCustomerSearchSettingsView>();
            autofacServiceLocatorBuilder.RegisterType<ActivityView>().As<IActivityView>();
            // The four planning tab views can be resolved only by their class. As with the tab
            // view models, each resolve yields a new page object, while the planning view model is
            // shared.
            autofacServiceLocatorBuilder.RegisterType<PlanningToScheduleView>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<PlanningTodoView>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<PlanningWipView>().AsSelf();
            autofacServiceLocatorBuilder.RegisterType<PlanningDoneView>().AsSelf();
            // Accessor returning the page currently displayed
            autofacServiceLocatorBuilder.Register(x =>
            {
                // The delegate, not a page, is registered, so each call looks up the page shown at
                // that moment. Holding a Page would go stale after navigation.
                Func<Page> result = GetCurrentPage;
                // The lambda has no lifetime call, so it runs on each resolve and returns a new
                // delegate each time. Every one of these delegates points at the same static
                // method, so it makes no difference which Func<Page> a consumer holds. For
                // example, a singleton that captured the delegate at startup still gets the detail
                // page shown after later navigation when it calls it.
                return result;
            });

            // Services
            autofacServiceLocatorBuilder.RegisterType<CacheManagerService>().As<ICacheManagerService>().SingleInstance();
            // Every registration from here to the end of the services block carries
            // SingleInstance. Each interface maps to one object, created on first resolve and kept
            // while the container lives. A singleton's own constructor arguments are resolved
            // once, when it is created, so any per-dependency object it takes is the one it keeps.
            autofacServiceLocatorBuilder.RegisterType<AuthenticationCacheService>().As<IAuthenticationCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<MetadataCacheService>().As<IMetadataCacheService>().SingleInstance();
            // Two consumers that both ask for IInterventionCacheService receive the same instance.
            // Any in-memory state it holds is seen by every consumer.
            autofacServiceLocatorBuilder.RegisterType<InterventionCacheService>().As<IInterventionCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentCacheService>().As<IInterventionAttachmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentCacheService>().As<IInterventionEquipmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AppointmentCacheService>().As<IAppointmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventCacheService>().As<IEventCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerCacheService>().As<ICustomerCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCacheService>().As<ICustomerEquipmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkCacheService>().As<ICustomerEquipmentMarkCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeCacheService>().As<ICustomerEquipmentTypeCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryCacheService>().As<ICustomerEquipmentCategoryCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentEnergyCacheService>().As<ICustomerEquipmentEnergyCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentCacheService>().As<ICustomerEquipmentAttachmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryCacheService>().As<ICustomerHistoryCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<UserCacheService>().As<IUserCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogCacheService>().As<ICatalogCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCategoryCacheService>().As<IPartCategoryCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCacheService>().As<IPartCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryCacheService>().As<IServiceDeliveryCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceCacheService>().As<ILaborPriceCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelOptionsCacheService>().As<ITravelOptionsCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageCacheService>().As<ITravelPackageCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionTypeCacheService>().As<IInterventionTypeCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomFieldCacheService>().As<ICustomFieldCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventTypeCacheService>().As<IEventTypeCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceCacheService>().As<IInvoiceCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentCacheService>().As<IInvoiceAttachmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemCacheService>().As<IInvoiceItemCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportCacheService>().As<IInterventionReportCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentCacheService>().As<IInterventionReportAttachmentCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemCacheService>().As<IInterventionReportItemCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<GeneralSettingsCacheService>().As<IGeneralSettingsCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PlanningSettingsCacheService>().As<IPlanningSettingsCacheService>().SingleInstance();
            // These two singletons are not marked AutoActivate, so Build does not construct them.
            // Anything their constructors start runs only once some code first resolves them.
            autofacServiceLocatorBuilder.RegisterType<CleanerCacheService>().As<ICleanerCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PeriodicBackgroundService>().As<IPeriodicBackgroundService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<NetworkRequestCacheService>().As<INetworkRequestCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ApplicationStateManager>().As<IApplicationStateManager>().SingleInstance();
            // The using alias at the top binds this name to the Velvivio.ViewModel.Navigation
            // class, whatever other NavigationManager types the imported namespaces may contain.
            autofacServiceLocatorBuilder.RegisterType<NavigationManager>().As<INavigationManager>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<UserService>().As<IUserService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ActivityService>().As<IActivityService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AppointmentService>().As<IAppointmentService>().SingleInstance();
            // CalendarAppointmentService and AppointmentService are separate singletons with
            // separate interfaces. Resolving one never yields the other.
            autofacServiceLocatorBuilder.RegisterType<CalendarAppointmentService>().As<ICalendarAppointmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerService>().As<ICustomerService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentService>().As<ICustomerEquipmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkService>().As<ICustomerEquipmentMarkService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeService>().As<ICustomerEquipmentTypeService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryService>().As<ICustomerEquipmentCategoryService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentEnergyService>().As<ICustomerEquipmentEnergyService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentService>().As<ICustomerEquipmentAttachmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryService>().As<ICustomerHistoryService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceService>().As<IInvoiceService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentService>().As<IInvoiceAttachmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemService>().As<IInvoiceItemService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportService>().As<IInterventionReportService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentService>().As<IInterventionReportAttachmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemService>().As<IInterventionReportItemService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionService>().As<IInterventionService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventService>().As<IEventService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventTypeService>().As<IEventTypeService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ScheduledTaskService>().As<IScheduledTaskService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentService>().As<IInterventionAttachmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentService>().As<IInterventionEquipmentService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCustomFieldService>().As<IInterventionCustomFieldService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<OutdatedDataService>().As<IOutdatedDataService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<MetadataSummaryService>().As<IMetadataSummaryService>().SingleInstance();
            // The messaging services from here on are also singletons. If one of them subscribes
            // to anything in its constructor, that happens once, on its first resolve, and lasts
            // as long as the container does.
            autofacServiceLocatorBuilder.RegisterType<AppointmentMessagingService>().As<IAppointmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ApplicationMessagingService>().As<IApplicationMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionMessagingService>().As<IInterventionMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventMessagingService>().As<IEventMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceMessagingService>().As<IInvoiceMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentMessagingService>().As<IInvoiceAttachmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoicePaymentMessagingService>().As<IInvoicePaymentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentMessagingService>().As<IInterventionReportAttachmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportMessagingService>().As<IInterventionReportMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentMessagingService>().As<IInterventionAttachmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentMessagingService>().As<IInterventionEquipmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCustomFieldMessagingService>().As<IInterventionCustomFieldMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<SignatureMessagingService>().As<ISignatureMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CacheMessagingService>().As<ICacheMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<UserMessageManager>().As<IUserMessageManager>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<VibrationService>().As<IVibrationService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerMessagingService>().As<ICustomerMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMessagingService>().As<ICustomerEquipmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentMessagingService>().As<ICustomerEquipmentAttachmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartMessagingService>().As<IPartMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<DocumentItemMessagingService>().As<IDocumentItemMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AttachmentMessagingService>().As<IAttachmentMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ActionInProgressMessagingService>().As<IActionInProgressMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<SynchronizationMessagingService>().As<ISynchronizationMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<MessagingService>().As<IMessagingService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<GeocodingService>().As<IGeocodingService>().SingleInstance();
            // The factory is a single shared object. Every request class that takes
            // IHttpClientFactory in its constructor receives this same instance.
            autofacServiceLocatorBuilder.RegisterType<HttpClientFactory>().As<IHttpClientFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ResolverServiceWrapper>().As<IResolverService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogService>().As<ICatalogService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCategoryService>().As<IPartCategoryService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartService>().As<IPartService>().SingleInstance();
            // The two picture cache services sit beside the part services. Their data-source
            // counterparts, IPartCategoryPictureCache and IPartPictureCache, are registered in the
            // data-source block. Both layers are singletons.
            autofacServiceLocatorBuilder.RegisterType<PartCategoryPictureCacheService>().As<IPartCategoryPictureCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartPictureCacheService>().As<IPartPictureCacheService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogPicturesService>().As<ICatalogPicturesService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryService>().As<IServiceDeliveryService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceService>().As<ILaborPriceService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelOptionsService>().As<ITravelOptionsService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageService>().As<ITravelPackageService>().SingleInstance();
            // InterventionTypeService is the last service entry. The platform block that follows
            // mixes objects passed into this method with types the container builds itself.
            autofacServiceLocatorBuilder.RegisterType<InterventionTypeService>().As<IInterventionTypeService>().SingleInstance();

            // Specific platform dependent implementations
            autofacServiceLocatorBuilder.RegisterInstance(applicationBadgeService).As<IApplicationBadgeService>().SingleInstance();
            // NavigationMapService, CallService, DialogService and NotificationService are built
            // by Autofac, not passed in. Their constructor dependencies must be resolvable from
            // this container, and the platform objects registered in this same block can serve as
            // such dependencies.
            autofacServiceLocatorBuilder.RegisterType<NavigationMapService>().As<INavigationMapService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CallService>().As<ICallService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            // RegisterInstance hands the exact object passed in to every consumer. Autofac never
            // constructs it, so its internal setup is whatever the caller gave it. Autofac owns
            // such instances by default, so disposing the container would dispose any that
            // implement IDisposable.
            autofacServiceLocatorBuilder.RegisterInstance(print).As<IPrintService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(mail).As<IMailService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(launcherService).As<ILauncherService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(keyboardService).As<IKeyboardService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(environment).As<IEnvironment>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<NavigationContainer>().As<INavigationContainer>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(userNotification).As<IUserNotification>().SingleInstance();
            // PageProxy is the single IPage for the app. If it takes the Func<Page> registered
            // above, it finds the visible page at each call even though it is created only once.
            autofacServiceLocatorBuilder.RegisterType<PageProxy>().As<IPage>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<NewTodoTasksNotifier>().As<INewTodoTasksNotifier>().SingleInstance();
            // The planning view manager is a singleton. The planning view it may work with is per
            // dependency, so any view it holds stays the one it obtained.
            autofacServiceLocatorBuilder.RegisterType<PlanningViewManager>().As<IPlanningViewManager>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<DeveloperModeManager>().As<IDeveloperModeManager>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ApplicationUpdaterService>().As<IApplicationUpdaterService>().SingleInstance();
            // The camera, file picker and permission services are built by the container and
            // shared. Unlike the objects passed in as arguments, their classes are constructed
            // here from the container's own registrations.
            autofacServiceLocatorBuilder.RegisterType<CameraService>().As<ICameraService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<FilePickerService>().As<IFilePickerService>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PermissionService>().As<IPermissionService>().SingleInstance();
            // DeviceInfo and VersionInfo are singletons built by the container. Any value they
            // read in their constructors is read once and stays fixed for the rest of the run.
            autofacServiceLocatorBuilder.RegisterType<DeviceInfo>().As<IDeviceInfo>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(exceptionChecker).As<IExceptionChecker>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<VersionInfo>().As<IVersionInfo>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterInstance(connectivity).As<IConnectivity>().SingleInstance();
            // No SingleInstance here, but RegisterInstance still always hands out the same
            // passed-in object.
            autofacServiceLocatorBuilder.RegisterInstance(applicationStoreManager).As<IApplicationStoreManager>();

            // DataSource
            autofacServiceLocatorBuilder.RegisterType<AkavacheCache>().As<IAkavacheCache>().SingleInstance();
            // Every data-source registration from here to the end of the block is SingleInstance.
            // A request or cache class and every service that uses it share one object. A cache
            // service above and the cache of the same name below are two separate singletons of
            // different classes.
            autofacServiceLocatorBuilder.RegisterType<SQLiteCache>().As<ISQLiteCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<GeocodingRequest>().As<IGeocodingRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<MatrixRequest>().As<IMatrixRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionRequest>().As<IInterventionRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentRequest>().As<IInterventionAttachmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentRequest>().As<IInterventionEquipmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCustomFieldRequest>().As<IInterventionCustomFieldRequest>().SingleInstance();
            // Like the other request classes, these are shared for the app's lifetime. Any field a
            // request object keeps between calls persists across every caller.
            autofacServiceLocatorBuilder.RegisterType<AuthenticationRequest>().As<IAuthenticationRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<UserRequest>().As<IUserRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AppointmentRequest>().As<IAppointmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventRequest>().As<IEventRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerRequest>().As<ICustomerRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentRequest>().As<ICustomerEquipmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkRequest>().As<ICustomerEquipmentMarkRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeRequest>().As<ICustomerEquipmentTypeRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentEnergyRequest>().As<ICustomerEquipmentEnergyRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryRequest>().As<ICustomerEquipmentCategoryRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentRequest>().As<ICustomerEquipmentAttachmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryRequest>().As<ICustomerHistoryRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogRequest>().As<ICatalogRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCategoryRequest>().As<IPartCategoryRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartRequest>().As<IPartRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryRequest>().As<IServiceDeliveryRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionTypeRequest>().As<IInterventionTypeRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomFieldRequest>().As<ICustomFieldRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventTypeRequest>().As<IEventTypeRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceRequest>().As<ILaborPriceRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelOptionsRequest>().As<ITravelOptionsRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageRequest>().As<ITravelPackageRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceRequest>().As<IInvoiceRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemRequest>().As<IInvoiceItemRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentRequest>().As<IInvoiceAttachmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportRequest>().As<IInterventionReportRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentRequest>().As<IInterventionReportAttachmentRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemRequest>().As<IInterventionReportItemRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<GeneralSettingsRequest>().As<IGeneralSettingsRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PlanningSettingsRequest>().As<IPlanningSettingsRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<DeletedRowRequest>().As<IDeletedRowRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<OutdatedDataRequest>().As<IOutdatedDataRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<VersionRequest>().As<IVersionRequest>().SingleInstance();
            // NetworkRequestCache shares its name with the NetworkRequestCacheService registered
            // in the services block. They are distinct singletons under different interfaces.
            autofacServiceLocatorBuilder.RegisterType<NetworkRequestCache>().As<INetworkRequestCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<MetadataCache>().As<IMetadataCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCache>().As<IInterventionCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentCache>().As<IInterventionAttachmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentCache>().As<IInterventionEquipmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCustomFieldCache>().As<IInterventionCustomFieldCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerCache>().As<ICustomerCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCache>().As<ICustomerEquipmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentMarkCache>().As<ICustomerEquipmentMarkCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentTypeCache>().As<ICustomerEquipmentTypeCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentCategoryCache>().As<ICustomerEquipmentCategoryCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentEnergyCache>().As<ICustomerEquipmentEnergyCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentCache>().As<ICustomerEquipmentAttachmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryCache>().As<ICustomerHistoryCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<UserCache>().As<IUserCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<AppointmentCache>().As<IAppointmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ActivityCache>().As<IActivityCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventCache>().As<IEventCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogCache>().As<ICatalogCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCategoryCache>().As<IPartCategoryCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCache>().As<IPartCache>().SingleInstance();
            // CatalogPicturesRequest is listed among the caches, but its place in the list has no
            // effect. Autofac resolves by interface, not by registration position.
            autofacServiceLocatorBuilder.RegisterType<CatalogPicturesRequest>().As<ICatalogPicturesRequest>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartCategoryPictureCache>().As<IPartCategoryPictureCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartPictureCache>().As<IPartPictureCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ServiceDeliveryCache>().As<IServiceDeliveryCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<LaborPriceCache>().As<ILaborPriceCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelOptionsCache>().As<ITravelOptionsCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<TravelPackageCache>().As<ITravelPackageCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionTypeCache>().As<IInterventionTypeCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomFieldCache>().As<ICustomFieldCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<EventTypeCache>().As<IEventTypeCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceCache>().As<IInvoiceCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemCache>().As<IInvoiceItemCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentCache>().As<IInvoiceAttachmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportCache>().As<IInterventionReportCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentCache>().As<IInterventionReportAttachmentCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemCache>().As<IInterventionReportItemCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<GeneralSettingsCache>().As<IGeneralSettingsCache>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PlanningSettingsCache>().As<IPlanningSettingsCache>().SingleInstance();

            // ViewModel factories
            autofacServiceLocatorBuilder.RegisterType<CustomerThumbnailViewModelFactory>().As<ICustomerThumbnailViewModelFactory>().SingleInstance();
            // Each view model factory is created once, so its constructor dependencies are fixed
            // at its first resolve. The per-dependency view models registered above are new on
            // every resolve, but a factory only receives them through its constructor once.
            autofacServiceLocatorBuilder.RegisterType<CustomerInfoViewModelFactory>().As<ICustomerInfoViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentInfoViewModelFactory>().As<ICustomerEquipmentInfoViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerEquipmentAttachmentViewModelFactory>().As<ICustomerEquipmentAttachmentViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CustomerHistoryThumbnailViewModelFactory>().As<ICustomerHistoryThumbnailViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ScheduledTaskThumbnailViewModelFactory>().As<IScheduledTaskThumbnailViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<ActivityThumbnailViewModelFactory>().As<IActivityThumbnailViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionAttachmentViewModelFactory>().As<IInterventionAttachmentViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionEquipmentViewModelFactory>().As<IInterventionEquipmentViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionCustomFieldViewModelFactory>().As<IInterventionCustomFieldViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceAttachmentViewModelFactory>().As<IInvoiceAttachmentViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InvoiceItemSummaryViewModelFactory>().As<IInvoiceItemSummaryViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportAttachmentViewModelFactory>().As<IInterventionReportAttachmentViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<InterventionReportItemSummaryViewModelFactory>().As<IInterventionReportItemSummaryViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<PartViewModelFactory>().As<IPartViewModelFactory>().SingleInstance();
            autofacServiceLocatorBuilder.RegisterType<CatalogViewModelFactory>().As<ICatalogViewModelFactory>().SingleInstance();

            // Registrations must all be made before Build; nothing added to the builder afterwards
            // reaches the container. After this call, Resolver.IsSet guards against a rebuild.
            Resolver.SetResolver(new AutofacResolver(autofacServiceLocatorBuilder.Build()));
        }

        /// <summary>
        /// Static, so it can run before a Bootstrapper exists. It touches no field and no
        /// container. AkavacheCache is registered without AutoActivate, so Build does not construct
        /// it by itself. Calling this after ConfigureResolver but before AkavacheCache is first
        /// resolved still keeps the cache name ahead of first use, unless an auto-activated view
        /// depends on it.
        /// </summary>
        public static void ConfigureCache()
        {
            // Akavache uses this name as the application name for its cache storage, so it must be
            // set before the cache is first used. Changing it points the app at a different store.
            // It is static and does not depend on ConfigureResolver.
            Registrations.Start("Velvivio");
        }

        /// <summary>
        /// Run does not call ConfigureResolver or ConfigureCache itself; the caller decides their
        /// order. Calling Run again assigns MainPage again, to whatever
        /// LocatorPage.NavigationLoginPage returns at that time.
        /// </summary>
        public void Run()
        {
            // Replaces whatever page is currently the main page, so the app always starts at the
            // login navigation page.
            _application.MainPage = LocatorPage.NavigationLoginPage;
        }

        /// <summary>
        /// Returns the visible page. Under a FlyoutPage it uses the detail page instead of the
        /// flyout shell. Inside a container such as a NavigationPage it uses that container's
        /// current page. If MainPage is null, the result is null.
        /// </summary>
        private static Page GetCurrentPage()
        {
            // Only the detail side of a FlyoutPage is considered; the flyout menu page is never
            // returned.
            Page page = Application.Current.MainPage is FlyoutPage flyoutPage
                ? flyoutPage.Detail
                : Application.Current.MainPage;

            // Only one level of container is unwrapped. A container nested inside another
            // container's current page is returned as the container itself.
            if (page is IPageContainer<Page> container)
                page = container.CurrentPage;

            // For example, suppose MainPage is a FlyoutPage whose Detail is a NavigationPage
            // showing page X. The first step yields the NavigationPage, and the container step
            // yields X. If Detail were a TabbedPage, which also implements IPageContainer<Page>,
            // the current tab would be returned instead. A NavigationPage inside that tab would
            // come back as the NavigationPage itself.
            return page;
        }
    }
}
