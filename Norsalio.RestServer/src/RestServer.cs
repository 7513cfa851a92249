/*
 * Hosts a WCF web-HTTP service whose implementation and contract types are passed by name, with an
 * address built from preset public fields or configuration. For https, Start first makes sure a
 * machine certificate exists and binds it to the port through elevated netsh calls, and only then
 * opens the host. Stop closes the host and removes that port binding again. Restart relies on the
 * type names and address fields that Start stored. The static helpers share one pattern: each
 * returns the exit code of a hidden, elevated console process, or 0/-1 for their own early
 * outcomes.
 */
using Norsalio.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Norsalio.RestServer
{
    public class RestServer : IDisposable
    {
        /// <summary>
        /// Values set before Start take priority; Start fills only an empty scheme or host, or a
        /// zero port, from configuration.
        /// </summary>
        public string ServiceScheme;
        public string ServiceHost;
        public int ServicePort;
        private static Logger logger = new Logger("RestServer");
        private static Configuration config = new Configuration();
        /// <summary>
        /// Kept so Restart can reopen with the same types.
        /// </summary>
        private string sRestServer;
        private string sIRestServer;

        private WebServiceHost Service;

        public RestServer() { }
        public void Dispose()
        {
            Stop();
        }

        public void Start(string restServer, string irestServer)
        {
            sRestServer = restServer;
            sIRestServer = irestServer;
            if (string.IsNullOrEmpty(ServiceScheme))
                ServiceScheme = config.GetBoolean("RestUseSSL", false) ? "https" : "http";
            if (string.IsNullOrEmpty(ServiceHost))
                ServiceHost = config.Get("RestServiceHost", "");
            if (ServicePort == 0)
                ServicePort = config.GetInt("RestServicePort", 0);

            Uri address = new UriBuilder(ServiceScheme, ServiceHost, ServicePort).Uri;
            // Type.GetType resolves an assembly-qualified name such as
            // "Norsalio.RestServer.TestServer, Norsalio.RestServer", and it returns null if the
            // name does not resolve.
            Service = new WebServiceHost(Type.GetType(sRestServer), address);
            try
            {
                // Only https adds an explicit transport-secured endpoint; for http, WebServiceHost
                // adds its default web endpoint on Open. The certificate must be bound before
                // Open.
                if (ServiceScheme == "https")
                {
                    //Create the ssl cert
                    CreateSSLCert();
                    //bind the SSL certificate to port
                    BindSSLCert(ServicePort);

                    WebHttpBinding binding = new WebHttpBinding();
                    binding.Security.Mode = WebHttpSecurityMode.Transport;
                    Service.AddServiceEndpoint(Type.GetType(sIRestServer), binding, address).EndpointBehaviors.Add(new WebHttpBehavior());
                }
                Service.Open();
                logger.Info(String.Format("Service started on {0}", address));
            }
            catch (CommunicationException ex)
            {
                logger.Error("An exception occurred: " + ex.Message);
                // Abort rather than Close because the host may be faulted; the exception is then
                // passed on to the caller.
                Service.Abort();
                throw ex;
            }
        }

        public void Stop()
        {
            // The null check and the reset below make repeated Stop or Dispose calls do nothing.
            if (Service != null)
            {
                Service.Close();
                Service = null;
                if (ServiceScheme == "https")
                    UnbindSSLCert(ServicePort);
                logger.Info("Service stopped.");
            }
        }

        public void Restart()
        {
            // Start fills only empty fields, so the scheme, host and port from the first Start
            // carry over.
            Stop();
            Start(sRestServer, sIRestServer);
        }

        internal static int CreateSSLCert()
        {
            int iSslCertCnt = 0;
            using (X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                try
                {
                    x509Store.Open(OpenFlags.ReadOnly);
                    // FindBySubjectName matches on a substring of the subject. If opening the
                    // store fails, the count stays 0 and a new certificate is created.
                    iSslCertCnt = x509Store.Certificates.Find(X509FindType.FindBySubjectName, "NorsalioRestServer", false).Count;
                    x509Store.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            }
            if (iSslCertCnt > 1)
            {
                logger.Warn("More than one SSL certification exists.");
            }
            else if (iSslCertCnt == 1)
            {
                logger.Debug("Use existing SSL certification.");
            }
            else if (iSslCertCnt == 0)
            {
                logger.Info("Create the SSL certification.");
                // The tool is expected next to the running assembly. The arguments ask for a
                // self-signed (-r) certificate with an exportable key (-pe) in the machine My
                // store. The result is its exit code; an existing certificate returns 0.
                return RunConsoleApp(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "makecert.exe"),
                    "-sr localmachine -ss My -n \"CN=NorsalioRestServer\" -sky exchange -pe -r");
            }
            return 0;
        }

        internal static int BindSSLCert(int port)
        {
            string sCertThumbprint = string.Empty;

            using (X509Store x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                try
                {
                    x509Store.Open(OpenFlags.ReadOnly);
                    X509Certificate2Collection cert = x509Store.Certificates.Find(X509FindType.FindBySubjectName, "NorsalioRestServer", false);
                    if (cert.Count == 0)
                    {
                        logger.Error("Failed to find SSL certification.");
                        return -1;
                    }
                    // With several matches, the first one is bound.
                    sCertThumbprint = cert[0].Thumbprint;
                    x509Store.Close();
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            }
            return RunNetsh($"http add sslcert ipport=0.0.0.0:{port} certhash={sCertThumbprint} appid={{{Guid.NewGuid()}}}");
        }

        internal static int UnbindSSLCert(int port)
        {
            // Removes the all-addresses binding that BindSSLCert added for this port.
            return RunNetsh($"http delete sslcert ipport=0.0.0.0:{port}");
        }

        internal static int RunNetsh(string arguments)
        {
            return RunConsoleApp(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "netsh.exe"), arguments);
        }

        internal static int RunConsoleApp(string fileName, string arguments)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName);
            startInfo.Arguments = arguments;
            // The "runas" verb needs shell execute, so output is not captured; the call blocks
            // until exit and returns the exit code.
            startInfo.UseShellExecute = true;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Verb = "runas"; //Run an administrative process

            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
