/*
 * One asynchronous getter that yields an IOutdatedData.
 */
using System.Threading.Tasks;
using Velvivio.Model.Data;

namespace Velvivio.Service.Data
{
	public interface IOutdatedDataService
	{
		Task<IOutdatedData> Get();
	}
}
