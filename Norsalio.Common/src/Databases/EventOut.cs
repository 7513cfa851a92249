/*
 * Appends and reads outgoing event rows in an EventOut table in SQLite, storing Target where
 * EventTable stores Source. Timestamp is held as Unix seconds and Metadata as JSON text. Reads
 * present Timestamp as a local date-time column named Date. ReadEventsEx also extracts person,
 * cardNo and alertTime from Metadata. CountEvents and PurgeEvent filter on Timestamp as they do in
 * EventTable.
 */
using Newtonsoft.Json.Linq;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace Norsalio.Common.Databases
{
    public class EventOutRecord
    {
        public long Timestamp;
        public string EventType;
        public string Camera;
        public string Target;
        public string Content;
        public JObject Metadata;
        public EventOutRecord() { }
    }

    public class EventOutTable
    {
        static Logger logger = new Logger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        /// <summary>
        /// Static, so each new EventOutTable replaces the Table, and its connection, that all
        /// instances share.
        /// </summary>
        static Table table;

        public EventOutTable()
        {
            table = new Table
            {
                TableName = "EventOut",
                TableSchema = @"Timestamp INTEGER, EventType TEXT, Camera TEXT, Target TEXT, Content TEXT, Metadata TEXT"
            };
            table.Open();
        }

        public void WriteEvent(EventOutRecord evRecord)
        {
            string cols = @"Timestamp, EventType, Camera, Target, Content, Metadata";
            // Metadata is stored as its JSON text, or as an empty string when it is null.
            string vals = $"{evRecord.Timestamp}, " +
                $"'{Utils.SQLCmdEncode(evRecord.EventType ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Camera ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Target ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Content)}', " +
                $"'{Utils.SQLCmdEncode(evRecord.Metadata?.ToString() ?? string.Empty)}'";
            table.InsertRow(cols, vals);
        }

        public DataTable ReadEvents(string condition=null)
        {
            return table.ReadRows(@"DATETIME(Timestamp, 'unixepoch', 'localtime') AS Date, EventType, Camera, Target, Content, Metadata", condition);
        }

        public DataTable ReadEventsEx(string condition = null)
        {
            string cols = "DATETIME(Timestamp, 'unixepoch', 'localtime') AS Date, EventType, Camera, Target, Content, Metadata";
            // Person and CardNo come out with the JSON types they were stored with, and are NULL
            // when their key is missing.
            cols += ", JSON_EXTRACT(Metadata, '$.person') AS Person, JSON_EXTRACT(Metadata, '$.cardNo') AS CardNo";
            // alertTime is read as Unix seconds and formatted in local time like Date; a missing
            // key gives a NULL AlertTime.
            cols += ", DATETIME(JSON_EXTRACT(Metadata, '$.alertTime'), 'unixepoch', 'localtime') AS AlertTime";
            return table.ReadRows(cols, condition);
        }

        public DataTable CountEvents(string timestamp = null)
        {
            // The timestamp is parsed to long and reformatted, so only digits and a sign reach the
            // SQL. Non-numeric input throws FormatException before the query runs.
            return table.ReadRows("EventType, COUNT(*) AS Count", timestamp == null ? null : "CAST(Timestamp as INTEGER) >= " + long.Parse(timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture), "EventType");
        }

        public void PurgeEvent(string timestamp)
        {
            // Deletes every row with Timestamp at or below the given second, inclusive.
            table.DeleteRows("CAST(Timestamp as INTEGER) <= " + long.Parse(timestamp, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
        }
    }
}
