namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Planning tab of the done tasks: the status planning contract with nothing added.
    /// </summary>
    public interface IPlanningDoneViewModel : IPlanningForStatusViewModel
    {
    }
}
