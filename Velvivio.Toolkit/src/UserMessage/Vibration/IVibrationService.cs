/*
 * Exposes one parameterless call that triggers a device vibration.
 */
namespace Velvivio.Toolkit.UserMessage.Vibration
{
    public interface IVibrationService
    {
        void SendVibration();
    }
}
