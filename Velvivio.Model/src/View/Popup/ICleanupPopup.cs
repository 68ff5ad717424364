/*
 * Lets a popup expose Cleanup, with the same signature as ICleanupView.
 */
namespace Velvivio.Model.View.Popup
{
    public interface ICleanupPopup
    {
        void Cleanup();
    }
}
