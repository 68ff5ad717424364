/*
 * Cache-wide UpdateAll, whose withReset flag defaults to false, alongside Vacuum.
 */
using System.Threading.Tasks;

namespace Velvivio.Service.Cache
{
	public interface ICacheManagerService
	{
		Task UpdateAll(bool withReset = false);
		Task Vacuum();
	}
}
