/*
 * Toggles, reads and sets a bool developer mode flag, all asynchronously.
 */
using System.Threading.Tasks;

namespace Velvivio.Service.Developer
{
	public interface IDeveloperModeManager
	{
		Task Toggle();
		Task<bool> IsEnabled();
		Task Set(bool isEnabled);
	}
}
