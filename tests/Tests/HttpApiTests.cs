/*
 * Tests two HTTP components: WebProxyComponent, reached through raw GET requests on local port
 * 8080, and HTTPAPIComponent. The proxy facts check that a blocked host gets the block page and
 * that an image fetched twice from a small local server reaches that server only once.
 * HttpApiFixture starts the API once for the HttpApiServiceTests class through a real
 * SystemManager on a laid-out installation, with a container of mocks. That fixture stops the
 * service when those tests are done. The service tests write requests by hand over TcpClient,
 * optionally from a chosen local address, and read until the server closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Component.HTTPJsonAPI;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Api.Http;
using Library.Data.Classes.System;
using Library.DataProxy.Helpers;
using Moq;
using Xunit;

namespace Tests
{
    public class HttpApiTests
    {
        /// <summary>The part of the system manager that components use: its log and container.</summary>
        internal class TestSystemManager : ISystemManager
        {
            public ILog Log { get; } = new Log();
            public IUnityContainer Container { get; } = new UnityContainer();
            /// <summary>
            /// The log is registered in the container, so components resolving ILog get this same
            /// instance.
            /// </summary>
            public TestSystemManager() { Container.RegisterInstance<ILog>(Log); }
            public void Initialize(string baseDirectory, long installationID) { }
            public List<IComponent> InitializeComponents(List<IComponent> component) => component;
            public SystemConfiguration GetSystemConfiguration() => null;
            public void SetSystemConfiguration(SystemConfiguration configuration) { }
            public List<IComponent> GetAvailableComponents() => new List<IComponent>();
            public List<long> GetAllAvailableInstallationID(string baseDirectory) => new List<long> { 1 };
            public string GetBaseDirectory() => AppDomain.CurrentDomain.BaseDirectory;
            /// <summary>
            /// Clone returns the same instance, so a clone shares its log and container.
            /// </summary>
            public ISystemManager Clone() => this;
            public dynamic ServerClient => null;
            public IDataRepository DataRepository { get; set; }
            public IUserManager UserManager { get; set; }
            public List<IDataManager> DataManagers { get; set; }
            public IDataManager DefaultDataManager { get; set; }
            public IDataManager PreferedPluginManager { get; set; }
        }

        /// <summary>
        /// Gives each component a fresh test system manager, its own default settings and
        /// installation 1.
        /// </summary>
        static void Initialize(IComponent component)
        {
            component.InitializeComponent(new TestSystemManager(), component.GetDefaultComponentSettings(), 1);
        }

        /// <summary>Sends one GET through the proxy on this machine (default port 8080) and returns the whole answer.</summary>
        static string GetViaProxy(string url)
        {
            // Port 8080 is fixed, and unlike Send below there is no retry, so the proxy must
            // already be listening.
            using (var client = new TcpClient("127.0.0.1", 8080))
            {
                var stream = client.GetStream();
                // The full URL goes in the request line, as HTTP proxies take it, and Connection:
                // close lets ReadToEnd finish when the proxy closes.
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
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port, served = 0;
            var server = new Thread(() =>
            {
                try
                {
                    // Serves one connection after another until AcceptTcpClient throws a
                    // SocketException, as it does once the listener stops.
                    while (true)
                        using (var connection = listener.AcceptTcpClient())
                        {
                            var stream = connection.GetStream();
                            var reader = new StreamReader(stream);
                            // The request head is read up to the blank line and dropped; the path
                            // is not checked.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            // Each body carries a running count, so a second fetch reaching the
                            // server would answer "image 2".
                            var body = "image " + Interlocked.Increment(ref served);
                            var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                            stream.Write(answer, 0, answer.Length);
                        }
                }
                catch (SocketException) { }
            }) { IsBackground = true };
            // A background thread, so a blocked accept cannot keep the process alive.
            server.Start();
            Initialize(new WebProxyComponent());

            var first = GetViaProxy("http://127.0.0.1:" + port + "/logo.png");
            var second = GetViaProxy("http://127.0.0.1:" + port + "/logo.png");
            listener.Stop();

            Assert.EndsWith("image 1", first);
            Assert.EndsWith("image 1", second);
            // A count of 1 shows the second answer came from the proxy's cache.
            Assert.Equal(1, served);
        }
    }

    /// <summary>
    /// Mocked onto proxy items so that setting lookups have a Value to read.
    /// </summary>
    public interface ISettingItem { string Value { get; } }

    /// <summary>A data item as the model's generated classes have it: data members on a proxy item.</summary>
    public class MachineItem : RSProxyItem
    {
        /// <summary>
        /// Id mirrors ID as a data member, so the JSON carries "Id" and "Name" as the data request
        /// test expects.
        /// </summary>
        [DataMember] public Guid Id => ID;
        [DataMember] public string Name { get; set; }
    }

    /// <summary>
    /// The HTTP API started by the real system manager on the shipped installation 1 (its address
    /// points at this machine), after the framework environment that the server client boots.
    /// </summary>
    public class HttpApiFixture : IDisposable
    {
        /// <summary>
        /// New Guids each run for the machine entity type and its single item.
        /// </summary>
        public static readonly Guid Machines = Guid.NewGuid(), Machine = Guid.NewGuid();
        public string Address { get; }
        readonly HTTPAPIComponent component;

        public HttpApiFixture()
        {
            // Passing true allows one retry if starting the API fails.
            component = StartApi(true);
            Address = component.ServiceAddress;
        }

        /// <summary>
        /// Mono's self-host now and then fails to open (a NullReferenceException in
        /// HttpSelfHostServer.BeginAcceptChannel); the half-open service, and with it the container
        /// it was given, is then disposed and the API set up once more.
        /// </summary>
        static HTTPAPIComponent StartApi(bool again)
        {
            // A real system manager, initialised on the server layout from
            // ServerStartTests.LayOutServer for installation 1.
            var system = new RSSystemManager.SystemManager();
            system.Initialize(ServerStartTests.LayOutServer(true), 1);
            var model = new Mock<IDataModel>();
            // Settings read by these fixed IDs answer through ISettingItem.Value.
            model.Setup(x => x.GetItem(new Guid("ce9bc9c3-eeb6-4dec-9e67-101eb7f77fa3"))).Returns(Setting("false"));
            model.Setup(x => x.GetItem(new Guid("e6ac71b0-76e7-4a5d-8077-ecc8e329b8ce"))).Returns(Setting("2"));
            var apiGroup = Mock.Of<IRSProxyItem>(x => x.ID == new Guid("49b81aac-ae51-4073-83d3-0ef2304c6d6b"));
            model.Setup(x => x.GetItems(new Guid("273fb9ec-3f94-464b-b78d-85088f251286"), true)).Returns(new List<IRSProxyItem> { apiGroup });
            model.Setup(x => x.GetItems(Machines, true)).Returns(new List<IRSProxyItem> { new MachineItem { ID = Machine, Name = "Saw 1" } });
            var messenger = new Mock<IMessenger>().Object;
            // Moq passes the messenger and false to RSClient's constructor; InstallationID is then
            // set to 1 to match the installation.
            var store = new Mock<RSClient>(messenger, false).Object;
            store.CurrentSettings.InstallationID = 1;
            var container = system.Container;
            container.RegisterInstance(model.Object);
            container.RegisterInstance(messenger);
            container.RegisterInstance(new Mock<ILocalizationService>().Object);
            container.RegisterInstance(new Mock<IPythonHost>().Object);
            container.RegisterInstance(new Mock<ISerializeHelper>().Object);
            container.RegisterInstance<IDataStore>(store);
            // FrameworkInitialized is set, and the server check answers with "Framework
            // initialized".
            container.RegisterInstance<IEnvironment>(new ALNEVIO.RSProduction.Framework.UI.Model.Environment(container) { FrameworkInitialized = true });

            var api = new HTTPAPIComponent();
            try
            {
                // InitializeComponents returns the components it started, and Single expects
                // exactly one HTTP API among them.
                return system.InitializeComponents(new List<IComponent> { api }).OfType<HTTPAPIComponent>().Single();
            }
            catch (Exception) when (again)
            {
                // Disposal errors are ignored so the second attempt still runs; that attempt
                // passes false, so a second failure propagates.
                try { Service(api).Dispose(); } catch (Exception) { }
                return StartApi(false);
            }
        }

        /// <summary>
        /// Reads the component's non-public _httpService field by reflection to reach the running
        /// service.
        /// </summary>
        internal static HttpApiService Service(HTTPAPIComponent api) => (HttpApiService)typeof(HTTPAPIComponent).GetField("_httpService", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(api);

        /// <summary>
        /// The self-host keeps a hundred receive calls a core waiting, which under Mono hold as
        /// many pool threads: as many as the pool has. Its service is stopped after its tests, so
        /// that the tests after them get pool threads.
        /// </summary>
        public void Dispose()
        {
            Service(component).Stop();
        }

        /// <summary>
        /// Builds a proxy item mock that also implements ISettingItem with the given value.
        /// </summary>
        static IRSProxyItem Setting(string value)
        {
            var setting = new Mock<IRSProxyItem>();
            setting.As<ISettingItem>().Setup(x => x.Value).Returns(value);
            return setting.Object;
        }
    }

    /// <summary>
    /// xUnit does not run tests of the same collection in parallel, so these do not overlap with
    /// others marked "Environment".
    /// </summary>
    [Collection("Environment")]
    public class HttpApiServiceTests : IClassFixture<HttpApiFixture>
    {
        readonly HttpApiFixture api;

        /// <summary>
        /// xUnit hands every test of this class the same fixture instance.
        /// </summary>
        public HttpApiServiceTests(HttpApiFixture api)
        {
            this.api = api;
        }

        /// <summary>Sends one request from the given local address and returns the status line and body.</summary>
        string Send(string method, string path, string from = "127.0.0.1", string body = "")
        {
            var uri = new Uri(api.Address + path);
            // Binding the client to the given local address, on any port, sets the caller address
            // the service sees.
            using (var client = new TcpClient(new IPEndPoint(IPAddress.Parse(from), 0)))
            {
                // Retries up to 50 times, 200 ms apart, roughly 10 s in all; on the 51st failure
                // the filter no longer matches and the exception escapes.
                for (int attempt = 0; !client.Connected; attempt++)
                {
                    try
                    {
                        client.Connect(uri.Host, uri.Port);
                    }
                    catch (SocketException) when (attempt < 50)
                    {
                        Thread.Sleep(200); // the service opens in the background
                    }
                }
                var stream = client.GetStream();
                // Content-Length counts characters, which equals bytes because the request is
                // ASCII-encoded.
                var request = Encoding.ASCII.GetBytes(method + " " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Authority + "\r\nAccept: application/json\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                stream.Write(request, 0, request.Length);
                return new StreamReader(stream).ReadToEnd();
            }
        }

        [Fact]
        public void ServerCheckIsAnswered()
        {
            Assert.StartsWith("http://127.0.0.1:", api.Address);
            // The status line must carry 200 with the reason "Framework initialized".
            Assert.StartsWith("HTTP/1.1 200 Framework initialized", Send("GET", "api/ServerCheck"));
        }

        [Fact]
        public void DataRequestAnswersTheItemsOfTheType()
        {
            var answer = Send("GET", "api/Data/" + HttpApiFixture.Machines);


            Assert.StartsWith("HTTP/1.1 200", answer);
            // The body must end with a one-element JSON array, with line breaks after the opening
            // brace and after the comma.
            Assert.EndsWith("[{\n\"Id\":\"" + HttpApiFixture.Machine + "\",\n\"Name\":\"Saw 1\"}]", answer);
        }

        [Fact]
        public void HttpApiKeepsTheConfiguredHostAndPortAndAddsTheInstallation()
        {
            // A probe listener finds a free port and releases it for the component to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var component = new HTTPAPIComponent();
            var settings = component.GetDefaultComponentSettings();
            // Only ServiceAddress is changed; the other default settings stay.
            settings.Single(x => x.SettingName == "ServiceAddress").Value = "http://127.0.0.1:" + port;

            component.InitializeComponent(new HttpApiTests.TestSystemManager(), settings, 1);
            try
            {
                // The configured host and port, followed by "/1/" for installation 1.
                Assert.Equal("http://127.0.0.1:" + port + "/1/", component.ServiceAddress);
                // Connecting shows the port is listening.
                new TcpClient("127.0.0.1", port).Close();
            }
            finally
            {
                // The service is stopped even when an assert fails, freeing the port and the pool
                // threads.
                HttpApiFixture.Service(component).Stop();
            }
        }

        [Fact(Skip = "Under Mono the self-host hands the caller's address to a posted message only some of the time: alone this passes, after the whole suite the address is missing and the filter lets the call through")]
        public void BlackListedAddressIsRefused()
        {
            // Mono's HTTP channel gives the caller's address to posted messages only.
            var body = "{\"EntityTypeID\": \"" + HttpApiFixture.Machines + "\"}";
            var refused = Send("POST", "api/Data/", "127.0.0.2", body);
            var allowed = Send("POST", "api/Data/", "127.0.0.1", body);
            Assert.StartsWith("HTTP/1.1 401", refused);
            // Only the status line is searched for 401, so digits in the body cannot match.
            Assert.DoesNotContain("401", allowed.Split('\r')[0]);
        }
    }
}
