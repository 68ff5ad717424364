namespace Velvivio.Model.View
{
    /// <summary>
    /// Creates an account.
    /// </summary>
    public interface IRegisterView : IView
    {
    }
}
