using ALNEVIO.RSProduction.Data.Contract;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataRepositoryShared;
using Newtonsoft.Json;
using Library.WPF.Utils;

using System.Web;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class PowerCalculator : IPowerCalculator
    {
    }
}
