using Newtonsoft.Json.Linq;
using Norsalio.Common;
using Norsalio.Common.Databases;
using Norsalio.Manager.GCore;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace Norsalio.Tests
{
    [Collection("StandIns")]
    public class GCoreTests
    {
        private readonly StandIns standIns;
        private readonly GCoreClient client = new GCoreClient();

        public GCoreTests(StandIns standIns) { this.standIns = standIns; }

        private static EventRecord Record()
        {
            return new EventRecord
            {
                Timestamp = 1766050000,
                Metadata = new JObject { { "tagA", "a" }, { "tagB", "b" }, { "tagC", "c" }, { "tagD", "d" }, { "imgUrl", "https://127.0.0.1/ainvr/x/gcore-feed.jpg" } }
            };
        }

        [Fact]
        public void GetEventId_FindsTheEventTypeByName()
        {
            Assert.Equal("103", client.GetEventId("Fire"));
        }

        [Fact]
        public void StartEvent_PostsTheRecordTimeAndTagsToTheNamedEvent()
        {
            Assert.Equal(HttpStatusCode.OK, client.StartEvent("Loitering", Record()));
            JObject last = standIns.Records().Last();
            Assert.Equal("/api/1/Media/PLC/Events/102", last["path"]);
            Assert.Equal("2025-12-18T09:26:40", last["body"]["eventDataTime"]);
            Assert.Equal("d", last["body"]["eventString_D"]);
        }

        [Fact]
        public void StartEventByAction_PostsTheCustomAction()
        {
            Assert.Equal(HttpStatusCode.OK, client.StartEventByAction("101", Record()));
            JObject last = standIns.Records().Last();
            Assert.Equal("/api/1/Media/PLC/Actions/System/CustomActionEx", last["path"]);
            Assert.Equal(101, (long)last["body"]["int64FieldA"]);
            Assert.Equal("a", last["body"]["stringFieldA"]);
        }

        [Fact]
        public void StartEventByActionEx_PutsTheCustomActionCall()
        {
            Assert.Equal(HttpStatusCode.OK, client.StartEventByActionEx("101", Record()));
            JObject last = standIns.Records().Last();
            Assert.Equal("PUT", last["method"]);
            Assert.Equal("CustomActionEx(int64FieldA: 82946716, int64FieldB: 101, DynamicPrehistoryTimeStamp: \"2025-12-18T09:26:40\", " +
                "stringFieldA: \"a\", stringFieldB: \"b\", stringFieldC: \"c\", stringFieldD: \"d\")", last["body"]);
        }

        [Fact]
        public void FeedImage_SendsTheAlertImageToTheChannel()
        {
            File.WriteAllBytes(Path.Combine(Utils.GetProgramDataPath(), "Images/gcore-feed.jpg"), new byte[1234]);
            Assert.Equal(HttpStatusCode.OK, client.FeedImage("5", Record()));
            JObject last = standIns.Records().Last();
            Assert.Equal("/api/1/Images/feed/5", last["path"]);
            Assert.Equal(1234, (int)last["imageSize"]);
        }

        [Fact]
        public void Login_ChecksTheGivenValues()
        {
            var rest = (RestClient)client;
            Assert.Equal(HttpStatusCode.OK, rest.Login("localhost", StandIns.GCorePort.ToString(), true, "sysadmin", "masterkey").Result.Item1);
            Assert.Equal(HttpStatusCode.Unauthorized, rest.Login("localhost", StandIns.GCorePort.ToString(), true, "sysadmin", "wrong").Result.Item1);
            Assert.NotEqual(HttpStatusCode.OK, rest.Login("localhost", "1", true, "sysadmin", "masterkey").Result.Item1);
        }

        [Fact]
        public void Failures_WrongSavedPassword_UnknownEvent_NonNumericId()
        {
            var config = new Configuration();
            config.Set("GCorePasswd", "wrong");
            config.Save();
            try
            {
                Assert.Equal(HttpStatusCode.Unauthorized, client.StartEventById("101", Record()));
            }
            finally
            {
                config.Set("GCorePasswd", "masterkey");
                config.Save();
            }
            Assert.Equal("", client.GetEventId("No such event"));
            Assert.Throws<FormatException>(() => client.StartEventByAction("abc", Record()));
        }
    }
}
