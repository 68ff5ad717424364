/*
 * Geocoding of an address, plus a current-position lookup bounded by an accuracy and a timeout.
 * The position lookup answers with either a LocationErrorEnum or the location.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model.Global;
using Velvivio.Model.Geocoding;
using Velvivio.Toolkit;
using Xamarin.Essentials;

namespace Velvivio.Service.Geocoding
{
	public interface IGeocodingService
	{
		Task<ILocationExtended> GetLocation(IAddress address);
		Task<IEither<LocationErrorEnum, ILocationExtended>> GetCurrentLocation(GeolocationAccuracy accuracy, TimeSpan timeout);
	}

	public enum LocationErrorEnum
	{
		NotGranted,
		NotSupported,
		Timeout,
		Other
	}
}
