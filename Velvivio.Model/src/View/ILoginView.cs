namespace Velvivio.Model.View
{
    /// <summary>
    /// The first page: log in.
    /// </summary>
    public interface ILoginView : IView
    {
    }
}
