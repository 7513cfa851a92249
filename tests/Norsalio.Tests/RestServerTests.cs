/*
 * Starts the REST host on fixed local ports with the library's test contract, checks how one alert
 * is answered, and checks that the settings dialog sets the host and port the next server starts
 * on.
 */
using Norsalio.RestServer;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Norsalio.Tests
{
    [Collection("StandIns")]
    public class RestServerTests
    {
        [Fact]
        public void TestRestServer_AnswersAnAlert_AndRefusesAnEmptyCameraName()
        {
            // The true argument lets Activator use a non-public constructor.
            var server = (RestServer.RestServer)Activator.CreateInstance(Type.GetType("Norsalio.RestServer.TestRestServer, Norsalio.RestServer"), true);
            server.ServiceHost = "127.0.0.1";
            server.ServicePort = 12340;
            // Start takes the service class and the contract as assembly-qualified type names.
            server.Start("Norsalio.RestServer.TestServer, Norsalio.RestServer", "Norsalio.RestServer.ITestServer, Norsalio.RestServer");
            try
            {
                using (var client = new HttpClient())
                {
                    // The body stays empty; all alert data travels in the query string, with cn as
                    // the camera name.
                    Func<string, HttpResponseMessage> post = cn => client.PostAsync($"http://127.0.0.1:12340/v1/alerts/Intrusion?cn={cn}&t=1&tag=x&altImgUrl=a.jpg&hostHttpsPort=443",
                        new StringContent("", Encoding.UTF8, "text/plain")).Result;
                    Assert.Equal("{\"Message\":\"Succeed.\",\"Result\":true}", post("Gate1").Content.ReadAsStringAsync().Result);
                    // An empty cn is answered with status 500.
                    Assert.Equal(HttpStatusCode.InternalServerError, post("").StatusCode);
                }
            }
            finally
            {
                server.Stop();
            }
            // Waits until the port refuses connections, so the listener has really closed after
            // Stop.
            StandIns.WaitForPort(12340, open: false);
        }

        [Fact]
        public void SettingsDialog_SavesWhatRestServerStartsWith()
        {
            using (var form = new RestServerFormSettings())
            {
                form.Show();
                ((TextBox)form.Controls["txtBox_HostName"]).Text = "127.0.0.1";
                ((NumericUpDown)form.Controls["numListenPort"]).Value = 12341;
                ((Button)form.Controls["btn_OK"]).PerformClick();
                // Clicking OK saves the host and port, and the dialog closes with DialogResult.OK.
                Assert.Equal(DialogResult.OK, form.DialogResult);

                var server = new RestServer.RestServer();
                server.Start("Norsalio.RestServer.TestServer, Norsalio.RestServer", "Norsalio.RestServer.ITestServer, Norsalio.RestServer");
                try
                {
                    Assert.Equal(("127.0.0.1", 12341), (server.ServiceHost, server.ServicePort));
                    // Start is expected to leave a listener on the port before Stop runs.
                    StandIns.WaitForPort(12341);
                }
                finally
                {
                    server.Stop();
                }
            }
        }
    }
}
