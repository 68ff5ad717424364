/*
 * Exposes the application's version as a read-only string.
 */
namespace Velvivio.Toolkit.Version
{
    public interface IVersionInfo
    {
        string Version { get; }

    }
}
