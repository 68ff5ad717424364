using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using Velvivio.Model.Cache;

namespace Velvivio.DataSource.Cache.SQLite
{
    /// <summary>
    /// the CRUD, which stands for Create, Read (Retrieve), Update, and Delete
    /// is a basic functionality of any operating and high-performance system.
    /// It is used for transactional operations that are executed very frequently.
    /// It has some form of atomicity and may involve data structures designed within
    /// the program or a traditional DBMS. CRUD largely refers to atomic actions applicable
    /// primarily at the logical level and many applications follow the CRUD patterns. Examples of
    /// such transactional software systems can be seen in Banking, Airline
    /// Reservation Systems, Payroll, etc.
    /// 
    /// https://en.wikipedia.org/wiki/Create,_read,_update_and_delete
    /// </summary>
    public interface ISQLiteCache
    {
        /// <summary>
        /// SQLite database
        /// </summary>
        SQLiteAsyncConnection Database { get; }

        /// <summary>
        ///  Contains the information that the cache service is ready to process local
        ///  operations. This value can change during the life cycle of the cache services.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Used to connect to the database and create 
        /// the table according to the provided model.
        /// </summary>
        Task<bool> Initialize();


        /// <summary>
        /// Create or Update the element depending if the given element already exist in the cache
        /// </summary>
        /// <param name="element">element to create or update</param>
        /// <typeparam name="T">element generic type</typeparam>
        /// <exception cref="ISQLiteCacheException">
        /// This exception is fired when the backup process cannot create or update a element
        /// </exception>
        Task InsertOrReplaceAsync<T>(T element) where T : SQLiteObject, new();

        /// <summary>
        /// This method insert or update list of elements in the cache. If an element
        /// already exist, it will be updated with given element.
        /// All element of the list must be from the same type
        /// </summary>
        /// <param name="elements">elements to created or updated</param>
        /// <typeparam name="T">elements type</typeparam>
        /// <exception cref="ISQLiteCacheException">
        /// The given element type is not valid (May occur during sqlite creation)
        /// </exception>
        Task InsertOrReplaceAllAsync<T>(IEnumerable<T> elements) where T : SQLiteObject, new();

        /// <summary>
        /// Find asynchronously an element in backup cache based on its unique id.
        /// </summary>
        /// <param name="id">unique id of the element to retrieve</param>
        /// <typeparam name="T">element type</typeparam>
        /// <returns>The found element, or null</returns>
        /// <exception cref="ISQLiteCacheException">
        /// The given id is an empty guid
        /// </exception>
        Task<T> FindAsync<T>(string id) where T : SQLiteObject, new();

        /// <summary>
        /// Find asynchronously elements in the backup cache which have a matching id from
        /// the given list.
        /// </summary>
        /// <param name="ids">list of unique ids of the elements to retrieve</param>
        /// <typeparam name="T">element type</typeparam>
        /// <returns>The list of found elements (if any), or null</returns>
        /// <exception cref="ISQLiteCacheException">
        /// When there is no id in the given list
        /// </exception>
        Task<List<T>> FindAsync<T>(IEnumerable<string> ids) where T : SQLiteObject, new();

        /// <summary>
        /// Search in database rows on a specific table with a given predicate
        /// </summary>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> SelectAsync<T>(Expression<Func<T, bool>> predicateExpr) where T : SQLiteObject, new();

        /// <summary>
        /// Return all the data from a specific type from database, ordered with a given order selector
        /// </summary>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> SelectAsync<T, TKey>(Expression<Func<T, TKey>> orderExpr, bool isAsc) where T : SQLiteObject, new();

        /// <summary>
        /// Search in database rows on a specific table with a given predicate
        /// </summary>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> SelectAsync<T, TKey>(Expression<Func<T, bool>> predicateExpr, Expression<Func<T, TKey>> orderExpr, bool isAsc) where T : SQLiteObject, new();

        /// <summary>
        /// Get all items in cache from a specific cache database table
        /// </summary>
        /// <param name="cancellationToken">if the action is call multiple time each pending action is cancelled except the last one</param>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> GetAllAsync<T>(System.Threading.CancellationTokenSource cancellationToken = null) where T : SQLiteObject, new();

        /// <summary>
        /// Search in cache all elements that cover a specific search query ordered using a specific order
        /// selector and decorate it using specific skip and take count, the skip and count can be useful to
        /// implement pagination with cache data
        /// </summary>
        /// <param name="orderExpr">search query order selector</param>
        /// <param name="skipCount">data skip count</param>
        /// <param name="takeCount">data header count</param>
        /// <param name="cancellationToken">if the action is call multiple time each pending action is cancelled except the last one</param>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> GetAllAsync<T, TKey>(Expression<Func<T, TKey>> orderExpr, int skipCount, int takeCount, System.Threading.CancellationTokenSource cancellationToken = null) where T : SQLiteObject, new();


        /// <summary>
        /// Search in cache all elements a specific search query ordered using a specific order
        /// selector and decorate it using specific skip and take count, the skip and count can be useful to
        /// implement pagination with cache data
        /// </summary>
        /// <param name="orderExpr">search query order selector</param>
        /// <param name="skipCount">data skip count</param>
        /// <param name="takeCount">data header count</param>
        /// <param name="cancellationToken">if the action is call multiple time each pending action is cancelled except the last one</param>
        /// <typeparam name="T">database type</typeparam>
        Task<List<T>> GetAllAsync<T, TKey>(Expression<Func<T, bool>> predicateExpr, Expression<Func<T, TKey>> orderExpr, int skipCount, int takeCount, System.Threading.CancellationTokenSource cancellationToken = null) where T : SQLiteObject, new();

        /// <summary>
        /// Count all items in cache from a specific cache database table
        /// </summary>
        /// <typeparam name="T">database type</typeparam>
        Task<int> CountAsync<T>() where T : SQLiteObject, new();

        /// <summary>
        /// Count all items in cache from a specific cache database table
        /// </summary>
        /// <param name="predicateExpr">count query predicate</param>
        /// <typeparam name="T">database type</typeparam>
        Task<int> CountAsync<T>(Expression<Func<T, bool>> predicateExpr) where T : SQLiteObject, new();

        /// <summary>
        /// Delete an element from backup cache using its Id
        /// </summary>
        /// <param name="id">id of the element</param>
        /// <typeparam name="T">element type</typeparam>
        /// <exception cref="ISQLiteCacheException">
        /// The given is null or empty or the element is not part of the cache
        /// </exception>
        Task DeleteAsync<T>(string id) where T : SQLiteObject, new();

        /// <summary>
        /// Delete all cached elements which respect a given condition
        /// </summary>
        /// <param name="predicateExpr">The condition</param>
        /// <typeparam name="T">element type</typeparam>
        /// <exception cref="ISQLiteCacheException">
        /// There is no  element in cache that match the predicate
        /// </exception>
        Task DeleteRangeAsync<T>(Expression<Func<T, bool>> predicateExpr) where T : SQLiteObject, new();

        /// <summary>
        /// Delete all elements cached from a specific object type
        /// </summary>
        /// <typeparam name="T">database type</typeparam>
        Task DeleteAllAsync<T>() where T : SQLiteObject, new();

        /// <summary>
        /// Delete all elements cache
        /// </summary>
        Task DeleteAllAsync();

        /// <summary>
        /// Simply rebuilding the database file will defragment it.
        /// You can also use the Vacuum method that gives you the is equivalent to VACUUM in SQL.
        /// </summary>
        Task Vacuum();
    }
}
