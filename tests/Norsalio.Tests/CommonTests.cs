/*
 * Exercises Configuration, Utils, Logger and the four database tables in the environment that the
 * StandIns fixture sets up. Each test tags what it writes with the per-run Unique suffix or a new
 * name, so filters find only its own rows and log lines in the shared database.
 */
using Newtonsoft.Json.Linq;
using Norsalio.Common;
using Norsalio.Common.Databases;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Norsalio.Tests
{
    /// <summary>
    /// Joining this collection makes xUnit share one StandIns instance with the other test classes
    /// and run them one after another, so settings and database are never used concurrently.
    /// </summary>
    [Collection("StandIns")]
    public class CommonTests
    {
        /// <summary>
        /// Created once per test run, so rows left by earlier runs never match the filters below.
        /// </summary>
        private static readonly string Unique = Guid.NewGuid().ToString("N");

        [Fact]
        public void Configuration_PrefersAppConfig_ThenItsDefault_ThenTheProgramConfig()
        {
            // The expected order is: saved App.config value, then App.config.default in the
            // program data folder, then the program's own config, where TestFallback is "program".
            string defaultFile = Utils.GetProgramDataPath() + "App.config.default";
            var config = new Configuration();
            Assert.Equal("program", config.Get("TestFallback"));
            try
            {
                File.WriteAllText(defaultFile, "<configuration><appSettings><add key=\"TestFallback\" value=\"default\" /></appSettings></configuration>");
                // The same instance, created before the default file existed, now sees it, so the
                // default file is read at Get time and not only at construction.
                Assert.Equal("default", config.Get("TestFallback"));
                config.Set("TestFallback", "saved");
                Assert.Equal("saved", config.Get("TestFallback"));
                config.Save();
                // A fresh Configuration reads "saved", so Save persisted the value.
                Assert.Equal("saved", new Configuration().Get("TestFallback"));
                config.Remove("TestFallback");
                config.Save();
                // Removing the key and saving lets the default file's value show through again.
                Assert.Equal("default", new Configuration().Get("TestFallback"));
            }
            finally
            {
                File.Delete(defaultFile);
            }
            // Once the default file is deleted, the program config's value is what remains.
            Assert.Equal("program", new Configuration().Get("TestFallback"));
            // A key found nowhere yields the fallback given to Get.
            Assert.Equal("fallback", config.Get("TestMissing", "fallback"));
        }

        [Fact]
        public void Configuration_TypedGetters_ParseOrFallBack_AndSetEncStoresCipherText()
        {
            var config = new Configuration();
            // Values are stored as strings, and the typed getters parse them when read.
            config.Set("TestNumber", "42");
            config.Set("TestWord", "abc");
            config.Set("TestFlag", "True");
            config.SetEnc("TestSecret", "s3cret");
            config.Save();
            Assert.Equal(42, config.GetInt("TestNumber", 7));
            Assert.Equal(42L, config.GetLong("TestNumber", 7));
            // "abc" does not parse as an int, so the fallback 7 comes back.
            Assert.Equal(7, config.GetInt("TestWord", 7));
            Assert.True(config.GetBoolean("TestFlag"));
            // "abc" is no bool either, so the fallback true is returned.
            Assert.True(config.GetBoolean("TestWord", true));
            // SetEnc stores cipher text behind an "enc:" prefix, which plain Get returns as it is.
            Assert.StartsWith("enc:", config.Get("TestSecret"));
            Assert.Equal("s3cret", config.GetEnc("TestSecret"));
            // GetEnc returns a value without the prefix unchanged.
            Assert.Equal("abc", config.GetEnc("TestWord"));
        }

        [Fact]
        public void Utils_AesRoundTrip_UsesAFreshIv()
        {
            string cipher = Utils.EncryptAES("G-Core password");
            // Two encryptions of the same text must differ, while decrypting still restores the
            // text.
            Assert.NotEqual(cipher, Utils.EncryptAES("G-Core password"));
            Assert.Equal("G-Core password", Utils.DecryptAES(cipher));
            // SQLCmdEncode doubles each single quote: it's becomes it''s.
            Assert.Equal("it''s", Utils.SQLCmdEncode("it's"));
        }

        [Fact]
        public void Utils_InputBox_ReturnsTheTypedValue()
        {
            // Started before InputBox blocks in its modal dialog; WhenOpen polls for the form
            // titled "Camera", then types and clicks the accept button on that form's own thread.
            Ui.WhenOpen(f => f.Text == "Camera", f =>
            {
                f.Controls.OfType<TextBox>().Single().Text = "Gate 2";
                ((Button)f.AcceptButton).PerformClick();
            });
            string value = "Gate 1";
            // The ref value comes back holding the text typed into the dialog.
            Assert.Equal(DialogResult.OK, Utils.InputBox("Camera", "Camera name:", ref value));
            Assert.Equal("Gate 2", value);
        }

        [Fact]
        public void Logger_WritesToTheLogFileTarget()
        {
            var logger = new Logger("LoggerTest");
            logger.Warn("written " + Unique);
            // The file is read right after Warn returns, so the line must already be written; its
            // expected shape is level, logger name, colon and message.
            Assert.Contains("WARN LoggerTest: written " + Unique, File.ReadAllText(logger.logFile));
        }

        [Fact]
        public void AlertRuleTable_AddsReadsUpdatesAndDeletes()
        {
            var table = new AlertRuleTable();
            // The apostrophe in AlertRules checks that a quote survives the insert.
            var rule = new AlertRule { RuleName = "rule " + Unique, AlertRules = "it's a rule", Enabled = true, Threshold = 2, Cooldown = 3, LastNotify = 4 };
            table.AddAlertRule(rule);
            // ReadAlertRules takes a raw filter clause, and the unique name makes Single find only
            // this run's rule.
            string byName = $"RuleName='rule {Unique}'";
            DataRow row = table.ReadAlertRules(byName).Rows.Cast<DataRow>().Single();
            Assert.Equal("it's a rule", row["AlertRules"]);
            // Booleans and ints come back as long, with true stored as 1.
            Assert.Equal(1L, row["Enabled"]);
            Assert.Equal(3L, row["Cooldown"]);

            rule.AlertRules = "changed";
            table.UpdateAlertRule(rule);
            rule.LastNotify = 99;
            table.UpdateAlertRuleLastNotify(rule);
            row = table.ReadAlertRules(byName).Rows[0];
            Assert.Equal("changed", row["AlertRules"]);
            Assert.Equal(99L, row["LastNotify"]);

            // The row's RuleId is copied onto the rule before DeleteAlertRule, which is expected
            // to leave no row with this name.
            rule.RuleId = (long)row["RuleId"];
            table.DeleteAlertRule(rule);
            Assert.Empty(table.ReadAlertRules(byName).Rows);
        }

        [Fact]
        public void EntranceTable_AddsReadsUpdatesAndDeletes()
        {
            var table = new EntranceTable();
            var entrance = new Entrance { MacName = "mac " + Unique, AmcName = "amc", InReaderName = "in", InCameraName = "cam in", OutReaderName = "out", OutCameraName = "cam out" };
            table.AddEntrance(entrance);
            DataRow row = table.ReadEntrance($"MacName='mac {Unique}'").Rows.Cast<DataRow>().Single();
            Assert.Equal("cam in", row["InCameraName"]);

            entrance.EntranceId = (long)row["EntranceId"];
            // O'Brien puts a quote into an update as well as into an insert.
            entrance.OutCameraName = "O'Brien";
            table.UpdateEntrance(entrance);
            Assert.Equal("O'Brien", table.ReadEntrance($"EntranceId={entrance.EntranceId}").Rows[0]["OutCameraName"]);

            // DeleteEntrance takes the id as a string.
            table.DeleteEntrance(entrance.EntranceId.ToString());
            Assert.Empty(table.ReadEntrance($"EntranceId={entrance.EntranceId}").Rows);
        }

        [Fact]
        public void EventTable_WritesReadsAndCounts()
        {
            var table = new EventTable();
            string type = "event " + Unique;
            long now = DateTimeOffset.Now.ToUnixTimeSeconds();
            // One event at 1000 seconds after the epoch and one now. CountEvents(now) below counts
            // only the second, so its argument works as a lower bound in Unix seconds.
            table.WriteEvent(new EventRecord { Timestamp = 1000, EventType = type, Camera = "Gate", Source = "10.1.1.1", Content = "old", Metadata = new JObject { { "person", "Ann" } } });
            table.WriteEvent(new EventRecord { Timestamp = now, EventType = type, Camera = "Gate", Source = "10.1.1.1", Content = "new", Metadata = new JObject { { "person", "Bob" } } });

            var rows = table.ReadEventsEx($"EventType='{type}'").Rows.Cast<DataRow>().ToArray();
            // ReadEventsEx lifts the metadata field person into a Person column, and the rows come
            // back in the order they were written.
            Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r["Person"]));
            // Date is the timestamp as local time text, e.g. 1000 gives 1970-01-01 00:16:40 on a
            // UTC machine.
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1000).LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss"), rows[0]["Date"]);
            Assert.Equal(1L, table.CountEvents(now.ToString()).Rows.Cast<DataRow>().Single(r => (string)r["EventType"] == type)["Count"]);
        }

        [Fact]
        public void EventOutTable_WritesReadsAndCounts()
        {
            var table = new EventOutTable();
            string type = "out " + Unique;
            long now = DateTimeOffset.Now.ToUnixTimeSeconds();
            table.WriteEvent(new EventOutRecord { Timestamp = 1000, EventType = type, Camera = "Gate", Target = "G-Core", Content = "old", Metadata = new JObject { { "cardNo", "17" }, { "alertTime", 1000 } } });
            table.WriteEvent(new EventOutRecord { Timestamp = now, EventType = type, Camera = "Gate", Target = "G-Core", Content = "new", Metadata = new JObject { { "cardNo", "18" } } });

            // Content 'old' narrows the filter to the first of the two rows.
            DataRow old = table.ReadEventsEx($"EventType='{type}' AND Content='old'").Rows.Cast<DataRow>().Single();
            Assert.Equal("17", old["CardNo"]);
            // alertTime 1000 from the metadata is formatted like Date, and Date also holds 1000,
            // so the two texts must be equal.
            Assert.Equal(old["Date"], old["AlertTime"]);
            Assert.Equal(1L, table.CountEvents(now.ToString()).Rows.Cast<DataRow>().Single(r => (string)r["EventType"] == type)["Count"]);
        }
    }
}
