// Filters the report module registers by name: each passes its source on unchanged, so a report
// that names one still runs its chain.
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    /// <summary>
    /// Base for filters that change no rows. The subclasses below add only a Name, and they all
    /// share this ApplyFilter, so a chain that holds one hands on the rows it received to the next
    /// filter.
    /// </summary>
    public abstract class PassThroughFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Protected, so only subclasses are built. The four arguments go to FilterViewModelBase
        /// unchanged, with true added as the fifth.
        /// </summary>
        protected PassThroughFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
        }

        /// <summary>
        /// Reads no setting and checks nothing, so a null Source gives a null FilteredSource.
        /// </summary>
        protected override void ApplyFilter()
        {
            FilteredSource = Source;
        }
    }

    /// <summary>
    /// Adds only a Name; rows pass through the inherited ApplyFilter.
    /// </summary>
    public class SinglePropertyFilterViewModel : PassThroughFilterViewModel
    {
        public SinglePropertyFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
        }

        /// <summary>
        /// Returns a constant, so every instance reports the same name whatever item it was built
        /// for.
        /// </summary>
        public override string Name
        {
            get { return "Single property"; }
        }
    }

    public class PagerFilterViewModel : PassThroughFilterViewModel
    {
        public PagerFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
        }

        public override string Name
        {
            get { return "Pager"; }
        }
    }

    public class PythonScriptFilterViewModel : PassThroughFilterViewModel
    {
        public PythonScriptFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
        }

        public override string Name
        {
            get { return "Python script"; }
        }
    }

    public class PayloadPropertyToPayloadViewFilterViewModel : PassThroughFilterViewModel
    {
        public PayloadPropertyToPayloadViewFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
        }

        public override string Name
        {
            get { return "Payload property to payload view"; }
        }
    }

    /// <summary>
    /// Like the classes above, it differs from them only in the string Name returns.
    /// </summary>
    public class DimensionFromPropertyTypeFilterViewModel : PassThroughFilterViewModel
    {
        public DimensionFromPropertyTypeFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context)
        {
        }

        public override string Name
        {
            get { return "Dimension from property type"; }
        }

    }

}
