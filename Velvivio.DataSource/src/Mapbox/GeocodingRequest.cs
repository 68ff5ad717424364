/*
 * Calls the Mapbox forward geocoding API to turn a free-text query into place results limited to
 * one country. It checks Xamarin.Essentials connectivity directly, builds the path and query
 * string by hand, and reads the GeoJSON body on success. Every failure maps to one
 * ForwardGeocodeErrorEnum value, and IExceptionChecker separates communication errors from other
 * exceptions. There is no token refresh and no retry.
 */
using Velvivio.Model.Mapbox.Geocoding;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http.Factory;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Mapbox
{
    public class GeocodingRequest : IGeocodingRequest
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IExceptionChecker  _exceptionChecker;

        public GeocodingRequest(IHttpClientFactory httpClientFactory,
                                IExceptionChecker  exceptionChecker)
        {
            _httpClientFactory = httpClientFactory;
            _exceptionChecker  = exceptionChecker;
        }

        public async Task<IEither<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>> ForwardGeocoding(
            string query,
            string country,
            bool   fuzzyMatch = true,
            bool   autoComplete = false,
            int    limit = 1)
        {
            // Both Internet and ConstrainedInternet count as connected. Any other state returns
            // NotConnected before a client is created.
            if (!Xamarin.Essentials.Connectivity.NetworkAccess.IsIn(
                    Xamarin.Essentials.NetworkAccess.ConstrainedInternet,
                    Xamarin.Essentials.NetworkAccess.Internet))
                return Either.Left<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                    ForwardGeocodeErrorEnum.NotConnected);
            try
            {
                using (var httpClient = _httpClientFactory.Create(MapboxConfiguration.Url))
                {
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/vnd.geo+json");

                    // Only the query is URL-encoded, as a path segment, so Main St becomes
                    // Main+St.json. The country value is inserted as given.
                    var requestUri = $"geocoding/v5/mapbox.places/{WebUtility.UrlEncode(query)}.json";
                    // bool.ToString gives True or False, so ToLowerInvariant yields true or false.
                    // With the defaults and country us, the parameters start
                    // country=us&autocomplete=false&fuzzyMatch=true&limit=1.
                    var parameters =
                        new List<string>
                        {
                            $"country={country}",
                            $"autocomplete={autoComplete.ToString().ToLowerInvariant()}",
                            $"fuzzyMatch={fuzzyMatch.ToString().ToLowerInvariant()}",
                            $"limit={limit.ToString()}",
                            "access_token=YOUR_MAPBOX_ACCESS_TOKEN"
                        };

                    using (var response =
                        await httpClient.GetAsync($"{requestUri}?{string.Join("&", parameters)}")
                                        .ConfigureAwait(false))
                    {
                        // Any non-success status becomes Other. The status code itself is not
                        // kept.
                        if (response.IsSuccessStatusCode)
                        {
                            var r =
                                await response.Content.ReadAs<ForwardGeocodeResponse>()
                                              .ConfigureAwait(false);
                            return Either.Right<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                                r);
                        }

                        return Either.Left<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                            ForwardGeocodeErrorEnum.Other);
                    }
                }
            }
            catch (Exception e)
            {
                // A request that runs out of time maps to Timeout; other network-level exceptions
                // map to NotConnected so the caller can tell them apart from bad responses.
                if (e is TimeoutException || e is TaskCanceledException)
                    return Either.Left<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                        ForwardGeocodeErrorEnum.Timeout);

                // This check comes after the timeout case, so a canceled request is reported as
                // Timeout even if the checker would also count it as a communication error.
                if (_exceptionChecker.IsCommunicationException(e))
                    return Either.Left<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                        ForwardGeocodeErrorEnum.NotConnected);

                // Any exception that is neither a timeout nor a communication error is reported as
                // Other.
                return Either.Left<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>(
                    ForwardGeocodeErrorEnum.Other);
            }
        }
    }
}
