/*
 * Runs an RSButler against an in-process HttpListener that plays the job server's data API, with
 * every request queued so that a test can block until the job's last status, 16, is stored. The
 * constructor finds a free loopback port and starts the serve loop on a background task. Dispose
 * closes the listener, which ends that loop, and removes the temporary directory. NewButler writes
 * a settings file that names this server and builds the butler on a container of its own. Each
 * test then calls Initialize and Start, reads requests up to that status and stops the butler in a
 * finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Newtonsoft.Json.Linq;
using PriroRia.Data;
using PriroRia.Services;
using Unity;
using Xunit;

namespace Tests
{
    public class ButlerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own directory, listener
        /// and IDs.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "butler-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// The serve task adds to this queue and the test thread takes from it with a timeout, so
        /// neither side needs a lock.
        /// </summary>
        private readonly BlockingCollection<(string Method, string Path, JObject Body)> _requests = new BlockingCollection<(string, string, JObject)>();
        private readonly Guid _butlerId = Guid.NewGuid(), _jobId = Guid.NewGuid(), _descriptionId = Guid.NewGuid();
        private readonly Guid _goneJobId = Guid.NewGuid(), _goneDescriptionId = Guid.NewGuid();
        /// <summary>
        /// Read by the serve thread for each job-list webhook, so it must be set before the butler
        /// starts.
        /// </summary>
        private bool _withGoneJob;
        private readonly string _url;

        public ButlerTests()
        {
            Directory.CreateDirectory(_dir);
            // Binding port 0 lets the system choose a free port; the probe is stopped so that the
            // HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(_url);
            _listener.Start();
            // Runs for as long as the listener does; the test never awaits this task.
            Task.Run(() => Serve());
        }

        // The data API as the butler calls it: POST to data registers the butler, PUT to data
        // stores a status or job, POST to webhook runs a webhook (jobs for a butler, a job's description).
        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContext throws once Dispose has closed the listener, and returning here ends
                // the loop.
                try { ctx = _listener.GetContext(); } catch { return; }
                var body = JObject.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                var path = ctx.Request.Url.AbsolutePath;
                // The request is recorded before the answer is sent, so the test sees it even if
                // the butler fails while reading the answer.
                _requests.Add((ctx.Request.HttpMethod, path, body));
                // PUTs and unmatched webhooks get an empty object; the registering POST gets the
                // butler ID, which the first test later finds saved in the settings file.
                string answer = "{}";
                if (path == "/api/data/" && ctx.Request.HttpMethod == "POST")
                    answer = new JObject { ["ID"] = _butlerId.ToString() }.ToString();
                else if (path == "/api/webhook/" && (string)body["webhookId"] == "ffb78dec-028a-4e81-bb4e-eca45e1a2d88")
                    answer = new JObject { ["Result"] = new JArray(new JObject { ["ID"] = _jobId.ToString(), ["JobDescription"] = _descriptionId.ToString(), ["Parameters"] = new JObject { ["Path"] = Path.Combine(_dir, "out.txt") }.ToString() }) }.ToString();
                else if (path == "/api/webhook/" && (string)body["webhookId"] == "8b323179-6a25-4333-8a38-3044abc1fc10")
                    answer = new JObject { ["Result"] = new JObject { ["ID"] = _descriptionId.ToString(), ["Activity"] = Workflow } }.ToString();
                // A job ahead of the others whose description the server no longer has: that description is answered with no result.
                if (_withGoneJob && (string)body["webhookId"] == "ffb78dec-028a-4e81-bb4e-eca45e1a2d88")
                    answer = new JObject { ["Result"] = new JArray(new JObject { ["ID"] = _goneJobId.ToString(), ["JobDescription"] = _goneDescriptionId.ToString(), ["Parameters"] = "" }, JObject.Parse(answer)["Result"][0]) }.ToString();
                else if ((string)body["id"] == _goneDescriptionId.ToString())
                    answer = "{\"Exeption\":null,\"Result\":null}";
                var bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Close sends the response and ends the request, which the butler may be waiting
                // on.
                ctx.Response.Close();
            }
        }

        // A stored workflow: one Python step that writes to the file its Path property names.
        private static readonly string Workflow =
            "<Component Type=\"ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.PythonWrapper\" Name=\"job\" ExecutionMode=\"0\" TraceExecutionEnabled=\"False\" PythonScriptID=\"" + Guid.NewGuid() + "\">" +
            "<Properties>" +
            "<Property Type=\"ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Property\" Name=\"Script\" DataType=\"System.String\" Value=\"f = open(Path, 'w'); f.write('done by ' + _context.ButlerSettings.Installation); f.close()\" />" +
            "<Property Type=\"ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Property\" Name=\"Path\" DataType=\"System.String\" Value=\"\" />" +
            "</Properties></Component>";

        public void Dispose()
        {
            _listener.Close();
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// Checks the whole round: registration, the saved ID and URL, the butler's status, the
        /// job's statuses in order, the script's output and the first state changes.
        /// </summary>
        [Fact]
        public void ButlerLoadsItsSettingsRegistersAndRunsTheServersJob()
        {
            var settingsPath = Path.Combine(_dir, "settings.xml");
            var butler = NewButler(settingsPath, out var log);
            var states = new List<ButlerState>();
            // The event fires on the butler's threads while the asserts read the list, hence the
            // lock on both sides.
            butler.OnStateChange += () => { lock (states) states.Add(butler.State); };
            butler.Initialize();
            butler.Start();
            try
            {
                var seen = new List<(string Method, string Path, JObject Body)>();
                var deadline = DateTime.Now.AddSeconds(60);
                // Requests are kept in seen so that the later asserts can check everything that
                // arrived up to the job's last status.
                while (!seen.Any(r => r.Method == "PUT" && (string)r.Body["ID"] == _jobId.ToString() && (string)r.Body["Status"] == "16"))
                {
                    // The wait is bounded by one deadline across all takes, and on failure the
                    // butler's log is put in the message.
                    Assert.True(_requests.TryTake(out var r, deadline - DateTime.Now), "job not completed; log: " + string.Join("\n", log.Items.Select(i => i.Message)));
                    seen.Add(r);
                }

                // Registered with the server, its ID kept in the settings file; the slash added to the URL.
                var register = seen.First();
                // Registration must come before any other request.
                Assert.Equal(("POST", "/api/data/"), (register.Method, register.Path));
                Assert.Equal(RSEntityTypes.Butler.ToString(), (string)register.Body["EntityTypeID"]);
                // Reloading from the file shows that the butler wrote its server-given ID back to
                // the settings.
                var saved = ButlerSettings.Load(settingsPath);
                Assert.Equal(_butlerId, saved.InstanceID);
                Assert.Equal(_url + "api/data/", saved.JobServerUrl);
                // Status sent, then the job's statuses in order, the script having run with the job's parameter.
                Assert.Contains(seen, r => r.Method == "PUT" && (string)r.Body["ID"] == _butlerId.ToString() && (string)r.Body["Installation"] == "7");
                // Only PUTs for the job are taken, so this fixes both the order and the count of
                // its statuses.
                Assert.Equal(new[] { "2", "4", "8", "16" }, seen.Where(r => r.Method == "PUT" && (string)r.Body["ID"] == _jobId.ToString()).Select(r => (string)r.Body["Status"]));
                // The text combines the Installation from the settings file (7) with the Path from
                // the job's parameters.
                Assert.Equal("done by 7", File.ReadAllText(Path.Combine(_dir, "out.txt")));
                // Only the first three states are compared, since Stop adds more later.
                lock (states) Assert.Equal(new[] { ButlerState.Initialized, ButlerState.Starting, ButlerState.Running }, states.Take(3).ToArray());
            }
            finally
            {
                butler.Stop();
            }
            // After Stop the butler is back in Initialized and can be started again.
            Assert.Equal(ButlerState.Initialized, butler.State);
        }

        /// <summary>
        /// The gone job is put first in the list and its description comes back with a null result;
        /// reaching status 16 for the real job shows that the butler went past the gone one.
        /// </summary>
        [Fact]
        public void ButlerRunsTheOtherJobsWhenAJobsDescriptionIsGone()
        {
            _withGoneJob = true;
            var butler = NewButler(Path.Combine(_dir, "settings.xml"), out var log);
            butler.Initialize();
            butler.Start();
            try
            {
                var deadline = DateTime.Now.AddSeconds(60);
                (string Method, string Path, JObject Body) r;
                do Assert.True(_requests.TryTake(out r, deadline - DateTime.Now), "job not completed; log: " + string.Join("\n", log.Items.Select(i => i.Message)));
                while (!(r.Method == "PUT" && (string)r.Body["ID"] == _jobId.ToString() && (string)r.Body["Status"] == "16"));
            }
            finally
            {
                butler.Stop();
            }
        }

        /// <summary>The butler on a settings file that names the test's job server, created as the tray application's context creates it.</summary>
        RSButler NewButler(string settingsPath, out Log log)
        {
            // The URL is written without a trailing slash; the first test expects it saved with
            // one. Installation 7 is the value expected in the status PUT and the output file.
            File.WriteAllText(settingsPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><ButlerSettings><JobServerUrl>" + _url + "api/data</JobServerUrl>" +
                "<Installation>7</Installation><TimeBetweenAliveMessages>0</TimeBetweenAliveMessages><CheckForJobDelay>0</CheckForJobDelay></ButlerSettings>");
            // The Log is registered as ILog, so parts that resolve ILog write to the same Log
            // whose items end up in the failure messages.
            var container = new UnityContainer();
            log = new Log();
            container.RegisterInstance<ILog>(log);
            return new RSButler(container, log, ButlerSettings.Load(settingsPath));
        }
    }
}
