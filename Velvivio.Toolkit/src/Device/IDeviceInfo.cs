/*
 * Read-only device model, version and idiom text, implemented by DeviceInfo.
 */
namespace Velvivio.Toolkit.Device
{
	public interface IDeviceInfo
	{
		string Model { get; }

		string Version { get; }

		string Idiom { get; }
	}
}
