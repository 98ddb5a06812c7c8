/*
 * Configures and starts a caching web proxy from component settings. GetDefaultComponentSettings
 * supplies the defaults, and InitializeComponent looks each setting up by its Guid and parses the
 * pipe-separated rule lists. Cache rules are written as "pattern;seconds" pairs, and every parsed
 * rule is registered with the static WebProxyService. The proxy server is started only after all
 * rules have been registered. Messages go through the ILog captured at initialization, and they
 * are dropped until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Data;
using RSWebProxyService;

namespace Component.HTTPJsonAPI
{
    /// <summary>
    /// Web proxy 
    /// </summary>
    public class WebProxyComponent : IComponent
    {
        /// <summary>
        /// Component id
        /// </summary>
        private readonly Guid _componentId = new Guid("BC573445-4EF4-4549-9057-524887B86685");

        /// <summary>
        /// Component caption
        /// </summary>
        private readonly string _componentCaption = "Web Proxy";

        /// <summary>
        /// Component description
        /// </summary>
        private readonly string _componentDescription = "A web proxy with built-in caching";

        /// <summary>
        /// Log object
        /// </summary>
        private ILog _log = null;

        /// <summary>
        /// Id of the installation the component operates under.
        /// </summary>
        private long _installationId;

        /// <summary>
        /// ProxyPort
        /// </summary>
        private readonly Guid PROXY_PORT = new Guid("C9139FCC-30E9-43D5-9486-8A397E315197");
        /// <summary>
        /// Internal maintenance interval
        /// </summary>
        private readonly Guid CACHE_MAINTENANCE_INTERVAL = new Guid("4B3E8C9C-AFEF-4898-9C3E-EE0CD49C0B94");
        /// <summary>
        /// CacheURLs with time
        /// </summary>
        private readonly Guid CACHE_URL_RULES = new Guid("6E9227DD-261E-4793-97CC-3AFD99038498");
        /// <summary>
        /// No caching for these Urls, but can still be read from cache
        /// </summary>
        private readonly Guid CACHE_URL_EXCLUDE_RULES = new Guid("CECCDA3D-3D50-4048-BB15-1FD67E7C064E");
        /// <summary>
        /// Will cache content of a certain type for a specified time
        /// </summary>
        private readonly Guid CACHE_CONTENT_TYPE_RULES = new Guid("4B670465-0116-4A8E-8096-B1529277D61D");
        /// <summary>
        /// No caching for matching content types.
        /// </summary>
        private readonly Guid CACHE_CONTENT_TYPE_EXCLUDE_RULES = new Guid("18C4F1BF-D4F3-442A-B0EE-7577EDE77881");

        /// <summary>
        /// URL block rules, will return 403 error if rule matches
        /// </summary>
        private readonly Guid URL_BLOCK_RULES = new Guid("F7F3C72D-ACE9-4622-B81C-4BED93006F71");

        /// <summary>
        /// Logging when log is gotten
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="severity">Severity</param>
        private void Log(string message, LogItemType severity)
        {
            // Both helpers are no-ops until InitializeComponent assigns _log, so nothing is logged
            // before initialization.
            if (_log != null)
                _log.Write(severity, message, this.ComponentCaption);
        }

        /// <summary>
        /// Logging when log is gotten
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="ex">Exception to add</param>
        private void Error(string message, Exception ex)
        {
            if (_log != null)
                _log.Error(message, ex, this.ComponentCaption);
        }

        #region IComponent members

        /// <summary>
        /// The fixed component id is stamped as ComponentID on every default setting.
        /// </summary>
        public Guid ComponentId
        {
            get { return _componentId; }
        }

        public string ComponentCaption
        {
            get { return _componentCaption; }
        }

        public string ComponentDescription
        {
            get { return _componentDescription; }
        }

        /// <summary>
        /// ProxyPort and ProxyAddress share the PROXY_PORT Id. A lookup by that Id therefore takes
        /// whichever of the two comes first in the settings list, which is ProxyPort in this order.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>()
            {
                new ComponentSetting() { ComponentID = ComponentId, Id = this.PROXY_PORT, SettingName = "ProxyPort", Value = "8080" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.PROXY_PORT, SettingName = "ProxyAddress", Value = "127.0.0.1" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.CACHE_MAINTENANCE_INTERVAL, SettingName = "CacheMaintenanceMinutes", Value = "5" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.CACHE_URL_RULES, SettingName = "CacheURLRules", Value = "shop.example;600" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.CACHE_URL_EXCLUDE_RULES, 
                    SettingName = "CacheURLExcludeRules", Value = "track.hubspot|linkedin" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.CACHE_CONTENT_TYPE_RULES, SettingName = "CacheContentTypeRules", Value = "image;600|video;600" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.CACHE_CONTENT_TYPE_EXCLUDE_RULES, SettingName = "CacheContentTypeExcludeRules", Value = "octet-stream" },
                new ComponentSetting() { ComponentID = ComponentId, Id = this.URL_BLOCK_RULES, SettingName = "BlockedURLs", Value = "www.facebook.com" }

            };
        }

        /// <summary>
        /// Each setting is the first value matching its Id; a missing setting falls back to a
        /// literal default. If the port or interval text does not parse, TryParse sets the variable
        /// to 0. Cache entries without exactly two parts are skipped. For example,
        /// "shop.example;600" registers shop.example for 600 seconds, while "a;x" uses the
        /// 300-second default. Each rule section has its own try/catch, so a failure logs and
        /// abandons only the rest of that section; later sections and the server start still run.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            _log = system.Log;
        _installationId = InstallationID;
        int proxyPort = 8080;
        int.TryParse(settings.Where(x => x.Id == this.PROXY_PORT).Select(x => x.Value).FirstOrDefault() ?? "8080", out proxyPort);

        int maintenanceInterval = 5;
        int.TryParse(settings.Where(x => x.Id == this.CACHE_MAINTENANCE_INTERVAL).Select(x => x.Value).FirstOrDefault() ?? "5", out maintenanceInterval);
        int defaultTime = 300;

        string cacheUrls = settings.Where(x => x.Id == this.CACHE_URL_RULES).Select(x => x.Value).FirstOrDefault() ?? "";
        if (!string.IsNullOrWhiteSpace(cacheUrls))
        {
            try
            {
                foreach (var entry in cacheUrls.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var set = entry.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (set.Count() == 2)
                    {
                        string url = set[0];
                        int cachetime = defaultTime;
                        if (!int.TryParse(set[1], out cachetime))
                            cachetime = defaultTime;

                        WebProxyService.AddUrlCacheRule(url, cachetime);
                    }
                }
            }
            catch(Exception ex)
            {
                this.Error("Failed parsing cacheUrlRules", ex);
            }
        }

        string cacheExcludeUrls = settings.Where(x => x.Id == this.CACHE_URL_EXCLUDE_RULES).Select(x => x.Value).FirstOrDefault() ?? "";
        if (!string.IsNullOrWhiteSpace(cacheExcludeUrls))
        {
            try
            {
                foreach (var entry in cacheExcludeUrls.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    WebProxyService.AddUrlExcludedCacheRule(entry);

                }
            }
            catch (Exception ex)
            {
                this.Error("Failed parsing cacheUrlExcludeRules", ex);
            }
        }

        string cacheContentType = settings.Where(x => x.Id == this.CACHE_CONTENT_TYPE_RULES).Select(x => x.Value).FirstOrDefault() ?? "";
        if (!string.IsNullOrWhiteSpace(cacheContentType))
        {
            try
            {
                foreach (var entry in cacheContentType.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var set = entry.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (set.Count() == 2)
                    {
                        string url = set[0];
                        int cachetime = defaultTime;
                        if (!int.TryParse(set[1], out cachetime))
                            cachetime = defaultTime;

                        WebProxyService.AddContentTypeCacheRule(url, cachetime);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Error("Failed parsing cacheContentTypeRules", ex);
            }
        }

        string cacheExcludeContentType = settings.Where(x => x.Id == this.CACHE_CONTENT_TYPE_EXCLUDE_RULES).Select(x => x.Value).FirstOrDefault() ?? "";
        if (!string.IsNullOrWhiteSpace(cacheExcludeContentType))
        {
            try
            {
                foreach (var entry in cacheExcludeContentType.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    WebProxyService.AddContentTypeExcludedCacheRule(entry);

                }
            }
            catch (Exception ex)
            {
                this.Error("Failed parsing cacheContentTypeExcludeRules", ex);
            }
        }

        string urlBlocks = settings.Where(x => x.Id == this.URL_BLOCK_RULES).Select(x => x.Value).FirstOrDefault() ?? "";
        if (!string.IsNullOrWhiteSpace(urlBlocks))
        {
            
            try
            {
                foreach (var entry in urlBlocks.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    WebProxyService.AddUrlBlock(entry);

                }
            }
            catch (Exception ex)
            {
                this.Error("Failed parsing URLBlockRules", ex);
            }
            
        }

        WebProxyService.StartProxyServer(proxyPort, maintenanceInterval);
    }

        /// <summary>
        /// The clone keeps only the field initialisers. It has no log, settings or installation id
        /// until its own InitializeComponent call.
        /// </summary>
        public IComponent Clone()
        {
            return new WebProxyComponent();
        }

        #endregion IComponent members

        #region Properties

        public string ServiceAddress
        {
            get;
            set;
        }

        #endregion Properties
    }
}
