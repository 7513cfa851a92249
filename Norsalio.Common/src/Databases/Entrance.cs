/*
 * Stores entrance records in an Entrance table in SQLite, each made of an autoincrement id and six
 * text name fields. Constructing EntranceTable creates the table when it is missing. Add and
 * update write every name as a quoted literal, with apostrophes doubled and nulls written as empty
 * strings. Updates match rows by the record's id, while deletion takes the id as a string.
 */
using System.Data;
using System.Reflection;

namespace Norsalio.Common.Databases
{
    /// <summary>
    /// Null name fields are stored as empty strings, so a null read back from the table comes back
    /// as "".
    /// </summary>
    public class Entrance
    {
        public long EntranceId;
        public string MacName;
        public string AmcName;
        public string InReaderName;
        public string InCameraName;
        public string OutReaderName;
        public string OutCameraName;
        public Entrance() { }
    }

    public class EntranceTable
    {
        static Logger logger = new Logger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        private Table table;

        public EntranceTable()
        {
            table = new Table
            {
                TableName = "Entrance",
                TableSchema = @"EntranceId INTEGER PRIMARY KEY AUTOINCREMENT, MacName TEXT, AmcName TEXT, InReaderName TEXT, InCameraName TEXT, OutReaderName TEXT, OutCameraName TEXT"
            };
            table.Open();
        }

        public DataTable ReadEntrance(string condition=null)
        {
            return table.ReadRows(@"EntranceId, MacName, AmcName, InReaderName, InCameraName, OutReaderName, OutCameraName", condition);
        }

        public void AddEntrance(Entrance entrance)
        {
            string cols = @"MacName, AmcName, InReaderName, InCameraName, OutReaderName, OutCameraName";
            // Example: an InReaderName of Door 'A' is written as 'Door ''A''', which SQLite stores
            // as Door 'A'.
            string vals = @"'" + Utils.SQLCmdEncode(entrance.MacName ?? string.Empty) + @"', " +
                @"'" + Utils.SQLCmdEncode(entrance.AmcName ?? string.Empty) + @"', " +
                @"'" + Utils.SQLCmdEncode(entrance.InReaderName ?? string.Empty) + @"', " +
                @"'" + Utils.SQLCmdEncode(entrance.InCameraName ?? string.Empty) + @"', " +
                @"'" + Utils.SQLCmdEncode(entrance.OutReaderName ?? string.Empty) + @"', " +
                @"'" + Utils.SQLCmdEncode(entrance.OutCameraName ?? string.Empty) + @"'";
            table.InsertRow(cols, vals);
        }

        public void UpdateEntrance(Entrance entrance)
        {
            // Overwrites all six name columns of the row chosen by EntranceId; a record left with
            // the default id 0 matches no row.
            string cols_vals =
                @"MacName='" + Utils.SQLCmdEncode(entrance.MacName ?? string.Empty) + @"', " +
                @"AmcName='" + Utils.SQLCmdEncode(entrance.AmcName ?? string.Empty) + @"', " +
                @"InReaderName='" + Utils.SQLCmdEncode(entrance.InReaderName ?? string.Empty) + @"', " +
                @"InCameraName='" + Utils.SQLCmdEncode(entrance.InCameraName ?? string.Empty) + @"', " +
                @"OutReaderName='" + Utils.SQLCmdEncode(entrance.OutReaderName ?? string.Empty) + @"', " +
                @"OutCameraName='" + Utils.SQLCmdEncode(entrance.OutCameraName ?? string.Empty) + @"'";
            table.UpdateRows(cols_vals, $"EntranceId='{entrance.EntranceId}'");
        }

        /// <summary>
        /// The id is escaped and quoted like a text value; null becomes '' and matches no integer
        /// id.
        /// </summary>
        public void DeleteEntrance(string entranceId)
        {
            table.DeleteRows(@"EntranceId='" + Utils.SQLCmdEncode(entranceId ?? string.Empty) + "'");
        }
    }
}
