/*
 * One asynchronous getter that yields an IMetadataSummary.
 */
using System.Threading.Tasks;
using Velvivio.Model.Cache;

namespace Velvivio.Service.Cache.Metadata
{
	public interface IMetadataSummaryService
	{
		Task<IMetadataSummary> Get();
	}
}
