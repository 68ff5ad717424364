/*
 * Identifies a cache context by username and server.
 */
namespace Velvivio.Model.Cache
{
    public interface IContextMetadata
    {
        string Username { get; }
        string Server { get; }
    }
}
