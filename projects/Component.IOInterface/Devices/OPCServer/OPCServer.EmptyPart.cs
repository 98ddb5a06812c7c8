using System.Security;
using Microsoft.Practices.Unity;
using System.Collections.Concurrent;
using Module.IOInterface.Code;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Diagnostics.Eventing.Reader;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
    }
}
