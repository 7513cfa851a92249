/*
 * Runs the alert service in-process through OnDebug and sends it alerts over HTTP. Each test then
 * checks the event table, the downloaded image, the requests recorded by the fixture's Python
 * server and the toast lines captured from standard output. Every test object gets its own service
 * and a new event type name. Its Dispose calls the private OnStop by reflection, so each test
 * starts and stops its own service.
 */
using Newtonsoft.Json.Linq;
using Norsalio.Common;
using Norsalio.Common.Databases;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Xunit;

namespace Norsalio.Tests
{
    [Collection("StandIns")]
    public class ServiceTests : IDisposable
    {
        private readonly StandIns standIns;
        private readonly AlertPorterService.AlertPorterService service = new AlertPorterService.AlertPorterService();
        private readonly int port;
        private readonly string name = "Alert-" + Guid.NewGuid().ToString("N");

        public ServiceTests(StandIns standIns)
        {
            this.standIns = standIns;
            service.OnDebug();
            // The service's REST port is only reachable through the private restServer field.
            port = ((RestServer.RestServer)typeof(AlertPorterService.AlertPorterService).GetField("restServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service)).ServicePort;
        }

        public void Dispose()
        {
            typeof(AlertPorterService.AlertPorterService).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
        }

        private (HttpStatusCode, string) PostAlert(string cn, string t, string gEventId)
        {
            // tagA holds quotes and a backslash that the forwarded body must escape; gFeedChannel
            // 7 picks the feed path checked below, and altImgUrl is resolved against httpsHost and
            // httpsPort.
            string url = $"http://127.0.0.1:{port}/v1/alerts/{name}?cn={Uri.EscapeDataString(cn)}&t={t}&altImgUrl=alerts/alert1.jpg" +
                $"&httpsPort={StandIns.VaidioPort}&httpsHost=127.0.0.1&gEventId={gEventId}&gFeedChannel=7&tagA={Uri.EscapeDataString("say \"hi\" C:\\x")}&tagB=b&tagC=c&tagD=d";
            using (var client = new HttpClient())
            {
                var response = client.PostAsync(url, new StringContent("Person at gate", Encoding.UTF8, "text/plain")).Result;
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
            }
        }

        private DataRow[] StoredRows()
        {
            // Filters on this test's event type name, so rows from other tests never match.
            return new EventTable().ReadEvents($"EventType='{name}'").Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void Alert_IsStored_ItsImageDownloaded_ForwardedToGCore_AndToasted()
        {
            string image = Path.Combine(Utils.GetProgramDataPath(), "Images/alert1.jpg");
            // Deleted first, so the byte comparison below proves this alert downloaded the image.
            File.Delete(image);

            // t is in milliseconds: 1766050000123 is sent on as the same time that GCoreTests gets
            // from the Timestamp 1766050000 seconds.
            Assert.Equal((HttpStatusCode.OK, "{\"Message\":\"Succeeded.\",\"Result\":true}"), PostAlert("Gate1", "1766050000123", "101"));

            DataRow row = StoredRows().Single();
            Assert.Equal("Gate1", row["Camera"]);
            // Source is the address the alert came from.
            Assert.Equal("127.0.0.1", row["Source"]);
            Assert.Equal("Person at gate", row["Content"]);
            Assert.Equal($"https://127.0.0.1:{StandIns.VaidioPort}/ainvr/alerts/alert1.jpg", (string)JObject.Parse((string)row["Metadata"])["imgUrl"]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(StandIns.Root, "stubs/ainvr/alerts/alert1.jpg")), File.ReadAllBytes(image));

            // After Reverse, index 0 is the last request, the event post, and index 1 the image
            // upload before it.
            JObject[] records = standIns.Records().Reverse().Take(2).ToArray();
            Assert.Equal("/api/1/Images/feed/7", records[1]["path"]);
            // The upload's recorded size must match the downloaded file.
            Assert.Equal(new FileInfo(image).Length, (long)records[1]["imageSize"]);
            // The body is matched as text, so the quotes in tagA appear as \" and the backslash as
            // \\.
            Assert.Contains("int64FieldB: 101, DynamicPrehistoryTimeStamp: \"2025-12-18T09:26:40\", stringFieldA: \"say \\\"hi\\\" C:\\\\x\", stringFieldB: \"b\"", (string)records[0]["body"]);

            // The toast title is the alert's name, and the logo path starts at the program's base
            // directory.
            Assert.Contains($"Toast: {name} | Person at gate | logo: {AppDomain.CurrentDomain.BaseDirectory}", standIns.Toasts.ToString());
            // The image is checked on the last toast line for this name, the one this alert
            // produced.
            Assert.Contains("Images/alert1.jpg", standIns.Toasts.ToString().Split('\n').Last(l => l.Contains(name)));
        }

        [Fact]
        public void TestAlert_SendsOnlyTheToast()
        {
            int recorded = standIns.Records().Length;
            // cn {probe} with empty t and gEventId is a test alert: it is toasted but neither
            // stored nor forwarded, so the record count stays the same.
            Assert.Equal(HttpStatusCode.OK, PostAlert("{probe}", "", "").Item1);
            Assert.Contains($"Toast: {name} | A test alert '{name}' is received from Vaidio server.", standIns.Toasts.ToString());
            Assert.Empty(StoredRows());
            Assert.Equal(recorded, standIns.Records().Length);
        }

        [Fact]
        public void CheckedMistakes_AreRefused_AndNothingIsStored()
        {
            // Empty cn, empty or non-numeric t and empty gEventId are each answered with 500.
            Assert.Equal(HttpStatusCode.InternalServerError, PostAlert("", "1766050000123", "101").Item1);
            Assert.Equal(HttpStatusCode.InternalServerError, PostAlert("Gate1", "", "101").Item1);
            Assert.Equal(HttpStatusCode.InternalServerError, PostAlert("Gate1", "noon", "101").Item1);
            Assert.Equal(HttpStatusCode.InternalServerError, PostAlert("Gate1", "1766050000123", "").Item1);
            Assert.Empty(StoredRows());
            // The server still accepts connections after the refusals.
            StandIns.WaitForPort(port);
        }

        [Fact]
        public void PurgeTimer_OnceADay_RemovesRowsAndImagesPastRetention_KeepsNewerOnes()
        {
            var config = new Configuration();
            config.Set("AlertPorterRetentionDays", "30");
            // LastPurged 0 makes a purge due at the first tick.
            config.Set("AlertPorterLastPurged", "0");
            config.Save();
            long now = DateTimeOffset.Now.ToUnixTimeSeconds();
            Action<int, string> write = (age, file) =>
            {
                File.WriteAllBytes(Path.Combine(Utils.GetProgramDataPath(), "Images/" + file), new byte[10]);
                // Ages are in days: 40 * 86400 seconds puts a row past the 30-day retention and 1
                // day keeps it. The image file carries the name that ends the row's imgUrl, and
                // the test expects the purge to delete that file with the row.
                new EventTable().WriteEvent(new EventRecord { Timestamp = now - age * 86400, EventType = name, Content = file, Metadata = new JObject { { "imgUrl", "https://127.0.0.1/ainvr/" + file } } });
            };
            // PurgeTimer is private and has timer-handler arguments; invoking it with a null
            // sender runs one pass at once.
            Action tick = () => typeof(AlertPorterService.AlertPorterService).GetMethod("PurgeTimer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, EventArgs.Empty });
            write(40, "purge-old.jpg");
            write(1, "purge-new.jpg");
            // An old outgoing event checks that the purge also covers EventOutTable.
            new EventOutTable().WriteEvent(new EventOutRecord { Timestamp = now - 40 * 86400, EventType = name, Content = "out" });

            tick();
            Assert.Equal("purge-new.jpg", StoredRows().Single()["Content"]);
            Assert.False(File.Exists(Path.Combine(Utils.GetProgramDataPath(), "Images/purge-old.jpg")));
            Assert.True(File.Exists(Path.Combine(Utils.GetProgramDataPath(), "Images/purge-new.jpg")));
            Assert.Empty(new EventOutTable().ReadEvents($"EventType='{name}'").Rows);
            // The pass saves its own time as AlertPorterLastPurged.
            Assert.True(config.GetLong("AlertPorterLastPurged") >= now);

            write(40, "purge-late.jpg");
            // A second tick straight away runs no pass, because the last one was less than a day
            // ago, so the new 40-day-old row and its image stay.
            tick();
            Assert.Equal(2, StoredRows().Length);
            Assert.True(File.Exists(Path.Combine(Utils.GetProgramDataPath(), "Images/purge-late.jpg")));
        }
    }
}
