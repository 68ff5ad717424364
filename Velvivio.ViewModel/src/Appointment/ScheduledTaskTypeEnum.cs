/*
 * Enumerates the kinds of scheduled task. Intervention is first, so it is the default value 0.
 */
namespace Velvivio.ViewModel.Appointment
{
	public enum ScheduledTaskTypeEnum
	{
		Intervention,
		Event,
		NotSpecified
	}
}
