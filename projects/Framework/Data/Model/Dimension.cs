/*
 * Describes a named dimension tied to an entity type ID; its property list starts empty, and only
 * this class or a derived class can replace it.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class Dimension
    {
        public Dimension()
        {
            Properties = new List<DimensionProperty>();
        }

        public string Name
        {
            get;
            set;
        }

        public Guid EntityTypeID
        {
            get;
            set;
        }

        public List<DimensionProperty> Properties
        {
            get;
            protected set;
        }
    }
}
