// Stand-in for Akavache's BlobCache and Registrations: the Secure cache is a key-value store in a SQLite file under the app data folder.
using System;
using System.IO;
using System.Reactive;
using Akavache.Sqlite3;
using Xamarin.Essentials;

namespace Akavache
{
    /// <summary>A key-value store of objects (kept as JSON), answering with observables.</summary>
    public interface IBlobCache : IDisposable
    {
        /// <summary>Fails with KeyNotFoundException when the key is missing or has expired.</summary>
        IObservable<T> GetObject<T>(string key);

        IObservable<Unit> InsertObject<T>(string key, T value);

        /// <summary>The entry reads as missing once the expiration has elapsed from now.</summary>
        IObservable<Unit> InsertObject<T>(string key, T value, TimeSpan expiration);

        IObservable<Unit> InvalidateObject<T>(string key);

        /// <summary>Drops expired entries and compacts the file.</summary>
        IObservable<Unit> Vacuum();
    }

    /// <summary>The store for sensitive data (tokens, credentials).</summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }

    public static class Registrations
    {
        /// <summary>Names the application; the stores then live in a folder of that name.</summary>
        public static void Start(string applicationName)
        {
            if (string.IsNullOrWhiteSpace(applicationName))
            {
                throw new ArgumentException("An application name is required.", nameof(applicationName));
            }
            BlobCache.ApplicationName = applicationName;
        }
    }

    public static class BlobCache
    {
        static readonly object Gate = new object();
        static string _applicationName = "Akavache";
        static ISecureBlobCache _secure;

        /// <summary>Setting a new name closes the open store; the next use opens the one of the new name.</summary>
        public static string ApplicationName
        {
            get => _applicationName;
            set
            {
                lock (Gate)
                {
                    if (value == _applicationName)
                    {
                        return;
                    }
                    _applicationName = value;
                    _secure?.Dispose();
                    _secure = null;
                }
            }
        }

        /// <summary>Opened on first use at AppDataDirectory/&lt;ApplicationName&gt;/secret.db. Not encrypted on the host.</summary>
        public static ISecureBlobCache Secure
        {
            get
            {
                lock (Gate)
                {
                    return _secure ??= new SQLitePersistentBlobCache(
                        Path.Combine(Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, _applicationName)).FullName, "secret.db"));
                }
            }
        }
    }
}
