using System.Threading.Tasks;
using Velvivio.Model.Mapbox.Geocoding;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Mapbox
{
    /// <summary>
    /// Error during forward geocode
    /// </summary>
    public enum ForwardGeocodeErrorEnum
    {
        /// <summary>
        /// Device not connected
        /// </summary>
        NotConnected,
        
        /// <summary>
        /// Other issues
        /// </summary>
        Other,

        /// <summary>
        /// The service did not answer in time
        /// </summary>
        Timeout
    }
    
    /// <summary>
    /// Geocoding request about feature
    /// </summary>
    public interface IGeocodingRequest
    {
        /// <summary>
        /// Forward geocode
        /// </summary>
        /// <param name="query">The query</param>
        /// <param name="country">The country (ISO 3166 alpha 2)</param>
        /// <param name="fuzzyMatch">The fuzzy match flag</param>
        /// <param name="autoComplete">The autocomplete flag</param>
        /// <param name="limit">The resulting feature limit</param>
        /// <returns>The forward geocode response or a message about the error (device not connected, ...)</returns>
        Task<IEither<ForwardGeocodeErrorEnum, ForwardGeocodeResponse>> ForwardGeocoding(string query, string country,
            bool fuzzyMatch = true, bool autoComplete = false, int limit = 1);
    }
}
