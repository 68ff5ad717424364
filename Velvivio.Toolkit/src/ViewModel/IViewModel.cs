namespace Velvivio.Toolkit.ViewModel
{
    /// <summary>
    /// Marks a screen model, so messages and views can name view models as a family, for example
    /// as the sender type of a message.
    /// </summary>
    public interface IViewModel
    {
    }
}
