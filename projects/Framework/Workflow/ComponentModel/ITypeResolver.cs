using System;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    /// <summary>
    /// Finds the CLR type of a data type id or of an assembly-qualified type name.
    /// </summary>
    public interface ITypeResolver
    {
        Type Resolve(Guid rsType);
        Type Resolve(string fullyQualifiedName);
        Type GetCLRType(Guid? rsType, bool returnNull = false);
    }
}
