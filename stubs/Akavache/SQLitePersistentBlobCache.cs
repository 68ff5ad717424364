// Stand-in for Akavache.Sqlite3's SQLitePersistentBlobCache: one sqlite-net table of JSON values with optional expiry.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace Akavache.Sqlite3
{
    public class SQLitePersistentBlobCache : ISecureBlobCache
    {
        [Table("CacheElement")]
        class CacheElement
        {
            [PrimaryKey]
            public string Key { get; set; }

            public string TypeName { get; set; }

            /// <summary>
            /// The value is held as JSON text in this stub, whereas the Akavache library stores it
            /// as a byte array.
            /// </summary>
            public string Value { get; set; }

            public DateTime CreatedAt { get; set; }

            /// <summary>UTC; null when the entry never expires.</summary>
            public DateTime? ExpiresAt { get; set; }
        }

        readonly SQLiteAsyncConnection _connection;
        readonly Task _ready;

        public SQLitePersistentBlobCache(string databaseFile)
        {
            DatabasePath = databaseFile;
            _connection = new SQLiteAsyncConnection(databaseFile, storeDateTimeAsTicks: true);
            _ready = _connection.CreateTableAsync<CacheElement>();
        }

        public string DatabasePath { get; }

        public IObservable<T> GetObject<T>(string key) => Get<T>(key).ToObservable();

        public IObservable<Unit> InsertObject<T>(string key, T value) => Insert(key, value, null).ToObservable();

        public IObservable<Unit> InsertObject<T>(string key, T value, TimeSpan expiration) =>
            Insert(key, value, DateTime.UtcNow + expiration).ToObservable();

        public IObservable<Unit> InvalidateObject<T>(string key) => Invalidate(key).ToObservable();

        public IObservable<Unit> Vacuum() => Compact().ToObservable();

        async Task<T> Get<T>(string key)
        {
            await _ready;
            var element = await _connection.FindAsync<CacheElement>(key);
            if (element != null && element.ExpiresAt <= DateTime.UtcNow)
            {
                await _connection.DeleteAsync<CacheElement>(key);
                element = null;
            }
            if (element == null)
            {
                throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
            }
            return JsonConvert.DeserializeObject<T>(element.Value);
        }

        async Task<Unit> Insert<T>(string key, T value, DateTime? expiresAt)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            await _ready;
            await _connection.InsertOrReplaceAsync(new CacheElement
            {
                Key = key,
                TypeName = typeof(T).FullName,
                Value = JsonConvert.SerializeObject(value),
                CreatedAt = DateTime.UtcNow,
                ExpiresAt = expiresAt
            });
            return Unit.Default;
        }

        async Task<Unit> Invalidate(string key)
        {
            await _ready;
            await _connection.DeleteAsync<CacheElement>(key);
            return Unit.Default;
        }

        async Task<Unit> Compact()
        {
            await _ready;
            await _connection.ExecuteAsync("DELETE FROM CacheElement WHERE ExpiresAt IS NOT NULL AND ExpiresAt <= ?", DateTime.UtcNow.Ticks);
            await _connection.ExecuteAsync("VACUUM");
            return Unit.Default;
        }

        public void Dispose() => _connection.CloseAsync().Wait();
    }
}
