/*
 * Finds a Type by name, first through Type.GetType and then by asking every assembly loaded in the
 * application domain.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Framework
{
    public class TypeResolver : ITypeResolver
    {
        private Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>
        /// rsType is never read: the result is typeof(object), or null when returnNull is true.
        /// </summary>
        public Type GetCLRType(Guid? rsType, bool returnNull = false)
        {
            if (!returnNull)
            {
                return typeof(object);
            }
            return null;
        }

        public Type Resolve(string fullyQualifiedName)
        {
            if (typeCache.ContainsKey(fullyQualifiedName))
            {
                return typeCache[fullyQualifiedName];
            }

            Type type = Type.GetType(fullyQualifiedName);

            if (type != null)
            {
                // A type found by Type.GetType is returned without being cached; only types found
                // by the assembly scan are cached.
                return type;
            }

            var assemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (var item in assemblies)
            {
                type = item.GetType(fullyQualifiedName);
                if (type != null)
                {
                    typeCache.Add(fullyQualifiedName, type);
                    return type;
                }
            }
            // Reaching this line means no assembly knew the name, so null is returned and nothing
            // is cached.
            return type;
        }
    }
}
