using System.Windows;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model.ArticleBasedQuery;
using ALNEVIO.RSProduction.Framework.Data.Model.ArticleBasedQuery.Proxy;
using ALNEVIO.RSProduction.Framework.Data.Model.OrderBasedQuery;
using ALNEVIO.RSProduction.Framework.Data.Model.OrderBasedQuery.Proxy;
using ALNEVIO.RSProduction.Framework.Data.Query;
using ALNEVIO.RSProduction.Services.Data.DataAccess;
using GalaSoft.MvvmLight.Ioc;
using Library.DataRepository;
using Library.Model.MetaData.ApointSystem.ScriptObject.Library;
using Library.ModelService.ViewModel.Report.Filters;
using Library.MVVMFramework.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public partial class ReportModel : IReportModel
    {
    }
}
