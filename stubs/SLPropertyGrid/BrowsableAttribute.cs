// Stand-in for SLPropertyGrid's BrowsableAttribute: marks whether the property grid shows a property.
using System;

namespace SLPropertyGrid
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class BrowsableAttribute : Attribute
    {
        public BrowsableAttribute(bool browsable) { Browsable = browsable; }

        public bool Browsable { get; private set; }
    }
}
