namespace Velvivio.Model.ScheduledTask
{
    /// <summary>
    /// A task of the planning: an intervention or an event.
    /// </summary>
    public interface IScheduledTask
    {
    }
}
