using Velvivio.Model.Cache;
using Velvivio.Toolkit.Extensions;
using MoreLinq;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace Velvivio.DataSource.Cache.SQLite
{
    public class SQLiteCache : ISQLiteCache
    {
        #region Fields, properties and constructor

        private const string DatabaseFilename = "Velvivio.db3";

        private const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite | // open the database in read/write mode
            SQLiteOpenFlags.Create | // create the database if it doesn't exist
            SQLiteOpenFlags.FullMutex | // enable multi-threaded database access
            SQLiteOpenFlags.SharedCache;

        // https://developer.xamarin.com/guides/xamarin-forms/working-with/databases/#Configuring_for_Multi-threading

        private readonly System.Lazy<SQLiteAsyncConnection> _lazyDatabase;

        public static string DatabasePath =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                DatabaseFilename);

        public bool IsInitialized { get; private set; }

        public SQLiteCache() => _lazyDatabase = new System.Lazy<SQLiteAsyncConnection>(
            () => new SQLiteAsyncConnection(DatabasePath, Flags, storeDateTimeAsTicks: true),
            isThreadSafe: true
        );

        #endregion

        #region Methods

        public async Task<bool> Initialize()
        {
            try
            {
                // If Sqlite database allready initialized.
                if (IsInitialized) return true;

                await MigrateIfNeeded()
                    .ConfigureAwait(continueOnCapturedContext: false);

                await CreateTablesAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);

                await OptimizeDatabase()
                    .ConfigureAwait(continueOnCapturedContext: false);

                IsInitialized = true;

                return true;
            }

            catch (Exception)
            {
                IsInitialized = false;
                throw;
            }
        }

        #endregion

        #region Core methods.

        public SQLiteAsyncConnection Database => _lazyDatabase.Value;

        public async Task InsertOrReplaceAsync<T>(T element)
            where T : SQLiteObject, new()
        {
            try
            {
                if (!IsInitialized)
                    throw new ApplicationException("SQLite isn't initialized");

                await Database.RunInTransactionAsync(db => db.InsertOrReplace(element))
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
            }
        }

        public async Task InsertOrReplaceAllAsync<T>(IEnumerable<T> elements)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                await Database.RunInTransactionAsync(db => elements.ForEach(e => db.InsertOrReplace(e)))
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
            }
        }

        public async Task<T> FindAsync<T>(string id)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.FindAsync<T>(id)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return null;
            }
        }

        public async Task<List<T>> FindAsync<T>(IEnumerable<string> ids)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                var found = new List<T>();

                foreach (var id in ids)
                {
                    var f = await Database.FindAsync<T>(id)
                        .ConfigureAwait(continueOnCapturedContext: false);

                    if (f != null) found.Add(f);
                }

                return found;
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<List<T>> SelectAsync<T>(Expression<Func<T, bool>> predicateExpr)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().Where(predicateExpr).ToListAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<List<T>> SelectAsync<T, TKey>(Expression<Func<T, TKey>> orderExpr, bool isAsc)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().OrderBy(orderExpr, isAsc).ToListAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<List<T>> SelectAsync<T, TKey>(Expression<Func<T, bool>> predicateExpr, Expression<Func<T, TKey>> orderExpr, bool isAsc)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().Where(predicateExpr).OrderBy(orderExpr, isAsc).ToListAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<List<T>> GetAllAsync<T>(System.Threading.CancellationTokenSource cancellationToken = null)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().ToListAsync()
                    .WithCancellation(cancellationToken) 
                        .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }


        public async Task<List<T>> GetAllAsync<T, TKey>(Expression<Func<T, TKey>> orderExpr, int skipCount, int takeCount, System.Threading.CancellationTokenSource cancellationToken = null)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().OrderBy(orderExpr).Skip(skipCount).Take(takeCount).ToListAsync()
                    .WithCancellation(cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (ObjectDisposedException)
            {
                // Called disposed object like cancellation.
                return new List<T>();
            }
            catch (OperationCanceledException e)
            {
                return new List<T>();
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<List<T>> GetAllAsync<T, TKey>(Expression<Func<T, bool>> predicateExpr, Expression<Func<T, TKey>> orderExpr, int skipCount, int takeCount, System.Threading.CancellationTokenSource cancellationToken = null)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().Where(predicateExpr).OrderBy(orderExpr).Skip(skipCount).Take(takeCount).ToListAsync()
                    .WithCancellation(cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (ObjectDisposedException)
            {
                // Called disposed object like cancellation.
                return new List<T>();
            }
            catch (OperationCanceledException e)
            {
                return new List<T>();
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return new List<T>();
            }
        }

        public async Task<int> CountAsync<T>()
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().CountAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return 0;
            }
        }

        public async Task<int> CountAsync<T>(Expression<Func<T, bool>> predicateExpr)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                return await Database.Table<T>().Where(predicateExpr).CountAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
                return 0;
            }
        }

        public async Task DeleteAsync<T>(string id)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                await Database.DeleteAsync<T>(id)
                    .ConfigureAwait(continueOnCapturedContext: false);
            } 
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
            }
        }

        // https://github.com/praeclarum/sqlite-net/issues/949
        public async Task DeleteRangeAsync<T>(Expression<Func<T, bool>> predicateExpr)
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                await Database.Table<T>().Where(predicateExpr).DeleteAsync();
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
            }
        }

        public async Task DeleteAllAsync<T>()
            where T : SQLiteObject, new()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                await Database.DeleteAllAsync<T>()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            {
                #if DEBUG
                throw;
                #endif
            }
        }

        public async Task DeleteAllAsync()
        {
            var mappings =
                 (await Task.WhenAll(GetAllSQLiteObject().Select(o => Database.GetMappingAsync(o)))
                    .ConfigureAwait(continueOnCapturedContext: false))
                        .Where(m => m != null);

            var commands =
                await Task.WhenAll(mappings.Select(m => Database.ExecuteAsync($"DELETE FROM [{m.TableName}]")))
                    .ConfigureAwait(continueOnCapturedContext: false);
        }

        #endregion

        #region Cleaning

        public async Task Vacuum()
        {
            if (!IsInitialized)
                throw new ApplicationException("SQLite isn't initialized");
            try
            {
                // Get metadata.
                var context =
                    await Database.FindAsync<ContextMetadataRaw>("METADATA")
                        .ConfigureAwait(continueOnCapturedContext: false);

                if (context == null)
                    return;

                // Vacuum database after each week to restore indexes.
                if (context.LastCleaning <= DateTime.Now.AddDays(-7))
                {
                    await Database.ExecuteAsync("VACUUM")
                        .ConfigureAwait(continueOnCapturedContext: false);

                    // Save metadata.
                    context.LastCleaning = DateTime.Now;

                    await Database.InsertOrReplaceAsync(context)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch // Vacuum isn't mandatory, continue but not updated
            { }
        }
        #endregion

        #region Optimization

        // https://medium.com/androiddevelopers/room-time-2b4cf9672b98
        private async Task OptimizeDatabase()
        {
            try
            {
                await Database.EnableWriteAheadLoggingAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);

                await Database.ExecuteAsync("PRAGMA cache_size = 20000") // In memory
                    .ConfigureAwait(continueOnCapturedContext: false);

                await Database.ExecuteAsync("PRAGMA temp_store = MEMORY") // Fast performance
                    .ConfigureAwait(continueOnCapturedContext: false);

                // PRAGMA synchronous = OFF performance improvement without extreme data safety considerations.
                await Database.ExecuteAsync("PRAGMA synchronous = OFF")
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch 
            { }
        }

        #endregion

        #region Internal methods

        private async Task MigrateIfNeeded()
        {
            try
            {
                const int databaseVersion = 19; // Increment by one each time the database is changed (Table, Column, Index, ..) as reaction of a user update of the application.

                var version = await Database.ExecuteScalarAsync<int>("PRAGMA user_version")
                    .ConfigureAwait(continueOnCapturedContext: false);

                // Allocated version is updated in local database.
                if (version == databaseVersion)
                    return;

                // Drop all tables.
                await DropTablesAsync();
                
                await Database.ExecuteAsync("PRAGMA user_version = " + databaseVersion)
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception)
            { }
        }

        private async Task CreateTablesAsync()
            => await Database.CreateTablesAsync(CreateFlags.None, GetAllSQLiteObject())
                .ConfigureAwait(continueOnCapturedContext: false);

        private async Task DropTablesAsync()
        {
            // https://developer.xamarin.com/guides/xamarin-forms/working-with/databases/#Creating_Tables
            var drops =
                await Task.WhenAll(GetAllSQLiteObject().Select(o => Database.GetMappingAsync(o)))
                    .ConfigureAwait(continueOnCapturedContext: false);

            await Task.WhenAll(drops.Where(m => m != null).Select(c => Database.DropTableAsync(c)))
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        private Type[] GetAllSQLiteObject()
            => Assembly.GetAssembly(typeof(SQLiteObject)).GetTypes()
                    .Where(t => t.IsClass && t.BaseType == typeof(SQLiteObject))
                        .ToArray();

        #endregion
    }
}
