using System;
using System.Linq;
using System.Reflection;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.AggregationManager.Framework
{
    /// <summary>
    /// The aggregation module's type resolver: a type name is looked up first in the proxy types
    /// assembly named NameSpace (the module's own proxy types), then as the framework's resolver
    /// does.
    /// </summary>
    public class TypeResolver : ALNEVIO.RSProduction.Framework.TypeResolver, ITypeResolver
    {
        public string NameSpace { get; set; }

        public new Type Resolve(string fullyQualifiedName)
        {
            if (!string.IsNullOrEmpty(fullyQualifiedName) && !string.IsNullOrEmpty(NameSpace))
            {
                Assembly proxyAsm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == NameSpace);
                Type t = proxyAsm?.GetType(fullyQualifiedName.Split(',')[0].Trim(), false);
                if (t != null)
                    return t;
            }
            return base.Resolve(fullyQualifiedName);
        }
    }
}
