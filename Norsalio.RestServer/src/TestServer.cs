/*
 * Defines the JSON alert endpoint, a POST to /v1/alerts/{name} whose details come as query
 * parameters, together with its reply type. The demo implementation only logs the request, checks
 * that cn is present and reports success.
 */
using Norsalio.Common;
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Norsalio.RestServer
{

    /// <summary>
    /// Serialized as the JSON reply; the setters are internal, but the data contract serializer
    /// still writes both members.
    /// </summary>
    [DataContract]
    public class ResponseBody
    {
        [DataMember]
        public bool Result { get; internal set; }

        [DataMember]
        public string Message { get; internal set; }
    }

    [ServiceContract(Name = "RestServer")]
    interface ITestServer
    {
        /// <summary>
        /// Each query value is bound by name to the same-named string parameter; a query value that
        /// is left out arrives as null.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST",
            UriTemplate = "/v1/alerts/{name}?cn={cn}&t={t}&tag={tag}&altImgUrl={altImgUrl}&hostHttpsPort={hostHttpsPort}",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        ResponseBody HandlePostAlertRequest(string name, string cn, string t, string tag, string altImgUrl, string hostHttpsPort);
    }

    public class TestServer : ITestServer
    {
        private readonly Logger logger = new Logger("RestServer");
        public ResponseBody HandlePostAlertRequest(string name, string cn, string t, string tag, string altImgUrl, string hostHttpsPort)
        {
            logger.Debug($"On alert {name} from {cn} with {tag}, on {t}, {altImgUrl}");

            // Only cn is checked. The exception leaves the operation, so the caller gets a fault
            // instead of a ResponseBody.
            if (string.IsNullOrWhiteSpace(cn))
            {
                logger.Error("miss parameter - camera name");
                throw new ArgumentException("miss parameter - camera name");
            }

            return new ResponseBody { Result = true, Message = "Succeed." };
        }
    }
}
