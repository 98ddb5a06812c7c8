/*
 * Sends banner messages to every banner view model registered with any BannerService instance. Add
 * and remove calls go to each registered banner in the order it was registered, and do nothing
 * while none are registered.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public class BannerService : IBannerService
    {
        /// <summary>
        /// Static, so registrations are shared by all BannerService instances for the life of the
        /// process.
        /// </summary>
        static List<BannerViewModel> bannerViewModels = new List<BannerViewModel>();

        public BannerService()
        {
        }

        public void AddBannerMessage(string message, string key = "", string buttonContent = "", Action buttonAction = null, BannerMessageSeverity severity = BannerMessageSeverity.Medium, string url = "", bool forceBanner = false)
        {
            foreach (var banner in bannerViewModels)
            {
                banner.AddBannerMessage(message, key, buttonContent, buttonAction, severity, url, forceBanner);
            }
        }
        public void RemoveBannerMessage(string key)
        {
            foreach (var banner in bannerViewModels)
            {
                banner.RemoveBannerMessage(key);
            }
        }
        public void RegisterBanner(BannerViewModel banner)
        {
            // Contains skips a repeated registration, so a banner registered twice still gets each
            // message once.
            if (!bannerViewModels.Contains(banner))
            {
                bannerViewModels.Add(banner);
            }
        }
    }
}
