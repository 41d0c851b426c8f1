/*
 * Gives the data controllers one way to reach the SQLite file. GetConnection makes sure the file
 * exists, runs a one-time compliance check and returns a new, unopened connection. The instance
 * methods then open that connection, run a Dapper query or command and dispose of it. A
 * per-instance reader-writer lock lets queries overlap while commands run alone. Dapper type
 * handlers for dates and Guids are registered once in the static constructor, so every mapping
 * uses them.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using IxdaFen.BasicStructure.DataAccess.Handlers;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System.IO;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class SqLiteRepository : ISqLiteRepository
    {
        #region DependecyInjection

        private static ILogger Logger => Log.Logger.ForContext<SqLiteRepository>();

        #endregion

        /// <summary>
        /// Process-wide flag: once it is set, later GetConnection calls skip the compliance check.
        /// </summary>
        public static bool IsCheckedCompliance = false;
        /// <summary>
        /// Runs once, before GetConnection or any instance is first used, so the handlers are in
        /// place for every query.
        /// </summary>
        static SqLiteRepository()
        {

            //To change the format of returning the date from database!
            SqlMapper.AddTypeHandler(new DateTimeTypeHandler());

            //Enumerating the uuid!
            SqlMapper.AddTypeHandler(new GuidTypeHandler());

            //Enumerating the uuid!
            SqlMapper.AddTypeHandler(new GuidNullTypeHandler());
        }

        // CONNECTION STRING HANDLING
        public static SQLiteConnection GetConnection(bool checkStructure = false)
        {
            try
            {
                // The file is looked up beside the application, and a missing database is created
                // there before the compliance check runs.
                if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "BasicStructure_DBSQLite.db")))
                    DbCreator.CheckDb("BasicStructure_DBSQLite.db");
                if (!IsCheckedCompliance)
                {
                    DbCreator.CheckComplianceDb("BasicStructure_DBSQLite.db");
                    IsCheckedCompliance = true;
                }

                // Path.GetDirectoryName of a bare file name returns an empty string, so the first
                // branch is taken and the connection points at the absolute path under
                // AppContext.BaseDirectory.
                return string.IsNullOrWhiteSpace(Path.GetDirectoryName("BasicStructure_DBSQLite.db"))
                    ? new SQLiteConnection("Data Source=\"" + Path.Combine(AppContext.BaseDirectory, "BasicStructure_DBSQLite.db") + "\";Foreign Keys=False")
                    : new SQLiteConnection("Data Source=\"BasicStructure_DBSQLite.db\"");
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);

                // The new exception carries only a message: the inner exception's message if there
                // is one, otherwise the caught exception's own message.
                throw new Exception("Can't access database. Database connection string is empty.\r\n " + (e.InnerException?.Message ?? e.Message));
            }
        }

        // Read-write lock for Database Locking to work with SQLite in concurrency
        private readonly ReaderWriterLockSlim _readerWriterLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Calls GetConnection only for its side effects, creating the file and running the
        /// compliance check if needed, and disposes of the connection without opening it.
        /// </summary>
        public Task ValidateDb()
        {
            //Read-write locking
            try
            {
                _readerWriterLock.EnterReadLock();

                using var connection = GetConnection(true);

                return Task.FromResult(true);
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }
        }

        public async Task<TModel> GetOneAsync<TModel>(string query, object parameters = null)
        {
            //Read-write locking
            try
            {
                _readerWriterLock.EnterReadLock();

                using var connection = GetConnection();
                await connection.OpenAsync();

                // Gives the first row mapped to TModel, or default (null for reference types) when
                // the query returns nothing.
                var row = await connection.QueryFirstOrDefaultAsync<TModel>(query, parameters);

                return row;
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }
        }

        public async Task<IEnumerable<TModel>> GetManyAsync<TModel>(string query, object parameters = null)
        {
            //Read-write locking
            try
            {
                _readerWriterLock.EnterReadLock();

                using var connection = GetConnection();

                await connection.OpenAsync();

                // Dapper buffers results by default, so the returned rows can still be enumerated
                // after the connection is disposed.
                var rows = await connection.QueryAsync<TModel>(query, parameters);
                return rows;
            }
            finally
            {
                _readerWriterLock.ExitReadLock();
            }
        }

        public async Task<int> ExecuteNonQueryAsync(string query, object parameters = null)
        {
            //Read-write locking
            try
            {
                // The write lock waits for readers to leave and then excludes all others. The lock
                // belongs to this instance, so only calls through the same repository object are
                // coordinated.
                _readerWriterLock.EnterWriteLock();

                using var connection = GetConnection();

                await connection.OpenAsync();

                var affectedRows = await connection.ExecuteAsync(query, parameters);

                return affectedRows;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

        public async Task<bool> ExecuteNonQueryBoolAsync(string query, object parameters = null)
        {
            //Read-write locking
            try
            {
                _readerWriterLock.EnterWriteLock();

                using var connection = GetConnection();

                await connection.OpenAsync();

                var affectedRows = await connection.ExecuteAsync(query, parameters);

                // Reduces the count to a flag: 0 rows gives false, and 1 or more gives true, so
                // deleting 3 rows returns true.
                return affectedRows >= 1;
            }
            finally
            {
                _readerWriterLock.ExitWriteLock();
            }
        }

    }
}
