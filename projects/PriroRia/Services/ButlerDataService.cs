/*
 * Keeps a job-server client in step with the settings and reads and writes job data through it.
 * Connect must run first: it reuses the stored instance ID, or registers a new one and saves it.
 * GetNotExecutedJobs and the default status in UpdateButlerStatus both depend on that ID. Lookups
 * go through webhooks named by fixed IDs, while jobs and status are serialized and sent as item
 * updates. A permanent redirect rewrites the server URL, saves the settings and reconfigures the
 * client.
 */
using ALNEVIO.RSProduction.Butler.Common;
using ALNEVIO.RSProduction.Utils.JSON;
using ALNEVIO.RSProduction.Utils.Net;
using PriroRia.Data;
using PriroRia.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriroRia.Services
{
    public class ButlerDataService : IButlerDataService
    {
        /// <summary>
        /// Built once in the constructor and reused for every call; Configure updates it in place
        /// rather than replacing it.
        /// </summary>
        private JsonDataService dataService;
        private ButlerJsonSerializer serializer;
        private IButlerSettings settings;

        public ButlerDataService(IButlerSettings settings)
        {
            this.settings = settings;
            // Uses the same arguments as Configure, so the two must change together.
            this.dataService = new JsonDataService(this.settings.JobServerUrl, 30L, this.settings.ProxyEnabled, this.settings.ProxyAddress, this.settings.ProxyPort);
            this.dataService.PermanentRedirect += PermanentRedirectEventHandler;
            this.serializer = new ButlerJsonSerializer();
        }

        private void PermanentRedirectEventHandler(object sender, PermanentRedirectEventArgs e)
        {
            var parts = e.NewLocationUrl.Split(new[] { "/api/" }, StringSplitOptions.None);
            settings.JobServerUrl = parts[0] + "/api/data/";
            // To save overall changes to the settings.
            this.settings.Save();
            // Without this the client keeps sending to the old URL until the next Configure call.
            this.Configure();
        }

        public void Configure()
        {
            this.dataService.Configure(this.settings.JobServerUrl, 30L, this.settings.ProxyEnabled, this.settings.ProxyAddress, this.settings.ProxyPort);
        }

        /// <summary>
        /// Returns null if the create call throws, including from Wait or from reading the dynamic
        /// ID, so callers see a null ID and no exception.
        /// </summary>
        private Guid? CreateAndRegisterButlerInstance()
        {
            try
            {
                var task = this.dataService.CreateItem(" {\"EntityTypeID\": \"" + RSEntityTypes.Butler.ToString() + "\", \"ComputerName\":\"" + this.settings.ButlerName + "\", \"LastContact\":\"" + DateTime.UtcNow.ToString() + "\"  }");
                task.Wait();
                if (task.IsCompleted)
                {
                    dynamic result = task.Result;
                    dynamic id = result.ID;
                    // Saved before returning so the next Connect reuses this ID instead of
                    // registering again.
                    this.settings.InstanceID = (Guid?)id;
                    this.settings.Save();
                    return (Guid?)id;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the ID to use, or null when registration fails.
        /// </summary>
        public Guid? Connect()
        {
            if (this.settings.InstanceID == null)
            {
                return CreateAndRegisterButlerInstance();
            }
            else
            {
                dynamic response = this.dataService.ExecuteWebhook(
                                  this.dataService.BuildWebhookBody("0e7e94a8-8671-4639-a9ec-87c806e315a4",
                                  new[] {
                                        new JSONParameter {
                                            Name = "id", Value = this.settings.InstanceID.ToString() }
                                   })).Result;
                // A null value here makes Connect register a new instance, which replaces the
                // stored ID.
                var re = response.Result.Value;
                if (re == null)
                {
                    return CreateAndRegisterButlerInstance();
                }
            }
            return this.settings.InstanceID;
        }

        public void UpdateJob(IJob job)
        {
            // The whole job is serialized and sent as one item update; the result of UpdateItem is
            // not awaited or checked.
            var json = this.serializer.SerializeObject(job, true);
            this.dataService.UpdateItem(json);
        }

        /// <summary>
        /// Get Job description by Id.
        /// </summary>
        /// <param name="id">Job description id</param>
        /// <returns>Job description object.</returns>
        public IJobDescription GetJobDescription(Guid id)
        {
            var re = this.dataService.ExecuteWebhook(this.dataService.BuildWebhookBody("8b323179-6a25-4333-8a38-3044abc1fc10", new[] { new JSONParameter { Name = "id", Value = id } }));
            dynamic record = null;
            if (re != null)
            {
                dynamic response = re.Result;
                // The description is built only when the response has an ID and an Activity. A
                // null Result yields no description.
                if (response.Result != null)
                {
                    record = new JobDescription(new Guid(response.Result.ID.Value), response.Result.Activity.Value);
                }
            }
            // Stays null when the webhook returns nothing or its Result is null.
            return record;
        }

        /// <summary>
        /// Get all not executed jobs.
        /// </summary>
        /// <returns>Not executed jobs.</returns>
        public IEnumerable<IJob> GetNotExecutedJobs()
        {
            // Passes the stored instance ID, so Connect should have set it first.
            var re = this.dataService.ExecuteWebhook(this.dataService.BuildWebhookBody("ffb78dec-028a-4e81-bb4e-eca45e1a2d88", new[] { new JSONParameter { Name = "id", Value = this.settings.InstanceID } }));
            if (re != null)
            {
                List<IJob> result = new List<IJob>();
                dynamic response = re.Result;

                foreach (dynamic item in response.Result as IEnumerable<object>)
                {
                    // Entries without a JobDescription are skipped, so the returned list can be
                    // shorter than the server's result.
                    if (item.JobDescription != null)
                    {
                        // Makes one extra webhook request for each job, and the description it
                        // returns may be null.
                        var jobDescription = this.GetJobDescription(new Guid(item.JobDescription.Value));
                        result.Add(new Job(new Guid(item.ID.Value), jobDescription, item.Parameters.Value));
                    }
                }

                return result;
            }

            // A null webhook response gives an empty list, not null.
            return new List<IJob>();
        }

        public void UpdateButlerStatus(IButlerStatus status = null)
        {
            if (status == null)
            {
                // InstanceID.Value throws InvalidOperationException if Connect never set an ID.
                status = new ButlerStatus(
                    this.settings.InstanceID.Value,
                    this.settings.ButlerName,
                    this.settings.Installation,
                    EthernetHelpers.GetAllLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Ethernet).FirstOrDefault() ??
                        EthernetHelpers.GetAllLocalIPv4(System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211).FirstOrDefault() ?? "n/a",
                    DateTime.UtcNow.ToString(),
                    settings.TerminalType,
                    settings.Version,
                    settings.WatchdogIsActive);
            }
            var json = this.serializer.SerializeObject(status, true);
            this.dataService.UpdateItem(json);
        }
    }
}
