/*
 * Attribute whose TypeGuid string GetGuid uses in place of Type.GUID.
 */
using System;

namespace DataRepositoryShared {
    [AttributeUsage(AttributeTargets.All)]
    public class GuidOvverideAttribute : Attribute {
        public string TypeGuid { get; set; }


    }
}
