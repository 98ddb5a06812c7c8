// Filters the report module registers that no part holds: each passes its source on unchanged
// under its name, so a report that names one still runs its chain.
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class SinglePropertyFilterViewModel : FilterViewModelBase
    {
        public SinglePropertyFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        public override string Name
        {
            get { return "Single property"; }
        }

        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

    public class PagerFilterViewModel : FilterViewModelBase
    {
        public PagerFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        public override string Name
        {
            get { return "Pager"; }
        }

        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

    public class PythonScriptFilterViewModel : FilterViewModelBase
    {
        public PythonScriptFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        public override string Name
        {
            get { return "Python script"; }
        }

        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

    public class PayloadPropertyToPayloadViewFilterViewModel : FilterViewModelBase
    {
        public PayloadPropertyToPayloadViewFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        public override string Name
        {
            get { return "Payload property to payload view"; }
        }

        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

    public class DimensionFromPropertyTypeFilterViewModel : FilterViewModelBase
    {
        public DimensionFromPropertyTypeFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        public override string Name
        {
            get { return "Dimension from property type"; }
        }

        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

}
