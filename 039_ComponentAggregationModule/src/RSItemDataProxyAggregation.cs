using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.Data
{
    /// <summary>
    /// The aggregation module's proxy type builder: builds the proxy types of its own data model
    /// under the module's proxy namespace (and assembly name), apart from the server client's.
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
