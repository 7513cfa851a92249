/*
 * Settings window and tray controller for a Windows service whose name comes from application
 * settings. On load it fills the G-Core login fields and the local listener fields from a shared
 * Configuration, then starts the service. Save validates the fields, writes them back to the same
 * keys, then stops and restarts the service on a worker task. Closing the window by the user only
 * hides it, and the tray icon or menu brings it back. A one-second timer polls the service state
 * into the status label, while StartService and StopService block their calling thread as they
 * poll.
 */
using Norsalio.License;

using System;
using System.ServiceProcess;
using System.Windows.Forms;
using Norsalio.Common;
using Norsalio.Manager.GCore;
using Norsalio.ToastNotification;

namespace Norsalio.AlertPorter {
    public partial class MainForm : Form {

        /// <summary>
        /// Shared by all instances; its logFile path is what the Program Log menu item opens.
        /// </summary>
        private readonly static Logger logger = new Logger("AlertPorter");
        /// <summary>
        /// The keys read in MainForm_OnLoad and written in btn_SaveGCoreSettings_Click must stay
        /// identical: GCoreHost, GCorePort, GCoreUser, GCorePasswd, RestServicePort and RestUseSSL.
        /// </summary>
        private readonly static Configuration config = new Configuration();
        /// <summary>
        /// Captured once, when the class is first used, and then used by StartService and
        /// StopService; the timer tick reads the setting directly instead.
        /// </summary>
        private static string ServiceName = Properties.Settings.Default.AlertPorterServiceName;
        /// <summary>
        /// Used only by the Test button to try a login with the values typed in.
        /// </summary>
        private readonly static GCoreClient gcoreClient = new GCoreClient();
        /// <summary>
        /// Holds the activation dialog while it is open and is set back to null once ShowDialog
        /// returns.
        /// </summary>
        private FormActivation licenseActivationForm;
		
		private DateTime dtLastTimeCheckLicense = DateTime.Now.Subtract(TimeSpan.FromHours(24));

		public MainForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Missing numeric keys fall back to 0 and missing booleans to false before being written
        /// into the controls.
        /// </summary>
        private void MainForm_OnLoad(object sender, EventArgs e) {
            txtBox_GCoreHostName.Text = config.Get("GCoreHost", "");
            numUpDw_GCorePortNum.Value = config.GetInt("GCorePort", 0);
            txtBox_GCoreUserName.Text = config.Get("GCoreUser", "");
            txtBox_GCorePassword.Text = config.Get("GCorePasswd", "");

            numListenPort.Value = config.GetInt("RestServicePort", 0);
            chkUseHttps.Checked = config.GetBoolean("RestUseSSL", false);

            bool bStartService = false;
            // GetResult blocks the UI thread until StartService finishes, which can take about 30
            // seconds of polling, and the lambda's assignment to bStartService completes before it
            // is read.
            System.Threading.Tasks.Task.Run(() => { logger.Debug("Starting service..."); bStartService = StartService(); }).GetAwaiter().GetResult();
            // The Start and Stop menu items are kept opposite, so only the action that applies to
            // the current state is enabled.
            if (bStartService) {
                startServiceToolStripMenuItem.Enabled = false;
                stopServiceToolStripMenuItem.Enabled = true;
            } else {
                System.Windows.Forms.MessageBox.Show("Service failed to start.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                startServiceToolStripMenuItem.Enabled = true;
                stopServiceToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Only the close button and similar user closes are cancelled and turned into Hide, which
        /// keeps the tray icon alive; any other close reason ends the application.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (e.CloseReason == CloseReason.UserClosing) {
                Hide();
                e.Cancel = true;
            } else
                StopApplication();
        }

        /// <summary>
        /// Tag is "1" while the password is shown in clear and "0" while it is masked; the designer
        /// starts it at "0" with masking on, and each click flips the mask, the image and the tag
        /// together.
        /// </summary>
        private void picBox_ShowPassword_Click(object sender, EventArgs e) {
            if (picBox_ShowPassword.Tag.ToString() == "1") {
                txtBox_GCorePassword.UseSystemPasswordChar = true;
                picBox_ShowPassword.Image = Properties.Resources.hide_eye;
                picBox_ShowPassword.Tag = "0";
            } else {
                txtBox_GCorePassword.UseSystemPasswordChar = false;
                picBox_ShowPassword.Image = Properties.Resources.open_eye;
                picBox_ShowPassword.Tag = "1";
            }
        }

        private void picBox_ShowPassword_MouseEnter(object sender, EventArgs e) {
            picBox_ShowPassword.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// The four fields must be non-empty and the port non-zero before any network call is made.
        /// </summary>
        private async void btn_TestGCoreConn_Click(object sender, EventArgs e) {
            if (String.IsNullOrEmpty(txtBox_GCoreHostName.Text) || numUpDw_GCorePortNum.Value == 0 || String.IsNullOrEmpty(txtBox_GCoreUserName.Text) || String.IsNullOrEmpty(txtBox_GCorePassword.Text)) {
                MessageBox.Show("Please enter complete G-Core server Login info", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // Trimmed values are written back into the boxes, so the login below and a later Save
            // see the same text.
            txtBox_GCoreHostName.Text = this.txtBox_GCoreHostName.Text.Trim();
            txtBox_GCoreUserName.Text = this.txtBox_GCoreUserName.Text.Trim();
            txtBox_GCorePassword.Text = this.txtBox_GCorePassword.Text.Trim();

            // Only top-level controls are disabled, but disabling a group box also disables its
            // children, so nothing can be edited while the await is pending.
            foreach (Control control in Controls) {
                control.Enabled = false;
            }

            lbl_TestGCoreResult.Text = "Waiting...";
            (var statusCode, var content) = await gcoreClient.Login(txtBox_GCoreHostName.Text, numUpDw_GCorePortNum.Value.ToString(), true, txtBox_GCoreUserName.Text, txtBox_GCorePassword.Text);

            logger.Trace(string.Format("GCore Login: {0}", statusCode));
            // Any status other than 200 OK counts as failure and clears the user name and
            // password, so both must be typed again before Save will accept the form.
            if (statusCode != System.Net.HttpStatusCode.OK) {
                lbl_TestGCoreResult.Text = "Connection tested failed!";
                txtBox_GCoreUserName.Text = "";
                txtBox_GCorePassword.Text = "";
            } else {
                lbl_TestGCoreResult.Text = "Connection tested good!";
            }

            foreach (Control control in Controls) {
                control.Enabled = true;
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e) {
            Hide();
        }

        private async void btn_SaveGCoreSettings_Click(object sender, EventArgs e) {
            if (String.IsNullOrEmpty(txtBox_GCoreHostName.Text) || String.IsNullOrEmpty(numUpDw_GCorePortNum.Value.ToString()) || String.IsNullOrEmpty(txtBox_GCoreUserName.Text) || String.IsNullOrEmpty(txtBox_GCorePassword.Text)) {
                MessageBox.Show("Please enter complete G-Core server Login info", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // The designer allows numListenPort up to 65536, so this check is what rejects 65536
            // as well as anything at or below 0.
            if (numListenPort.Value <= 0 || numListenPort.Value > 65535) {
                MessageBox.Show("Please enter valid local port to receive alerts sent by Vaidio server", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // Values are trimmed again before storing, and RestUseSSL is stored as the text of
            // bool.ToString.
            config.Set("GCoreHost", txtBox_GCoreHostName.Text.Trim());
            config.Set("GCorePort", numUpDw_GCorePortNum.Value.ToString());
            config.Set("GCoreUser", txtBox_GCoreUserName.Text.Trim());
            config.Set("GCorePasswd", txtBox_GCorePassword.Text.Trim());
            config.Set("RestServicePort", numListenPort.Value.ToString());
            config.Set("RestUseSSL", chkUseHttps.Checked.ToString());
            // The configuration is persisted before the service restart begins, so it stays saved
            // even if the restart fails.
            config.Save();

            // The whole form stays disabled for the restart, which can take up to about 120
            // seconds to stop plus 30 seconds to start.
            Enabled = false;
            await System.Threading.Tasks.Task.Run(() => {
                logger.Debug("Restarting service...");
                // A start is attempted only after a successful stop; if the stop fails, the
                // service is left as it is and only an error is shown.
                if (StopService()) {
                    bool bStarted = StartService();
                    startServiceToolStripMenuItem.Enabled = !bStarted;
                    stopServiceToolStripMenuItem.Enabled = bStarted;
                    if (bStarted)
                        MessageBox.Show("All the settings were saved and the underlying service restarted successfully!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show("The underlying service restarted failed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                } else {
                    MessageBox.Show("The underlying service stop failed!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            });
            // The form is re-enabled and hidden whether or not the restart succeeded.
            Enabled = true;
            DialogResult = DialogResult.OK;
            Hide();
        }

        /// <summary>
        /// Disposes the form, which also disposes the tray icon through components, then ends this
        /// thread's message loop.
        /// </summary>
        private void StopApplication() {
            logger.Info("Stop AlertPorter.");
            Dispose(true);
            Application.ExitThread();

        }
        /// <summary>
        /// Show alone can leave a minimized window behind others, so the state is restored and the
        /// window activated as well.
        /// </summary>
        private void settingsToolStripMenuItem_Click(object sender, EventArgs e) {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
            this.BringToFront();
            this.Focus();
        }

        private void startServiceToolStripMenuItem_Click(object sender, EventArgs e) {
            if (StartService()) {
                startServiceToolStripMenuItem.Enabled = false;
                stopServiceToolStripMenuItem.Enabled = true;
                MessageBox.Show("Service started.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } else {
                MessageBox.Show("Service failed to start.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void stopServiceToolStripMenuItem_Click(object sender, EventArgs e) {
            if (StopService()) {
                startServiceToolStripMenuItem.Enabled = true;
                stopServiceToolStripMenuItem.Enabled = false;
                MessageBox.Show("Service stopped.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            } else {
                MessageBox.Show("Service failed to stop.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// ShowDialog returns only when the dialog closes, after which the field is cleared; the
        /// else branch brings forward an instance that is still referenced and not yet disposed.
        /// </summary>
        private void activationToolStripMenuItem_Click(object sender, EventArgs e) {
            if (licenseActivationForm == null || licenseActivationForm.IsDisposed) {
                licenseActivationForm = new FormActivation();
                licenseActivationForm.StartPosition = FormStartPosition.CenterParent;
                licenseActivationForm.ShowDialog(this);
                licenseActivationForm = null;
            }
            else {
                licenseActivationForm.WindowState = FormWindowState.Normal;
                licenseActivationForm.Activate();
                licenseActivationForm.BringToFront();
                licenseActivationForm.Focus();
            }
        }

        /// <summary>
        /// Any failure to open the log file is shown to the user instead of propagating out of the
        /// menu handler.
        /// </summary>
        private void programLogToolStripMenuItem_Click(object sender, EventArgs e) {
            try {

                System.Diagnostics.Process.Start(logger.logFile);
            } catch (Exception ex) {
                MessageBox.Show(this, ex.Message, "Exception");
            }
        }

        /// <summary>
        /// Same shutdown as StopApplication, without the log entry.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            Dispose(true);
            Application.ExitThread();

        }

        /// <summary>
        /// Only a left click opens the window; a right click shows contextMenuStrip1 through the
        /// icon's ContextMenuStrip property.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                Show();
                WindowState = FormWindowState.Normal;
                Activate();
                this.BringToFront();
                this.Focus();
            }
        }

        /// <summary>
        /// Returns true at once if the service is already Running. From Stopped or Paused it calls
        /// Start, and from StartPending it only waits; any other state is logged and returns false.
        /// A service that does not exist makes ServiceController throw InvalidOperationException,
        /// which is caught and returns false.
        /// </summary>
        public static bool StartService() {
            try {
                ServiceController sc = new ServiceController(ServiceName);
                if (sc.Status == ServiceControllerStatus.Running) {
                    return true;
                }
                if (sc.Status == ServiceControllerStatus.Stopped || sc.Status == ServiceControllerStatus.Paused || sc.Status == ServiceControllerStatus.StartPending) {
                    if (sc.Status != ServiceControllerStatus.StartPending)
                        sc.Start();
                    // Example: retry-- > 0 allows at most 30 one-second sleeps, so a service still
                    // starting after about 30 seconds yields false.
                    int retry = 30;
                    // Refresh is needed because Status is cached on the controller; without it the
                    // loop would see the same value every time. A Paused service leaves the loop
                    // at once and returns false unless it reaches Running.
                    while (retry-- > 0 && (sc.Status == ServiceControllerStatus.Stopped || sc.Status == ServiceControllerStatus.StartPending)) {
                        System.Threading.Thread.Sleep(1000);
                        sc.Refresh();
                    }
                    if (sc.Status == ServiceControllerStatus.Running) {
                        logger.Info(ServiceName + " started.");
                        return true;
                    } else {
                        logger.Error(ServiceName + " failed to start.");
                        return false;
                    }
                } else {
                    logger.Error(string.Format("{0} is not in expected state ({1})!", ServiceName, sc.Status));
                    return false;
                }
            } catch (InvalidOperationException) {
                logger.Error(ServiceName + " doesn't exist.");
                return false;
            }
        }

        /// <summary>
        /// Mirror of StartService: Stopped returns true at once, Running or Paused triggers Stop,
        /// and StopPending only waits. Start or pause transitions return false without a log entry.
        /// </summary>
        public static bool StopService() {
            try {
                ServiceController sc = new ServiceController(ServiceName);
                if (sc.Status == ServiceControllerStatus.Stopped) {
                    return true;
                }
                if (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.Paused || sc.Status == ServiceControllerStatus.StopPending) {
                    if (sc.Status != ServiceControllerStatus.StopPending)
                        sc.Stop();
                    // Up to 120 one-second polls, so a stop is given about two minutes before
                    // false is returned.
                    int retry = 120;
                    while (retry-- > 0 && (sc.Status == ServiceControllerStatus.Running || sc.Status == ServiceControllerStatus.StopPending)) {
                        System.Threading.Thread.Sleep(1000);
                        sc.Refresh();
                    }
                    if (sc.Status == ServiceControllerStatus.Stopped) {
                        logger.Info(ServiceName + " stopped.");
                        return true;
                    } else {
                        logger.Error(ServiceName + " failed to stop.");
                        return false;
                    }
                } else {
                    return false;
                }
            } catch (InvalidOperationException) {
                logger.Error(ServiceName + " doesn't exist.");
                return false;
            }
        }

        /// <summary>
        /// Runs every 1000 ms. A new controller is created on each tick and disposed by the using
        /// declaration when the method returns. States without a case leave the label unchanged.
        /// </summary>
        private void timer_ServiceStatus_Tick(object sender, EventArgs e) {
            try {
                using ServiceController sc = new ServiceController(Properties.Settings.Default.AlertPorterServiceName);
                switch (sc.Status) {
                    case ServiceControllerStatus.Running:
                        lbl_ServiceStatus.Text = "RUNNING";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Lime;
                        break;
                    case ServiceControllerStatus.StartPending:
                        lbl_ServiceStatus.Text = "Starting...";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Yellow;
                        break;
                    case ServiceControllerStatus.StopPending:
                        lbl_ServiceStatus.Text = "Stopping...";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Yellow;
                        break;
                    case ServiceControllerStatus.Stopped:
                        lbl_ServiceStatus.Text = "Stopped";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Red;
                        break;
                    case ServiceControllerStatus.Paused:
                        lbl_ServiceStatus.Text = "Paused";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Orange;
                        break;
                    case ServiceControllerStatus.PausePending:
                        lbl_ServiceStatus.Text = "Pause Pending";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Yellow;
                        break;
                    case ServiceControllerStatus.ContinuePending:
                        lbl_ServiceStatus.Text = "Continue Pending";
                        lbl_ServiceStatus.BackColor = System.Drawing.Color.Yellow;
                        break;
                }
            } catch (InvalidOperationException) {
                logger.Error(Properties.Settings.Default.AlertPorterServiceName + " doesn't exist.");
                lbl_ServiceStatus.Text = "Service not installed";
                lbl_ServiceStatus.BackColor = System.Drawing.Color.Red;
            }
        }
    }
}
