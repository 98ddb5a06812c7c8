/*
 * Holds a web page address as a filter setting and does no filtering of report data, because its
 * ApplyFilter override is empty. The URL property, which notifies on every assignment, is the only
 * state this view model adds. A new backend instance gets a default 400 by 400 size.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using Microsoft.CSharp;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class WebPageFilterViewModel : FilterViewModelBase
    {
        private string _url = "";

        public WebPageFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            if (HasBackend)
                if (BackendInstance.IsNew)
                {
                    Width = 400;
                    Height = 400;
                }
        }

        #region FilterViewModelBase implemtation (Name, URL and Apply filter)
        public override string Name
        {
            get { return "Web page"; }
        }
         [Browsable(true)]
        [FilterSetting]
        public string URL
        {
            get { return _url; }
            // Raises the change notification on every assignment, even when the value is the same.
            set
            {
                _url = value;
                NotifyPropertyChangedGUI(() => URL);
            }
        }

        /// <summary>
        /// Makes no change to the filtered data.
        /// </summary>
        protected override void ApplyFilter()
        {}
        #endregion
    }
}
