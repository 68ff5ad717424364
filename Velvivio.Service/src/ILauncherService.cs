/*
 * A single call that opens an item from a name and a path and reports a bool.
 */
using System.Threading.Tasks;

namespace Velvivio.Service
{
	public interface ILauncherService
	{
		Task<bool> OpenAsync(string name, string path);
	}
}
