/*
 * Gives the general settings cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Settings
{
	public interface IGeneralSettingsCacheService : ICacheService
	{
	}
}
