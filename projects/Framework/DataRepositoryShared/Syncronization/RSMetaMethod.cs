using System;
using System.Collections.Generic;

namespace DataRepositoryShared.Syncronization
{
    /// <summary>
    /// A method of an entity type and one of its parameters, as the hub's contract names them
    /// among the types it exchanges.
    /// </summary>
    public class RSMetaMethod
    {
        public Guid ID { get; set; }
        public Guid EntityTypeID { get; set; }
        public string Caption { get; set; }
        public string MethodBody { get; set; }
        public Guid ReturnDataType { get; set; }
        public bool GenerateCommand { get; set; }
        public Dictionary<Guid, RSMetaMethodParameter> Parameters { get; set; }
    }

    public class RSMetaMethodParameter
    {
        public Guid ID { get; set; }
        public string Caption { get; set; }
        public Guid DataType { get; set; }
        public int Position { get; set; }
    }
}
