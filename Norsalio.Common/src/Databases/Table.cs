/*
 * Builds SQL statements from a table name, column lists and clause strings supplied by callers,
 * and runs them through its own Database. Each Table opens a new connection to the default
 * database file when it is constructed. Open must run after TableName and TableSchema are set: it
 * checks sqlite_master and creates the table from the schema when the table is absent. Values
 * arrive already formatted as SQL text, and Table adds no quoting of its own.
 */
using System.Data.SQLite;
using System.Data;

namespace Norsalio.Common.Databases
{
    public class Table
    {
        public Database DB;
        public string TableName;
        public string TableSchema;

        private readonly Logger logger = new Logger("Database");

        public Table() {
            // Database() with no path opens the default AnalyticsEventDB.db file.
            DB = new Database();
        }

        public void Open()
        {
            string countTableCmd = "SELECT count(*) as Count FROM sqlite_master WHERE type='table' AND name='" + TableName + "';";
            // The count is 0 or 1, because a schema cannot hold two tables with the same name.
            int tableCount = int.Parse(DB.Query(countTableCmd).Rows[0]["Count"].ToString());
            if (tableCount == 0)
            {
                logger.Info($"Table " + TableName + " not exist. Create it.");
                CreateTable();
            }
        }

        public void Close()
        {
            // After Close, DB is null, so any further call on this Table throws
            // NullReferenceException.
            DB = null;
        }
            
        public void CreateTable()
        {
            string tableCmd = @"CREATE TABLE " + TableName + " (" + TableSchema + ");" ;
            DB.Execute(tableCmd);
        }
    
        public void DropTable()
        {
            string tableCmd = @"DROP TABLE " + TableName + ";";
            DB.Execute(tableCmd);
        }

        /// <summary>
        /// Example: cols "EventType, COUNT(*) AS Count", filter "X &gt;= 5" and groupby "EventType"
        /// give SELECT EventType, COUNT(*) AS Count FROM T WHERE X &gt;= 5 GROUP BY EventType. A
        /// null or empty filter or groupby drops its clause.
        /// </summary>
        public DataTable ReadRows(string cols, string filter = null, string groupby=null)
        {
            string readCmd;
            if (string.IsNullOrEmpty(filter))
            {
                readCmd = "SELECT " + cols + " FROM " + TableName;
            }
            else
            {
                readCmd = "SELECT " + cols + " FROM " + TableName + " WHERE " + filter;
            }
            if (!string.IsNullOrEmpty(groupby))
            {
                readCmd += " GROUP BY " + groupby;
            }
            return DB.Query(readCmd);
        }
    
        public void InsertRow(string cols, string vals)
        {
            string insertCmd = "INSERT INTO " + TableName + " (" + cols + ") VALUES (" + vals + ");";
            DB.Execute(insertCmd);
        }

        /// <summary>
        /// With no condition the statement has no WHERE clause and updates every row in the table.
        /// </summary>
        public void UpdateRows(string cols_vals, string condition = null)
        {
            string updateCmd;
            if (string.IsNullOrEmpty(condition))
            {
                updateCmd = "UPDATE " + TableName + " SET " + cols_vals;
            }
            else
            {
                updateCmd = "UPDATE " + TableName + " SET " + cols_vals + " WHERE " + condition;
            }
            DB.Execute(updateCmd);
        }

        public void DeleteRows(string condition)
        {
            // An empty condition leaves the statement ending in WHERE, which SQLite rejects;
            // Database.Execute then logs the error and rethrows it.
            string deleteCmd = "DELETE FROM " + TableName + " WHERE " + condition;
            DB.Execute(deleteCmd);
        }

    }
}
