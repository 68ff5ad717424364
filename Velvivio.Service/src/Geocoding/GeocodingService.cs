/*
 * Produces geographic positions in two ways: the device's current position through
 * Xamarin.Essentials, and an address lookup through the forward geocoding request. Both methods
 * turn failures into values instead of throwing. GetCurrentLocation returns a Left
 * LocationErrorEnum, and GetLocation returns an empty LocationExtended. Model.Global.Location
 * always receives longitude first, then latitude.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Mapbox;
using Velvivio.Model.Geocoding;
using Velvivio.Model.Mapbox.Geocoding;
using Velvivio.Model.Global;
using Velvivio.Service.Permissions;
using Velvivio.Toolkit;
using Xamarin.Essentials;

namespace Velvivio.Service.Geocoding
{
    public class GeocodingService : IGeocodingService
    {
        private readonly IGeocodingRequest _geocodingRequest;
        private readonly IPermissionService _permissionService;
        
        public GeocodingService(IGeocodingRequest geocodingRequest, IPermissionService permissionService)
        {
            _geocodingRequest = geocodingRequest;
            _permissionService = permissionService;
        }
        
        public async Task<IEither<LocationErrorEnum,ILocationExtended>> GetCurrentLocation(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            try {
                // The LocationWhenInUse permission is checked before any location request, and a
                // denied permission returns NotGranted without querying the platform.
                bool isGranted = await _permissionService.CheckPermission<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                if(!isGranted) {
                    return Either.Left<LocationErrorEnum,ILocationExtended>(LocationErrorEnum.NotGranted);
                }
                
                GeolocationRequest request = new GeolocationRequest(accuracy, timeout);
                Xamarin.Essentials.Location location = await Geolocation.GetLocationAsync(request);
                // A null location from GetLocationAsync within the given timeout is reported as
                // Timeout.
                if(location is null) {
                    return Either.Left<LocationErrorEnum,ILocationExtended>(LocationErrorEnum.Timeout);
                }

                // The second LocationExtended argument is false here, as it is for the
                // full-address geocoding results below.
                return Either.Right<LocationErrorEnum,ILocationExtended>(new LocationExtended(new Model.Global.Location(location.Longitude, location.Latitude), false));
            } catch(FeatureNotSupportedException e) {
                return Either.Left<LocationErrorEnum,ILocationExtended>(LocationErrorEnum.NotSupported);
            } catch(PermissionException e) {
                return Either.Left<LocationErrorEnum,ILocationExtended>(LocationErrorEnum.NotGranted);
            } catch(Exception e) {
                return Either.Left<LocationErrorEnum,ILocationExtended>(LocationErrorEnum.Other);
            }   
        }

        public async Task<ILocationExtended> GetLocation(IAddress address)
        {            
            try {
                // Four lookups are tried in order: the long readable address with the third
                // argument true, then false, then the short geolocate address with true, then
                // false. The first lookup that returns at least one feature wins, and only the
                // center of its first feature is used.
                IEither<ForwardGeocodeErrorEnum, ForwardGeocodeResponse> either = await _geocodingRequest.ForwardGeocoding(address.ToLongReadableAddress(), address.CountryCode,true,false,1);
                // A timeout ends the whole search at once with an empty LocationExtended; other
                // Left errors fall through to the next attempt.
                if(either.IsLeft && either.L == ForwardGeocodeErrorEnum.Timeout) {
                    return new LocationExtended();
                }
                if(either.IsRight && either.R.Features.Any()) {
                    var center = either.R.Features[0].Center;
                    return new LocationExtended(new Model.Global.Location(center.Longitude, center.Latitude), false);
                }
                
                either = await _geocodingRequest.ForwardGeocoding(address.ToLongReadableAddress(), address.CountryCode,false,false,1);
                if(either.IsLeft && either.L == ForwardGeocodeErrorEnum.Timeout) {
                    return new LocationExtended();
                }
                if(either.IsRight && either.R.Features.Any()) {
                    var center = either.R.Features[0].Center;
                    return new LocationExtended(new Model.Global.Location(center.Longitude, center.Latitude), false);
                }
                
                either = await _geocodingRequest.ForwardGeocoding(address.ToShortGeolocateAddress(), address.CountryCode, true, false, 1);
                if(either.IsLeft && either.L == ForwardGeocodeErrorEnum.Timeout) {
                    return new LocationExtended();
                }
                if(either.IsRight && either.R.Features.Any()) {
                    var center = either.R.Features[0].Center;
                    // Results from the short address get true as the second LocationExtended
                    // argument, unlike the long-address results.
                    return new LocationExtended(new Model.Global.Location(center.Longitude, center.Latitude), true);
                }

                either = await _geocodingRequest.ForwardGeocoding(address.ToShortGeolocateAddress(), address.CountryCode, false, false, 1);
                if(either.IsLeft && either.L == ForwardGeocodeErrorEnum.Timeout) {
                    return new LocationExtended();
                }
                if(either.IsRight && either.R.Features.Any()) {
                    var center = either.R.Features[0].Center;
                    return new LocationExtended(new Model.Global.Location(center.Longitude, center.Latitude), true);
                }

                // Reached when all four attempts gave no features or only non-timeout errors.
                return new LocationExtended();
            } catch(Exception e) {
                return new LocationExtended();
            }   
        }
    }
}
