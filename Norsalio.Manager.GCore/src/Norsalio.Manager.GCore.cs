/*
 * Sends event and image notifications to a remote REST service through the inherited RestClient
 * calls. Each public method builds a path under /api/1 and a body from an EventRecord's timestamp
 * and metadata. It then blocks on the async request and returns its HTTP status. StartEvent chains
 * the lookup of an event type id by name with a post to that id, while the action methods take an
 * id directly.
 */
using Norsalio.Common;
using Norsalio.Common.Databases;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Norsalio.Manager.GCore
{
    public class GCoreClient : RestClient
    {
        static Logger logger = new Logger("GCoreClient");

        public GCoreClient() : base() { }

        /// <summary>
        /// Returns the eventTypeID of the first listed event whose eventHeader.eventName equals
        /// EventName exactly and case-sensitively. It returns an empty string when the response is
        /// null, has no pageItems or holds no match.
        /// </summary>
        public string GetEventId(string EventName)
        {
            HttpStatusCode status;
            JObject? jResponse = null;
            string strUrl = "/api/1/Media/PLC/Events";
            string strParams = "";

            int pageSize = 1000;
            int pageIndex = 0;
            // Only page 0 is requested, so an event listed after the first 1000 entries is never
            // found.
            strParams = $"PageSizeLimit={pageSize}";
            strParams += $"&PageIndex={pageIndex}";

            // Running the request on a pool thread and blocking on GetResult makes the method
            // synchronous; an exception from GetAsync is rethrown here.
            Task.Run(async () =>
            {
                (status, jResponse) = await GetAsync(strUrl, strParams);
            }).GetAwaiter().GetResult();
            string idOfEvent = "";
            if (jResponse != null)
            {
                if (jResponse.SelectToken("pageItems") != null)
                {
                    foreach (JObject obj in jResponse.SelectToken("pageItems").Children())
                    {
                        if (obj.SelectToken("eventHeader.eventName").ToString() == EventName)
                        {
                            idOfEvent = obj.SelectToken("eventHeader.eventTypeID").ToString();
                            break;
                        }
                    }
                }
            }
            return idOfEvent;
        }

        public HttpStatusCode StartEventById(string EventId, EventRecord eventRecord)
        {
            JToken? jResponse;
            // This starting value only gives the variable a definite assignment before the lambda
            // writes it; if the post throws, GetResult rethrows instead of returning it.
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            string strUrl = "/api/1/Media/PLC/Events/" + EventId;
            string strParams = "";

            var formatdate = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
            // Timestamp is read as Unix seconds in UTC, so 0 gives 1970-01-01T00:00:00; the format
            // writes no offset, so the receiver gets a zone-less time.
            DateTime dtStartTime = DateTimeOffset.FromUnixTimeSeconds(eventRecord.Timestamp).DateTime;
            JObject jRequest = new JObject();
            jRequest.Add(new JProperty("eventDataTime", dtStartTime.ToString(formatdate)));
            // Each of the four tags is read by key from Metadata and sent under the matching
            // eventString field.
            jRequest.Add(new JProperty("eventString_A", eventRecord.Metadata["tagA"]));
            jRequest.Add(new JProperty("eventString_B", eventRecord.Metadata["tagB"]));
            jRequest.Add(new JProperty("eventString_C", eventRecord.Metadata["tagC"]));
            jRequest.Add(new JProperty("eventString_D", eventRecord.Metadata["tagD"]));

            Task.Run(async () =>
            {
                (status, jResponse) = await PostAsync(strUrl, strParams, jRequest);
            }).GetAwaiter().GetResult();

            return status;
        }

        public HttpStatusCode StartEvent(string EventName, EventRecord eventRecord)
        {
            // Makes two blocking requests, a lookup and then a post. An event name that the lookup
            // does not find is answered NotFound without a post.
            string EventId = GetEventId(EventName);
            return EventId == "" ? HttpStatusCode.NotFound : StartEventById(EventId, eventRecord);
        }

        /// <summary>
        /// Triggers CustomActionEx with the id as int64FieldA and the four tags as string fields;
        /// the body carries no time.
        /// </summary>
        public HttpStatusCode StartEventByAction(string gEventId, EventRecord eventRecord)
        {
            JToken? jResponse;
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            string strUrl = "/api/1/Media/PLC/Actions/System/CustomActionEx";
            string strParams = "";

            DateTime dtStartTime = DateTimeOffset.FromUnixTimeSeconds(eventRecord.Timestamp).DateTime;

            JObject jRequest = new JObject();
            // long.Parse throws for an empty or non-numeric id, so the empty result of GetEventId
            // cannot be passed here.
            jRequest.Add(new JProperty("int64FieldA", long.Parse(gEventId)));
            jRequest.Add(new JProperty("stringFieldA", eventRecord.Metadata["tagA"]));
            jRequest.Add(new JProperty("stringFieldB", eventRecord.Metadata["tagB"]));
            jRequest.Add(new JProperty("stringFieldC", eventRecord.Metadata["tagC"]));
            jRequest.Add(new JProperty("stringFieldD", eventRecord.Metadata["tagD"]));

            Task.Run(async () =>
            {
                (status, jResponse) = await PostAsync(strUrl, strParams, jRequest);
            }).GetAwaiter().GetResult();

            return status;
        }

        /// <summary>
        /// Sends the same action as a call written out as text, adds a prehistory timestamp, and
        /// uses PUT rather than POST.
        /// </summary>
        public HttpStatusCode StartEventByActionEx(string gEventId, EventRecord eventRecord)
        {
            JToken? jResponse;
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            string strUrl = "/api/1/Media/PLC/Actions";
            string strParams = "";

            var formatdate = "yyyy'-'MM'-'dd'T'HH':'mm':'ss";
            DateTime dtStartTime = DateTimeOffset.FromUnixTimeSeconds(eventRecord.Timestamp).DateTime;

            // The body is one JSON string literal holding the call text, in which each string
            // argument is a quoted literal with its quotes and backslashes escaped, so tagA "x" is
            // sent as stringFieldA: \"x\".
            string strContent = "CustomActionEx(";
            strContent += $"int64FieldA: 82946716";
            strContent += $", int64FieldB: {long.Parse(gEventId)}";
            // The time is quoted as a plain literal in the same zone-less format as
            // StartEventById.
            strContent += $", DynamicPrehistoryTimeStamp: \"{dtStartTime.ToString(formatdate)}\"";
            strContent += $", stringFieldA: {JsonConvert.ToString($"{eventRecord.Metadata["tagA"]}")}";
            strContent += $", stringFieldB: {JsonConvert.ToString($"{eventRecord.Metadata["tagB"]}")}";
            strContent += $", stringFieldC: {JsonConvert.ToString($"{eventRecord.Metadata["tagC"]}")}";
            strContent += $", stringFieldD: {JsonConvert.ToString($"{eventRecord.Metadata["tagD"]}")}";
            // Encoding the whole call again makes it one JSON string, so the inner quotes reach
            // the server escaped a second time.
            strContent = JsonConvert.ToString(strContent + ")");

            Task.Run(async () =>
            {
                (status, jResponse) = await PutTextAsync(strUrl, strParams, strContent);
            }).GetAwaiter().GetResult();

            return status;
        }

        public HttpStatusCode FeedImage(string gFeedChannel, EventRecord eventRecord)
        {
            JToken? jResponse;
            HttpStatusCode status = HttpStatusCode.InternalServerError;
            string strUrl = "/api/1/Images/feed/" + gFeedChannel;
            string strParams = "";

            Uri uri = new ((string)eventRecord.Metadata["imgUrl"]);
            string fileName = Path.Combine(Utils.GetProgramDataPath(), "Images/" + uri.Segments.Last());

            Task.Run(async () =>
            {
                (status, jResponse) = await PostFileAsync(strUrl, strParams, fileName);
            }).GetAwaiter().GetResult();

            return status;
        }

    }
}
