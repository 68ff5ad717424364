/*
 * Builds the request objects sent to the server, one builder per kind of resource. Each returns an
 * IHttpRequest carrying the request type, base address, relative URL, body content and the ids of
 * the records involved. Every builder stamps CreationTicks from DateTime.Now at the moment it is
 * called. The builders keep no state, so they can be called in any order. Overloaded names are
 * chosen by their argument types, and CheckIfBodyEmpty and, where present, AllowCachedRequests are
 * copied straight into the request.
 */
namespace Velvivio.Model.HttpRequest.Base
{
    using System;

    public static class HttpRequestFactory
    {
        #region CALENDAR APPOINTMENT

        /// <summary>
        /// Appointment requests carry both the intervention id and the appointment id. Unlike most
        /// builders here, checkIfBodyEmpty has no default and must be passed.
        /// </summary>
        public static IHttpRequest CreateAppointment(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid interventionId, Guid appointmentId, bool checkIfBodyEmpty)
        {
            // CreationTicks counts 100-nanosecond units, so two calls one second apart differ by
            // 10,000,000. It follows the local clock, so a clock or time-zone change shifts it.
            return new HttpAppointmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionId = interventionId,
                AppointmentId = appointmentId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region CUSTOMER

        /// <summary>
        /// Customer requests identify only the customer; checkIfBodyEmpty defaults to true, as in
        /// most builders below.
        /// </summary>
        public static IHttpRequest CreateCustomer(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid customerId, bool checkIfBodyEmpty = true)
        {
            return new HttpCustomerRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                CustomerId = customerId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region EVENT

        /// <summary>
        /// Event requests carry only the event id, and checkIfBodyEmpty defaults to true. The
        /// content string is stored exactly as given, empty or not.
        /// </summary>
        public static IHttpRequest CreateEvent(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid eventId, bool checkIfBodyEmpty = true)
        {
            return new HttpEventRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                EventId = eventId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region INTERVENTION

        /// <summary>
        /// Builds an intervention request with no appointment: AppointmentId is set to null
        /// explicitly. A call with six arguments, or with a bool as the seventh, binds here,
        /// because a bool cannot convert to the Guid the other overload expects.
        /// </summary>
        public static IHttpRequest CreateIntervention(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid interventionId, Guid customerId, bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionId = interventionId,
                CustomerId = customerId,
                AppointmentId = null,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        /// <summary>
        /// Builds the same request tied to an appointment. A Guid as the seventh argument selects
        /// this overload, and any bool after it sets checkIfBodyEmpty.
        /// </summary>
        public static IHttpRequest CreateIntervention(RequestTypeEnum type, 
                                                      Uri baseAddress, 
                                                      string requestUrl, 
                                                      string content, 
                                                      Guid interventionId, 
                                                      Guid customerId, 
                                                      Guid appointmentId, 
                                                      bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionId = interventionId,
                CustomerId = customerId,
                AppointmentId = appointmentId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region INTERVENTION ATTACHMENT

        /// <summary>
        /// Intervention attachment requests take the attachment id before the owning intervention
        /// id. Swapping the two Guids still compiles but records them the wrong way round.
        /// </summary>
        public static IHttpRequest CreateInterventionAttachment(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid attachmentId, Guid interventionId, bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionAttachmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                AttachmentId = attachmentId,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region INTERVENTION EQUIPMENT

        /// <summary>
        /// Equipment on an intervention uses the same order: the equipment id first, then the
        /// intervention id; checkIfBodyEmpty defaults to true.
        /// </summary>
        public static IHttpRequest CreateInterventionEquipment(RequestTypeEnum type,
                                                               Uri baseAddress,
                                                               string requestUrl,
                                                               string content,
                                                               Guid equipmentId,
                                                               Guid interventionId,
                                                               bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionEquipmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                EquipmentId = equipmentId,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region INTERVENTION CUSTOM FIELD

        /// <summary>
        /// Custom fields are identified by their internal name string rather than a Guid, together
        /// with the owning intervention id.
        /// </summary>
        public static IHttpRequest CreateInterventionCustomField(RequestTypeEnum type,
                                                                 Uri baseAddress,
                                                                 string requestUrl,
                                                                 string content,
                                                                 string internalName,
                                                                 Guid interventionId,
                                                                 bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionCustomFieldRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InternalName = internalName,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region INVOICE

        /// <summary>
        /// Invoice request with body content; allowCachedRequests defaults to true here, the
        /// opposite of the intervention report builder below.
        /// </summary>
        public static IHttpRequest CreateInvoice(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid invoiceId, bool checkIfBodyEmpty = true, bool allowCachedRequests = true)
        {
            return new HttpInvoiceRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InvoiceId = invoiceId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
                AllowCachedRequests = allowCachedRequests,
            };
        }

        /// <summary>
        /// Body-less invoice request: Content is always the empty string and both flags must be
        /// given. A Guid as the fourth argument binds here, while a string content binds to the
        /// overload above.
        /// </summary>
        public static IHttpRequest CreateInvoice(RequestTypeEnum type, Uri baseAddress, string requestUrl, Guid invoiceId, bool checkIfBodyEmpty, bool allowCachedRequests)
        {
            return new HttpInvoiceRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = string.Empty,
                InvoiceId = invoiceId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
                AllowCachedRequests = allowCachedRequests,
            };
        }

        /// <summary>
        /// Invoice linked to an intervention. AllowCachedRequests is always true and the caller
        /// cannot choose it, and checkIfBodyEmpty has no default.
        /// </summary>
        public static IHttpRequest CreateInvoiceForIntervention(RequestTypeEnum type, 
                                                                Uri baseAddress, 
                                                                string requestUrl, 
                                                                string content, 
                                                                Guid invoiceId, 
                                                                Guid interventionId, 
                                                                bool checkIfBodyEmpty)
        {
            return new HttpInvoiceForInterventionRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InvoiceId = invoiceId,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
                AllowCachedRequests = true,
            };
        }
        #endregion

        #region INVOICE ITEM

        /// <summary>
        /// Invoice line item with the id of its invoice; this builder doesn't assign
        /// AllowCachedRequests, unlike the invoice builders above.
        /// </summary>
        public static IHttpRequest CreateInvoiceItem(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid invoiceItemId, Guid invoiceId, bool checkIfBodyEmpty = true)
        {
            return new HttpInvoiceItemRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InvoiceItemId = invoiceItemId,
                InvoiceId = invoiceId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region INVOICE ATTACHMENT

        /// <summary>
        /// Invoice attachment, with the attachment id first and the invoice id second;
        /// checkIfBodyEmpty must be passed.
        /// </summary>
        public static IHttpRequest CreateInvoiceAttachment(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid attachmentId, Guid invoiceId, bool checkIfBodyEmpty)
        {
            return new HttpInvoiceAttachmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                AttachmentId = attachmentId,
                InvoiceId = invoiceId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region INTERVENTION REPORT

        /// <summary>
        /// Intervention report with body content; allowCachedRequests defaults to false, unlike the
        /// invoice builders, and checkIfBodyEmpty defaults to true.
        /// </summary>
        public static IHttpRequest CreateInterventionReport(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid interventionReportId, Guid interventionId, bool checkIfBodyEmpty = true, bool allowCachedRequests = false)
        {
            return new HttpInterventionReportRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionReportId = interventionReportId,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
                AllowCachedRequests = allowCachedRequests,
            };
        }

        /// <summary>
        /// Body-less report request identified by the report id. Content is the empty string and
        /// both flags are required. As with invoices, the fourth argument picks the overload: a
        /// Guid binds here, a string binds above.
        /// </summary>
        public static IHttpRequest CreateInterventionReport(RequestTypeEnum type, Uri baseAddress, string requestUrl, Guid interventionReportId, bool checkIfBodyEmpty, bool allowCachedRequests)
        {
            return new HttpInterventionReportRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = string.Empty,
                InterventionReportId = interventionReportId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
                AllowCachedRequests = allowCachedRequests,
            };
        }

        /// <summary>
        /// A report-to-invoice transfer carries three ids in parameter order: the report, the
        /// target invoice and the intervention. AllowCachedRequests isn't assigned.
        /// </summary>
        public static IHttpRequest TransferInterventionReportToInvoice(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid interventionReportId, Guid invoiceId, Guid interventionId, bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionReportTransferRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionReportId = interventionReportId,
                InvoiceId = invoiceId,
                InterventionId = interventionId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region INTERVENTION REPORT ITEM

        /// <summary>
        /// Report line item with the id of its report; checkIfBodyEmpty must be passed.
        /// </summary>
        public static IHttpRequest CreateInterventionReportItem(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid interventionReportItemId, Guid interventionReportId, bool checkIfBodyEmpty)
        {
            return new HttpInterventionReportItemRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                InterventionReportItemId = interventionReportItemId,
                InterventionReportId = interventionReportId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region INTERVENTION REPORT ATTACHMENT

        /// <summary>
        /// Report attachment, with the attachment id first and the report id second;
        /// checkIfBodyEmpty defaults to true.
        /// </summary>
        public static IHttpRequest CreateInterventionReportAttachment(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid attachmentId, Guid interventionReportId, bool checkIfBodyEmpty = true)
        {
            return new HttpInterventionReportAttachmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                AttachmentId = attachmentId,
                InterventionReportId = interventionReportId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region CUSTOMER EQUIPMENT

        /// <summary>
        /// Customer equipment carries its own id and the customer id, plus optional mark, type and
        /// category ids. These are copied as given, null included, and checkIfBodyEmpty has no
        /// default.
        /// </summary>
        public static IHttpRequest CreateCustomerEquipment(RequestTypeEnum type, 
                                                           Uri baseAddress, 
                                                           string requestUrl, 
                                                           string content, 
                                                           Guid equipmentId, 
                                                           Guid customerId, 
                                                           Guid? markId, 
                                                           Guid? typeId, 
                                                           Guid? categoryId, 
                                                           bool checkIfBodyEmpty)
        {
            return new HttpCustomerEquipmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                EquipmentId = equipmentId,
                CustomerId = customerId,
                MarkId = markId,
                TypeId = typeId,
                CategoryId = categoryId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion

        #region CUSTOMER EQUIPMENT ATTACHMENT

        /// <summary>
        /// Equipment attachment names the whole chain in order: the attachment, the equipment and
        /// the customer ids.
        /// </summary>
        public static IHttpRequest CreateCustomerEquipmentAttachment(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid attachmentId, Guid equipmentId, Guid customerId, bool checkIfBodyEmpty)
        {
            return new HttpCustomerEquipmentAttachmentRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                AttachmentId = attachmentId,
                EquipmentId = equipmentId,
                CustomerId = customerId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region CUSTOMER EQUIPMENT MARK

        /// <summary>
        /// Equipment mark requests carry only the mark id; checkIfBodyEmpty must be passed.
        /// </summary>
        public static IHttpRequest CreateCustomerEquipmentMark(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid markId, bool checkIfBodyEmpty)
        {
            return new HttpCustomerEquipmentMarkRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                MarkId = markId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region CUSTOMER EQUIPMENT TYPE

        /// <summary>
        /// Equipment type requests carry the type id first and a mark id second.
        /// </summary>
        public static IHttpRequest CreateCustomerEquipmentType(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid typeId, Guid markId, bool checkIfBodyEmpty)
        {
            return new HttpCustomerEquipmentTypeRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                TypeId = typeId,
                MarkId = markId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }

        #endregion

        #region CUSTOMER EQUIPMENT CATEGORY

        /// <summary>
        /// Equipment category requests carry only the category id; checkIfBodyEmpty must be passed.
        /// </summary>
        public static IHttpRequest CreateCustomerEquipmentCategory(RequestTypeEnum type, Uri baseAddress, string requestUrl, string content, Guid categoryId, bool checkIfBodyEmpty)
        {
            return new HttpCustomerEquipmentCategoryRequest
            {
                CreationTicks = DateTime.Now.Ticks,
                Type = type,
                BaseAddress = baseAddress,
                RequestUrl = requestUrl,
                Content = content,
                CategoryId = categoryId,
                CheckIfBodyEmpty = checkIfBodyEmpty,
            };
        }
        #endregion
    }
}
