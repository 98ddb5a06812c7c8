/*
 * Hosts a self-hosted Web API endpoint at a given address, building its dependency resolver,
 * formatters, routes and message handlers in the constructor, so Start and Stop only open and
 * close a server over that finished configuration. For an HTTPS address the constructor looks for
 * the certificate by thumbprint in the local-machine store, then the current-user personal store.
 * When it finds it, it binds the certificate to the URL's port through netsh, which also starts an
 * hourly expiry check. UnityResolver adapts a Unity container to Web API's resolver and gives each
 * request scope its own child container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Microsoft.Practices.Unity;
using System.Web.Http.SelfHost;
using System.Net.Http.Formatting;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Web.Http.Dependencies;
using System.Web.Http.Routing;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using System.Security.Cryptography.X509Certificates;
using Library.Data.Api.Http.Json;
using System.Diagnostics;
using System.Net.Http;
using Library.Data.Api.Http.Xml;
using Library.Data.Json;
using ApiProtectorDotNet;

namespace Library.Data.Api.Http
{
    public class HttpApiService : IDisposable
    {
        private HttpSelfHostServer _server;
        private readonly HttpSelfHostConfiguration _config;
        public string _serviceAddress;
        private RSXmlFormatter _rsXmlFormatter = new RSXmlFormatter();

        private RSJsonFormatter _rsJsonFormatter = new RSJsonFormatter();

        private ILog _log;
        private string _CertificateThumbprint;

        /// <summary>
        /// Stays true unless one of the stores holds the thumbprint; it is read after configuration
        /// to decide whether the missing-certificate error is logged.
        /// </summary>
        public bool certNotFound = true;
        public HttpApiService (string serviceAddress, IDependencyResolver resolver, int recieveTimeout, int sendTimeout, long InstallationID, string CertificateThumbprint, bool enableRequestLogging)
        {
            _serviceAddress = serviceAddress;
            _CertificateThumbprint = CertificateThumbprint;
            _log = resolver.GetService(typeof(ILog)) as ILog;
            if (serviceAddress.ToLower().Contains("https://"))
            {
                _config = new HttpsSelfHostConfiguration(_serviceAddress);
                StoreLocation[] locs = { StoreLocation.LocalMachine, StoreLocation.CurrentUser };
                foreach (StoreLocation l in locs)
                {
                    X509Store store = new X509Store(StoreName.My, l);
                    store.Open(OpenFlags.ReadOnly);
                    // The thumbprint is passed exactly as given, and the final false makes Find
                    // also return certificates that fail validation.
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, _CertificateThumbprint, false).Count > 0)
                    {
                        try
                        {
                            BindCertToPort(InstallationID, serviceAddress);

                        }
                        catch (Exception ex2)
                        {
                            // _log is resolved at the start of the constructor, so it is set here.
                            _log.Write(LogItemType.Error, ex2.Message, "StartHttpsApiService");
                        }
                        // Set even when binding throws, so a found certificate never triggers the
                        // not-found error below; break means the current-user store is not
                        // searched once the local-machine store matches.
                        certNotFound = false;
                        break;
                    }
                    store.Close();
                }
            }
            else {
                _config = new HttpSelfHostConfiguration(_serviceAddress);
            }

            _config.DependencyResolver = resolver;
            _config.Services.Replace(typeof(IAssembliesResolver), new ComponentAssembliesResolver());
            // Streamed transfer passes message bodies through without buffering each one whole in
            // memory.
            _config.TransferMode = System.ServiceModel.TransferMode.Streamed;
            // Both timeouts are whole seconds, so a value of 30 gives 00:00:30.
            _config.ReceiveTimeout = new TimeSpan(0, 0, recieveTimeout);
            _config.SendTimeout = new TimeSpan(0, 0, sendTimeout);


            _config.EnableCors();
            // Each insert goes to the front, so after both calls the XML formatter is at index 0,
            // the JSON formatter at 1, and both come ahead of the default formatters.
            _config.Formatters.Insert(0, _rsJsonFormatter);
            _config.Formatters.Insert(0, _rsXmlFormatter);
            _config.MapHttpAttributeRoutes();
            // Convention routes are tried after the attribute routes and in registration order;
            // for example api/orders/7/filter/x reaches FilteredInstances, and api/orders/7 is too
            // short for SpecificInstance, so it falls through to AllInstances.
            _config.Routes.MapHttpRoute("FilteredInstances", "api/{controller}/{entityTypeId}/filter/{lambdaExpression}");
            _config.Routes.MapHttpRoute("SpecificInstance", "api/{controller}/{entityTypeId}/{entityInstanceId}");
            _config.Routes.MapHttpRoute("AllInstances", "api/{controller}/{entityTypeId}");
            _config.Routes.MapHttpRoute("DataPost", "api/{controller}/");
            _config.Routes.MapHttpRoute("DataPut", "api/{controller}/");
            _config.Routes.MapHttpRoute("LatestClient", "{controller}/download/{url}");

            _log = _config.DependencyResolver.GetService(typeof(ILog)) as ILog;
            // certNotFound is only cleared on the HTTPS path, and an empty thumbprint suppresses
            // the message.
            if (certNotFound && _CertificateThumbprint != "")
                _log.Write(LogItemType.Error, "Certificate with thumbprint \"" + _CertificateThumbprint + "\" not found. HTTPS service not started.", "StartHttpsApiService");
            
            // Handlers run in the order added, so IP filtering happens before request logging when
            // logging is enabled.
            _config.MessageHandlers.Add(new IPFilterHandler());
           
            if (enableRequestLogging)
                _config.MessageHandlers.Add(new MessageLoggingHandler(_log));
            ApiProtectorNotifier.LimitReached += ApiProtectorNotifier_LimitReached;
        }
        private void  BindCertToPort(long InstallationID, string url)
        {
            try
            {
                Process p = new Process();
                // netsh is launched from the 32-bit system folder.
                p.StartInfo.FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86),"netsh.exe");
                // Keeps only hex digits, so a thumbprint copied as "ab cd 12" becomes "abcd12"
                // before it is handed to netsh.
                string certHash = new string(_CertificateThumbprint.Where(Uri.IsHexDigit).ToArray());
                // The port is taken from the URL. Every call registers a fresh random
                // appid.
                p.StartInfo.Arguments = string.Format("http add sslcert ipport=0.0.0.0:{0} certhash={1} appid={{{2}}}", new Uri(url).Port, certHash, Guid.NewGuid());
                p.Start();
                // Only a failure to launch netsh reaches the catch; the exit code is not read, and
                // the expiry check starts either way.
                p.WaitForExit();
                new TaskFactory().StartNew(AlertIfCertificateHasExpired);
            }
            catch (Exception ex)
            {

                _log.Write(LogItemType.Error, ex, "StartHttpsApiService");
            }
            
        }

        /// <summary>
        /// Loops for the life of the process, checking both stores each hour and logging an error
        /// for each certificate with this thumbprint whose expiry has passed; an exception in one
        /// pass is logged and the loop continues.
        /// </summary>
        private async void AlertIfCertificateHasExpired()
        {
            while (true)
            {
                try
                {
                    StoreLocation[] locs = { StoreLocation.LocalMachine, StoreLocation.CurrentUser };
                    foreach (StoreLocation l in locs)
                    {
                        X509Store store = new X509Store(StoreName.My, l);
                        store.Open(OpenFlags.ReadOnly);
                        foreach (X509Certificate2 cert in store.Certificates.Find(X509FindType.FindByThumbprint, _CertificateThumbprint, false))
                        {
                            string date = cert.GetExpirationDateString();
                            DateTime expirationDate;
                            // A string that fails to parse leaves DateTime.MinValue, which
                            // compares earlier than now and so is reported as expired.
                            DateTime.TryParse(date, out expirationDate);
                            if (expirationDate < RSDateTime.Now)
                            {
                                _log.Write(LogItemType.Error, "Certificate " + cert.Subject + " has expired (" + date + ").", "StartHttpsApiService");

                            }
                            date = null;
                        }
                        store.Close();
                        store = null;
                    }
                    locs = null;
                }
                catch (Exception ex2)
                {
                    _log.Write(LogItemType.Error, ex2, "StartHttpsApiService");
                }
                // 60 * 60000 ms is 3,600,000 ms, which is one hour between passes.
                await Task.Delay(60 * 60000);
            }
        }

        /// <summary>
        /// Logs the limit event's text as information, and does nothing if no logger was resolved.
        /// </summary>
        private void ApiProtectorNotifier_LimitReached(object sender, ApiProtectorEventArgs e)
        {
            if(_log != null)
                _log.Information(e.ToString(), "ApiProtectorNotifier_LimitReached");
        }

        public void Start ()
        {                
            // Each call builds a new server over the same configuration.
            _server = new HttpSelfHostServer(_config);
            // Blocks until the server is open, so a failure to open is thrown from Start.
            _server.OpenAsync().Wait();
        }

        public void Stop ()
        {
            // There is nothing to close when Start was never called.
            if (_server != null)
            {
                _server.CloseAsync().Wait();
                _server.Dispose();
            }
        }

        public void Dispose ()
        {
            Stop();
        }
    }
    public class UnityResolver : IDependencyResolver
    {
        private IUnityContainer _container;

        public UnityResolver(IUnityContainer container)
        {
            this._container = container;
        }

        /// <summary>
        /// Web API calls this once per request; the child container inherits the parent's
        /// registrations and is disposed together with the scope.
        /// </summary>
        public IDependencyScope BeginScope()
        {
            var child = this._container.CreateChildContainer();
            return new UnityResolver(child);
        }

        public object GetService(Type serviceType)
        {
            try
            {
                // Returning null for an unresolvable type lets Web API fall back to its default
                // services.
                return _container.Resolve(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public IEnumerable<object> GetServices(Type serviceType)
        {
            try
            {
                return _container.ResolveAll(serviceType);
            }
            catch (ResolutionFailedException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            // Disposes whichever container this resolver wraps: a request's child container, or
            // the whole container for the root resolver.
            _container.Dispose();
        }
    }
}
