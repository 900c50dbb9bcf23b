/*
 * Wraps a local SQLite store of history records. The constructor blocks until the table exists
 * and, for a freshly created file, seeds demo records; the remaining methods hand async list,
 * delete and insert-or-replace calls straight to the connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using DataModel;

using EldaDor.Models;

using Logging;

using SQLite;

using Xamarin.Essentials;

namespace EldaDor.Services
{
    public class HistoryDatabase
    {
        private readonly SQLiteAsyncConnection _dbConnection;

        public HistoryDatabase(string databasePath, bool isNewDatabase)
        {
            // The flag is sqlite-net's storeDateTimeAsTicks: DateTime values are stored as text on
            // Android and as ticks on other platforms.
            _dbConnection = DeviceInfo.Platform.Equals(DevicePlatform.Android) ? new SQLiteAsyncConnection(databasePath, false) : new SQLiteAsyncConnection(databasePath, true);

            // Waits synchronously so the table exists before any query can run on this instance.
            _dbConnection.CreateTableAsync<HistoryRecord>().Wait();

            // check if we had to create a new DB
            if (!isNewDatabase)
            {
                return;
            }

            this.LogInfo($"HistoryDatabase() '{databasePath}' does not exist, creating new database and add demo data...");

            // insert demo data
            foreach (var historyRecord in AppGlobals.DemoHistoryRecords)
            {
                // Demo records are added only when the caller reports a new database file, so
                // existing history is never seeded twice.
                _dbConnection.InsertAsync(historyRecord).Wait();
            }
        }

        public Task<List<HistoryRecord>> QueryListAsync()
        {
            this.LogInfo($"QueryListAsync(): Table<HistoryRecord> from {_dbConnection.DatabasePath}...");

            return _dbConnection.Table<HistoryRecord>().ToListAsync();
        }

        public Task<int> DeleteAsync(HistoryRecord historyRecord)
        {
            return _dbConnection.DeleteAsync(historyRecord);
        }

        public Task<int> InsertOrReplaceAsync(HistoryRecord historyRecord)
        {
            return _dbConnection.InsertOrReplaceAsync(historyRecord);
        }

        /// <summary>
        /// Overwrites the record's sensor type with the default, waits for it to be saved, and
        /// returns that default to the caller.
        /// </summary>
        public SensorType UpdateMissingSensorType(HistoryRecord historyRecord)
        {
            historyRecord.SensorType = AppGlobals.DefaultSensorType;

            _dbConnection.InsertOrReplaceAsync(historyRecord).Wait();

            return historyRecord.SensorType;
        }
    }
}
