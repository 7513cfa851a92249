/*
 * Maps alert rule objects to rows of an AlertRule table in SQLite by building SQL text and passing
 * it to Table. Constructing AlertRuleTable creates the table when it is missing. Reads return all
 * seven columns, filtered by an optional WHERE condition supplied by the caller. Updates and
 * last-notify stamps match rows by RuleName, while deletion matches by RuleId.
 */
using System.Data;
using System.Reflection;

namespace Norsalio.Common.Databases
{
    /// <summary>
    /// RuleId is assigned by the database's autoincrement on insert; AddAlertRule does not send it.
    /// </summary>
    public class AlertRule
    {
        public long RuleId;
        public string RuleName;
        public string AlertRules;
        public bool Enabled;
        public int Threshold;
        public int Cooldown;
        public long LastNotify;
        public AlertRule() { }
    }

    public class AlertRuleTable
    {
        static Logger logger = new Logger(MethodBase.GetCurrentMethod().DeclaringType.Name);
        private Table table;

        public AlertRuleTable()
        {
            table = new Table
            {
                TableName = "AlertRule",
                TableSchema = @"RuleId INTEGER PRIMARY KEY AUTOINCREMENT, RuleName TEXT, AlertRules TEXT, " +
                @"Enabled INTEGER, Threshold INTEGER, Cooldown INTEGER, LastNotify INTEGER"
            };
            table.Open();
        }

        public DataTable ReadAlertRules(string condition = null)
        {
            return table.ReadRows(@"RuleId, RuleName, AlertRules, Enabled, Threshold, Cooldown, LastNotify", condition);
        }

        public void AddAlertRule(AlertRule rule)
        {
            string cols = @"RuleName, AlertRules, Enabled, Threshold, Cooldown, LastNotify";
            // Text fields are quoted after doubling apostrophes, with null written as an empty
            // string. Numbers and the bool are interpolated unquoted, the bool as C# renders it
            // (True or False).
            string vals = $"'{Utils.SQLCmdEncode(rule.RuleName ?? string.Empty)}', " +
                $"'{Utils.SQLCmdEncode(rule.AlertRules ?? string.Empty)}', " +
                $"{rule.Enabled}, " +
                $"{rule.Threshold}, " +
                $"{rule.Cooldown}, " +
                $"{rule.LastNotify}";
            table.InsertRow(cols, vals);
        }

        public void UpdateAlertRule(AlertRule rule)
        {
            // Changes every row whose RuleName equals this rule's name; RuleName itself and
            // LastNotify are left as they were.
            string cols_vals = 
                $"AlertRules='{Utils.SQLCmdEncode(rule.AlertRules ?? string.Empty)}', " +
                $"Enabled={rule.Enabled}, Threshold={rule.Threshold}, Cooldown={rule.Cooldown}";
            table.UpdateRows(cols_vals, @"RuleName='" + Utils.SQLCmdEncode(rule.RuleName ?? string.Empty) + "'");
        }
        /// <summary>
        /// Writes only LastNotify, again matching rows by RuleName rather than by id.
        /// </summary>
        public void UpdateAlertRuleLastNotify(AlertRule rule)
        {
            string cols_vals =
                $"LastNotify={rule.LastNotify}";
            table.UpdateRows(cols_vals, @"RuleName='" + Utils.SQLCmdEncode(rule.RuleName ?? string.Empty) + "'");
        }

        public void DeleteAlertRule(AlertRule rule)
        {
            // Needs a RuleId read back from the table. A new AlertRule keeps the default 0, which
            // matches no autoincrement id.
            table.DeleteRows($"RuleId='{rule.RuleId}'");
        }
    }
}
