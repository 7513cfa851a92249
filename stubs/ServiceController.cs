// Stand-in for the Windows service control manager's System.ServiceProcess.ServiceController, which
// throws NotImplementedException under Mono. It drives the service run under mono-service as the
// README's start command runs it: the status comes from the pid in the lock file, Start runs
// mono-service on the exe named by NORSALIO_SERVICE_EXE (after removing a stale lock), Stop sends
// SIGTERM so that OnStop runs.
using System.Diagnostics;
using System.IO;

namespace System.ServiceProcess
{
    internal class ServiceController : IDisposable
    {
        private readonly string lockFile;

        public ServiceController(string name)
        {
            lockFile = Path.Combine(Path.GetTempPath(), name.Replace(' ', '_') + ".lock");
        }

        private int Pid
        {
            get
            {
                int pid;
                if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid))
                    return pid;
                return 0;
            }
        }

        public ServiceControllerStatus Status => Pid != 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;

        public void Refresh() { }

        public void Start()
        {
            string exe = Environment.GetEnvironmentVariable("NORSALIO_SERVICE_EXE");
            if (string.IsNullOrEmpty(exe) || !File.Exists(exe))
                throw new InvalidOperationException("NORSALIO_SERVICE_EXE does not name the service's exe.");
            if (Pid == 0)
                File.Delete(lockFile); // left by a service that ended without OnStop; mono-service would refuse to start
            Process.Start(new ProcessStartInfo("mono-service", $"-l:{lockFile} -d:{Path.GetDirectoryName(exe)} {exe}") { UseShellExecute = false }).WaitForExit();
        }

        public void Stop()
        {
            int pid = Pid;
            if (pid != 0)
                Process.Start(new ProcessStartInfo("kill", "-TERM " + pid) { UseShellExecute = false }).WaitForExit();
        }

        public void Dispose() { }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus && DateTime.Now < end)
                Threading.Thread.Sleep(200);
        }
    }
}
