using System.Security;
using RSGenericLib;
using Microsoft.Practices.Unity;
using System.Collections.Concurrent;
using Module.IOInterface.Code;
using ALNEVIO.Framework.RSIOCardClass;
using System.ComponentModel;
using OpcLabs.EasyOpc.DataAccess.Generic;
using ALNEVIO.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using OpcNetApi.Com;
using System.Linq.Dynamic;
using System.Diagnostics.Eventing.Reader;

namespace Component.IOInterface.Devices.OPCServer
{
    public abstract partial class OPCServer : IIOUnit
    {
    }
}
