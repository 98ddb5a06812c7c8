/*
 * Property bag inherited by the entity and field definitions, with one flag derived from its list
 * of dependency ids.
 */
using System;
using System.Collections.Generic;

namespace Library.MasterStorage
{
    public class BaseDefinition
    {
        public Guid Id { get; set; }
        public string Caption { get; set; }

        public Guid Source { get; set; }

        public DateTime CreateDate { get; set; }
        public DateTime LastUpdate { get; set; }

        public bool Published { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Read-only: true only when PluginDependencies is non-null and holds at least one id.
        /// </summary>
        public bool PluginDefined
        {
            get
            {
                if (PluginDependencies == null)
                    return false;
                return PluginDependencies.Count > 0;
            }
        }

        public bool Disabled { get; set; }

        /// <summary>
        /// Public field, not a property: it starts empty but can be replaced, even with null.
        /// </summary>
        public List<Guid> PluginDependencies = new List<Guid>();
        public Guid ChangeGuid { get; set; }
    }
}
