using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// The comments written on an item: the entries of its Comments collection.
    /// </summary>
    public static class CommentHelper
    {
        /// <summary>An item without a Comments collection has none.</summary>
        public static List<object> GetCommentsOnItem(object item)
        {
            if (item == null || !TypeHelper.PropertyExist(item, "Comments"))
                return new List<object>();
            var comments = ((dynamic)item).Comments as IEnumerable;
            return comments == null ? new List<object>() : comments.Cast<object>().ToList();
        }
    }
}
