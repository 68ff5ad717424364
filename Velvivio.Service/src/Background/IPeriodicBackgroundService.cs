/*
 * A single asynchronous Run entry point that takes no arguments and returns no result.
 */
using System.Threading.Tasks;

namespace Velvivio.Service.Background
{
	public interface IPeriodicBackgroundService
	{
		Task Run();
	}
}
