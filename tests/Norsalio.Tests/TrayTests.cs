/*
 * Drives the tray settings form and the tray program end to end against the real service and saved
 * configuration. Each TrayTests test gets a fresh MainForm and reaches its private controls and
 * event handlers by reflection, then checks the form and the service status reported by
 * ServiceController. Message boxes and dialogs are answered by Ui helpers set up before the click
 * that opens them; their tasks yield the text or form shown. The "StandIns" collection keeps these
 * tests from running in parallel, since they share the service, ports and configuration.
 */
using Newtonsoft.Json.Linq;
using Norsalio.AlertPorter;
using Norsalio.Common;
using Norsalio.License;
using Norsalio.ToastNotification;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Norsalio.Tests
{
    [Collection("StandIns")]
    public class TrayTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new TrayTests per test, so each test gets its own form and Dispose runs
        /// after each one.
        /// </summary>
        private readonly MainForm form = new MainForm();

        /// <summary>
        /// Stops the service so the next test starts from a stopped service, whatever this one left
        /// behind.
        /// </summary>
        public void Dispose()
        {
            MainForm.StopService();
            form.Dispose();
            // Mono's NotifyIcon finalizer touches the closed X connection at exit; it is disposed already.
            GC.SuppressFinalize(Control<NotifyIcon>("notifyIcon1"));
        }

        /// <summary>
        /// Reads a private instance field of MainForm by name. A wrong name makes GetField return
        /// null and this throws NullReferenceException; a wrong T throws InvalidCastException.
        /// </summary>
        private T Control<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Calls a private event handler as if the form raised it: the form is the sender and null
        /// args become EventArgs.Empty. An exception inside the handler arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private void Click(string handler, EventArgs args = null)
        {
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, args ?? EventArgs.Empty });
        }

        /// <summary>
        /// A new ServiceController on each read, so Status is current rather than the value a kept
        /// instance cached.
        /// </summary>
        private static ServiceControllerStatus ServiceStatus => new ServiceController("Norsalio AlertPorter Service").Status;

        [Fact]
        public void SettingsForm_OpensFilledFromTheSavedSettings_StartsTheService_HidesOnClose_ShowsOnTrayClick()
        {
            // Stopped first so that Running below shows that Show started the service.
            MainForm.StopService();
            form.Show();
            Assert.Equal("localhost", Control<TextBox>("txtBox_GCoreHostName").Text);
            Assert.Equal(StandIns.GCorePort, Control<NumericUpDown>("numUpDw_GCorePortNum").Value);
            Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);

            // Cancel starts false; the handler must set it true and hide the form rather than let
            // it close.
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            Click("MainForm_FormClosing", closing);
            Assert.True(closing.Cancel);
            Assert.False(form.Visible);
            Click("notifyIcon1_MouseClick", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Assert.True(form.Visible);
        }

        [Fact]
        public void TrayStartAndStop_DriveTheService_StatusLabelFollows_LicenceGraceKeepsItRunning()
        {
            // Set up before the click because the handler shows a modal box that blocks until
            // closed; Result is the box's text.
            var started = Ui.CloseMessageBox();
            Click("startServiceToolStripMenuItem_Click");
            Assert.Equal("Service started.", started.Result);
            Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);
            // Invokes the timer handler directly instead of waiting for its interval.
            Click("timer_ServiceStatus_Tick");
            Assert.Equal("RUNNING", Control<Label>("lbl_ServiceStatus").Text);

            // Runs the licence check on a separate service instance with a null sender; the
            // service must still be running afterwards.
            typeof(AlertPorterService.AlertPorterService).GetMethod("LicenseMonitor", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AlertPorterService.AlertPorterService(), new object[] { null, EventArgs.Empty });
            Assert.Equal(ServiceControllerStatus.Running, ServiceStatus);

            var stopped = Ui.CloseMessageBox();
            Click("stopServiceToolStripMenuItem_Click");
            Assert.Equal("Service stopped.", stopped.Result);
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceStatus);
            Click("timer_ServiceStatus_Tick");
            Assert.Equal("Stopped", Control<Label>("lbl_ServiceStatus").Text);
            Assert.True(Control<ToolStripMenuItem>("startServiceToolStripMenuItem").Enabled);
        }

        [Fact]
        public void TestButton_LogsInWithTheValuesOnScreen()
        {
            var result = Control<Label>("lbl_TestGCoreResult");
            var user = Control<TextBox>("txtBox_GCoreUserName");
            var password = Control<TextBox>("txtBox_GCorePassword");
            Control<TextBox>("txtBox_GCoreHostName").Text = "localhost";
            Control<NumericUpDown>("numUpDw_GCorePortNum").Value = StandIns.GCorePort;

            // The test runs in the background: PumpUntil processes window messages until the label
            // leaves "Waiting...".
            Click("btn_TestGCoreConn_Click");
            Ui.PumpUntil(() => result.Text != "Waiting...");
            Assert.Equal("Connection tested good!", result.Text);

            password.Text = "wrong";
            Click("btn_TestGCoreConn_Click");
            Ui.PumpUntil(() => result.Text != "Waiting...");
            Assert.Equal("Connection tested failed!", result.Text);
            // Both fields are cleared after a failed login, so the next click has incomplete info.
            Assert.Equal("", user.Text + password.Text);

            // With user and password empty, the handler shows this message without starting a
            // test, so no pumping is needed.
            var message = Ui.CloseMessageBox();
            Click("btn_TestGCoreConn_Click");
            Assert.Equal("Please enter complete G-Core server Login info", message.Result);
        }

        [Fact]
        public void Save_WritesTheSettings_AndRestartsTheServiceOnTheNewPort()
        {
            var config = new Configuration();
            // Spaces around the host show that Save trims it: "localhost" is what gets stored.
            FillGCore(" localhost ");
            Control<NumericUpDown>("numListenPort").Value = 12330;
            Control<CheckBox>("chkUseHttps").Checked = false;
            var saved = Ui.CloseMessageBox();
            Click("btn_SaveGCoreSettings_Click");
            // Waits until the form is enabled again and the message box has closed.
            Ui.PumpUntil(() => form.Enabled && saved.IsCompleted);
            Assert.Equal("All the settings were saved and the underlying service restarted successfully!", saved.Result);
            Assert.Equal("12330", config.Get("RestServicePort"));
            Assert.Equal("localhost", config.Get("GCoreHost"));
            // Returns once the restarted service listens on the new port.
            StandIns.WaitForPort(12330);
        }

        [Fact]
        public void Save_WithAListenPortOutOfRange_ShowsItsMessage_AndSavesNothing()
        {
            // Read before the attempt so it can be shown that nothing was written.
            string savedHost = new Configuration().Get("GCoreHost");
            FillGCore("other-host");
            // 65536 is one past the highest TCP port.
            Control<NumericUpDown>("numListenPort").Value = 65536;
            var message = Ui.CloseMessageBox();
            Click("btn_SaveGCoreSettings_Click");
            Assert.Equal("Please enter valid local port to receive alerts sent by Vaidio server", message.Result);
            // "other-host" was on screen, but the stored host is unchanged.
            Assert.Equal(savedHost, new Configuration().Get("GCoreHost"));
        }

        /// <summary>
        /// Fills the login fields with a host and the port and credentials of the StandIns fixture.
        /// </summary>
        private void FillGCore(string host)
        {
            Control<TextBox>("txtBox_GCoreHostName").Text = host;
            Control<NumericUpDown>("numUpDw_GCorePortNum").Value = StandIns.GCorePort;
            Control<TextBox>("txtBox_GCoreUserName").Text = "sysadmin";
            Control<TextBox>("txtBox_GCorePassword").Text = "masterkey";
        }

        [Fact]
        public void Eye_TogglesThePassword()
        {
            var password = Control<TextBox>("txtBox_GCorePassword");
            // Each click flips UseSystemPasswordChar; the field starts masked.
            Click("picBox_ShowPassword_Click");
            Assert.False(password.UseSystemPasswordChar);
            Click("picBox_ShowPassword_Click");
            Assert.True(password.UseSystemPasswordChar);
        }

        [Fact]
        public void Activation_OpensTheLicenceDialogOverTheForm()
        {
            // Waits for a FormActivation to open, closes it, and yields that form.
            var dialog = Ui.WhenOpen(f => f is FormActivation, f => f.Close());
            Click("activationToolStripMenuItem_Click");
            Assert.Same(form, dialog.Result.Owner);
        }
    }

    [Collection("StandIns")]
    public class TrayProgramTests
    {
        [Fact]
        public void Start_HostsTheToastServer_WhichShowsThePostedToasts()
        {
            // The fixture's toast server holds its port; the tray program hosts its own on the next.
            var config = new Configuration();
            config.Set("ToastNotifyServerPort", (StandIns.ToastPort + 1).ToString());
            config.Save();
            var output = new StringBuilder();
            // Runs the built program under mono from its build folder, with stdout redirected to
            // catch its toast lines.
            var tray = Process.Start(new ProcessStartInfo("mono", "Norsalio.AlertPorter.exe")
            {
                WorkingDirectory = StandIns.Root + "/Norsalio.AlertPorter/bin/Debug",
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // OutputDataReceived fires on another thread, so every access to output is locked.
            tray.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            tray.BeginOutputReadLine();
            try
            {
                StandIns.WaitForPort(StandIns.ToastPort + 1);
                new ToastClient().PostAsync("/v1/toast", "", JObject.FromObject(new Notification { Title = "From test", Content = "Hello" })).Wait();
                // Pumps until the program has printed the posted toast's title and content.
                Ui.PumpUntil(() => { lock (output) return output.ToString().Contains("Toast: From test | Hello"); });
                lock (output) Assert.Contains("Toast: From test | Hello", output.ToString());
            }
            finally
            {
                // Put back before MainForm's static configuration reads it: a later Save writes what that read.
                config.Set("ToastNotifyServerPort", StandIns.ToastPort.ToString());
                config.Save();
                // Kills the program and waits for it to exit, then stops the service, leaving it
                // stopped as TrayTests.Dispose does.
                tray.Kill();
                tray.WaitForExit();
                MainForm.StopService();
            }
        }
    }
}
