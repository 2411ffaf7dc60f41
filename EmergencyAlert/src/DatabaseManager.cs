using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

using SQLite;

namespace EmergencyAlert {
    /// <summary>
    /// Holds one async connection and all table access; every table is created in the constructor,
    /// so queries can run before any data has been fetched.
    /// </summary>
    public class DatabaseManager {
        private readonly SQLiteAsyncConnection database;

        // We don't have a .db available, so we create our own by passing the file path to it and create it.
        public DatabaseManager(string dbPath) {
            // By passing 'true' to the constructor of SQLiteAsyncConnection date values are stored as ticks.
            database = new SQLiteAsyncConnection(dbPath, true);

            // Table holding the installation details
            database.CreateTableAsync<Installation> ().Wait ();

            // Table holding the news items
            database.CreateTableAsync<NewsView> ().Wait ();

            // Table holding the alerts
            database.CreateTableAsync<Alert> ().Wait ();
        }

        // Retrieves NewsView(s)
        public Task<List<NewsView>> GetNewsAsync () {
            return database.Table<NewsView> ().ToListAsync ();
        }

        // Retrieves Alert(s)
        public Task<List<Alert>> GetAlertsAsync () {
            return database.Table<Alert> ().ToListAsync ();
        }

        // Retrieves Alert(s)
        public Task<List<Alert>> GetActiveAlertsAsync (DateTime installDatetime) {
            // Counts an alert as active only when lastUpdated is strictly after the install time;
            // an alert stamped at exactly that moment is left out.
            return database.Table<Alert> ().Where (al => al.lastUpdated > installDatetime).ToListAsync ();
        }

        // Retrieves NotificationAlert Badge number
        public Task<List<Alert>> GetUnreadAlertsAsync (DateTime installDatetime) {
            // Filters on isRead being false together with the install-time cutoff, so the badge
            // count depends on the flag CreateAlertAsync sets.
            return database.Table<Alert> ().Where (al => al.lastUpdated > installDatetime && al.isRead == false).ToListAsync ();
        }

        // Retrieves Alert detail
        public Task<Alert> GetAlertByIdAsync (int id) {
            // Returns null when no alert has this id.
            return database.Table<Alert> ().Where (al => (al.id == id)).FirstOrDefaultAsync ();
        }

        /*
         * When the data have been successfully retrieved from the API, then we link them to a plain list object to be later inserted into the DB.
         * In addition we delete previous DATA and create a new table, which will later be populated 
         * with the new values that we got from the API.
         */

        // Populates NewsView(s) to the local DB
        public Task<int> CreateNewsAsync (System.Collections.IEnumerable news) {
            // We delete the table from the DB
            database.DropTableAsync<NewsView> ().Wait ();
            // We give the DB a fresh new table ready for data population
            database.CreateTableAsync<NewsView> ().Wait ();

            // Drop and create are waited on first, so the insert always lands in an empty table;
            // if the insert fails, the previous rows are already gone.
            return database.InsertAllAsync (news);
        }

        // Populates Alert(s) to the local DB
        public Task<int> CreateAlertsAsync (System.Collections.IEnumerable alerts) {
            // We delete the table from the DB
            database.DropTableAsync<Alert> ().Wait ();
            // We give the DB a fresh new table ready for data population
            database.CreateTableAsync<Alert> ().Wait ();

            // All stored alerts are replaced, including any saved one by one through
            // CreateAlertAsync.
            return database.InsertAllAsync (alerts);
        }

        // Populates Alert(s) to the local DB
        public Task<int> CreateAlertAsync (Alert alert) {
            // Flag as unread once it gets saved
            alert.isRead = false;

            // The alert passed in is changed by the caller's reference, so isRead stays false on
            // that object after the call.
            return database.InsertAsync (alert);
        }

        /*
         * <summary>execute an SQL command asynchronously and return the number of rows affected</summary>
         * 
         * <returns>The number of rows modified.</returns>
         */
        public Task<int> ExecuteAsync (string query, params object[] args) {
            return database.ExecuteAsync (query, args);
        }

        public Task<int> DeleteAlertAsync (Alert alert) {
            // Deletes by the alert's id alone; a null alert throws before the query runs.
            return database.ExecuteAsync ("DELETE FROM [Alert] WHERE Id = ?", alert.id);
        }

        // Populates Installation to the local DB
        public Task<int> SaveInstallationAsync (Installation installation) {
            // Replaces a row with the same primary key instead of adding a second installation
            // record.
            return database.InsertOrReplaceAsync (installation);
        }

        // Retrieves Installation details
        public Task<Installation> GetInstallationDetailsAsync () {
            // Reads only the first row, so this code relies on a single installation record; it
            // returns null before one is saved.
            return database.Table<Installation> ().FirstOrDefaultAsync ();
        }
    }
}
