/*
 * Immutable record of a context's user name and server; the id is stored too, but its getter is
 * private, so only this class can read it.
 */
namespace Velvivio.Model.Cache
{
    public class ContextMetadata : IContextMetadata
    {
        public ContextMetadata(string id, string username, string server)
        {
            Id = id;
            Username = username;
            Server = server;
        }

        private string Id { get; }

        public string Username { get; }

        public string Server { get; }
    }
}
