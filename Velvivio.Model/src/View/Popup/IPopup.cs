namespace Velvivio.Model.View.Popup
{
    /// <summary>
    /// A page the navigation shows as a modal popup.
    /// </summary>
    public interface IPopup
    {
    }
}
