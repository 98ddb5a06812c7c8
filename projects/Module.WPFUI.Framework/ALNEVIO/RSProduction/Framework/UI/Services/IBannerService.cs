/*
 * Declares the banner service: registering the banner view model, then adding or removing messages
 * by key.
 */
using System;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows.Controls;
namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public interface IBannerService
    {
        void RegisterBanner(BannerViewModel banner);
        void RemoveBannerMessage(string key);
        /// <summary>
        /// Only the message text is required. The key and URL default to empty, severity defaults
        /// to Medium, and no button is shown unless an action is given.
        /// </summary>
        void AddBannerMessage(string message, string key = "", string buttonContent = "", Action buttonAction = null, BannerMessageSeverity severity = BannerMessageSeverity.Medium, string url = "", Boolean forceBanner = false);
    }
}
