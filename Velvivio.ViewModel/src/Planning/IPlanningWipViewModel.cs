namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Planning tab of the in-progress tasks: the status planning contract with nothing added.
    /// </summary>
    public interface IPlanningWipViewModel : IPlanningForStatusViewModel
    {
    }
}
