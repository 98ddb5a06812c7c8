using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.Data
{
    /// <summary>
    /// The aggregation module's proxy type builder: builds the proxy types of its own data model
    /// under the module's proxy namespace (and assembly name), which its type resolver looks in
    /// first. The built types are kept in RSItemDataProxy's caches, which the server client's
    /// builder shares.
    /// </summary>
    public class RSItemDataProxyAggregation : RSItemDataProxy
    {
        public RSItemDataProxyAggregation(ITypeResolver typeResolver, ILog log) : base(typeResolver, log)
        {
        }

        protected override string NAME_SPACE
        {
            get { return "ALNEVIO.AggregationModule.ProxyTypes"; }
        }
    }
}
