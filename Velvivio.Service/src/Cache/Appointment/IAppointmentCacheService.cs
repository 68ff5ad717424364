/*
 * Gives the appointment cache its own type; every member comes from ICacheService.
 */
namespace Velvivio.Service.Cache.Appointment
{
	public interface IAppointmentCacheService : ICacheService
	{
	}
}
