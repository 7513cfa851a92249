/*
 * Wraps one SQLite connection opened at construction to a database file, by default
 * AnalyticsEventDB.db in the program-data folder. Execute runs a statement that returns no rows
 * inside its own transaction. It commits on success and, on failure, rolls back, logs the
 * statement and error, and rethrows. Query fills a DataSet from a SELECT and returns its first
 * table.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace Norsalio.Common.Databases
{
    public class Database
    {
        public SQLiteConnection Connection;
        public string DBFile;
        private readonly Logger logger = new Logger("Database");

        public Database(string dbFile=null)
        {
            DBFile = dbFile;
            // A null or empty path selects the default file under Utils.GetProgramDataPath.
            if (string.IsNullOrEmpty(DBFile))
            {
                DBFile = Path.Combine(Utils.GetProgramDataPath(), "AnalyticsEventDB.db");
            }
            Connection = new SQLiteConnection
            {
                ConnectionString = $@"Data Source=" + DBFile + ";Version=3;"
            };
            // Check if connection is closed before attempting to open it
            if (Connection.State != ConnectionState.Open)
            {
                Connection.Close();
                Connection.Open();
            }
        }

        /// <summary>
        /// The class does not implement IDisposable, so a using block cannot call this; it has to
        /// be called directly.
        /// </summary>
        public void Dispose()
        {
            Connection?.Close();
        }
        public void Execute(string sqlCmd)
        {
            logger.Trace("sqlCmd: '" + sqlCmd + "'");
            using SQLiteCommand cmd = new SQLiteCommand(sqlCmd, Connection);
            using SQLiteTransaction tran = Connection.BeginTransaction();
            try
            {
                // Each call is a single-statement transaction, so a statement that fails part-way
                // leaves no partial changes behind after Rollback.
                cmd.Transaction = tran;
                cmd.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception ex)
            {
                logger.Error("Failed to execute sql command: '" + sqlCmd + "'.");
                logger.Error(ex.Message);
                tran.Rollback();
                // Rethrown after the rollback so that callers, not this class, decide how to
                // handle the failure.
                throw ex;
            }
        }

        public DataTable Query(string sqlQuery)
        {
            logger.Trace("sqlCmd: '" + sqlQuery + "'");
            using SQLiteDataAdapter da = new SQLiteDataAdapter(sqlQuery, Connection);
            DataTable dt = new DataTable();
            DataSet ds = new DataSet();
            try
            {
                ds.Clear();
                da.Fill(ds);
                // Only the first result set is returned, even if the SQL text produces more than
                // one.
                dt = ds.Tables[0];
            }
            catch (Exception ex)
            {
                logger.Error("Failed to query database: '" + sqlQuery + "'.");
                logger.Error(ex.Message);
                throw ex;
            }

            return dt;
        }
    }
}
