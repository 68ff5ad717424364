/*
 * Sends a persisted queue of outgoing HTTP requests to the server one at a time, in queue order,
 * and coordinates with other callers through the static NetworkRequestCache.Semaphore.
 * TryExecuteAll takes the semaphore and handles the empty-queue and new-environment cases. It then
 * loads the ids of documents marked as merged and hands the queue head to InternalTryExecute,
 * which sends it and moves on to the next request only when the outcome allows removing the
 * current one. Failed requests collect in _errorRequests, which RequestBase.CanBeExecuted receives
 * for each later request. After each pass, and on every CachedRequestsUpdated event, the stored
 * sending status switches between Success and Incomplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource;
using Velvivio.DataSource.Cache.Appointment;
using Velvivio.DataSource.Cache.Intervention;
using Velvivio.DataSource.Cache.Intervention.Attachment;
using Velvivio.DataSource.Cache.Intervention.CustomField;
using Velvivio.DataSource.Cache.Intervention.Equipment;
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.Cache.InterventionReport.Attachment;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Cache.Invoice.Attachment;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.HttpRequest;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.HttpRequest.Extensions;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.InterventionReport.Json;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.Invoice.Json;
using Velvivio.Model.Synchronization;
using Velvivio.Resource;
using Velvivio.Service.Authentication;
using Velvivio.Service.Cache.Metadata;
using Velvivio.Service.InterventionReport;
using Velvivio.Service.InterventionReport.Attachment;
using Velvivio.Service.Invoice;
using Velvivio.Service.Invoice.Attachment;
using Velvivio.Service.Messaging.Synchronization;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Polly;
using Xamarin.Essentials;

namespace Velvivio.Service.Cache.Network
{
    public partial class NetworkRequestCacheService : INetworkRequestCacheService
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IAuthenticationService _authenticationService;
        private readonly ISettingsService _settingsService;

        private readonly IInterventionCache _interventionCache;
        private readonly IInterventionCustomFieldCache _customFieldCache;
        private readonly IAppointmentCache _appointmentCache;
        private readonly IInterventionAttachmentCache _attachmentCache;
        private readonly IInterventionEquipmentCache _equipmentCache;

        private readonly IInterventionReportService _interventionReportService;
        private readonly IInterventionReportItemService _interventionReportItemService;
        private readonly IInterventionReportAttachmentService _interventionReportAttachmentService;
        
        private readonly IInterventionReportCache _interventionReportCache;
        private readonly IInterventionReportItemCache _interventionReportItemCache;
        private readonly IInterventionReportAttachmentCache _interventionReportAttachmentCache;

        private readonly IInvoiceService _invoiceService;
        private readonly IInvoiceItemService _invoiceItemService;
        private readonly IInvoiceAttachmentService _invoiceAttachmentService;

        private readonly IInvoiceCache _invoiceCache;
        private readonly IInvoiceItemCache _invoiceItemCache;
        private readonly IInvoiceAttachmentCache _invoiceAttachmentCache;

        private readonly ISynchronizationMessagingService _synchronizationMessagingService;
        private readonly IApplicationMessagingService _applicationMessagingService;

        private readonly IMetadataCacheService _metadataCacheService;

        private readonly INetworkRequestCache _networkRequestCache;

        private readonly IExceptionChecker _exceptionChecker;
        private readonly IConnectivity _connectivity;
        private readonly IUserMessageManager _userMessageManager;
        private readonly IEnvironment _environment;

        /// <summary>
        /// Requests that failed, were refused by RequestBase.CanBeExecuted or found no network
        /// during the current pass. It is cleared at the start of each TryExecuteAll pass and
        /// passed to CanBeExecuted before every send, so a request recorded here affects every
        /// request after it in the same pass.
        /// </summary>
        private readonly IList<IHttpRequest> _errorRequests;
        /// <summary>
        /// Document ids (intervention report or invoice ids) for which queued requests are dropped
        /// unsent. It is loaded from and written back to the request cache around each pass, and
        /// TryExecuteAll replaces the list object rather than only mutating it.
        /// </summary>
        private List<Guid> _mergedDocumentIds;

        public NetworkRequestCacheService(
            IHttpClientFactory httpClientFactory,
            IAuthenticationService authenticationService,
            ISettingsService settingsService,
            IInterventionCache interventionCache,
            IInterventionCustomFieldCache customFieldCache,
            IAppointmentCache appointmentCache,
            IInterventionAttachmentCache attachmentCache,
            IInterventionEquipmentCache equipmentCache,
            IInterventionReportService interventionReportService,
            IInterventionReportItemService interventionReportItemService,
            IInterventionReportAttachmentService interventionReportAttachmentService,
            IInterventionReportCache interventionReportCache,
            IInterventionReportItemCache interventionReportItemCache,
            IInterventionReportAttachmentCache interventionReportAttachmentCache,
            IInvoiceService invoiceService,
            IInvoiceItemService invoiceItemService,
            IInvoiceAttachmentService invoiceAttachmentService,
            IInvoiceCache invoiceCache,
            IInvoiceItemCache invoiceItemCache,
            IInvoiceAttachmentCache invoiceAttachmentCache,
            ISynchronizationMessagingService synchronizationMessagingService,
            IApplicationMessagingService applicationMessagingService,
            IMetadataCacheService metadataCacheService,
            INetworkRequestCache networkRequestCache,
            IExceptionChecker exceptionChecker,
            IConnectivity connectivity,
            IUserMessageManager userMessageManager,
            IEnvironment environment)
        {
            _httpClientFactory = httpClientFactory;
            _authenticationService = authenticationService;
            _settingsService = settingsService;

            _interventionCache = interventionCache;
            _customFieldCache = customFieldCache;
            _appointmentCache = appointmentCache;
            _attachmentCache = attachmentCache;
            _equipmentCache = equipmentCache;

            _interventionReportService = interventionReportService;
            _interventionReportItemService = interventionReportItemService;
            _interventionReportAttachmentService = interventionReportAttachmentService;

            _interventionReportCache = interventionReportCache;
            _interventionReportItemCache = interventionReportItemCache;
            _interventionReportAttachmentCache = interventionReportAttachmentCache;

            _invoiceService = invoiceService;
            _invoiceItemService = invoiceItemService;
            _invoiceAttachmentService = invoiceAttachmentService;

            _invoiceCache = invoiceCache;
            _invoiceItemCache = invoiceItemCache;
            _invoiceAttachmentCache = invoiceAttachmentCache;

            _synchronizationMessagingService = synchronizationMessagingService;
            _applicationMessagingService = applicationMessagingService;

            _metadataCacheService = metadataCacheService;

            _networkRequestCache = networkRequestCache;

            _exceptionChecker = exceptionChecker;
            _connectivity = connectivity;
            _userMessageManager = userMessageManager;
            _environment = environment;

            _errorRequests = new List<IHttpRequest>();
            _mergedDocumentIds = new List<Guid>();

            // Because of this subscription, every update notification from the cache drives
            // UpdateSynchronizationState, even outside a TryExecuteAll pass.
            _networkRequestCache.CachedRequestsUpdated += CachedRequestsUpdated;
        }

        /// <summary>
        /// Runs one synchronization pass. The semaphore is static on NetworkRequestCache, so the
        /// pass excludes the other locked methods here and any other user of that semaphore. If the
        /// semaphore is not obtained within 1000 ms, the pass is skipped silently rather than
        /// retried.
        /// </summary>
        public async Task TryExecuteAll()
        {
            if (!await NetworkRequestCache.Semaphore.WaitAsync(1000))
            {
                return;
            }

            try
            {
                // When the queue is empty, the merged ids are cleared both in memory and in the
                // cache so none carry into later passes, and the status is reported as Success.
                if (await _networkRequestCache.IsEmpty())
                {
                    _mergedDocumentIds.Clear();
                    await _networkRequestCache.RemoveMergedDocumentIds();

                    await UpdateSynchronizationState(true);

                    return;
                }

                // For a new environment, every queued request is discarded unsent and the status
                // becomes Success. RemoveAll takes no lock, so calling it while this pass holds
                // the semaphore cannot wait on itself.
                if (await _metadataCacheService.IsNewEnvironment())
                {
                    await RemoveAll();
                    await UpdateSynchronizationState(true);
                    return;
                }

                // In read-only mode nothing is sent and the stored status is left as it was. A 423
                // response in InternalTryExecute is one place that switches this mode on.
                if (Configuration.IsReadonly)
                {
                    return;
                }

                // The error list covers a single pass, so requests held back in an earlier pass
                // are evaluated again from scratch.
                _errorRequests.Clear();

                _mergedDocumentIds = await _networkRequestCache.GetMergedDocumentIds();

                // Peek does not remove the head. Removal happens only through Dequeue inside
                // InternalTryExecute, after the outcome is known.
                var queue = await _networkRequestCache.Peek();
                
                await InternalTryExecute(queue);

                // The list is written back after processing so that any change made to it during
                // the pass persists for the next pass.
                await _networkRequestCache.SetMergedDocumentIds(_mergedDocumentIds);

                // The status is recomputed from the real queue after the pass. For example, if a
                // 503 stopped the chain with three requests left, the status becomes Incomplete.
                var isRequestCacheIsEmpty = await _networkRequestCache.IsEmpty();

                await UpdateSynchronizationState(isRequestCacheIsEmpty);
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// On a lock timeout this returns false rather than throwing, so a busy queue reads as not
        /// empty.
        /// </summary>
        public async Task<bool> IsEmpty()
        {
            if (!await NetworkRequestCache.Semaphore.WaitAsync(1000))
            {
                return false;
            }

            try
            {
                return await _networkRequestCache.IsEmpty();
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// Takes no lock, so it is safe to call from code that already holds
        /// NetworkRequestCache.Semaphore.
        /// </summary>
        public async Task RemoveAll()
        {
            await _networkRequestCache.RemoveAll();
        }

        /// <summary>
        /// Takes no lock and returns a new list, so changes to the returned list do not touch the
        /// cache.
        /// </summary>
        public async Task<List<IHttpRequest>> GetAll()
        {
            var httpRequests = await _networkRequestCache.Get();
            return httpRequests.ToList();
        }

        /// <summary>
        /// A Left result means either that the lock was not obtained within 1000 ms or that the
        /// queue had no head; InternalTryExecute treats a Left from Peek as an empty queue.
        /// </summary>
        public async Task<IRight<IHttpRequest>> GetFirst()
        {
            if (!await NetworkRequestCache.Semaphore.WaitAsync(1000))
            {
                return Either.Left<IHttpRequest>();
            }

            try
            {
                return await _networkRequestCache.Peek();
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// This has the same Left semantics as GetFirst. It removes the head without sending it.
        /// </summary>
        public async Task<IRight<IHttpRequest>> RemoveFirst()
        {
            if (!await NetworkRequestCache.Semaphore.WaitAsync(1000))
            {
                return Either.Left<IHttpRequest>();
            }

            try
            {
                return await _networkRequestCache.Dequeue();
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// Unlike the other locked methods, this waits on the semaphore with no timeout, so it can
        /// block for a whole TryExecuteAll pass. It matches only IHttpInvoiceRequest entries, so
        /// queued invoice item or attachment requests for the same invoice do not count.
        /// </summary>
        public async Task<bool> IsInvoiceExist(Guid invoiceId)
        {
            await NetworkRequestCache.Semaphore.WaitAsync();

            try
            {
                return await _networkRequestCache.IsExist(request =>
                {
                    if (!(request is IHttpInvoiceRequest httpInvoiceRequest))
                    {
                        return false;
                    }
                    
                    return httpInvoiceRequest.InvoiceId == invoiceId;
                });
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// This waits without a timeout, like IsInvoiceExist, and matches only
        /// IHttpInterventionReportRequest entries, not item, attachment or transfer requests.
        /// </summary>
        public async Task<bool> IsInterventionReportExist(Guid interventionReportId)
        {
            await NetworkRequestCache.Semaphore.WaitAsync();

            try
            {
                return await _networkRequestCache.IsExist(request =>
                {
                    if (!(request is IHttpInterventionReportRequest httpInterventionReportRequest))
                    {
                        return false;
                    }
                    
                    return httpInterventionReportRequest.InterventionReportId == interventionReportId;
                });
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// Handles the queue head, then recurses on the new head for as long as each outcome allows
        /// dequeuing. The chain stops at the first request that must stay queued, and every request
        /// behind it waits for a later pass.
        /// </summary>
        private async Task InternalTryExecute(IRight<IHttpRequest> httpRequest)
        {
            // A Left from Peek means the queue is empty, which ends the recursion.
            if (httpRequest.IsLeft)
            {
                return;
            }

            // Requests that belong to a document in the merged list are removed without being
            // sent, and the chain continues with the next head.
            if (_mergedDocumentIds.Any() && IsAlreadyMerged(httpRequest.R))
            {
                await _networkRequestCache.Dequeue();
                var queue = await _networkRequestCache.Peek();
                await InternalTryExecute(queue);
                return;
            }

            // Requests with an Unknown type, an empty URL, or an empty body where CheckIfBodyEmpty
            // demands one are removed unsent, so they cannot hold the queue head.
            if (httpRequest.R.Type == RequestTypeEnum.Unknown || httpRequest.R.RequestUrl.IsNullOrEmpty() ||
                (httpRequest.R.CheckIfBodyEmpty && httpRequest.R.Content.IsNullOrEmpty()))
            {
                await _networkRequestCache.Dequeue();
                var queue = await _networkRequestCache.Peek();
                await InternalTryExecute(queue);
                return;
            }

            // This stays false on every early return, which leaves the request at the head and
            // ends the pass. Only the finally block acts on it.
            var isContinue = false;

            try
            {
                // A refused request is itself added to the error list and stays queued, and
                // returning with isContinue false ends the pass here.
                if (!RequestBase.CanBeExecuted(_errorRequests, httpRequest.R))
                {
                    _errorRequests.Add(httpRequest.R);
                    return;
                }

                // The device must report Internet or ConstrainedInternet access, and only then is
                // the request's BaseAddress probed. If either check fails, the request stays
                // queued and the pass ends.
                var isDisabled = !Connectivity.NetworkAccess.IsIn(
                    NetworkAccess.Internet,
                    NetworkAccess.ConstrainedInternet);

                if (!isDisabled)
                {
                    isDisabled = !await _connectivity.IsRemoteReachable(httpRequest.R.BaseAddress);
                }

                if (isDisabled)
                {
                    _errorRequests.Add(httpRequest.R);
                    return;
                }

                var token = await _authenticationService.GetToken(true);

                // The policy re-runs the call when the result is Left with status 401, using
                // GetTokenAsString(false) for the new token. On every attempt the lambda reads the
                // token from the Polly context under the key "token", which BuildPolicyContext
                // seeds, so the key must match on both sides. If the key is missing, the request
                // is sent with an empty token.
                var httpResult = await RequestPolicy
                    .RefreshTokenPolicy<ILeft<Model.Authentication.HttpResult<object>>>(r => r.IsLeft && r.L.Status == 401, () => _authenticationService.GetTokenAsString(false))
                    .ExecuteAsync(async context =>
                    {
                        var tokenAsString = string.Empty;
                        if (context.ContainsKey("token"))
                        {
                            tokenAsString = context["token"].ToString();
                        }
                        var response = await httpRequest.R.Execute(_httpClientFactory, tokenAsString).ConfigureAwait(false);
                        return await response.ReadAs<object>().ConfigureAwait(false);
                    }, BuildPolicyContext(token.Value));

                // Returning here still runs the finally block, which dequeues this request and
                // moves on to the next one.
                if (httpResult.IsRight)
                {
                    isContinue = true;
                    return;
                }

                // Every non-success is recorded before the status is examined, including statuses
                // after which the request is dropped, so CanBeExecuted sees it for the rest of the
                // pass.
                _errorRequests.Add(httpRequest.R);

                // Statuses 400, 421, 422 and 500 drop the request and continue. For 409,
                // MergeData's result decides whether to continue. Statuses 423 and 503, and any
                // status not listed, keep the request at the head and end the pass.
                switch (httpResult.L.Status)
                {
                    case 400:
                        isContinue = true;
                        break;
                    case 409:
                        isContinue = await MergeData(httpResult.L, httpRequest.R);
                        break;
                    case 421:
                        isContinue = true;
                        break;
                    case 422:
                        isContinue = true;
                        break;
                    case 500:
                        isContinue = true;
                        break;
                    case 423:
                        // The readonly flag is set on every 423 response, but the readonly-status
                        // message and the maintenance dialog are raised only when the mode was
                        // previously off, so repeated 423s show one alert.
                        var previousReadOnlyMode = Configuration.IsReadonly;

                        Configuration.IsReadonly = true;

                        if (!previousReadOnlyMode)
                        {
                            _applicationMessagingService.OnUpdateReadonlyModeStatus(this);

                            _userMessageManager.Dialog.DisplayAlert(
                                AppResources.MaintenanceInProgress,
                                AppResources.YouCanUseVelvivioInReadonlyOnly,
                                AppResources.Ok);
                        }

                        break;
                    case 503:
                        break;
                }
            }
            catch (Exception exception)
            {
                _errorRequests.Add(httpRequest.R);
                isContinue = !_exceptionChecker.IsCommunicationException(exception);
            }
            finally
            {
                // This is the only place where a sent request leaves the queue. Recursing from
                // here means the request counts as handled only once its outcome is known,
                // including when an exception was thrown.
                if (isContinue)
                {
                    await _networkRequestCache.Dequeue();
                    var queue = await _networkRequestCache.Peek();
                    await InternalTryExecute(queue);
                }
            }
        }

        /// <summary>
        /// Builds the Polly context that InternalTryExecute's lambda reads from. The key "token"
        /// must match the lookup there.
        /// </summary>
        private IDictionary<string, object> BuildPolicyContext(string token)
        {
            return new Dictionary<string, object>
            {
                { "token", token }
            };
        }

        /// <summary>
        /// This is async void to match the event handler signature, so the cache that raises the
        /// event does not wait for the settings write. It also runs without taking the semaphore.
        /// </summary>
        private async void CachedRequestsUpdated(object sender, bool args)
        {
            await UpdateSynchronizationState(args);
        }

        /// <summary>
        /// Points queued transfer requests that carry the old report id at the new id, rewriting
        /// both the id and the URL. For example, a request for report A becomes
        /// command/v1/mobile/intervention/report/B/transfer with InterventionReportId B. The
        /// objects are changed in place, other requests pass through unchanged, and the whole queue
        /// is rebuilt in CreationTicks order before it replaces the stored queue.
        /// </summary>
        private async Task ReplaceInterventionReportId(Guid oldInterventionReportId, Guid newInterventionReportId)
        {
            var httpRequests = (await _networkRequestCache.Get())
                .Select(request =>
                {
                    if (!(request is IHttpInterventionReportTransferRequest httpInterventionReportTransferRequest))
                    {
                        return request;
                    }

                    if (httpInterventionReportTransferRequest.InterventionReportId == oldInterventionReportId)
                    {
                        httpInterventionReportTransferRequest.RequestUrl = $"command/v1/mobile/intervention/report/{newInterventionReportId}/transfer";
                        httpInterventionReportTransferRequest.InterventionReportId = newInterventionReportId;
                    }

                    return httpInterventionReportTransferRequest;
                })
                .OrderBy(x => x.CreationTicks)
                .ToQueue();

            await _networkRequestCache.Set(httpRequests);
        }

        /// <summary>
        /// The first case whose interface the request implements decides the result, so case order
        /// matters for a type that implements several of these interfaces. Transfer requests are
        /// matched on their InvoiceId.
        /// </summary>
        private bool IsAlreadyMerged(IHttpRequest httpRequest)
        {
            switch (httpRequest)
            {
                case IHttpInterventionReportRequest httpInterventionReportRequest:
                    return _mergedDocumentIds.Contains(httpInterventionReportRequest.InterventionReportId);
                case IHttpInterventionReportItemRequest httpInterventionReportItemRequest:
                    return _mergedDocumentIds.Contains(httpInterventionReportItemRequest.InterventionReportId);
                case IHttpInterventionReportAttachmentRequest httpInterventionReportAttachmentRequest:
                    return _mergedDocumentIds.Contains(httpInterventionReportAttachmentRequest.InterventionReportId);
                case IHttpInvoiceRequest httpInvoiceRequest:
                    return _mergedDocumentIds.Contains(httpInvoiceRequest.InvoiceId);
                case IHttpInvoiceItemRequest httpInvoiceItemRequest:
                    return _mergedDocumentIds.Contains(httpInvoiceItemRequest.InvoiceId);
                case IHttpInvoiceAttachmentRequest httpInvoiceAttachmentRequest:
                    return _mergedDocumentIds.Contains(httpInvoiceAttachmentRequest.InvoiceId);
                case IHttpInterventionReportTransferRequest httpInterventionReportTransferRequest:
                    return _mergedDocumentIds.Contains(httpInterventionReportTransferRequest.InvoiceId);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns true when a local report item has no counterpart in the server's conflict list.
        /// Because the conflict side holds strings, ids, type names and user ids are compared as
        /// exact strings, so they match only when they use the same format as Guid.ToString() and
        /// InterventionReportItemTypeHelper.AsString. LaborPrice and ServiceDelivery items also
        /// match on the same type, association id and modifier user. TravelPackage items match on
        /// the association id alone; for example, a local TravelPackage with association X matches
        /// a server TravelPackage with association X even when the ids and modifiers differ. An
        /// item without an association id can only match by id.
        /// </summary>
        private bool CheckItemIfAlreadyExists(IList<InterventionReportItemConflict> items, IInterventionReportItem item)
        {
            if (items.Any(i => i.Id == item.Id.ToString()))
            {
                return false;
            }

            switch (item.Type.ItemType)
            {
                // Check LaborPrice && ServiceDelivery
                case InterventionReportItemTypeEnum.LaborPrice:
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    return !items.Any(i =>
                        i.Type.ItemType == InterventionReportItemTypeHelper.AsString(item.Type.ItemType) &&
                        !i.Type.ItemTypeAssocId.IsNullOrEmpty() &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId == item.Type.ItemTypeAssocId.Value.ToString() &&
                        i.Modifier != null &&
                        item.Modifier != null &&
                        i.Modifier.UserId == item.Modifier.UserId.ToString());
                // Check TravelPackage
                case InterventionReportItemTypeEnum.TravelPackage:
                    return !items.Any(i =>
                        i.Type.ItemType == InterventionReportItemTypeHelper.AsString(InterventionReportItemTypeEnum.TravelPackage) &&
                        !i.Type.ItemTypeAssocId.IsNullOrEmpty() &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId == item.Type.ItemTypeAssocId.Value.ToString());
                default:
                    return true;
            }
        }

        /// <summary>
        /// This applies the same duplicate rules as the conflict-list overload, but against local
        /// items, comparing Guid and enum values directly instead of strings.
        /// </summary>
        private bool CheckItemIfAlreadyExists(IList<IInterventionReportItem> items, IInterventionReportItem item)
        {
            if (items.Any(i => i.Id == item.Id))
            {
                return false;
            }

            switch (item.Type.ItemType)
            {
                // Check LaborPrice && ServiceDelivery
                case InterventionReportItemTypeEnum.LaborPrice:
                case InterventionReportItemTypeEnum.ServiceDelivery:
                    return !items.Any(i =>
                        i.Type.ItemType == item.Type.ItemType &&
                        i.Type.ItemTypeAssocId.HasValue &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId.Value == item.Type.ItemTypeAssocId.Value &&
                        i.Modifier != null &&
                        item.Modifier != null &&
                        i.Modifier.UserId == item.Modifier.UserId);
                // Check TravelPackage
                case InterventionReportItemTypeEnum.TravelPackage:
                    return !items.Any(i =>
                        i.Type.ItemType == InterventionReportItemTypeEnum.TravelPackage &&
                        i.Type.ItemTypeAssocId.HasValue &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId.Value == item.Type.ItemTypeAssocId.Value);
                default:
                    return true;
            }
        }

        /// <summary>
        /// This is the invoice counterpart of the report conflict-list check. It uses exact string
        /// comparison through InvoiceItemTypeHelper.AsString and Guid.ToString(), and applies the
        /// same per-type rules for LaborPrice, ServiceDelivery and TravelPackage.
        /// </summary>
        private bool CheckItemIfAlreadyExists(IList<InvoiceItemConflict> items, IInvoiceItem item)
        {
            if (items.Any(i => i.Id == item.Id.ToString()))
            {
                return false;
            }

            switch (item.Type.ItemType)
            {
                // Check LaborPrice && ServiceDelivery
                case InvoiceItemTypeEnum.LaborPrice:
                case InvoiceItemTypeEnum.ServiceDelivery:
                    return !items.Any(i =>
                        i.Type.ItemType == InvoiceItemTypeHelper.AsString(item.Type.ItemType) &&
                        !i.Type.ItemTypeAssocId.IsNullOrEmpty() &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId == item.Type.ItemTypeAssocId.Value.ToString() &&
                        i.Modifier != null &&
                        item.Modifier != null &&
                        i.Modifier.UserId == item.Modifier.UserId.ToString());
                // Check TravelPackage
                case InvoiceItemTypeEnum.TravelPackage:
                    return !items.Any(i =>
                        i.Type.ItemType == InvoiceItemTypeHelper.AsString(InvoiceItemTypeEnum.TravelPackage) &&
                        !i.Type.ItemTypeAssocId.IsNullOrEmpty() &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId == item.Type.ItemTypeAssocId.Value.ToString());
                default:
                    return true;
            }
        }

        /// <summary>
        /// This is the invoice counterpart of the local report-item check. It compares typed ids,
        /// types, association ids and modifier user ids directly.
        /// </summary>
        private bool CheckItemIfAlreadyExists(IList<IInvoiceItem> items, IInvoiceItem item)
        {
            if (items.Any(i => i.Id == item.Id))
            {
                return false;
            }

            switch (item.Type.ItemType)
            {
                // Check LaborPrice && ServiceDelivery
                case InvoiceItemTypeEnum.LaborPrice:
                case InvoiceItemTypeEnum.ServiceDelivery:
                    return !items.Any(i =>
                        i.Type.ItemType == item.Type.ItemType &&
                        i.Type.ItemTypeAssocId.HasValue &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId.Value == item.Type.ItemTypeAssocId.Value &&
                        i.Modifier != null &&
                        item.Modifier != null &&
                        i.Modifier.UserId == item.Modifier.UserId);
                // Check TravelPackage
                case InvoiceItemTypeEnum.TravelPackage:
                    return !items.Any(i =>
                        i.Type.ItemType == InvoiceItemTypeEnum.TravelPackage &&
                        i.Type.ItemTypeAssocId.HasValue &&
                        item.Type.ItemTypeAssocId.HasValue &&
                        i.Type.ItemTypeAssocId.Value == item.Type.ItemTypeAssocId.Value);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Stores and publishes the sending status only when it changes between Success and
        /// Incomplete. For example, a second empty-queue result while already Success writes
        /// nothing and raises no message.
        /// </summary>
        private async Task UpdateSynchronizationState(bool isRequestCacheIsEmpty)
        {
            // Because of ConfigureAwait(false), the settings write and the OnStateChanged
            // notification below may run off the caller's synchronization context.
            var synchronizationState = await _settingsService.GetSynchronizationState().ConfigureAwait(false);

            // Despite its name, this holds the previous SendingStatus, which is compared with the
            // newly chosen one.
            var isStopped = synchronizationState.SendingStatus;

            synchronizationState.SendingStatus = isRequestCacheIsEmpty ? SynchronizationStatusEnum.Success : SynchronizationStatusEnum.Incomplete;

            if (isStopped.Equals(synchronizationState.SendingStatus))
            {
                return;
            }

            await _settingsService.SetSynchronizationState(synchronizationState);
            _synchronizationMessagingService.OnStateChanged(this, synchronizationState);
        }
    }
}
