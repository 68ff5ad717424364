/*
 * Offers a single synchronous Open call that reports its outcome as a bool.
 */
namespace Velvivio.Service.Application
{
	public interface IApplicationStoreManager
	{
		bool Open();
	}
}
