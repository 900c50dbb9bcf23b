/*
 * Keeps UsageRecord rows in a SQLite database through an async connection. The constructor blocks
 * until the table is created, so later calls find it. The other methods return the library's tasks
 * without awaiting them, and InsertOrReplaceAsync overwrites any row with the same primary key.
 */
using Logging;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaDor.Models;

namespace EldaDor.Services
{
    public class UsageDatabase
    {
        private readonly SQLiteAsyncConnection _dbConnection;

        public UsageDatabase(string databasePath)
        {
            _dbConnection = new SQLiteAsyncConnection(databasePath);
            _dbConnection.CreateTableAsync<UsageRecord>().Wait();
        }

        public Task<List<UsageRecord>> QueryListAsync()
        {
            this.LogInfo($"QueryUsageListAsync(): Table<{nameof(UsageRecord)}> from {_dbConnection.DatabasePath}...");
            return _dbConnection.Table<UsageRecord>().ToListAsync();
        }

        public Task<int> DeleteAsync(UsageRecord usageRecord)
        {
            return _dbConnection.DeleteAsync(usageRecord);
        }
        
        public Task<int> InsertOrReplaceAsync(UsageRecord usageRecord)
        {
            return _dbConnection.InsertOrReplaceAsync(usageRecord);
        }
    }
}
