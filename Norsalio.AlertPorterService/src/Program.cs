/*
 * Runs alert forwarding either as a Windows service or, when started interactively, as a console
 * process that starts the same way and then sleeps forever. AlertPorterService.OnStart starts a
 * REST server that hosts VaidioAlertReceiver, and starts an hourly timer that drives both event
 * purging and license checks. Each posted alert is parsed into an EventRecord, written to the
 * event table, its image downloaded under the program data Images folder, then passed to
 * gcoreClient as an image feed and an event start, and finally sent as a toast notification.
 * DoEventPurge later deletes old event rows and the image files that share their URL's last
 * segment.
 */
using Norsalio.Common;
using Norsalio.Common.Databases;
using Norsalio.RestServer;
using Norsalio.ToastNotification;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.ServiceProcess;
using System.Threading;
using System.Timers;

namespace Norsalio.AlertPorterService
{
    /// <summary>
    /// Chooses the hosting mode from Environment.UserInteractive so the service code can run
    /// without the service control manager.
    /// </summary>
    static class Program
    {
        static private readonly Logger logger = new Logger("AlertPorterService"); 
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        static void Main()
        {
            logger.Info("Main AlertPorterService.");
            if (System.Environment.UserInteractive)
            {
                AlertPorterService service = new AlertPorterService();
                // OnDebug runs the same OnStart path; the infinite sleep keeps the process alive
                // because the REST server and timer do not hold the main thread.
                service.OnDebug();
                System.Threading.Thread.Sleep(Timeout.Infinite);
            }
            else
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                {
                    new AlertPorterService()
                };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }

    /// <summary>
    /// RunInstaller(true) lets installutil find this class; InitializeComponent registers the
    /// service to run as LocalSystem with automatic start.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class ServiceInstaller : System.Configuration.Install.Installer
    {
        static private Logger logger = new Logger("Installer");
        private IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller NorsalioAlertPorterProcessInstaller;
        private System.ServiceProcess.ServiceInstaller NorsalioAlertPorterInstaller;

        public ServiceInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wired to the installer's BeforeInstall event in InitializeComponent. It stops a running
        /// service, waiting up to 30 seconds, then runs sc.exe delete on the same name;
        /// InvalidOperationException, which ServiceController throws when no such service exists,
        /// is ignored.
        /// </summary>
        private void ServiceInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            logger.Info("Installer stopping service...");
            try
            {
                string serviceName = NorsalioAlertPorterInstaller.ServiceName;
                ServiceController service = new ServiceController(serviceName);
                // Stop is only requested when the service is not already stopped, since stopping a
                // stopped service throws.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
                // 呼叫 sc.exe 執行刪除
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "sc.exe";
                // delete 參數，記得要用雙引號包住名稱
                psi.Arguments = $"delete \"{serviceName}\"";
                psi.CreateNoWindow = true;
                psi.UseShellExecute = false;
                psi.Verb = "runas";    // 要求以系統管理員

                // WaitForExit blocks until sc.exe finishes; the null-conditional covers
                // Process.Start returning no process.
                Process.Start(psi)?.WaitForExit();
            }
            catch (System.InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.NorsalioAlertPorterProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.NorsalioAlertPorterInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // ServiceProcessInstaller
            // 
            this.NorsalioAlertPorterProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.NorsalioAlertPorterProcessInstaller.Password = null;
            this.NorsalioAlertPorterProcessInstaller.Username = null;

            // 
            // ServiceInstaller
            // 
            this.NorsalioAlertPorterInstaller.Description = "Norsalio AlertPorter Service";
            this.NorsalioAlertPorterInstaller.DisplayName = "Norsalio AlertPorter Service";
            this.NorsalioAlertPorterInstaller.ServiceName = "Norsalio AlertPorter Service";
            this.NorsalioAlertPorterInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;


            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.NorsalioAlertPorterInstaller,
            this.NorsalioAlertPorterProcessInstaller});

            this.BeforeInstall += new InstallEventHandler(ServiceInstaller_BeforeUninstall);
        }

        #endregion
    }

    /// <summary>
    /// ServiceName set in InitializeComponent must equal the name LicenseMonitor passes to
    /// ServiceController, or that stop call targets another service.
    /// </summary>
    public class AlertPorterService : ServiceBase
    {
        static private Logger logger = new Logger("AlertPorterService");
        static private readonly Configuration config = new Configuration();
        private IContainer components;
        /// <summary>
        /// Each service instance owns its REST server; OnStop stops it after the timer.
        /// </summary>
        private Norsalio.RestServer.RestServer restServer = new Norsalio.RestServer.RestServer();
        private readonly System.Timers.Timer timer = new System.Timers.Timer();

        public AlertPorterService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Perform after service started. An exception is thrown if startup failed.
        /// </summary>
        /// <param name="args">The service startup parameters.</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                logger.Info("OnStart AlertPorterService.");
                // Arguments are assembly-qualified names in the form "Type, Assembly" for the
                // service class and its contract.
                restServer.Start("Norsalio.AlertPorterService.VaidioAlertReceiver, Norsalio.AlertPorterService", "Norsalio.AlertPorterService.IVaidioAlertReceiver, Norsalio.AlertPorterService");
                
                System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return true; };

                // Static flag read by every VaidioAlertReceiver instance; it defaults to false
                // when the setting is absent, which disables toasts.
                VaidioAlertReceiver.bToastNotificationEnabled = config.GetBoolean("ToastNotificationEnabled", false);
                timer.Elapsed += new ElapsedEventHandler(PurgeTimer);
                // Both handlers share one timer, so each tick runs the purge check and then the
                // license check, on a thread-pool thread.
                timer.Elapsed += new ElapsedEventHandler(LicenseMonitor);
                // 1000 ms × 60 × 60 = 3,600,000 ms, one hour; the first tick comes an hour after
                // Start, not at Start.
                timer.Interval = (1000 * 60 * 60);
                timer.AutoReset = true;
                timer.Start();
            }
            catch (Exception e)
            {
                // Log the exception and throw it again to the SCM to be logged there.
                logger.Error("An error occurred during service startup: " + e.Message);
                // Rethrowing makes the service control manager mark the start as failed.
                throw e;
            }
        }

        /// <summary>
        /// Perform after service stopped.
        /// </summary>
        protected override void OnStop()
        {
            logger.Info("OnStop AlertPorterService.");
            // The timer is stopped first so no purge or license tick runs against a stopped
            // server.
            timer.Stop();
            restServer.Stop();
        }

        public void OnDebug()
        {
            OnStart(null);
        }

        /// <summary>
        /// Purges at most once per 24 hours, tracked by a Unix-seconds value persisted in
        /// configuration. With AlertPorterLastPurged absent, lptime is 0, so 0 + 86400 &lt;= now
        /// and the first tick purges. AlertPorterRetentionDays defaults to 0, which cuts off at
        /// local midnight today.
        /// </summary>
        private void PurgeTimer(object sender, System.EventArgs e)
        {
            long lptime = config.GetLong("AlertPorterLastPurged", 0);
            int retentionDays = config.GetInt("AlertPorterRetentionDays", 0);
            int currentTime = (int)DateTimeOffset.Now.ToUnixTimeSeconds();

            logger.Info($"Retention Days: {retentionDays}, Last purged time: {DateTimeOffset.FromUnixTimeSeconds(lptime).LocalDateTime}");
            if (lptime + 60*60*24 <= currentTime)
            {
                // do purge
                VaidioAlertReceiver.DoEventPurge(retentionDays);

                // update last purged time
                lptime = DateTimeOffset.Now.ToUnixTimeSeconds();
                // Saving the new time is what holds back the next purge until 86400 seconds have
                // passed, even across restarts.
                config.Set("AlertPorterLastPurged", lptime.ToString());
                config.Save();
            }
        }

        /// <summary>
        /// Init failures are logged but not rethrown, so Status is still checked. When it is not
        /// OK, the process start time decides: a tick 90 minutes after start gives 90 &gt;= 60 and
        /// stops the service; a tick at 30 minutes only logs.
        /// </summary>
        private void LicenseMonitor(object sender, System.EventArgs e)
        {
            try
            {
                License.CurrentLicense.Init();
            }
            catch (Exception ex)
            {
                logger.Error("An error occurred during license checking: " + ex.Message);
            }
            if (License.CurrentLicense.Status != License.LicenseStatus.OK)
            {
                var expiredDate = Process.GetCurrentProcess().StartTime;
                if ((DateTime.Now - expiredDate).TotalMinutes >= 60)
                {
                    logger.Warn($"End the one hour grace period of trial license.");
                    ServiceController service = new ServiceController("Norsalio AlertPorter Service");
                    service.Stop();
                }
                else
                {
                    logger.Debug($"Grace period, license status: {License.CurrentLicense.Status}");
                }
            }
            else
            {
                logger.Info($"License status OK.");
            }
        }

        private void NorsalioAlertPorterProcessInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {

        }
        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // NorsalioAlertPorter
            // 
            this.ServiceName = "Norsalio AlertPorter Service";
        }

        #endregion
    }

    /// <summary>
    /// Reply returned by HandlePostAlertRequest; the internal setters leave only this assembly able
    /// to fill it.
    /// </summary>
    [DataContract()]
    public class ResponseBody
    {
        [DataMember()]
        public bool Result { get; internal set; }
        [DataMember()]
        public string Message { get; internal set; }

        public ResponseBody()
        {
        }
    }


    /// <summary>
    /// REST endpoint class hosted by the server started in OnStart. The toast client and
    /// gcoreClient are static and shared by every instance, while each instance has its own
    /// WebClient and table objects.
    /// </summary>
    public class VaidioAlertReceiver : IVaidioAlertReceiver
    {
        static private readonly Logger logger = new Logger("VaidioAlertReceiver");
        static private readonly Configuration config = new Configuration();
        
        public static bool bToastNotificationEnabled = false;
        private static readonly Norsalio.ToastNotification.ToastClient toastClient = new ToastNotification.ToastClient();
        private EventTable eventTable;
        private EventOutTable eventOutTable;
        private WebClient webClient;
        private static Norsalio.Manager.GCore.GCoreClient gcoreClient = new Norsalio.Manager.GCore.GCoreClient();


        public VaidioAlertReceiver()
        {
            webClient = new WebClient();
            eventTable = new EventTable();
            eventOutTable = new EventOutTable();
        }

        /// <summary>
        /// Does nothing unless bToastNotificationEnabled is set. An absolute imgUrl is mapped to
        /// the same local file DownloadFile writes (the URL's last segment under ProgramData
        /// Images); any other value, such as the test path's empty string, is passed through
        /// unchanged. The POST is awaited synchronously and its failure only logged.
        /// </summary>
        private static void SendNotification(EventRecord evRecord)
        {
            if (bToastNotificationEnabled)
            {
                Uri uri;
                string imgPath = evRecord.Metadata.ContainsKey("imgUrl") ? (string)evRecord.Metadata["imgUrl"] : "";
                if (Uri.TryCreate(imgPath, UriKind.Absolute, out uri))
                {
                    imgPath = Path.Combine(Utils.GetProgramDataPath(), "Images/" + uri.Segments.Last());
                }
                string icon_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorsalioAlertPorter.ico");

                Notification toast = new Notification();
                toast.AppLogo = icon_path;
                toast.AppLogoCrop = 1;  // circle
                toast.InlineImage = imgPath;
                toast.Title = evRecord.EventType;
                toast.Content = evRecord.Content;
                
                try
                {
                    var json = Newtonsoft.Json.Linq.JObject.FromObject(toast);
                    toastClient.PostAsync("/v1/toast", "", json).Wait();
                }
                catch (Exception e)
                {
                    logger.Warn($"Failed to send Windows notification: {e}");
                }
            }
        }

        /// <summary>
        /// The body stream is read fully before validation, so it is logged even for rejected
        /// requests. A missing camera name throws ArgumentException to the caller.
        /// </summary>
        public ResponseBody HandlePostAlertRequest(string name, string cn, string t, string altImgUrl, string hostHttpsAddr, string hostHttpsPort, Stream data, string gEventId, string gFeedChannel, string tagA, string tagB, string tagC, string tagD)
        {
            logger.Debug($"On alert {name} from {cn} to G-Core event {gEventId}, on {t}, {altImgUrl}");
            logger.Debug($"tagA: {tagA}, tagB: {tagB}, tagC: {tagC}, tagD: {tagD}");
            string body = new StreamReader(data).ReadToEnd();
            logger.Debug("Data: " + body);


            if (string.IsNullOrWhiteSpace(cn))
            {
                logger.Error("miss parameter - camera name");
                throw new ArgumentException("miss parameter - camera name");
            }

            // for testing only
            if (cn.StartsWith("{"))
            {
                logger.Info($"A test alert '{name}' is received from Vaidio server.");
                RemoteEndpointMessageProperty remoteEndpoint = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                var currentRemoteIp = remoteEndpoint.Address;
                // A non-empty hostHttpsAddr replaces the caller's socket address as the alert
                // source.
                currentRemoteIp = string.IsNullOrEmpty(hostHttpsAddr) ? currentRemoteIp : hostHttpsAddr;
                var evRecord = new EventRecord { 
                    Timestamp = DateTimeOffset.Now.ToUnixTimeSeconds(), 
                    EventType = name, 
                    Camera = "", 
                    Source = currentRemoteIp,
                    Content = $"A test alert '{name}' is received from Vaidio server.",
                    Metadata = new Newtonsoft.Json.Linq.JObject { { "imgUrl", "" } },
                };
                SendNotification(evRecord);
                return new ResponseBody { Result = true, Message = "Succeeded." };
            }

            // Parse request
            EventRecord record = ParseAlertRequest(name, cn, t, gEventId, altImgUrl, hostHttpsAddr, hostHttpsPort, body, tagA, tagB, tagC, tagD);

            // Record event into DB
            bool bSucceeded = true;
            // Each later step runs even if an earlier one failed; DB, feed and event-start
            // failures each turn the result to false, while download and notification failures
            // leave it unchanged.
            try
            {
                eventTable.WriteEvent(record);
            }
            catch (Exception e)
            {
                logger.Error("Failed to record the event: " + e.Message);
                bSucceeded = false;
            }

            // Download the alert image first.
            try
            {
                DownloadFile(record);
            }
            catch (Exception e)
            {
                logger.Error("Failed to download image: " + e.Message);
            }

            // Send G-Core events
            try
            {
                var status = gcoreClient.FeedImage(gFeedChannel, record);
                // Any status other than 200 OK counts as a failure, not only thrown exceptions.
                if (status != HttpStatusCode.OK)
                {
                    logger.Error($"G-Core image feed answered {status}.");
                    bSucceeded = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("Failed to feed the image to G-Core: " + e.Message);
                bSucceeded = false;
            }
            
            try
            {
                var status = gcoreClient.StartEventByActionEx(gEventId, record);
                if (status != HttpStatusCode.OK)
                {
                    logger.Error($"G-Core event start answered {status}.");
                    bSucceeded = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("Failed to start the G-Core event: " + e.Message);
                bSucceeded = false;
            }

            try
            {
                // Send Windows notifications
                SendNotification(record);
            }
            catch (Exception)
            {
            }

            return new ResponseBody { Result = bSucceeded, Message = bSucceeded ? "Succeeded." : "Failed." };
        }


        /// <summary>
        /// Throws ArgumentException for a missing or non-numeric time or a missing event ID; these
        /// propagate out of HandlePostAlertRequest. The tags are stored even when null.
        /// </summary>
        internal EventRecord ParseAlertRequest(string name, string cn, string t, string gEventId, string altImgUrl, string hostHttpsAddr, string hostHttpsPort, string content, string tagA, string tagB, string tagC, string tagD)
        {
            EventRecord record = new EventRecord();
            record.Metadata = new Newtonsoft.Json.Linq.JObject();
            record.EventType = name;
            record.Camera = cn;

            // event time
            if (string.IsNullOrEmpty(t))
            {
                logger.Warn("miss parameter - event time");
                throw new ArgumentException("miss parameter - event time");
            }
            try
            {
                // The time arrives in milliseconds; "5000" becomes 5 seconds. Only FormatException
                // is converted, so a value beyond the long range throws OverflowException instead.
                record.Timestamp = long.Parse(t) / 1000;
            }
            catch (FormatException)
            {
                logger.Debug("invalid format - event time");
                throw new ArgumentException("invalid format - event time");
            }

            // G-Core event ID
            if (string.IsNullOrEmpty(gEventId))
            {
                logger.Debug("miss parameter - G-Core event ID");
                throw new ArgumentException("miss parameter - G-Core event ID");
            }

            // record tags
            record.Metadata["tagA"] = tagA;
            record.Metadata["tagB"] = tagB;
            record.Metadata["tagC"] = tagC;
            record.Metadata["tagD"] = tagD;

            // detect remote address and client name
            RemoteEndpointMessageProperty remoteEndpoint = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            var currentRemoteIp = remoteEndpoint.Address;
            currentRemoteIp = string.IsNullOrEmpty(hostHttpsAddr) ? currentRemoteIp : hostHttpsAddr;
            altImgUrl = string.IsNullOrEmpty(hostHttpsPort) ? "https://" + currentRemoteIp + "/ainvr/" + altImgUrl :
                                "https://" + currentRemoteIp + ":" + hostHttpsPort + "/ainvr/" + altImgUrl;

            record.Source = currentRemoteIp;
            record.Metadata["imgUrl"] = altImgUrl;
            logger.Debug("Remote address is: " + currentRemoteIp);
            logger.Debug($"altImgUrl: '{altImgUrl}'");

            // alert content
            record.Content = content;

            return record;
        }
        
        /// <summary>
        /// Tries up to three times, sleeping one second after each failure, then returns without
        /// throwing. An imgUrl that is not a valid URI throws from the Uri constructor before any
        /// attempt, and the caller logs it.
        /// </summary>
        private void DownloadFile(EventRecord evRecord)
        {
            Uri uri = new Uri((string)evRecord.Metadata["imgUrl"]);
            var filename = Path.Combine(Utils.GetProgramDataPath(), "Images/" + uri.Segments.Last());

            bool retry = true;
            int numRetry = 3;
            while (retry && numRetry > 0)
            {
                try
                {
                    // Wait wraps a download error in AggregateException, which the catch below
                    // still handles.
                    webClient.DownloadFileTaskAsync(uri, filename).Wait();
                    retry = false;
                }
                catch (Exception)
                {
                    logger.Warn("Failed to download image: '" + uri + "'");
                    // retry in 1 second
                    Thread.Sleep(1000);
                    numRetry--;
                }
            }
        }

        private void DownloadFileCallback(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                logger.Warn("File download cancelled.");
            }

            if (e.Error != null)
            {
                logger.Error(e.Error.ToString());
            }
        }

        /// <summary>
        /// Cutoff is local midnight period days before today; with period 7 it is midnight seven
        /// days ago, and rows with Timestamp at or before it are removed.
        /// </summary>
        public static void DoEventPurge(int period)
        {
            Logger purgeLogger = new Logger("RestServer");
            DateTime dt = DateTime.SpecifyKind(DateTime.Today.AddDays(period * (-1)), DateTimeKind.Local);
            DateTimeOffset dto = dt;

            long timestamp = dto.ToUnixTimeSeconds();
            EventTable eventTable = new EventTable();
            EventOutTable eventOutTable = new EventOutTable();
            var evTable = eventTable.ReadEvents($"CAST(Timestamp as INTEGER) <= {timestamp}");

            purgeLogger.Info($"Purging {evTable.Rows.Count} records before {dt}");
            // Files are deleted per row before the tables are purged. A row without imgUrl makes
            // the Uri constructor throw; that is logged, the row's files are skipped, and its DB
            // row is still purged below.
            foreach (DataRow row in evTable.Rows)
            {
                string imageFile = null;
                string thumbFile = null;
                try
                {
                    var metadata = Newtonsoft.Json.Linq.JObject.Parse(row["Metadata"].ToString());   
                    Uri uri = new Uri(metadata.ContainsKey("imgUrl") ? metadata["imgUrl"].ToString() : null);
                    // delete event image on server disk
                    imageFile = Path.Combine(Utils.GetProgramDataPath(), "Images/" + uri.Segments.Last());
                    // Thumbnails share the image name plus ".thumb" and are removed with it.
                    thumbFile = Path.Combine(Utils.GetProgramDataPath(), "Images/" + uri.Segments.Last() + ".thumb");
                    if (File.Exists(imageFile))
                    {
                        File.Delete(imageFile);
                    }
                    if (File.Exists(thumbFile))
                    {
                        File.Delete(thumbFile);
                    }
                }
                catch (Exception ex)
                {
                    purgeLogger.Warn("Failed to delete file " + imageFile + ".\n " + ex.Message);
                }
            }
            // Both tables are purged with the same cutoff, passed as a string.
            eventTable.PurgeEvent(timestamp.ToString());
            eventOutTable.PurgeEvent(timestamp.ToString());
        }
    }
}
