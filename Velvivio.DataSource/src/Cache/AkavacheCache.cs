/*
 * Wraps Akavache's secure blob cache so callers can store and fetch typed objects and plain
 * strings by key, optionally with an expiration. Reads turn a missing key into a default value
 * instead of an exception. Strings go through the same object path, so GetString only finds values
 * written by InsertString or by an object insert of a string.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;

namespace Velvivio.DataSource.Cache
{
    public class AkavacheCache : IAkavacheCache
    {
        public async Task<T> GetObject<T>(string key) where T : class, new()
        {
            T value;
            try
            {
                value = await BlobCache.Secure.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                // A missing key yields a freshly constructed T, which is why T needs a
                // parameterless constructor; callers cannot tell this apart from a stored empty
                // object.
                value = new T();
            }

            return value;
        }

        public async Task<string> GetString(string key)
        {
            string value;
            try
            {
                value = await BlobCache.Secure.GetObject<string>(key);
            }
            catch (KeyNotFoundException)
            {
                // A missing string key comes back as an empty string rather than null or an
                // exception.
                value = string.Empty;
            }

            return value;
        }

        public async Task InsertObject<T>(string key, T value) where T : class, new() => await BlobCache.Secure.InsertObject(key, value);

        public async Task InsertObject<T>(string key, T value, TimeSpan expiration) where T : class, new() => await BlobCache.Secure.InsertObject(key, value, expiration);

        public async Task InsertString(string key, string value) => await BlobCache.Secure.InsertObject(key, value);

        public async Task InsertString(string key, string value, TimeSpan expiration) => await BlobCache.Secure.InsertObject(key, value, expiration);

        public async Task InvalidateObject<T>(string key) where T : class, new() => await BlobCache.Secure.InvalidateObject<T>(key);

        public async Task InvalidateString(string key) => await BlobCache.Secure.InvalidateObject<string>(key);

        public async Task Vacuum() => await BlobCache.Secure.Vacuum();
    }
}
