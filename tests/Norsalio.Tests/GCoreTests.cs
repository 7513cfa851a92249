/*
 * Checks the requests GCoreClient sends, against the Python server that the StandIns fixture
 * starts. That server appends every request it receives to the record file, one JSON object per
 * line, and Records() parses them, so the last entry is the request a call just made.
 */
using Newtonsoft.Json.Linq;
using Norsalio.Common;
using Norsalio.Common.Databases;
using Norsalio.Manager.GCore;
using System;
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

        /// <summary>
        /// xUnit passes in the shared StandIns instance, which the constructor keeps for reading
        /// records.
        /// </summary>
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
        public void StartEvent_PostsTheRecordTimeAndTagsToTheNamedEvent()
        {
            Assert.Equal(HttpStatusCode.OK, client.StartEvent("Loitering", Record()));
            JObject last = standIns.Records().Last();
            // The name Loitering is resolved to event 102 on the fixture's server before posting.
            Assert.Equal("/api/1/Media/PLC/Events/102", last["path"]);
            Assert.Equal("2025-12-18T09:26:40", last["body"]["eventDataTime"]);
            // Tag D of the metadata is sent as eventString_D.
            Assert.Equal("d", last["body"]["eventString_D"]);
        }

        [Fact]
        public void StartEventByAction_PostsTheCustomAction()
        {
            Assert.Equal(HttpStatusCode.OK, client.StartEventByAction("101", Record()));
            JObject last = standIns.Records().Last();
            Assert.Equal("/api/1/Media/PLC/Actions/System/CustomActionEx", last["path"]);
            // The action id "101" is sent as the number 101, and tag A as stringFieldA.
            Assert.Equal(101, (long)last["body"]["int64FieldA"]);
            Assert.Equal("a", last["body"]["stringFieldA"]);
        }

        [Fact]
        public void Failures_WrongSavedPassword_UnknownEvent_NonNumericId_UnreachableServer()
        {
            var config = new Configuration();
            // The wrong password is saved, not only set, so the client built earlier picks it up
            // on its next call; finally saves the fixture's password back for later tests.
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
            // An unknown event name gives an empty id rather than an exception.
            Assert.Equal("", client.GetEventId("No such event"));
            // A non-numeric action id throws FormatException.
            Assert.Throws<FormatException>(() => client.StartEventByAction("abc", Record()));
            // Nothing listens on port 1, so Login reports ServiceUnavailable as the first item of
            // its result tuple instead of throwing.
            Assert.Equal(HttpStatusCode.ServiceUnavailable, ((RestClient)client).Login("localhost", "1", true, "sysadmin", "masterkey").Result.Item1);
        }
    }
}
