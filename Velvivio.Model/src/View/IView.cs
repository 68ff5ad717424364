namespace Velvivio.Model.View
{
    /// <summary>
    /// A page the navigation pushes.
    /// </summary>
    public interface IView
    {
    }
}
