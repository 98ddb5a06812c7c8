/*
 * Declares three attributes for marking members: two store a column identifier passed to the
 * constructor, and one carries no data. None sets AttributeUsage, so the .NET defaults apply.
 */
using System;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class IsCaptionAttribute : Attribute
    {
        public IsCaptionAttribute(string columnID)
        {
            ColumnID = columnID;
        }

        public string ColumnID { get; set; }
    }

    public class IsExpressionAttribute : Attribute
    {
        public IsExpressionAttribute(string columnID)
        {
            ColumnID = columnID;
        }

        public string ColumnID { get; set; }
    }

    public class IsSearchableAttribute : Attribute
    {
        public IsSearchableAttribute()
        {
        }
    }
}
