namespace Velvivio.ViewModel.Planning
{
    /// <summary>
    /// Planning tab of the to-do tasks: the status planning contract with nothing added.
    /// </summary>
    public interface IPlanningTodoViewModel : IPlanningForStatusViewModel
    {
    }
}
