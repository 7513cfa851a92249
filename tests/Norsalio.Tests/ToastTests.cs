using Newtonsoft.Json.Linq;
using Norsalio.ToastNotification;
using System;
using Xunit;

namespace Norsalio.Tests
{
    [Collection("StandIns")]
    public class ToastTests
    {
        private readonly StandIns standIns;

        public ToastTests(StandIns standIns) { this.standIns = standIns; }

        [Fact]
        public void ToastClient_PostsToTheToastServer_WhichShowsTheToast()
        {
            string title = "Toast " + Guid.NewGuid();
            var notification = new Notification { Title = title, Content = "Person at gate", AppLogo = "/tmp/logo.ico", AppLogoCrop = 1, InlineImage = "/tmp/alert.jpg" };
            new ToastClient().PostAsync("/v1/toast", "", JObject.FromObject(notification)).Wait();
            Assert.Contains($"Toast: {title} | Person at gate | logo: /tmp/logo.ico | image: /tmp/alert.jpg", standIns.Toasts.ToString());
        }
    }
}
