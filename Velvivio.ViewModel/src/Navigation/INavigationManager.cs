/*
 * Declares the navigation contract for opening pages, popups and modal views across interventions,
 * invoices, intervention reports, customers, equipment, catalogs, calendar and settings, plus back
 * navigation and popup closing. Most members return a Task so callers can await the transition. A
 * few popup show and close methods are void and give no completion to wait on. Many parameters
 * have default values. Because the defaults are declared on the interface, a call made through an
 * INavigationManager reference uses them even if an implementation declares different ones.
 */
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
using Velvivio.Model.Intervention.Equipment;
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
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Appointment;
using Velvivio.ViewModel.Customer;
using Velvivio.ViewModel.Event;
using Velvivio.ViewModel.Intervention;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.ViewModel.Intervention.Detail;
using Velvivio.ViewModel.Invoice.Attachment;
using Velvivio.ViewModel.Invoice.Item;
using Velvivio.ViewModel.InterventionReport.Attachment;
using Velvivio.ViewModel.InterventionReport.Item;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Velvivio.ViewModel.Navigation
{
    public interface INavigationManager
    {
        /// <summary>
        /// Only a getter is exposed, so callers cannot set this flag through the contract.
        /// </summary>
        bool IsInterventionMapDetailPopupDisplayed { get; }

        /// <summary>
        /// Both IsLast overloads restrict their type arguments to reference types, and the second
        /// lets a caller name two types in one call.
        /// </summary>
        bool IsLast<T1>() where T1 : class;
        bool IsLast<T1, T2>() where T1 : class where T2 : class;

        Task ShowPrevious<T>();
        /// <summary>
        /// backCounter defaults to 1 here and in ShowModalPrevious, so a call without arguments
        /// passes 1.
        /// </summary>
        Task ShowPrevious(int backCounter = 1);
        Task ShowModalPrevious(int backCounter = 1);
        Task ShowHome(bool animated = true);

        Task ShowInterventionsMap();
        /// <summary>
        /// The caller supplies an asynchronous callback that receives an ICustomerInfo, and it
        /// returns a Task so the callback can await work of its own.
        /// </summary>
        Task ShowSearchCustomer(Func<ICustomerInfo, Task> callbackCustomerSelected);
        /// <summary>
        /// callbackGoToView defaults to null, so callers that omit it hand the implementation a
        /// null delegate.
        /// </summary>
        Task ShowCreateIntervention(ICustomerInfo customerSelected, ICalendarDate calendarDate, Func<Task> callbackGoToView = null);
        Task ShowCreateEvent(ICalendarDate calendarDate);

        Task ShowCatalogs();
        /// <summary>
        /// replaceCurrentView defaults to false here and on both edit-attachment methods for
        /// invoices and intervention reports.
        /// </summary>
        Task ShowCatalog(ICatalog catalog, bool replaceCurrentView = false);

        Task ShowPartSearch(bool isSelectMode = false);
        Task ShowPartCard(IPart part);

        /// <summary>
        /// isSelectMode defaults to false here, in ShowPartSearch and in
        /// ShowTravelPackagesSearchView. ShowLaborPricesSearchView declares no default, so every
        /// call to it must pass the flag.
        /// </summary>
        Task ShowServiceDeliveriesSearchView(bool isSelectMode = false);
        Task ShowLaborPricesSearchView(bool isSelectMode);
        Task ShowTravelPackagesSearchView(bool isSelectMode = false, bool showCalcuatedPackage = false);

        Task ShowPartManufacturers(string manufacturerSearched);

        void ShowEventCommentPopup(IUser connectedUser, IEvent @event);

        Task ShowInterventionSummaryPopup(IIntervention intervention);
        /// <summary>
        /// This method and ShowInterventionDetailPopup are void, unlike
        /// ShowInterventionSummaryPopup above, so callers cannot await them.
        /// </summary>
        void ShowInterventionMapDetailPopup(IIntervention intervention);
        void ShowInterventionDetailPopup(IIntervention intervention);

        Task ShowInterventionAttachmentValidationPopup(string path, string name, IList<IInterventionAttachmentInfo> attachments);
        Task ShowInterventionEquipmentValidationPopup(IUser connectedUser, IIntervention intervention, IList<Guid> equipmentIds);

        Task ShowEditInterventionAttachmentPopup(IInterventionAttachmentInfo attachment);
        Task ShowEditCustomerEquipmentPopup(Guid customerId, ICustomerEquipmentInfo info);

        Task ShowSignature(string customerName);

        /// <summary>
        /// Invoice and intervention report members mirror each other: reorder, edit, PDF, add item,
        /// update item, attachment validation, attachment edit and attachment list appear for both.
        /// </summary>
        Task ShowReorderInvoiceItems(Guid invoiceId, IList<IInvoiceItem> items, IUser connectedUser);
        Task ShowEditInvoice(Guid invoiceId, ViewSourceEnum viewSource);
        Task ShowInvoicePdf(Guid invoiceId);
        /// <summary>
        /// Only the invoice item methods take tax rates and an intervention type. The report item
        /// counterparts take just the item type and isMultiRepairmen.
        /// </summary>
        Task ShowInvoiceAddItem(Guid invoiceId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen);
        /// <summary>
        /// Update differs from add only by the extra invoiceItemId Guid.
        /// </summary>
        Task ShowInvoiceUpdateItem(Guid invoiceId, Guid invoiceItemId, InvoiceItemTypeEnum type, IList<float> taxRates, IInterventionType interventionType, bool isMultiRepairmen);

        Task ShowInvoiceAttachmentValidation(string path, string name, bool isPicture, IList<IInvoiceAttachmentInfo> attachments);
        Task ShowEditInvoiceAttachment(IInvoiceAttachmentInfo attachment, bool replaceCurrentView = false);
        Task ShowInvoiceAttachments(Guid invoiceId);

        Task ShowReorderInterventionReportItems(Guid interventionReportId, IList<IInterventionReportItem> items, IUser connectedUser);
        Task ShowEditInterventionReport(Guid interventionReportId, ViewSourceEnum viewSource);
        Task ShowInterventionReportAddItem(Guid interventionReportId, InterventionReportItemTypeEnum type, bool isMultiRepairmen);
        Task ShowInterventionReportUpdateItem(Guid interventionReportId, Guid interventionReportItemId, InterventionReportItemTypeEnum type, bool isMultiRepairmen);

        Task ShowInterventionReportAttachmentValidation(string path, string name, bool isPicture, IList<IInterventionReportAttachmentInfo> attachments);
        Task ShowEditInterventionReportAttachment(IInterventionReportAttachmentInfo attachment, bool replaceCurrentView = false);
        Task ShowInterventionReportAttachments(Guid interventionReportId);

        Task ShowInterventionReportPdf(Guid interventionReportId);

        /// <summary>
        /// Content arrives as a Stream rather than a path, and showAsPopup defaults to false.
        /// </summary>
        Task ShowEditAttachmentContentPdf(Stream content, bool showAsPopup = false);

        Task ShowCustomer(Guid customerId);
        Task ShowCreateCustomer();
        Task ShowCreateCustomerEquipment(Guid customerId);
        Task ShowEditCustomerEquipment(Guid customerId, ICustomerEquipmentInfo info, bool isEditing);
        Task ShowCustomerMap(ICustomerInfo customer);
        /// <summary>
        /// showAsPopup has no default on either equipment attachment method, so callers must always
        /// choose.
        /// </summary>
        Task ShowEquipmentAttachments(Guid customerId, Guid equipmentId, bool showAsPopup);
        Task ShowEquipmentAttachmentValidation(string path, string name, IList<ICustomerEquipmentAttachmentInfo> attachments, bool showAsPopup);

        Task ShowAddEquipmentMark();
        /// <summary>
        /// Adding a type takes a mark id and name, while adding a mark or a category takes no
        /// arguments.
        /// </summary>
        Task ShowAddEquipmentType(Guid markId, string markName);
        Task ShowAddEquipmentCategory();

        Task ShowSettings();
        Task ShowAdvancedSettings();
        Task ShowAdvancedCustomerSearchSettings();

        Task ShowActivity();

        /// <summary>
        /// If callers pass only the intervention, appointmentToUpdate is null,
        /// showCurrentIntervention is false and showAppointmentIsInParameter is true.
        /// </summary>
        Task ShowCalendarForIntervention(IIntervention intervention, IAppointment appointmentToUpdate = null, bool showCurrentIntervention = false, bool showAppointmentIsInParameter = true);
        Task ShowCalendarForEvent();
        Task ShowCalendar();
        /// <summary>
        /// Both add-appointment methods take a selected date and a list of calendar scheduled
        /// tasks. Here appointmentToUpdate has no default, unlike ShowCalendarForIntervention.
        /// </summary>
        Task ShowAddAppointmentForIntervention(IIntervention intervention, IAppointment appointmentToUpdate, DateTime selectedDate, IList<CalendarScheduledTask> appointments);
        Task ShowAddAppointmentForEvent(DateTime selectedDate, IList<CalendarScheduledTask> appointments);

        Task ShowLogs();
        Task ShowNetworkRequestCache();

        /// <summary>
        /// isOnlyHidden defaults to false. This method and ClosePopup are void, while
        /// CloseLastPopupDisplayed returns a Task.
        /// </summary>
        void CloseInterventionMapDetailPopup(bool isOnlyHidden = false);
        void ClosePopup();
        Task CloseLastPopupDisplayed();

        void ShowChangelogPopup(UpdateTypeEnum type);
        void CloseChangelogPopup();
        Task ShowCountrySelectorPopup(CountryModel countrySelected, ICommand countrySelectedCommand);
        Task ShowRegister();
    }
}
