/*
 * Lets a view expose a Cleanup step that callers can invoke.
 */
namespace Velvivio.Model.View
{
    public interface ICleanupView
    {
        void Cleanup();
    }
}
