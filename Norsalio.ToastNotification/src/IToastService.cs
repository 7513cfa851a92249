/*
 * Declares the service contract the toast server hosts: a bare JSON POST to /v1/toast carries one
 * Notification and gets a ResponseBody back.
 */
using Norsalio.RestServer;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Norsalio.ToastNotification
{
    [ServiceContract(Name = "ToastService")]
    public interface IToastService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "/v1/toast", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        ResponseBody HandlePostToastRequest(Notification notification);
    }
}
