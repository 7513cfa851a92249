using Newtonsoft.Json.Linq;
using Norsalio.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Norsalio.Tests
{
    /// <summary>
    /// Puts the user's ProgramData folders (settings, database, images) aside and stops the service
    /// for the run; starts the G-Core/Vaidio stand-in and the tray program's toast server (as 005
    /// Program.cs hosts it), and points the saved settings at them. At the end both are stopped,
    /// the folders put back and the service started again if it was running.
    /// </summary>
    public class StandIns : IDisposable
    {
        public const int GCorePort = 13433, VaidioPort = 18443, ToastPort = 12321;
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly string RecordFile = Path.GetTempFileName();
        public readonly StringWriter Toasts = new StringWriter();
        private static readonly string DataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Norsalio");
        private static readonly string Saved = DataRoot + ".saved-by-tests";
        private readonly ServiceController service = new ServiceController("Norsalio AlertPorter Service");
        private readonly bool serviceWasRunning;
        private readonly Process stub;
        private readonly RestServer.RestServer toastServer = new RestServer.RestServer();

        public StandIns()
        {
            serviceWasRunning = service.Status == ServiceControllerStatus.Running;
            StopService();
            Directory.CreateDirectory(DataRoot);
            Directory.Move(DataRoot, Saved);
            Directory.CreateDirectory(DataRoot + "/AlertPorter/Images");
            Directory.CreateDirectory(DataRoot + "/RestServer");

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

        // Not MainForm.StopService: MainForm's static configuration would read the user's settings
        // before they are put aside, and its Save writes back what it read.
        private void StopService()
        {
            if (service.Status == ServiceControllerStatus.Running)
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
            }
        }

        public static void WaitForPort(int port, bool open = true)
        {
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) { if (open) return; } }
                catch (SocketException) { if (!open) return; }
                Thread.Sleep(200);
            }
            throw new System.TimeoutException($"port {port} still {(open ? "closed" : "open")}");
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
            StopService();
            Directory.Delete(DataRoot, true);
            Directory.Move(Saved, DataRoot);
            if (serviceWasRunning)
                service.Start();
        }
    }

    [CollectionDefinition("StandIns")]
    public class StandInsCollection : ICollectionFixture<StandIns> { }

    public static class Ui
    {
        /// <summary>
        /// Waits for an open form that match accepts, runs act on it on its own thread and returns
        /// the form.
        /// </summary>
        public static Task<Form> WhenOpen(Func<Form, bool> match, Action<Form> act)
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
                        return form;
                    }
                    Thread.Sleep(100);
                }
                return null;
            });
        }

        /// <summary>Closes the next message box and returns its text.</summary>
        public static Task<string> CloseMessageBox()
        {
            return WhenOpen(f => f.GetType().Name == "MessageBoxForm", f => f.Close()).ContinueWith(box =>
                (string)box.Result?.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box.Result), TaskScheduler.Default);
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
