using System.Threading.Tasks;
using Velvivio.Model.Global;
using Velvivio.Model.Mapbox.Matrix;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Mapbox
{
    /// <summary>
    /// Matrix request about geometry
    /// </summary>
    public interface IMatrixRequest
    {
        /// <summary>
        /// Compute the distance matrix between two locations
        /// </summary>
        /// <param name="from">The from location</param>
        /// <param name="to">The destination location</param>
        /// <returns>The distance matrix</returns>
        Task<IRight<MatrixResponse>> DistanceMatrix(ILocation from, ILocation to);
    }
}
