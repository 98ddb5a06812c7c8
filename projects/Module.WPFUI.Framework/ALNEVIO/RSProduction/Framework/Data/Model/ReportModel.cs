using System.Windows;
using ALNEVIO.RSProduction.Data.Client.Model;
using GalaSoft.MvvmLight.Ioc;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public partial class ReportModel : IReportModel
    {
    }
}
