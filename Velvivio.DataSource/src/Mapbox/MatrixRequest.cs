/*
 * Asks the Mapbox directions matrix API for the driving distance between two locations. It checks
 * connectivity through Xamarin.Essentials and builds a path with the two coordinates. It returns
 * the parsed MatrixResponse only when the HTTP status is a success and the body's Code is Ok.
 * Every other outcome, including any exception, is an empty Left with no reason.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Global;
using Velvivio.Model.Mapbox.Matrix;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Http.Factory;

namespace Velvivio.DataSource.Mapbox
{
    public class MatrixRequest : IMatrixRequest
    {
        private readonly IHttpClientFactory _httpClientFactory;
             
        public MatrixRequest(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        public async Task<IRight<MatrixResponse>> DistanceMatrix(
            ILocation from,
            ILocation to)
        {
            // Both Internet and ConstrainedInternet count as connected. Otherwise no client is
            // created and an empty Left is returned.
            if (!Xamarin.Essentials.Connectivity.NetworkAccess.IsIn(
                    Xamarin.Essentials.NetworkAccess.ConstrainedInternet,
                    Xamarin.Essentials.NetworkAccess.Internet))
                return Either.Left<MatrixResponse>();
            try
            {
                using (var httpClient = _httpClientFactory.Create(MapboxConfiguration.Url))
                {
                    httpClient.Timeout = Configuration.RequestTimeout;
                    httpClient.AddAccept("application/json");

                    // Each point is written longitude first, then latitude, and a semicolon
                    // separates the two points. For example, longitude 10.5 and latitude 20.25
                    // become 10.5,20.25.
                    var requestUri =
                        $"directions-matrix/v1/{RoutingProfile.Driving}/" +
                        $"{from.Longitude.ToStringInvariant()},{from.Latitude.ToStringInvariant()};" +
                        $"{to.Longitude.ToStringInvariant()},{to.Latitude.ToStringInvariant()}";
                    // approaches needs one entry per coordinate, so curb;curb matches the two
                    // points. annotations=distance asks for distances only.
                    var parameters =
                        new[]
                        {
                            "annotations=distance",
                            "approaches=curb;curb",
                            "access_token=YOUR_MAPBOX_ACCESS_TOKEN"
                        };

                    using (var response =
                        await httpClient.GetAsync($"{requestUri}?{string.Join("&", parameters)}")
                                        .ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var resp =
                                await response.Content.ReadAs<MatrixResponse>()
                                              .ConfigureAwait(false);
                            // A success status is not enough: the body's Code must equal Ok
                            // exactly, because the string comparison is case-sensitive.
                            if (resp.Code == "Ok") return Either.Right(resp);

                            return Either.Left<MatrixResponse>();
                        }

                        return Either.Left<MatrixResponse>();
                    }
                }
            }
            catch (Exception)
            {
                // Parse errors, timeouts and network failures all end in the same empty Left.
                return Either.Left<MatrixResponse>();
            }
        }
    }
}
