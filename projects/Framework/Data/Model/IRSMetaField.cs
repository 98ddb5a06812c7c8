using System;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// The field definition a caption is translated for: by its own ID, else by its reference end point.
    /// </summary>
    public interface IRSMetaField
    {
        Guid ID { get; }
        Guid ReferenceEndpointID { get; }
        string Caption { get; }
    }
}
