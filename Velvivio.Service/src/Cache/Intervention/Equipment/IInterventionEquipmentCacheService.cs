/*
 * Gives the intervention equipment cache its own type, adding nothing to ICacheService.
 */
namespace Velvivio.Service.Cache.Intervention.Equipment
{
	public interface IInterventionEquipmentCacheService : ICacheService
	{
	}
}
