/*
 * Data contract for a toast request's JSON body; each property binds to the field of its own name,
 * and ToastService reads all five.
 */
using System.Runtime.Serialization;

namespace Norsalio.ToastNotification
{
    [DataContract]
    public class Notification
    {
        [DataMember]
        public string AppLogo { get; set; }
        /// <summary>
        /// ToastService shows a circle crop for 1 and the default crop for any other value,
        /// including an absent field, which arrives as 0.
        /// </summary>
        [DataMember]
        public int AppLogoCrop { get; set; }
        [DataMember]
        public string InlineImage { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Content { get; set; }
    }
}
