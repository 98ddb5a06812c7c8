/*
 * Defines the three banner severities in ascending order, with underlying values 0, 1 and 2.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.UI.Services;
using System.Windows.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// default(BannerMessageSeverity) is Mild, while AddBannerMessage defaults to Medium.
    /// </summary>
    public enum BannerMessageSeverity { Mild, Medium, Severe }
}
