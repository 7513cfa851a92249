/*
 * Entry point that refuses to start when another copy is already running from the same executable
 * file. Otherwise it starts a REST server that hosts the toast notification service, runs the main
 * form until it closes, and then stops the server. The server's scheme and port come from
 * configuration, and it listens on all interfaces.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;

using Norsalio.Common;
using Norsalio.RestServer;
using Norsalio.ToastNotification;

namespace Norsalio.AlertPorter
{
    static class Program
    {
        private static readonly Logger logger = new Logger("AlertPorter");
        private static readonly Configuration config = new Configuration();
        private static RestServer.RestServer restServer = new RestServer.RestServer();

        /// <summary>
        /// Returns the first other process that has this process's name and was started from the
        /// same file, or null when there is none.
        /// </summary>
        private static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            foreach (Process process in processes)
            {
                if (process.Id != current.Id)
                {
                    // A same-named process started from a different file does not match, so it
                    // does not block startup.
                    if (System.Reflection.Assembly.GetExecutingAssembly().
                        Location.Replace("/", "//") == process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }

        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Process p = RunningInstance();

            if (p != null)
            {
                MessageBox.Show("Program is already running.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            logger.Info("Start AlertPorter.");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // When ToastNotifyUseSSL is missing, it defaults to false, which selects http.
            restServer.ServiceScheme = config.GetBoolean("ToastNotifyUseSSL", false) ? "https" : "http";
            restServer.ServiceHost = "0.0.0.0";
            restServer.ServicePort = config.GetInt("ToastNotifyServerPort", 0);

            // The service implementation and its contract are given as assembly-qualified type
            // names.
            restServer.Start("Norsalio.ToastNotification.ToastService, Norsalio.ToastNotification",
                "Norsalio.ToastNotification.IToastService, Norsalio.ToastNotification");

            ToastService.RegisterNotificationAction();

            // An exception from the form loop is logged instead of propagated, so the server is
            // still stopped below.
            try {
                Application.Run(new MainForm());
            }
            catch (Exception ex) {
                logger.Error(string.Format("AlertPorter failed: {0}", ex));
            }

            restServer.Stop();
        }
    }
}
