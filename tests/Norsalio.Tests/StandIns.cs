using Newtonsoft.Json.Linq;
using Norsalio.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Norsalio.Tests
{
    /// <summary>
    /// Starts the G-Core/Vaidio stand-in and the tray program's toast server (as 005 Program.cs hosts
    /// it), and points the saved settings at them. Both are stopped at the end.
    /// </summary>
    public class StandIns : IDisposable
    {
        public const int GCorePort = 13433, VaidioPort = 18443, ToastPort = 12321;
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly string RecordFile = Path.GetTempFileName();
        public readonly StringWriter Toasts = new StringWriter();
        private readonly Process stub;
        private readonly RestServer.RestServer toastServer = new RestServer.RestServer();

        public StandIns()
        {
            var config = new Configuration();
            config.Set("GCoreHost", "localhost");
            config.Set("GCorePort", GCorePort.ToString());
            config.Set("GCoreUser", "sysadmin");
            config.Set("GCorePasswd", "masterkey");
            config.Set("ToastNotifyServerPort", ToastPort.ToString());
            config.Save();

            stub = Process.Start(new ProcessStartInfo("python3", $"{Root}/stubs/gcore_stub.py --port {GCorePort} --vaidio-port {VaidioPort} --record {RecordFile}") { UseShellExecute = false });
            WaitForPort(GCorePort);
            WaitForPort(VaidioPort);

            Console.SetOut(TextWriter.Synchronized(Toasts));
            toastServer.ServiceScheme = "http";
            toastServer.ServiceHost = "0.0.0.0";
            toastServer.ServicePort = ToastPort;
            toastServer.Start("Norsalio.ToastNotification.ToastService, Norsalio.ToastNotification",
                "Norsalio.ToastNotification.IToastService, Norsalio.ToastNotification");
        }

        public static void WaitForPort(int port, bool open = true)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) { if (open) return; } }
                catch (SocketException) { if (!open) return; }
                Thread.Sleep(200);
            }
            throw new TimeoutException($"port {port} still {(open ? "closed" : "open")}");
        }

        public JObject[] Records()
        {
            return File.ReadAllLines(RecordFile).Select(JObject.Parse).ToArray();
        }

        public void Dispose()
        {
            toastServer.Stop();
            stub.Kill();
            stub.WaitForExit();
            File.Delete(RecordFile);
        }
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns> { }

    public static class Ui
    {
        /// <summary>
        /// Waits for an open form that match accepts, runs act on it on its own thread and returns
        /// its title (a message box's caption).
        /// </summary>
        public static Task<string> WhenOpen(Func<Form, bool> match, Action<Form> act)
        {
            return Task.Run(() =>
            {
                for (int i = 0; i < 600; i++)
                {
                    Form form = null;
                    try { form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && f.Visible && match(f)); }
                    catch (InvalidOperationException) { }
                    if (form != null)
                    {
                        form.BeginInvoke(new Action(() => act(form)));
                        return form.Text;
                    }
                    Thread.Sleep(100);
                }
                return null;
            });
        }

        public static Task<string> CloseMessageBox()
        {
            return WhenOpen(f => f.GetType().Name == "MessageBoxForm", f => f.Close());
        }

        /// <summary>Pumps this thread's messages until done or 60 seconds have passed.</summary>
        public static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
    }
}
