/*
 * Sends requests to the server with token handling and an offline queue, and turns server
 * responses into an either of status or data. Each TryExecute variant first waits on the static
 * NetworkRequestCache semaphore, which is shared by every instance. It then uses connectivity and
 * the queued requests to decide whether to send now or enqueue, gets a token from the Akavache
 * cache or by logging in again, runs the call through a token-refresh policy, and maps the
 * returned status to a RequestResultEnum. Status 423, or a login that reports read-only mode,
 * flips the static Configuration.IsReadonly flag and alerts the user when the flag changes.
 * CanBeExecuted and its helper predicates hold a request back in the queue when a queued request
 * for an entity it depends on has not been sent yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Authentication;
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model.HttpRequest;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Model.HttpRequest.Extensions;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.CustomException;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;
using Xamarin.Essentials;

namespace Velvivio.DataSource
{
    /// <summary>
    /// Subclasses build IHttpRequest objects and pass them to a TryExecute variant for writes. They
    /// pass HTTP responses of reads to the ParseResponse methods, which return the status as a left
    /// or the parsed data as a right.
    /// </summary>
    public abstract class RequestBase
    {
        #region Properties

        protected IHttpClientFactory HttpClientFactory { get; }

        protected IConnectivity Connectivity { get; }

        /// <summary>
        /// Reads the static Xamarin.Essentials network state rather than the injected Connectivity
        /// instance, and counts both Internet and ConstrainedInternet as connected; any other
        /// access level sends requests to the queue.
        /// </summary>
        protected bool IsConnected => Xamarin.Essentials.Connectivity.NetworkAccess.IsIn(NetworkAccess.Internet, NetworkAccess.ConstrainedInternet);

        #endregion

        #region Members

        /// <summary>
        /// Decides which exceptions count as communication failures; in TryExecute those requests
        /// are queued and reported as Success instead of Failure.
        /// </summary>
        protected readonly IExceptionChecker ExceptionChecker;

        /// <summary>
        /// Used only by RefreshToken to log in again with the stored user identity.
        /// </summary>
        private readonly IAuthenticationRequest _authenticationRequest;

        /// <summary>
        /// Holds requests that could not be sent now; TryExecute enqueues into it, and
        /// IsRequestMustBeAddedInCache reads it to keep dependent requests behind queued ones.
        /// </summary>
        private readonly INetworkRequestCache _networkRequestCache;

        /// <summary>
        /// Key-value store that holds the "TOKEN" and "USER_IDENTITY" objects read and written by
        /// GetToken and RefreshToken.
        /// </summary>
        private readonly IAkavacheCache _akavacheCache;

        /// <summary>
        /// Shows the maintenance alerts when read-only mode is switched on or off.
        /// </summary>
        private readonly IUserMessageManager _userMessageManager;

        /// <summary>
        /// Receives OnUpdateReadonlyModeStatus whenever this class changes
        /// Configuration.IsReadonly, so other parts of the app can react to the new mode.
        /// </summary>
        private readonly IApplicationMessagingService _applicationMessagingService;

        #endregion

        protected RequestBase(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService)
        {
            HttpClientFactory = httpClientFactory;
            Connectivity = connectivity;
            ExceptionChecker = exceptionChecker;
            _authenticationRequest = authenticationRequest;
            _networkRequestCache = networkRequestCache;
            _akavacheCache = akavacheCache;
            _userMessageManager = userMessageManager;
            _applicationMessagingService = applicationMessagingService;
        }

        #region Methods

        /// <summary>
        /// Parses a read response whose envelope data is deserialized as THttpResult and then
        /// mapped to TResult by funcTransformData; a left carries the HTTP status or the envelope
        /// status.
        /// </summary>
        protected Task<IEither<int, TResult>> ParseResponse<THttpResult, TResult>(IHttpResponseMessage response, Func<THttpResult, TResult> funcTransformData) where THttpResult : class
            => InternalParseResponse(response, funcTransformData);

        /// <summary>
        /// Same parsing as the overload above, but with no mapping step: the right holds the
        /// deserialized THttpResult as is.
        /// </summary>
        protected Task<IEither<int, THttpResult>> ParseResponse<THttpResult>(IHttpResponseMessage response) where THttpResult : class
            => InternalParseResponse<THttpResult>(response);

        /// <summary>
        /// For responses whose body is plain text rather than a JSON envelope; see
        /// InternalParseResponseAsString for how a JSON body is treated.
        /// </summary>
        protected Task<IEither<int, TResult>> ParseResponseAsString<TResult>(IHttpResponseMessage response, Func<string, TResult> funcTransformData)
            => InternalParseResponseAsString(response, funcTransformData);

        /// <summary>
        /// The "token" key must match the key the TryExecute delegates read from the Polly context;
        /// if they differ, the request is sent with an empty token.
        /// </summary>
        protected IDictionary<string, object> BuildPolicyContext(string token)
            => new Dictionary<string, object> { { "token", token } };

        /// <summary>
        /// Sends a write request and returns a result code plus, only for a 409 conflict whose body
        /// deserializes into TResult, the server's conflicting object as a right; every other path
        /// returns an empty left. Success here can also mean "queued for later", because a request
        /// sent to the offline queue reports Success.
        /// </summary>
        protected async Task<(RequestResultEnum RequestResult, IRight<TResult> Result)> TryExecute<TResult>(IHttpRequest httpRequest)
        {
            // Holding the shared semaphore for the whole call keeps the queue check, the send and
            // any enqueue from running alongside another request. Without it, a request could read
            // an empty queue and go out before a dependent request enqueued by another caller. The
            // finally block below releases it on every path, including a thrown LogoutException.
            await NetworkRequestCache.Semaphore.WaitAsync();

            try
            {
                // In read-only mode writes are refused outright and are not queued.
                if (Configuration.IsReadonly)
                    return (RequestResultEnum.Failure, Either.Left<TResult>());

                // True when offline, when the queue cannot be read, or when a queued request must
                // go first. In each case the request joins the queue and the caller sees Success.
                if (await IsRequestMustBeAddedInCache(httpRequest).ConfigureAwait(false))
                {
                    await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                    return (RequestResultEnum.Success, Either.Left<TResult>());
                }

                try
                {
                    // Returns the cached token, or logs in again if none is stored; an empty
                    // string is possible when no valid identity exists.
                    var token = await GetToken(httpRequest.BaseAddress);

                    // The predicate marks a left result with status 401 as the case tied to
                    // RefreshToken for this server address. The delegate reads its token from the
                    // context seeded by BuildPolicyContext, so the same code serves the first
                    // attempt and any attempt the policy makes with a new token.
                    var result = await RequestPolicy.RefreshTokenPolicy<ILeft<HttpResult<object>>>(r => r.IsLeft && r.L.Status == 401, () => RefreshToken(httpRequest.BaseAddress))
                        .ExecuteAsync(async (context) =>
                        {
                            // Stays empty when the context has no "token" entry, in which case the
                            // request is executed with an empty token.
                            var tokenExcecute = string.Empty;

                            if (context.TryGetValue("token", out object tokenObject))
                                tokenExcecute = tokenObject.ToString();

                            // The response is disposed as soon as its body has been read into the
                            // either, so only the parsed result leaves the delegate.
                            using (var response = await httpRequest.Execute(HttpClientFactory, tokenExcecute).ConfigureAwait(false))
                                return await response.ReadAs<object>().ConfigureAwait(false);
                        }, BuildPolicyContext(token));
                       
                    // A right means the server accepted the request; no data is returned to the
                    // caller on success.
                    if (result.IsRight)
                        return (RequestResultEnum.Success, Either.Left<TResult>());

                    // Maps the status of a left result to the outcome: 400, 422, 500 and any
                    // unlisted status give Failure, 421 gives BusinessRuleFailure, and 409 gives
                    // Conflict. 503 queues the request as if offline. A 401 that is still left
                    // after the policy falls into the default Failure.
                    switch (result.L.Status)
                    {
                        case 400:
                            return (RequestResultEnum.Failure, Either.Left<TResult>());
                        case 403:
                            // Logout is signalled before the throw so listeners react even though
                            // the exception propagates out of this method.
                            LogoutMessagingService.OnNotifyLogout(this);
                            throw new LogoutException();
                        case 409:
                            // TryDeserializeObject fills obj by reference. For example, a 409
                            // whose Data holds a JSON object matching TResult yields (Conflict,
                            // Right(obj)); unparsable data yields (Conflict, empty left).
                            TResult obj = default;
                            return JsonHelper.TryDeserializeObject(result.L.Data.ToString(), ref obj)
                                ? (RequestResultEnum.Conflict, Either.Right(obj))
                                : (RequestResultEnum.Conflict, Either.Left<TResult>());
                        case 421:
                            return (RequestResultEnum.BusinessRuleFailure, Either.Left<TResult>());
                        case 422:
                            return (RequestResultEnum.Failure, Either.Left<TResult>());
                        case 423:
                            // The old value is kept so the notification and alert fire only on the
                            // first 423 after normal mode. Further 423s while already read-only
                            // return Failure silently.
                            var oldIsReadOnly = Configuration.IsReadonly;
                            Configuration.IsReadonly = true;

                            if (!oldIsReadOnly)
                            {
                                _applicationMessagingService.OnUpdateReadonlyModeStatus(this);
                                _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceInProgress, AppResources.YouCanUseVelvivioInReadonlyOnly, AppResources.Ok);
                            }

                            return (RequestResultEnum.Failure, Either.Left<TResult>());
                        case 500:
                            return (RequestResultEnum.Failure, Either.Left<TResult>());
                        case 503:
                            // A 503 puts the request in the offline queue and reports Success, the
                            // same outcome as sending while offline.
                            await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                            return (RequestResultEnum.Success, Either.Left<TResult>());
                        default:
                            return (RequestResultEnum.Failure, Either.Left<TResult>());
                    }
                }
                catch (LogoutException)
                {
                    // Rethrown here so the general catch below does not turn a logout into a
                    // Failure or a queued request.
                    throw;
                }
                catch (Exception e)
                {
                    // A communication failure, as judged by ExceptionChecker, queues the request
                    // and reports Success. For example, a timeout while sending defers the write
                    // instead of losing it.
                    if (ExceptionChecker.IsCommunicationException(e))
                    {
                        await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                        return (RequestResultEnum.Success, Either.Left<TResult>());
                    }

                    // Any other exception, including one from parsing or the token step, is
                    // reported as Failure and the request is dropped.
                    return (RequestResultEnum.Failure, Either.Left<TResult>());
                }
            }
            finally
            {
                // Runs after every return and after the rethrown LogoutException, so the semaphore
                // count is restored on all paths.
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// Same flow as the generic TryExecute, but the response is read without a typed payload. A
        /// 409 therefore returns only Conflict, with no server object.
        /// </summary>
        protected async Task<RequestResultEnum> TryExecute(IHttpRequest httpRequest)
        {
            await NetworkRequestCache.Semaphore.WaitAsync();

            try
            {
                if (Configuration.IsReadonly)
                    return RequestResultEnum.Failure;

                if (await IsRequestMustBeAddedInCache(httpRequest).ConfigureAwait(false))
                {
                    await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                    return RequestResultEnum.Success;
                }

                try
                {
                    var token = await GetToken(httpRequest.BaseAddress);

                    // Here the policy works on ILeft<HttpResult>, the untyped envelope, since no
                    // data is read from the response.
                    var result = await RequestPolicy.RefreshTokenPolicy<ILeft<HttpResult>>(r => r.IsLeft && r.L.Status == 401, () => RefreshToken(httpRequest.BaseAddress))
                        .ExecuteAsync(async (context) =>
                        {
                            var tokenExcecute = string.Empty;

                            if (context.TryGetValue("token", out object tokenObject))
                                tokenExcecute = tokenObject.ToString();

                            using (var response = await httpRequest.Execute(HttpClientFactory, tokenExcecute).ConfigureAwait(false))
                                return await response.ReadAs().ConfigureAwait(false);
                        }, BuildPolicyContext(token));

                    if (result.IsRight)
                        return RequestResultEnum.Success;

                    switch (result.L.Status)
                    {
                        case 400:
                            return RequestResultEnum.Failure;
                        case 403:
                            LogoutMessagingService.OnNotifyLogout(this);
                            throw new LogoutException();
                        case 409:
                            // Conflict carries no data in this overload; callers needing the
                            // server's version must use the generic TryExecute.
                            return RequestResultEnum.Conflict;
                        case 421:
                            return RequestResultEnum.BusinessRuleFailure;
                        case 422:
                            return RequestResultEnum.Failure;
                        case 423:
                            var oldIsReadOnly = Configuration.IsReadonly;
                            // Same once-per-switch rule as the generic overload: the dialog and
                            // notification appear only when this 423 moves the app into read-only
                            // mode.
                            Configuration.IsReadonly = true;

                            if (!oldIsReadOnly)
                            {
                                _applicationMessagingService.OnUpdateReadonlyModeStatus(this);
                                _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceInProgress, AppResources.YouCanUseVelvivioInReadonlyOnly, AppResources.Ok);
                            }

                            return RequestResultEnum.Failure;
                        case 500:
                            return RequestResultEnum.Failure;
                        case 503:
                            // As in the generic overload, a 503 defers the request to the offline
                            // queue and reports Success.
                            await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                            return RequestResultEnum.Success;
                        default:
                            return RequestResultEnum.Failure;
                    }
                }
                catch (LogoutException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // Communication failures are deferred to the queue and count as Success,
                    // exactly as in the generic overload.
                    if (ExceptionChecker.IsCommunicationException(e))
                    {
                        await _networkRequestCache.Enqueue(httpRequest).ConfigureAwait(false);
                        return RequestResultEnum.Success;
                    }

                    return RequestResultEnum.Failure;
                }
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// For requests that must reach the server now: the request never goes to the offline
        /// queue, and any case that would queue it returns Failure instead. There is no read-only
        /// check here, so the call is attempted even when Configuration.IsReadonly is set.
        /// </summary>
        protected async Task<RequestResultEnum> TryExecuteOnlineOnly(IHttpRequest httpRequest)
        {
            await NetworkRequestCache.Semaphore.WaitAsync();

            try
            {
                // Offline, an unreadable queue, or a queued request this one depends on all make
                // the call fail immediately rather than wait.
                if (await IsRequestMustBeAddedInCache(httpRequest).ConfigureAwait(false))
                    return RequestResultEnum.Failure;

                try
                {
                    var token = await GetToken(httpRequest.BaseAddress);

                    var result = await RequestPolicy.RefreshTokenPolicy<ILeft<HttpResult>>(r => r.IsLeft && r.L.Status == 401, () => RefreshToken(httpRequest.BaseAddress))
                        .ExecuteAsync(async (context) =>
                        {
                            var tokenExcecute = string.Empty;

                            if (context.TryGetValue("token", out object tokenObject))
                                tokenExcecute = tokenObject.ToString();

                            using (var response = await httpRequest.Execute(HttpClientFactory, tokenExcecute).ConfigureAwait(false))
                                return await response.ReadAs().ConfigureAwait(false);
                        }, BuildPolicyContext(token));

                    if (result.IsRight)
                        return RequestResultEnum.Success;

                    // Only 403 gets special handling; every other left status, including 401 after
                    // the policy, is Failure.
                    if (result.L.Status == 403)
                    {
                        LogoutMessagingService.OnNotifyLogout(this);
                        throw new LogoutException();
                    }

                    return RequestResultEnum.Failure;
                }
                catch (LogoutException)
                {
                    // Rethrown so that the catch-all below does not swallow the logout.
                    throw;
                }
                catch (Exception)
                {
                    // Unlike TryExecute, communication exceptions are not deferred; every
                    // non-logout exception is simply Failure.
                    return RequestResultEnum.Failure;
                }
            }
            finally
            {
                NetworkRequestCache.Semaphore.Release();
            }
        }

        /// <summary>
        /// A non-success HTTP status returns that code as a left without reading the body, for
        /// example 404 gives Left(404). A success status reads the body as an HttpResult envelope,
        /// and only an envelope with IsSuccess set yields a right. A 403 inside the envelope
        /// triggers logout, but an HTTP-level 403 is returned as Left(403) with no logout.
        /// </summary>
        async Task<IEither<int, TResult>> InternalParseResponse<THttpResult, TResult>(IHttpResponseMessage response, Func<THttpResult, TResult> funcTransformData = null) where THttpResult : class
        {
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAs<HttpResult<object>>().ConfigureAwait(false);

                if (result.IsSuccess)
                {
                    // Data is read as object, turned back into text with ToString and then
                    // deserialized into THttpResult, so Data must render as JSON text that matches
                    // that type.
                    var serializedObject = JsonConvert.DeserializeObject<THttpResult>(result.Data.ToString());

                    // With no transform the object is converted by the As extension; with one, the
                    // transform's return value becomes the right.
                    if (funcTransformData == null)
                        return Either.Right<int, TResult>(serializedObject.As<THttpResult, TResult>());

                    return Either.Right<int, TResult>(funcTransformData(serializedObject));
                }

                // 401 is kept as its own case but returns the same left as the default; only 403
                // differs, by notifying logout and throwing.
                switch (result.Status)
                {
                    case 401:
                        return Either.Left<int, TResult>(result.Status);
                    case 403:
                        LogoutMessagingService.OnNotifyLogout(this);
                        throw new LogoutException();
                    default:
                        return Either.Left<int, TResult>(result.Status);
                }
            }
            else
                return Either.Left<int, TResult>((int)(response.StatusCode));
        }

        /// <summary>
        /// Same handling as the two-type overload, minus the conversion step: the deserialized
        /// THttpResult itself is the right.
        /// </summary>
        async Task<IEither<int, THttpResult>> InternalParseResponse<THttpResult>(IHttpResponseMessage response) where THttpResult : class
        {
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAs<HttpResult<object>>().ConfigureAwait(false);

                if (result.IsSuccess)
                    return Either.Right<int, THttpResult>(JsonConvert.DeserializeObject<THttpResult>(result.Data.ToString()));

                // An envelope that reports failure is returned as a left carrying its own status;
                // 401 is checked first but produces the same left as the final return.
                if (result.Status == 401)
                    return Either.Left<int, THttpResult>(result.Status);

                // A 403 in the envelope triggers logout and throws, which the callers' code does
                // not catch as a normal result.
                if (result.Status == 403)
                {
                    LogoutMessagingService.OnNotifyLogout(this);
                    throw new LogoutException();
                }

                return Either.Left<int, THttpResult>(result.Status);
            }
            else
                return Either.Left<int, THttpResult>((int)(response.StatusCode));
        }

        /// <summary>
        /// A success HTTP status with a non-JSON body gives the body text as a right; a failing
        /// HTTP status gives that code as a left without reading the body.
        /// </summary>
        async Task<IEither<int, TResult>> InternalParseResponseAsString<TResult>(IHttpResponseMessage response, Func<string, TResult> funcTransformData = null)
        {
            if (response.IsSuccessStatusCode)
            {
                // A JSON body here is read as an error envelope. Whatever its status is, even a
                // success code, the method returns that status as a left; only 403 differs, by
                // notifying logout and throwing.
                if (response.Content.ContentType.MediaType == "application/json")
                {
                    var result = await response.Content.ReadAs<HttpResult>().ConfigureAwait(false);

                    if (result.Status == 401)
                        return Either.Left<int, TResult>(result.Status);

                    if (result.Status == 403)
                    {
                        LogoutMessagingService.OnNotifyLogout(this);
                        throw new LogoutException();
                    }

                    return Either.Left<int, TResult>(result.Status);
                }

                // Only non-JSON bodies reach this point, and they are read whole as a string.
                var responseString = await response.Content.ReadAsString().ConfigureAwait(false);

                // With no transform the string is converted to TResult by the As extension; with
                // one, its return value becomes the right.
                if (funcTransformData == null)
                    return Either.Right<int, TResult>(responseString.As<string, TResult>());
                else
                {
                    return Either.Right<int, TResult>(funcTransformData(responseString));
                }
            }
            else
                return Either.Left<int, TResult>((int)(response.StatusCode));
        }

        /// <summary>
        /// Returns the cached token when it is non-empty, otherwise the result of RefreshToken,
        /// which may itself be empty. The token starts as an empty AuthenticationToken so that a
        /// failing cache read falls through to a login.
        /// </summary>
        protected async Task<string> GetToken(Uri serverUri)
        {
            var token = new AuthenticationToken(string.Empty);

            try
            {
                // A missing key or a cache error throws here; the catch below keeps the empty
                // token so the method moves on to a new login.
                token = await _akavacheCache.GetObject<AuthenticationToken>("TOKEN");
            }
            catch (Exception)
            {
                // ignored
            }
            // Only a non-empty cached value avoids a login; an empty stored token is treated the
            // same as no token.
            if (!token.Value.IsNullOrEmpty())
                return token.Value;

            return await RefreshToken(serverUri);
        }

        /// <summary>
        /// Logs in again with the stored user identity, updates the read-only mode from the login
        /// result, and stores the new token. It returns an empty string when there is no identity,
        /// the identity is invalid or the login fails; the stored token is left untouched in those
        /// cases.
        /// </summary>
        protected async Task<string> RefreshToken(Uri serverUri)
        {
            // Unlike GetToken, a failing read of the identity is not caught here, so the exception
            // reaches the caller, such as the catch blocks of TryExecute.
            var userIdentity = await _akavacheCache.GetObject<UserIdentity>("USER_IDENTITY");

            if (userIdentity == null)
                return string.Empty;

            if (!userIdentity.IsValid)
                return string.Empty;

            // Login is made against the same base address as the request being sent, so each
            // server gets a token from its own login.
            var result = await _authenticationRequest.Login(serverUri, userIdentity);

            if (!result.IsAuthenticated)
                return string.Empty;

            // The previous flag is kept so the notification and the dialog fire only when the
            // login changes the mode. The dialog warns when read-only mode starts and confirms
            // normal use when it ends.
            var isReadOnlyMode = Configuration.IsReadonly;

            Configuration.IsReadonly = result.IsReadonly;

            if (isReadOnlyMode != result.IsReadonly)
            {
                _applicationMessagingService.OnUpdateReadonlyModeStatus(this);

                if (result.IsReadonly)
                    _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceInProgress, AppResources.YouCanUseVelvivioInReadonlyOnly, AppResources.Ok);
                else
                    _userMessageManager.Dialog.DisplayAlert(AppResources.MaintenanceCompleted, AppResources.YouCanUseVelvivioNormally, AppResources.Ok);
            }

            // The new token is wrapped in an AuthenticationToken so GetToken can read its Value on
            // later calls.
            var tokenValue = new AuthenticationToken(result.Token);

            // The value passed to the cache is a TimeSpan built from the ticks of the local time
            // 23 hours from now, not a 23-hour span.
            var date = DateTime.Now;
            date = date.AddHours(23);

            var tokenTimeSpan = TimeSpan.FromTicks(date.Ticks);

            // Stored under the same "TOKEN" key that GetToken reads, so the next request reuses
            // this token without logging in again.
            await _akavacheCache.InsertObject("TOKEN", tokenValue, tokenTimeSpan);

            return result.Token;
        }

        /// <summary>
        /// Decides whether a request must wait in the queue; true means "enqueue", or "fail" for
        /// TryExecuteOnlineOnly. Any exception makes it return true, so doubt leads to deferring
        /// rather than sending.
        /// </summary>
        private async Task<bool> IsRequestMustBeAddedInCache(IHttpRequest httpRequest)
        {
            try
            {
                // Without an internet connection every request is deferred, whatever the queue
                // holds.
                if (!IsConnected)
                    return true;

                // A null or empty queue means nothing can be ahead of this request, so it is sent
                // now.
                var requestQueue = await _networkRequestCache.Get();

                if (requestQueue == null || !requestQueue.Any())
                    return false;

                var requestQueueList = requestQueue.ToList();

                // The queue is copied into a list before the dependency checks; the request waits
                // exactly when CanBeExecuted says it cannot run.
                return !CanBeExecuted(requestQueueList, httpRequest);
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false when any queued request is one this request depends on, such as an unsent
        /// create of the same entity. The first matching interface case wins, so a request that
        /// implements several of these interfaces is judged only by the earliest. For example, with
        /// a queued Create for event 5, an Update for event 5 returns false and is queued, while an
        /// Update for event 6 returns true.
        /// </summary>
        public static bool CanBeExecuted(IList<IHttpRequest> httpRequests, IHttpRequest httpRequest)
        {
            if (!httpRequests.Any())
                return true;

            // Each case checks every queued request with the matching predicate; one match is
            // enough to hold the request back.
            switch (httpRequest)
            {
                case IHttpEventRequest httpEventRequest:
                    return !httpRequests.Any(r => RequestBase.IsEventIsSkipped(r, httpEventRequest));
                case IHttpInvoiceAttachmentRequest httpInvoiceAttachmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsInvoiceAttachmentIsSkipped(r, httpInvoiceAttachmentRequest));
                case IHttpInvoiceItemRequest httpInvoiceItemRequest:
                    return !httpRequests.Any(r => RequestBase.IsInvoiceItemIsSkipped(r, httpInvoiceItemRequest));
                case IHttpInvoiceForInterventionRequest httpInvoiceForInterventionIsSkippedRequest:
                    return !httpRequests.Any(r => RequestBase.IsInvoiceForInterventionRequestIsSkipped(r, httpInvoiceForInterventionIsSkippedRequest));
                case IHttpInvoiceRequest httpInvoiceRequest:
                    return !httpRequests.Any(r => RequestBase.IsInvoiceIsSkipped(r, httpInvoiceRequest));
                case IHttpInterventionRequest httpInterventionRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionRequestIsSkipped(r, httpInterventionRequest));
                case IHttpInterventionAttachmentRequest httpInterventionAttachmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionAttachmentRequestIsSkipped(r, httpInterventionAttachmentRequest));
                case IHttpInterventionEquipmentRequest httpInterventionEquipmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionEquipmentRequestIsSkipped(r, httpInterventionEquipmentRequest));
                case IHttpInterventionCustomFieldRequest httpInterventionCustomFieldRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionCustomFieldRequestIsSkipped(r, httpInterventionCustomFieldRequest));
                case IHttpAppointmentRequest httpAppointmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsAppointmentRequestIsSkipped(r, httpAppointmentRequest));
                case IHttpCustomerRequest httpCustomerRequest:
                    return !httpRequests.Any(r => RequestBase.IsCustomerRequestIsSkipped(r, httpCustomerRequest));
                case IHttpInterventionReportAttachmentRequest httpInterventionReportAttachmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionReportAttachmentIsSkipped(r, httpInterventionReportAttachmentRequest));
                case IHttpInterventionReportItemRequest httpInterventionReportItemRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionReportItemIsSkipped(r, httpInterventionReportItemRequest));
                case IHttpInterventionReportRequest httpInterventionReportRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionReportIsSkipped(r, httpInterventionReportRequest));
                case IHttpInterventionReportTransferRequest httpInterventionReportTransferRequest:
                    return !httpRequests.Any(r => RequestBase.IsInterventionReportTransferRequestIsSkipped(r, httpInterventionReportTransferRequest));
                case IHttpCustomerEquipmentRequest httpCustomerEquipmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsCustomerEquipmentIsSkipped(r, httpCustomerEquipmentRequest));
                case IHttpCustomerEquipmentTypeRequest httpCustomerEquipmentTypeRequest:
                    return !httpRequests.Any(r => RequestBase.IsCustomerEquipmentTypeIsSkipped(r, httpCustomerEquipmentTypeRequest));
                case IHttpCustomerEquipmentAttachmentRequest httpCustomerEquipmentAttachmentRequest:
                    return !httpRequests.Any(r => RequestBase.IsCustomerEquipmentAttachmentIsSkipped(r, httpCustomerEquipmentAttachmentRequest));
                // Request types with no case here, for example equipment mark or category
                // requests, never wait on the queue.
                default:
                    return true;
            }
        }

        #region IsIsSkipped

        /// <summary>
        /// Update and Delete of an event wait for a queued Create of the same EventId; a Create
        /// never waits.
        /// </summary>
        private static bool IsEventIsSkipped(IHttpRequest httpRequestFailed, IHttpEventRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpEventRequestIsSkipped = httpRequestFailed as IHttpEventRequest;

                    if (httpEventRequestIsSkipped == null)
                        return false;

                    return httpEventRequestIsSkipped.EventId == httpRequestToExecute.EventId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;
                default:
                    return false;
            }
        }

        /// <summary>
        /// An appointment Create waits for a queued Create of its intervention, matched by
        /// InterventionId. An Update waits for a queued Create of the same AppointmentId. Other
        /// types never wait.
        /// </summary>
        private static bool IsAppointmentRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpAppointmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                    if (httpInterventionRequestIsSkipped == null)
                        return false;

                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:

                    var httpAppointmentRequestIsSkipped = httpRequestFailed as IHttpAppointmentRequest;

                    if (httpAppointmentRequestIsSkipped == null)
                        return false;

                    return httpAppointmentRequestIsSkipped.AppointmentId == httpRequestToExecute.AppointmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only a customer Update waits, and only behind a queued Create of the same CustomerId.
        /// </summary>
        private static bool IsCustomerRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpCustomerRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Update:

                    var httpCustomerRequestIsSkipped = httpRequestFailed as IHttpCustomerRequest;

                    if (httpCustomerRequestIsSkipped == null)
                        return false;

                    return httpCustomerRequestIsSkipped.CustomerId == httpRequestToExecute.CustomerId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;
                default:
                    return false;
            }
        }

        /// <summary>
        /// An intervention Create waits for a queued Create of its customer, matched by CustomerId.
        /// An Update waits for a queued Create of the same InterventionId. Delete never waits.
        /// </summary>
        private static bool IsInterventionRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpCustomerRequestIsSkipped = httpRequestFailed as IHttpCustomerRequest;

                    if (httpCustomerRequestIsSkipped == null)
                        return false;

                    return httpCustomerRequestIsSkipped.CustomerId == httpRequestToExecute.CustomerId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:

                    var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                    if (httpInterventionRequestIsSkipped == null)
                        return false;

                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An attachment Upload waits for a queued Create of its intervention. Update and Delete
        /// wait for a queued Upload of the same AttachmentId, since that attachment does not exist
        /// on the server yet.
        /// </summary>
        private static bool IsInterventionAttachmentRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionAttachmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Upload:

                    var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                    if (httpInterventionRequestIsSkipped == null)
                        return false;

                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpInterventionAttachmentRequestIsSkipped = httpRequestFailed as IHttpInterventionAttachmentRequest;

                    if (httpInterventionAttachmentRequestIsSkipped == null)
                        return false;

                    return httpInterventionAttachmentRequestIsSkipped.AttachmentId == httpRequestToExecute.AttachmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Upload;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An equipment Create waits for a queued Create of its intervention. A Delete waits for a
        /// queued Create of the same EquipmentId. Update never waits.
        /// </summary>
        private static bool IsInterventionEquipmentRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionEquipmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                    if (httpInterventionRequestIsSkipped == null)
                        return false;

                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Delete:

                    var httpInterventionEquipmentRequestIsSkipped = httpRequestFailed as IHttpInterventionEquipmentRequest;

                    if (httpInterventionEquipmentRequestIsSkipped == null)
                        return false;

                    return httpInterventionEquipmentRequestIsSkipped.EquipmentId == httpRequestToExecute.EquipmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Only Update is checked. A queued intervention request decides alone: it blocks if it is
        /// a Create with the same InterventionId. Otherwise any queued custom-field request of any
        /// type with the same InterventionId and InternalName blocks, which keeps updates to one
        /// field in order.
        /// </summary>
        private static bool IsInterventionCustomFieldRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionCustomFieldRequest httpRequestToExecute)
        {
            if (httpRequestToExecute.Type == RequestTypeEnum.Update)
            {
                var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                var httpInterventionCustomFieldRequestIsSkipped = httpRequestFailed as IHttpInterventionCustomFieldRequest;

                if (httpInterventionRequestIsSkipped != null)
                {
                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;
                }
                else if (httpInterventionCustomFieldRequestIsSkipped != null)
                {
                    return httpInterventionCustomFieldRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpInterventionCustomFieldRequestIsSkipped.InternalName == httpRequestToExecute.InternalName;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// An invoice Create for an intervention waits for a queued Create of that intervention;
        /// other types never wait.
        /// </summary>
        private static bool IsInvoiceForInterventionRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInvoiceForInterventionRequest httpRequestToExecute)
        {
            if (httpRequestToExecute.Type == RequestTypeEnum.Create)
            {
                var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                if (httpInterventionRequestIsSkipped == null)
                    return false;

                return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                       && httpRequestFailed.Type == RequestTypeEnum.Create;
            }

            return false;
        }

        /// <summary>
        /// For Create and Update, AllowCachedRequests decides how strict the match is. When set,
        /// only a queued Create with the same InvoiceId blocks. When not set, any queued invoice
        /// request with that InvoiceId blocks: a queued Update of invoice 7 holds back an Update of
        /// invoice 7 only when AllowCachedRequests is false.
        /// </summary>
        private static bool IsInvoiceIsSkipped(IHttpRequest httpRequestFailed, IHttpInvoiceRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInvoiceRequestIsSkipped = httpRequestFailed as IHttpInvoiceRequest;

                    if (httpInvoiceRequestIsSkipped == null)
                        return false;

                    if (httpRequestToExecute.AllowCachedRequests)
                        return httpInvoiceRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                            && httpRequestFailed.Type == RequestTypeEnum.Create;
                    else
                        return httpInvoiceRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId;

                case RequestTypeEnum.Update:

                    var httpInvoiceRequestUpdateIsSkipped = httpRequestFailed as IHttpInvoiceRequest;

                    if (httpInvoiceRequestUpdateIsSkipped == null)
                        return false;

                    if (httpRequestToExecute.AllowCachedRequests)
                        return httpInvoiceRequestUpdateIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                               && httpRequestFailed.Type == RequestTypeEnum.Create;
                    else
                        return httpInvoiceRequestUpdateIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An Upload waits for a queued Create of its invoice, whether that create is an invoice
        /// request or an invoice-for-intervention request, matched by InvoiceId. Update and Delete
        /// wait for a queued Upload of the same AttachmentId.
        /// </summary>
        private static bool IsInvoiceAttachmentIsSkipped(IHttpRequest httpRequestFailed, IHttpInvoiceAttachmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Upload:

                    var httpInvoiceRequestIsSkipped = httpRequestFailed as IHttpInvoiceRequest;

                    var httpInvoiceForInterventionRequestIsSkipped = httpRequestFailed as IHttpInvoiceForInterventionRequest;

                    if (httpInvoiceRequestIsSkipped != null)
                    {
                        return httpInvoiceRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                               && httpRequestFailed.Type == RequestTypeEnum.Create;
                    }
                    else if (httpInvoiceForInterventionRequestIsSkipped != null)
                    {
                        return httpInvoiceForInterventionRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                               && httpRequestFailed.Type == RequestTypeEnum.Create;
                    }
                    else
                    {
                        return false;
                    }

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpInvoiceAttachmentRequestIsSkipped = httpRequestFailed as IHttpInvoiceAttachmentRequest;

                    if (httpInvoiceAttachmentRequestIsSkipped == null)
                        return false;

                    return httpInvoiceAttachmentRequestIsSkipped.AttachmentId == httpRequestToExecute.AttachmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Upload;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An item Create waits for a queued Create of its invoice of either request kind, matched
        /// by InvoiceId. Update and Delete wait for a queued Create of the same InvoiceItemId.
        /// </summary>
        private static bool IsInvoiceItemIsSkipped(IHttpRequest httpRequestFailed, IHttpInvoiceItemRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInvoiceRequestIsSkipped = httpRequestFailed as IHttpInvoiceRequest;

                    var httpInvoiceForInterventionRequestIsSkipped = httpRequestFailed as IHttpInvoiceForInterventionRequest;

                    if (httpInvoiceRequestIsSkipped != null)
                    {
                        return httpInvoiceRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                               && httpRequestFailed.Type == RequestTypeEnum.Create;
                    }
                    else if (httpInvoiceForInterventionRequestIsSkipped != null)
                    {
                        return httpInvoiceForInterventionRequestIsSkipped.InvoiceId == httpRequestToExecute.InvoiceId
                               && httpRequestFailed.Type == RequestTypeEnum.Create;
                    }
                    else
                    {
                        return false;
                    }

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpInvoiceItemRequestIsSkipped = httpRequestFailed as IHttpInvoiceItemRequest;

                    if (httpInvoiceItemRequestIsSkipped == null)
                        return false;

                    return httpInvoiceItemRequestIsSkipped.InvoiceItemId == httpRequestToExecute.InvoiceItemId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// For Create, a queued intervention request decides alone and returns whether it matches;
        /// the report check below is not reached for it. Otherwise a queued report request with the
        /// same InterventionReportId blocks. In both checks AllowCachedRequests limits blocking to
        /// queued Creates, and without it any request type matches. Update checks only queued
        /// report requests under the same rule.
        /// </summary>
        private static bool IsInterventionReportIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionReportRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                    if (httpInterventionRequestIsSkipped != null)
                    {
                        if (httpRequestToExecute.AllowCachedRequests)
                            return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                                && httpRequestFailed.Type == RequestTypeEnum.Create;
                        else
                            return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId;
                    }

                    var httpInterventionReportRequestIsSkipped = httpRequestFailed as IHttpInterventionReportRequest;

                    if (httpInterventionReportRequestIsSkipped == null)
                        return false;

                    if (httpRequestToExecute.AllowCachedRequests)
                        return httpInterventionReportRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId
                            && httpRequestFailed.Type == RequestTypeEnum.Create;
                    else
                        return httpInterventionReportRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId;

                case RequestTypeEnum.Update:

                    var httpInterventionReportRequestIsSkippedUpdate = httpRequestFailed as IHttpInterventionReportRequest;

                    if (httpInterventionReportRequestIsSkippedUpdate == null)
                        return false;

                    if (httpRequestToExecute.AllowCachedRequests)
                        return httpInterventionReportRequestIsSkippedUpdate.InterventionReportId == httpRequestToExecute.InterventionReportId
                            && httpRequestFailed.Type == RequestTypeEnum.Create;
                    else
                        return httpInterventionReportRequestIsSkippedUpdate.InterventionReportId == httpRequestToExecute.InterventionReportId;

                default:
                    return false;
            }
        }

        /// <summary>
        /// A transfer Create waits for a queued Create of its intervention. It also waits for any
        /// queued report, report item or report attachment request of the same
        /// InterventionReportId, whatever its type. The casts are tested in this order, so the
        /// first interface a queued request implements decides.
        /// </summary>
        private static bool IsInterventionReportTransferRequestIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionReportTransferRequest httpRequestToExecute)
        {
            if (httpRequestToExecute.Type == RequestTypeEnum.Create)
            {
                var httpInterventionRequestIsSkipped = httpRequestFailed as IHttpInterventionRequest;

                var httpInterventionReportRequestIsSkipped = httpRequestFailed as IHttpInterventionReportRequest;

                var httpInterventionReportItemRequestIsSkipped = httpRequestFailed as IHttpInterventionReportItemRequest;

                var httpInterventionReportAttachmentRequestIsSkipped = httpRequestFailed as IHttpInterventionReportAttachmentRequest;

                if (httpInterventionRequestIsSkipped != null)
                {
                    return httpInterventionRequestIsSkipped.InterventionId == httpRequestToExecute.InterventionId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;
                }
                else if (httpInterventionReportRequestIsSkipped != null)
                {
                    return httpInterventionReportRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId;
                }
                else if (httpInterventionReportItemRequestIsSkipped != null)
                {
                    return httpInterventionReportItemRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId;
                }
                else if (httpInterventionReportAttachmentRequestIsSkipped != null)
                {
                    return httpInterventionReportAttachmentRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// A report attachment Upload waits for a queued Create of its report. Update and Delete
        /// wait for a queued Upload of the same AttachmentId.
        /// </summary>
        private static bool IsInterventionReportAttachmentIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionReportAttachmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Upload:

                    var httpInterventionReportRequestIsSkipped = httpRequestFailed as IHttpInterventionReportRequest;

                    if (httpInterventionReportRequestIsSkipped == null)
                        return false;

                    return httpInterventionReportRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpInterventionReportAttachmentRequestIsSkipped = httpRequestFailed as IHttpInterventionReportAttachmentRequest;

                    if (httpInterventionReportAttachmentRequestIsSkipped == null)
                        return false;

                    return httpInterventionReportAttachmentRequestIsSkipped.AttachmentId == httpRequestToExecute.AttachmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Upload;

                default:
                    return false;
            }
        }

        /// <summary>
        /// A report item Create waits for a queued Create of its report. Update and Delete wait for
        /// a queued Create of the same InterventionReportItemId.
        /// </summary>
        private static bool IsInterventionReportItemIsSkipped(IHttpRequest httpRequestFailed, IHttpInterventionReportItemRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpInterventionReportRequestIsSkipped = httpRequestFailed as IHttpInterventionReportRequest;

                    if (httpInterventionReportRequestIsSkipped == null)
                        return false;

                    return httpInterventionReportRequestIsSkipped.InterventionReportId == httpRequestToExecute.InterventionReportId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpInterventionReportItemRequestIsSkipped = httpRequestFailed as IHttpInterventionReportItemRequest;

                    if (httpInterventionReportItemRequestIsSkipped == null)
                        return false;

                    return httpInterventionReportItemRequestIsSkipped.InterventionReportItemId == httpRequestToExecute.InterventionReportItemId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Create and Update check several parents in turn, and any one match blocks. Create checks
        /// the customer by CustomerId, Update checks the equipment itself by EquipmentId, and both
        /// then check the mark, type and category. The optional MarkId, TypeId and CategoryId are
        /// compared only when set, so a null id skips that parent. A Delete waits only for a queued
        /// Create of the same EquipmentId.
        /// </summary>
        private static bool IsCustomerEquipmentIsSkipped(IHttpRequest httpRequestFailed, IHttpCustomerEquipmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpCustomerRequestCreateIsSkipped = httpRequestFailed as IHttpCustomerRequest;

                    // Each nested check that fails falls through to the next parent check instead
                    // of returning false, so a later match can still block.
                    if (httpCustomerRequestCreateIsSkipped != null)
                        if (httpCustomerRequestCreateIsSkipped.CustomerId == httpRequestToExecute.CustomerId)
                            if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                return true;

                    var httpCustomerEquipmentMarkRequestCreateIsSkipped = httpRequestFailed as IHttpCustomerEquipmentMarkRequest;

                    // MarkId is optional; when it is null, queued mark creates are ignored.
                    if (httpCustomerEquipmentMarkRequestCreateIsSkipped != null)
                        if (httpRequestToExecute.MarkId != null)
                            if (httpCustomerEquipmentMarkRequestCreateIsSkipped.MarkId == httpRequestToExecute.MarkId.Value)
                                if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                    return true;

                    var httpCustomerEquipmentTypeRequestCreate = httpRequestFailed as IHttpCustomerEquipmentTypeRequest;

                    if (httpCustomerEquipmentTypeRequestCreate != null)
                        if (httpRequestToExecute.TypeId != null)
                            if (httpCustomerEquipmentTypeRequestCreate.TypeId == httpRequestToExecute.TypeId.Value)
                                if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                    return true;

                    var httpCustomerEquipmentCategoryRequestCreate = httpRequestFailed as IHttpCustomerEquipmentCategoryRequest;

                    if (httpCustomerEquipmentCategoryRequestCreate != null)
                        if (httpRequestToExecute.CategoryId != null)
                            if (httpCustomerEquipmentCategoryRequestCreate.CategoryId == httpRequestToExecute.CategoryId.Value)
                                if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                    return true;

                    return false;

                case RequestTypeEnum.Update:

                    // For Update the first check is the equipment's own queued Create, matched by
                    // EquipmentId, in place of the customer check used for Create.
                    var httpCustomerRequestUpdateIsSkipped = httpRequestFailed as IHttpCustomerEquipmentRequest;

                    if (httpCustomerRequestUpdateIsSkipped != null)
                        if (httpCustomerRequestUpdateIsSkipped.EquipmentId == httpRequestToExecute.EquipmentId)
                            if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                return true;

                    var httpCustomerEquipmentMarkRequestUpdateIsSkipped = httpRequestFailed as IHttpCustomerEquipmentMarkRequest;

                    if (httpCustomerEquipmentMarkRequestUpdateIsSkipped != null)
                        if (httpRequestToExecute.MarkId != null)
                            if (httpCustomerEquipmentMarkRequestUpdateIsSkipped.MarkId == httpRequestToExecute.MarkId.Value)
                                if (httpRequestFailed.Type == RequestTypeEnum.Create)
                                    return true;

                    var httpCustomerEquipmentTypeRequestUpdate = httpRequestFailed as IHttpCustomerEquipmentTypeRequest;

                    if (httpCustomerEquipmentTypeRequestUpdate != null)
                        if (httpRequestToExecute.TypeId != null)
                            if (httpCustomerEquipmentTypeRequestUpdate.TypeId == httpRequestToExecute.TypeId.Value
                                && httpRequestFailed.Type == RequestTypeEnum.Create)
                                return true;

                    var httpCustomerEquipmentCategoryRequestUpdate = httpRequestFailed as IHttpCustomerEquipmentCategoryRequest;

                    if (httpCustomerEquipmentCategoryRequestUpdate != null)
                        if (httpRequestToExecute.CategoryId != null)
                            if (httpCustomerEquipmentCategoryRequestUpdate.CategoryId == httpRequestToExecute.CategoryId.Value
                                && httpRequestFailed.Type == RequestTypeEnum.Create)
                                return true;

                    return false;

                // A Delete ignores the mark, type and category; only an unsent Create of the same
                // equipment holds it back.
                case RequestTypeEnum.Delete:

                    var httpCustomerEquipmentRequestIsSkipped = httpRequestFailed as IHttpCustomerEquipmentRequest;

                    if (httpCustomerEquipmentRequestIsSkipped == null)
                        return false;

                    return httpCustomerEquipmentRequestIsSkipped.EquipmentId == httpRequestToExecute.EquipmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Create and Update of an equipment type wait for a queued Create of the same MarkId;
        /// Delete never waits.
        /// </summary>
        private static bool IsCustomerEquipmentTypeIsSkipped(IHttpRequest httpRequestFailed, IHttpCustomerEquipmentTypeRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Create:

                    var httpCustomerEquipmentMarkRequestCreateIsSkipped = httpRequestFailed as IHttpCustomerEquipmentMarkRequest;

                    if (httpCustomerEquipmentMarkRequestCreateIsSkipped == null)
                        return false;

                    return httpCustomerEquipmentMarkRequestCreateIsSkipped.MarkId == httpRequestToExecute.MarkId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:

                    var httpCustomerEquipmentMarkRequestUpdateIsSkipped = httpRequestFailed as IHttpCustomerEquipmentMarkRequest;

                    if (httpCustomerEquipmentMarkRequestUpdateIsSkipped == null)
                        return false;

                    return httpCustomerEquipmentMarkRequestUpdateIsSkipped.MarkId == httpRequestToExecute.MarkId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                default:
                    return false;
            }
        }

        /// <summary>
        /// An attachment Upload waits for a queued Create of its equipment. Update and Delete wait
        /// for a queued attachment Upload, matched on EquipmentId rather than on an attachment id.
        /// </summary>
        private static bool IsCustomerEquipmentAttachmentIsSkipped(IHttpRequest httpRequestFailed, IHttpCustomerEquipmentAttachmentRequest httpRequestToExecute)
        {
            switch (httpRequestToExecute.Type)
            {
                case RequestTypeEnum.Upload:

                    var httpCustomerEquipmentRequestIsSkipped = httpRequestFailed as IHttpCustomerEquipmentRequest;

                    if (httpCustomerEquipmentRequestIsSkipped == null)
                        return false;

                    return httpCustomerEquipmentRequestIsSkipped.EquipmentId == httpRequestToExecute.EquipmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Create;

                case RequestTypeEnum.Update:
                case RequestTypeEnum.Delete:

                    var httpCustomerEquipmentAttachmentRequestIsSkipped = httpRequestFailed as IHttpCustomerEquipmentAttachmentRequest;

                    if (httpCustomerEquipmentAttachmentRequestIsSkipped == null)
                        return false;

                    return httpCustomerEquipmentAttachmentRequestIsSkipped.EquipmentId == httpRequestToExecute.EquipmentId
                           && httpRequestFailed.Type == RequestTypeEnum.Upload;

                default:
                    return false;
            }
        }

        #endregion

        #endregion
    }
}
