/*
 * Declares a WCF REST contract for receiving alerts by HTTP POST, with the request body read as a
 * raw stream and metadata taken from the URL path and query string, returning a JSON ResponseBody.
 */
using Norsalio.RestServer;

using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace Norsalio.AlertPorterService
{
    [ServiceContract(Name = "VaidioAlertReceiver")]
    interface IVaidioAlertReceiver
    {
        /// <summary>
        /// Template variables bind to parameters by name, so httpsPort fills hostHttpsPort and
        /// httpsHost fills hostHttpsAddr; Data is the only parameter not in the template and
        /// receives the raw request body.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/v1/alerts/{name}?cn={cn}&t={t}&altImgUrl={altImgUrl}&httpsPort={hostHttpsPort}&httpsHost={hostHttpsAddr}&gEventId={gEventId}&gFeedChannel={gFeedChannel}&tagA={tagA}&tagB={tagB}&tagC={tagC}&tagD={tagD}", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ResponseBody HandlePostAlertRequest(string name, string cn, string t, string altImgUrl, string hostHttpsAddr, string hostHttpsPort, Stream Data, string gEventId
            , string gFeedChannel, string tagA, string tagB, string tagC, string tagD);

    }
}
