/*
 * Contract for a key-value cache that holds typed objects and strings, with optional expiry on
 * object inserts, invalidation per key, and a Vacuum call.
 */
using System;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache
{
    public interface IAkavacheCache
    {
        Task<T> GetObject<T>(string key) where T : class, new();
        Task<string> GetString(string key);
        Task InsertObject<T>(string key, T value) where T : class, new();
        Task InsertObject<T>(string key, T value, TimeSpan expiration) where T : class, new();
        Task InsertString(string key, string value);
        Task InvalidateObject<T>(string key) where T : class, new();
        Task InvalidateString(string key);
        Task Vacuum();
    }
}
