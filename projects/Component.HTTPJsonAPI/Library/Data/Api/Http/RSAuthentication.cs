/*
 * Authenticates Web API requests. On the first request it reads the framework environment; on
 * every request it checks that the installation has the API user group and then reads a stored
 * mode setting to decide what to do. The anonymous-allow modes attach a principal that carries the
 * API group role. The Enabled mode requires a Bearer token that is a GUID, resolves it to a
 * service identity or a model user, and attaches a principal only when that user is in the API
 * group. Init sets log, InfluxEnabled and installationID, which later calls read. Outcomes go to
 * the log and, when enabled, to InfluxDB through PushToInsight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using AdysTech.InfluxDB.Client.Net;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Library.Utils;
using Microsoft.Practices.Unity;
using System.Web.Http.Filters;
using System.Net.Http;
using System.Net;

namespace Library.Data.Api.Http
{
    /// <summary>
    /// Fields persist as long as this filter instance does, so Init runs once per instance unless
    /// it throws.
    /// </summary>
    class RSAuthentication : ActionFilterAttribute, IAuthenticationFilter
    {

        /// <summary>
        /// The same text is the API group's ID and the role given to anonymous principals, so
        /// changing it changes both.
        /// </summary>
        public const string AUTHORIZED_ROLES = "49b81aac-ae51-4073-83d3-0ef2304c6d6b";                             //Id of group with users authorized to use the API.
        private readonly Guid HTTP_API_AUTH_SETTING = new Guid("e6ac71b0-76e7-4a5d-8077-ecc8e329b8ce");            //Id of network setting from Gemini with the HTTP API auth mode
        /// <summary>
        /// Parsed from AUTHORIZED_ROLES so that the group lookups and the role strings stay in
        /// step.
        /// </summary>
        private readonly Guid HTTP_API_USER_GROUP_GUID = new Guid(AUTHORIZED_ROLES);                               //Id of user group that needs to be included in the array given to the Gemini Library
        private readonly Guid USER_GROUPS_ENTITY = new Guid("273fb9ec-3f94-464b-b78d-85088f251286");
        private readonly Guid PUSH_TO_INFLUX_GUID = new Guid("ce9bc9c3-eeb6-4dec-9e67-101eb7f77fa3");
        private readonly IEnvironment environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
        private ILog log;
        /// <summary>
        /// Stays false if Init throws, so the next request retries initialization.
        /// </summary>
        private bool isInitialized = false;
        private InfluxDBClient influxClient;
        public bool InfluxEnabled { get; set; }
        private readonly string influxDBName = "rs_logs";
        private readonly string influxUrl = "http://influx.telemetry.example";
        private readonly string dbUName = "<influx-user>";
        private readonly string dbPwd = "<influx-password>";
        /// <summary>
        /// Remains 0 if no data store resolves, and is then tagged as "0" on every Influx point.
        /// </summary>
        private long installationID = 0;
        /// <summary>
        /// Last mode acted on; it only suppresses repeated mode-change log lines.
        /// </summary>
        public HTTPApiAuthMode AuthMode { get; set; }

        //Adds a constructor to the Filter
        public RSAuthentication()
        {
            
        }
        /// <summary>
        /// Throwing HttpResponseException here ends the request with 503 before any authentication
        /// is attempted.
        /// </summary>
        private void Init()
        {
            if (environment == null || !environment.FrameworkInitialized)
            {
                isInitialized = false;
                throw new HttpResponseException(HttpStatusCode.ServiceUnavailable);
            }
            log = environment.Log;
            bool pushToInflux;
            dynamic pushToInfluxSetting = environment.Model.GetItem(PUSH_TO_INFLUX_GUID);
            // A missing setting, or a value that bool.TryParse rejects (anything but
            // "true"/"false" in any case), turns Influx pushing off. The object cast makes the
            // null test a plain reference check instead of a dynamic one.
            if ((object)pushToInfluxSetting == null || !bool.TryParse((string)pushToInfluxSetting.Value, out pushToInflux)) InfluxEnabled = false;
            else InfluxEnabled = pushToInflux;
            dynamic ds = environment.Container.Resolve<global::DataRepositoryShared.Syncronization.IDataStore>();
            if (ds != null)
            {
                installationID = ds.CurrentSettings.InstallationID;
            }
            if (InfluxEnabled == false)
            {
                log.Information("Influx logging disabled.", "Init");
            } else
            {
                log.Information("Influx logging enabled.", "Init");
                // The client exists only when pushing is enabled, and PushToInsight checks
                // InfluxEnabled first, so the client is never used while null.
                this.influxClient = new InfluxDBClient(influxUrl, dbUName, dbPwd);
                PushToInsight("Init", "Insight logging enabled");
            }
            // Set last so that a failure in any earlier step leaves the flag false.
            isInitialized = true;
        }

        public async Task AuthenticateAsync(HttpAuthenticationContext context, CancellationToken cancellationToken)
        {
            // Initialization is deferred to the first request because the environment may not be
            // ready when the filter is constructed.
            if (!isInitialized)
            {
                Init();
            }
            var request = context.Request;
            log.Debug($"HTTP API: HTTP authentication request from {IPFilterHelpers.GetIP(request)} recieved:\n {request.Method} {request.RequestUri}", nameof(AuthenticateAsync));

            // Without the API group no principal is ever set, so every request stays
            // unauthenticated whatever the mode.
            var installationGroups = environment.Model.GetItems(USER_GROUPS_ENTITY, true).ToList();
            if (installationGroups == null || !installationGroups.Any(g => g.ID == HTTP_API_USER_GROUP_GUID))
            {
                var message = "HTTP API: Installation does not have the HTTP API User group";
                log.Error(message, nameof(AuthenticateAsync));
                return;
            }

            // A missing setting yields Disabled, so the API then admits requests anonymously.
            var mode = SetAuthMode(environment.Model.GetItem(HTTP_API_AUTH_SETTING));
            switch (mode)
            {
                case HTTPApiAuthMode.Enabled:
                    // AuthMode starts as Disabled (enum value 0), so a Disabled setting on the
                    // first request logs no transition warning.
                    if (this.AuthMode != mode)
                    {
                        log.Information("HTTP API [HTTPApiAuthMode.Enabled]", nameof(AuthenticateAsync));
                        this.AuthMode = mode;
                    }
                    log.Debug($"HTTP API [HTTPApiAuthMode.Enabled]: {request.Method} {request.RequestUri}", nameof(AuthenticateAsync));
                    this.PushToInsight("HTTPApiAuthMode.Enabled", request.RequestUri.ToString());
                    // Only Enabled breaks out of the switch to the token checks below; every other
                    // case returns here.
                    break;
                case HTTPApiAuthMode.LogAndAllow:
                    if (this.AuthMode != mode)
                    {
                        log.Warning("HTTP API [HTTPApiAuthMode.LogAndAllow]: Authentication/Authorization disabled - All requests approved.", nameof(AuthenticateAsync));
                        this.AuthMode = mode;
                    }
                    log.Debug($"HTTP API [HTTPApiAuthMode.LogAndAllow]: {request.Method} {request.RequestUri}", nameof(AuthenticateAsync));
                    this.PushToInsight("HTTPApiAuthMode.LogAndAllow", request.RequestUri.ToString());
                    // The anonymous principal holds the API group role, so role-based
                    // authorization on endpoints passes.
                    context.Principal = CreateAnonymousPrincipal();
                    return;
                // Returns without a principal, so endpoints that need authentication reject the
                // request.
                case HTTPApiAuthMode.LogAndBlock:

                    if (this.AuthMode != mode)
                    {
                        log.Information("HTTP API [HTTPApiAuthMode.LogAndBlock]: All requests to end-points requiring auth are denied.", nameof(AuthenticateAsync));
                        this.AuthMode = mode;
                    }
                    log.Debug($"HTTP API [HTTPApiAuthMode.LogAndBlock]: {request.Method} {request.RequestUri}", nameof(AuthenticateAsync));
                    PushToInsight("HTTPApiAuthMode.LogAndBlock", request.RequestUri.ToString());
                    return;
                case HTTPApiAuthMode.Disabled:
                    if (this.AuthMode != mode)
                    {
                        log.Warning("HTTP API [HTTPApiAuthMode.Disabled]: Authentication/Authorization disabled - All requests approved.", nameof(AuthenticateAsync));
                        this.AuthMode = mode;
                    }
                    log.Debug($"HTTP API [HTTPApiAuthMode.Disabled]: {request.Method} {request.RequestUri}", nameof(AuthenticateAsync));
                    PushToInsight("HTTPApiAuthMode.Disabled", request.RequestUri.ToString());
                    context.Principal = CreateAnonymousPrincipal();
                    return;
                // Reached when the stored integer falls outside 0..3; for example "7" casts to an
                // undefined enum value.
                default:
                    log.Error("HTTP API: Error - Unknown/invalid authentication mode in server.", nameof(AuthenticateAsync));
                    PushToInsight("ERROR", "Unknown/invalid authentication mode in server.");
                    context.ActionContext.Response.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                    context.ActionContext.Response.ReasonPhrase = "Unknown/Invalid server configuration.";
                    return;
            }

            AuthenticationHeaderValue authorization = request.Headers.Authorization;

            if (!IsAuthHeaderValid(authorization))
            {
                return;
            }

            Guid userId;
            // The bearer parameter is itself the user's ID, so a value not in GUID format is
            // refused with no principal.
            if (string.IsNullOrEmpty(authorization.Parameter) ||
                 !Guid.TryParse(authorization.Parameter, out userId))
            {
                log.Information("HTTP API: Missing or invalid bearer token.", nameof(AuthenticateAsync));
                PushToInsight("Bad Request", "Missing or invalid bearer token.");
                return;
            }

            // Both service keys are computed from fixed text plus the installation ID, so they
            // differ per installation. A match skips the user lookup and grants only the API group
            // role.
            var butlerUniqueKey = GUIDHelper.GetGUIDFromString($"*RS Butler generated user id {environment.InstallationID}");
            var remoteTimeServiceUniqueKey = GUIDHelper.GetGUIDFromString($"*RS TimeSeries generated user id {environment.InstallationID}");
            if (userId == butlerUniqueKey || userId == remoteTimeServiceUniqueKey)
            {
                var apiGroup = environment.Model.GetItem(HTTP_API_USER_GROUP_GUID);
                context.Principal = CreatePrincipal(userId, new List<IRSProxyItem> { apiGroup });
                return;
            }

            // Looks up the model item whose ID is the token's GUID; if nothing is found, the
            // request stays unauthenticated.
            dynamic user = environment.Model.GetItem(userId);

            if (user == null)
            {
                log.Information("HTTP API: User not found.", nameof(AuthenticateAsync));
                PushToInsight("Denied", "User not found.");
                log.Debug($"Failed when getting user {userId.ToString()}", nameof(AuthenticateAsync));
                return;
            }
            log.Information("HTTP API: User authenticated.", nameof(AuthenticateAsync));
            PushToInsight("Authentication Successfull", "User authenticated.");
            log.Debug($"Authenticated user: {user.ID.ToString()}", nameof(AuthenticateAsync));

            // The as cast gives null when Groups is not a sequence of proxy items, and that case
            // is answered with 500.
            var usersGroups = user.Groups as IEnumerable<IRSProxyItem>;
            if (usersGroups == null)
            {
                log.Error($"HTTP request denied: Failed to get groups for the user.", nameof(AuthenticateAsync));
                PushToInsight("Denied", "Failed to get groups for the user.");
                context.ActionContext.Response.StatusCode = System.Net.HttpStatusCode.InternalServerError;
                context.ActionContext.Response.ReasonPhrase = "Unknown/Invalid user configuration.";
                return;
            }
            // Membership in the API group is required, but the resulting principal carries all of
            // the user's group IDs as roles.
            if (!usersGroups.Any(g => g.ID == HTTP_API_USER_GROUP_GUID))
            {
                log.Information("HTTP API: User unauthorized.", nameof(AuthenticateAsync));
                PushToInsight("Denied", "User unauthorized.");
                log.Debug($"User {userId.ToString()} is not in the correct group.", nameof(AuthenticateAsync));
                return;
            }
            log.Information("HTTP API: User authorized.", nameof(AuthenticateAsync));
            PushToInsight("Authorization Successfull", "User authorized.");
            log.Debug($"Authorized user: {userId.ToString()}", nameof(AuthenticateAsync));
            context.Principal = CreatePrincipal(user.ID, usersGroups);

            return;
        }
        /// <summary>
        /// The setting's Value is parsed as an integer and cast to the enum; for example "2" gives
        /// LogAndAllow. A non-numeric value makes int.Parse throw out of AuthenticateAsync.
        /// </summary>
        public HTTPApiAuthMode SetAuthMode(dynamic HTTPApiMode)
        {
            if (HTTPApiMode == null)
            {
                log.Error("HTTP API: Server authentication mode not set, disabling API", nameof(SetAuthMode));
                PushToInsight("Error", "Server authentication mode not set, setting HTTPApiAuthMode.Disabled");
                return HTTPApiAuthMode.Disabled;
            }
            return (HTTPApiAuthMode)int.Parse(HTTPApiMode.Value);
        }
        /// <summary>
        /// The scheme comparison is ordinal and case-sensitive, so "bearer" in lower case is
        /// rejected.
        /// </summary>
        private bool IsAuthHeaderValid(AuthenticationHeaderValue authHeader)
        {
            if (authHeader == null)
            {
                log.Debug("HTTP API: Authorization header missing.", nameof(IsAuthHeaderValid));
                PushToInsight("Bad Request", "Authorization header missing.");
                return false;
            }
            if (authHeader.Scheme != "Bearer")
            {
                log.Debug("HTTP API: Missing or incorrect authorization scheme.", nameof(IsAuthHeaderValid));
                PushToInsight("Bad Request", "Missing or incorrect authorization scheme.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Every anonymous caller shares one fixed identity name, so callers cannot be told apart
        /// by name.
        /// </summary>
        private GenericPrincipal CreateAnonymousPrincipal()
        {
            GenericIdentity identity = new GenericIdentity("AnonymousIdentity");
            string[] roles = new[] { AUTHORIZED_ROLES };
            return new GenericPrincipal(identity, roles);
        }
        private GenericPrincipal CreatePrincipal(Guid userId, IEnumerable<IRSProxyItem> usersGroups)
        {
            // Guid.ToString gives the lower-case hyphenated form, the same form as
            // AUTHORIZED_ROLES, so role checks against that constant match.
            GenericIdentity identity = new GenericIdentity(userId.ToString());
            List<string> roles = new List<string>();
            foreach (var g in usersGroups)
            {
                roles.Add(g.ID.ToString());
            }
            return new GenericPrincipal(identity, roles.ToArray());
        }
        /// <summary>
        /// The numeric order matters because the setting stores these as integers 0 to 3.
        /// </summary>
        public enum HTTPApiAuthMode
        {
            Disabled,
            Enabled,
            LogAndAllow,
            LogAndBlock
        }

        /// <summary>
        /// async void makes each push fire-and-forget: callers continue at once and a failed post
        /// is only logged. The parameter log hides the field, so the field is reached through
        /// this.log.
        /// </summary>
        private async void PushToInsight(string tag, string log = "")
        {
            if (InfluxEnabled == true)
            {
                var data = new InfluxDatapoint<InfluxValueField>();
                data.UtcTimestamp = DateTime.UtcNow;
                // ToShortDateString formats with the current culture, so the Date tag's text
                // depends on server settings.
                data.Tags.Add("Date", data.UtcTimestamp.ToShortDateString());
                data.Tags.Add("InstallationID", installationID.ToString());
                if (!string.IsNullOrEmpty(tag))
                {
                    data.Tags.Add("MetaTag", tag);
                }
                var valueField = new InfluxValueField(log);
                data.Fields.Add("LogMessage", valueField);
                data.MeasurementName = "http_api_log";
                // Second precision means points with the same tags and the same second share one
                // timestamp.
                data.Precision = TimePrecision.Seconds;
                try
                {
                    var insightTask = this.influxClient.PostPointAsync(influxDBName, data);
                    await insightTask;
                }
                catch (Exception e)
                {
                    this.log.Error($"Post to Influx failed: {e}", nameof(PushToInsight));
                }
            }
            
        }

        /// <summary>
        /// No challenge header is added, so unauthenticated responses carry no WWW-Authenticate
        /// hint.
        /// </summary>
        public Task ChallengeAsync(HttpAuthenticationChallengeContext context, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
