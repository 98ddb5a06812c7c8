/*
 * Holds a named list of untyped objects; no behavior of its own.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class GridDataContainer
    {

        public List<object> Data { get; set; }

        public string Name { get; set; }
    }
}
