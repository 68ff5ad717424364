/*
 * Reads pages of events from the mobile query API and sends event commands. Get returns an empty
 * Left when offline. Otherwise it fetches a token and runs the GET inside
 * RequestPolicy.RefreshTokenPolicy, reading the token from the policy context, and converts the
 * int-or-data result with ToR. New, Update and CancelRecurring each build a request with
 * HttpRequestFactory.CreateEvent, passing the event id separately from the path. Each sends it
 * through TryExecute and returns true only for RequestResultEnum.Success.
 */
using Velvivio.DataSource.Authentication;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.Network;
using Velvivio.Model;
using Velvivio.Model.Event;
using Velvivio.Model.Event.Json;
using Velvivio.Model.Event.Status;
using Velvivio.Model.HttpRequest.Base;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Http;
using Velvivio.Toolkit.Http.Factory;
using Velvivio.Toolkit.Messaging.Application;
using Velvivio.Toolkit.Network;
using Velvivio.Toolkit.UserMessage;
using Newtonsoft.Json;
using Polly;
using System;
using System.Net;
using System.Threading.Tasks;
using HttpRequestFactory = Velvivio.Model.HttpRequest.Base.HttpRequestFactory;

namespace Velvivio.DataSource.Event
{
    public class EventRequest : RequestBase, IEventRequest
    {
        public EventRequest(
            IHttpClientFactory httpClientFactory,
            IAuthenticationRequest authenticationRequest,
            IConnectivity connectivity,
            INetworkRequestCache networkRequestCache,
            IAkavacheCache akavacheCache,
            IExceptionChecker exceptionChecker,
            IUserMessageManager userMessageManager,
            IApplicationMessagingService applicationMessagingService
            )
            : base(
                httpClientFactory,
                authenticationRequest,
                connectivity,
                networkRequestCache,
                akavacheCache,
                exceptionChecker,
                userMessageManager,
                applicationMessagingService)
        {
        }

        public async Task<IRight<PaginateData<EventJson>>> Get(Uri serverUri, int page, DateTime fromDate)
        {
            if (!IsConnected)
            {
                return Either.Left<PaginateData<EventJson>>();
            }

            try
            {
                var token = await GetToken(serverUri);

                // Only a Left holding 401 satisfies the predicate. The delegate passed with it
                // calls RefreshToken for the same server.
                return await RequestPolicy.RefreshTokenPolicy<IEither<int, PaginateData<EventJson>>>(
                    r => r.IsLeft && r.L == 401,
                    () => RefreshToken(serverUri))
                    .ExecuteAsync(async context =>
                    {
                        using (var httpClient = HttpClientFactory.Create(serverUri))
                        {
                            httpClient.Timeout = Configuration.RequestTimeout;
                            httpClient.AddAccept("application/json");

                            // If the policy context has no "token" entry, the request is sent
                            // without an Authorization header.
                            if (context.TryGetValue("token", out var t))
                            {
                                httpClient.SetAuthorization("Bearer", t.ToString());
                            }

                            var query = $"?page={page}";
                            // The page is always present. DateTime.MinValue adds no date, giving
                            // e.g. "?page=1". Any other value adds "&fromDate=" with
                            // invariant-culture text, URL-encoded.
                            if (fromDate != DateTime.MinValue)
                            {
                                query += $"&fromDate={WebUtility.UrlEncode(fromDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture))}";
                            }

                            using (var response = await httpClient.GetAsync($"query/api/v6/mobile/events{query}").ConfigureAwait(false))
                            {
                                return await ParseResponse<PaginateData<EventJson>>(response).ConfigureAwait(false);
                            }
                        }
                    },
                    BuildPolicyContext(token)).ToR();
            }
            catch (Exception e)
            {
                // Any exception, one from GetToken included, becomes the same empty Left as the
                // offline case.
                return Either.Left<PaginateData<EventJson>>();
            }
        }

        public async Task<bool> New(Uri serverUri, IEventToCreate eventToCreate)
        {
            // Creation uses the fixed collection path. The event's id reaches the factory only as
            // a separate argument, next to the JSON from ToJson.
            const string url = "command/v1/event";

            var request = HttpRequestFactory.CreateEvent(
                RequestTypeEnum.Create,
                serverUri,
                url,
                eventToCreate.ToJson(),
                eventToCreate.Event.Id);

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        public async Task<bool> Update(Uri serverUri, IEventToUpdate eventToUpdate)
        {
            // The id is read once so the path and the factory argument always name the same event.
            var id = eventToUpdate.Event.Id;
            var url = $"command/v1/event/{id}";
            var request = HttpRequestFactory.CreateEvent(
                RequestTypeEnum.Update,
                serverUri,
                url,
                eventToUpdate.ToJson(),
                id);

            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }

        public async Task<bool> CancelRecurring(Uri serverUri, Guid eventId)
        {
            // The cancel path nests under the event id. The body only names the OnlyHim target
            // type, in its AsString form.
            var url = $"command/v1/event/{eventId}/recurrent/cancel";
            var json = JsonConvert.SerializeObject(
                new EventCancelRecurringJson
                {
                    TargetType = Model.Event.Status.EventRecurrenceTargetTypeEnum.OnlyHim.AsString()
                });

            // Unlike New and Update, this uses the Patch request type with a small body rather
            // than the full event JSON.
            var request = HttpRequestFactory.CreateEvent(
                            RequestTypeEnum.Patch,
                            serverUri,
                            url,
                            json,
                            eventId);

            // Any result from TryExecute other than Success is reported as false.
            return await TryExecute(request).ConfigureAwait(false) == RequestResultEnum.Success;
        }
    }
}
