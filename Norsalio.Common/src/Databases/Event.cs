/*
 * Appends and reads event rows in an Event table in SQLite, with Timestamp as Unix seconds and
 * Metadata as JSON text. Reads turn Timestamp into a local date-time column named Date.
 * ReadEventsEx also extracts the person field from Metadata. CountEvents groups row counts by
 * EventType from a given second onward, and PurgeEvent deletes rows at or before one.
 */
using Newtonsoft.Json.Linq;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Norsalio.Common.Databases
{
    public class EventRecord
    {
        public long Timestamp;
        public string EventType;
        public string Camera;
        public string Source;
        public string Content;
        public JObject Metadata;
        public EventRecord() { }
    }

    public class EventTable
    {
        static Logger logger = new Logger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Static, so each new EventTable replaces the Table, and its database connection, that all
        /// instances then share.
        /// </summary>
        static Table table;

        public EventTable()
        {
            table = new Table
            {
                TableName = "Event",
                TableSchema = @"Timestamp INTEGER, EventType TEXT, Camera TEXT, Source TEXT, Content TEXT, Metadata TEXT"
            };
            table.Open();
        }

        public void WriteEvent(EventRecord evRecord)
        {
            string cols = @"Timestamp, EventType, Camera, Source, Content, Metadata";
            // Metadata is stored as its JSON text, or as an empty string when it is null.
            string vals = $"{evRecord.Timestamp}, " +
                $"'{Utils.SQLCmdEncode(evRecord.EventType ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Camera ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Source ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Content)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Metadata?.ToString() ?? string.Empty)}'";
            table.InsertRow(cols, vals);
        }

        public DataTable ReadEvents(string condition=null)
        {
            // Example: a Timestamp of 0 reads as 1970-01-01 00:00:00 shifted into the machine's
            // local time zone.
            return table.ReadRows(@"DATETIME(Timestamp, 'unixepoch', 'localtime') AS Date, EventType, Camera, Source, Content, Metadata", condition);
        }

        public DataTable ReadEventsEx(string condition = null)
        {
            string cols = "DATETIME(Timestamp, 'unixepoch', 'localtime') AS Date, EventType, Camera, Source, Content, Metadata";
            // Person is NULL for rows whose Metadata JSON has no person key.
            cols += ", JSON_EXTRACT(Metadata, '$.person') AS Person";
            return table.ReadRows(cols, condition);
        }

        public DataTable CountEvents(string timestamp = null)
        {
            // Parsing to long and formatting back means only an optional sign and digits reach the
            // SQL, and non-numeric input throws FormatException before any query runs. Example:
            // "1000" returns one row per EventType with the count of events at second 1000 or
            // later.
            return table.ReadRows("EventType, COUNT(*) AS Count", timestamp == null ? null : "CAST(Timestamp as INTEGER) >= " + long.Parse(timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), "EventType");
        }

        public void PurgeEvent(string timestamp)
        {
            // Inclusive: a timestamp of "1000" also deletes events stamped exactly 1000.
            table.DeleteRows("CAST(Timestamp as INTEGER) <= " + long.Parse(timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
        }
    }
}
