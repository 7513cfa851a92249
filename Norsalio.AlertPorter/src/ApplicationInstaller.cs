/*
 * Stops every running Norsalio.AlertPorter process, waiting for each to exit, before install and
 * before uninstall, and launches the installed program after install. RunInstaller(true) marks the
 * class for installer tools to pick up. The constructor calls InitializeComponent, which attaches
 * the three event handlers, and Dispose releases the components container when one is set.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

using Norsalio.Common;

namespace Norsalio.AlertPorter
{
    [RunInstaller(true)]
    public class ApplicationInstaller : Installer
    {
        private static Logger logger = new Common.Logger("Installer");

        private System.ComponentModel.IContainer components;

        public ApplicationInstaller()
        {
            this.InitializeComponent();
        }

        private void ApplicationInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            logger.Info("Installer starting application...");

            // The installed assembly path comes from the install context, and handing it to
            // explorer.exe starts the program as a separate process.
            Process.Start(new ProcessStartInfo()
                { FileName = "explorer.exe", Arguments = Context.Parameters["assemblypath"] });

            logger.Info("Installer application started.");
        }

        private void ApplicationInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            logger.Info("Installer stopping application...");

            // Each running Norsalio.AlertPorter process is killed and awaited so that none still holds the
            // installed files when removal begins.
            foreach (Process p in Process.GetProcessesByName("Norsalio.AlertPorter"))
            {
                p.Kill();
                p.WaitForExit();
            }

            logger.Info("Installer application stopped.");
        }

        private void ApplicationInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            logger.Info("Installer stopping application...");

            // The same stop as before uninstall, so that installing over a running copy does not
            // meet files held by that process.
            foreach (Process p in Process.GetProcessesByName("Norsalio.AlertPorter"))
            {
                p.Kill();
                p.WaitForExit();
            }

            logger.Info("Installer application stopped.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.AfterInstall += new InstallEventHandler(this.ApplicationInstaller_AfterInstall);
            this.BeforeUninstall += new InstallEventHandler(this.ApplicationInstaller_BeforeUninstall);
            this.BeforeInstall += new InstallEventHandler(this.ApplicationInstaller_BeforeInstall);
        }
    }
}
