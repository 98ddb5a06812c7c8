using ALNEVIO.JaldaVia.Framework.Data.Model;

namespace ALNEVIO.JaldaVia.Framework.Model
{
    public partial class DataExtractor : IDataExtractor
    {
    }
}
