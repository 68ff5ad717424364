/*
 * Gives the custom field cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.CustomField
{
	public interface ICustomFieldCacheService : ICacheService
	{
	}
}
