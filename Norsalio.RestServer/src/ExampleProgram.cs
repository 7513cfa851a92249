/*
 * Shows the settings dialog modally and then starts a REST host for the TestServer/ITestServer
 * pair, given as assembly-qualified type names. It keeps the host open until the message box is
 * dismissed, then stops it.
 */
using Norsalio.Common;
using System.Windows.Forms;

namespace Norsalio.RestServer
{
    class ExampleProgram
    {
        private static readonly Logger logger = new Logger("Restserver");

        private static void Main()
        {
            logger.Info("Start ExampleProgram");
            RestServerFormSettings form = new RestServerFormSettings();
            form.ShowDialog();
            TestRestServer server = new TestRestServer();
            server.Start("Norsalio.RestServer.TestServer, Norsalio.RestServer", "Norsalio.RestServer.ITestServer, Norsalio.RestServer");
            MessageBox.Show("Click OK to stop service.");
            server.Stop();
        }
    }
}
