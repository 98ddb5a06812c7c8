using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Component.HTTPJsonAPI;
using Library.Data;
using Library.Data.Classes.System;
using Xunit;

namespace Tests
{
    public class HttpApiTests
    {
        /// <summary>The part of the system manager that components use: its log and container.</summary>
        class TestSystemManager : ISystemManager
        {
            public ILog Log { get; } = new Log();
            public IUnityContainer Container { get; } = new UnityContainer();
            public TestSystemManager() { Container.RegisterInstance<ILog>(Log); }
            public void Initialize(string baseDirectory, long installationID) { }
            public List<IComponent> InitializeComponents(List<IComponent> component) => component;
            public SystemConfiguration GetSystemConfiguration() => null;
            public void SetSystemConfiguration(SystemConfiguration configuration) { }
            public List<IComponent> GetAvailableComponents() => new List<IComponent>();
            public List<long> GetAllAvailableInstallationID(string baseDirectory) => new List<long> { 1 };
            public string GetBaseDirectory() => AppDomain.CurrentDomain.BaseDirectory;
            public ISystemManager Clone() => this;
            public IComponent ServerClient => null;
            public IDataRepository DataRepository { get; set; }
            public IUserManager UserManager { get; set; }
            public List<IDataManager> DataManagers { get; set; }
            public IDataManager DefaultDataManager { get; set; }
            public IDataManager PreferedPluginManager { get; set; }
        }

        static void Initialize(IComponent component)
        {
            component.InitializeComponent(new TestSystemManager(), component.GetDefaultComponentSettings(), 1);
        }

        /// <summary>Sends one GET through the proxy on this machine (default port 8080) and returns the whole answer.</summary>
        static string GetViaProxy(string url)
        {
            using (var client = new TcpClient("127.0.0.1", 8080))
            {
                var stream = client.GetStream();
                var request = Encoding.ASCII.GetBytes("GET " + url + " HTTP/1.1\r\nHost: " + new Uri(url).Authority + "\r\nConnection: close\r\n\r\n");
                stream.Write(request, 0, request.Length);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void WebProxyAnswersBlockedUrlFromDefaultRules()
        {
            Initialize(new WebProxyComponent());

            var answer = GetViaProxy("http://www.facebook.com/");

            Assert.Contains("Website Blocked", answer);
        }

        [Fact]
        public void WebProxyServesCachedImageWithoutAskingTheServerAgain()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port, served = 0;
            var server = new Thread(() =>
            {
                try
                {
                    while (true)
                        using (var connection = listener.AcceptTcpClient())
                        {
                            var stream = connection.GetStream();
                            var reader = new StreamReader(stream);
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            var body = "image " + Interlocked.Increment(ref served);
                            var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                            stream.Write(answer, 0, answer.Length);
                        }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            server.Start();
            Initialize(new WebProxyComponent());

            var first = GetViaProxy("http://127.0.0.1:" + port + "/logo.png");
            var second = GetViaProxy("http://127.0.0.1:" + port + "/logo.png");
            listener.Stop();

            Assert.EndsWith("image 1", first);
            Assert.EndsWith("image 1", second);
            Assert.Equal(1, served);
        }
    }
}
