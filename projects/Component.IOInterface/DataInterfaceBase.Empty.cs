using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.DataProxy;
using Library.DataRepositoryShared.Syncronization;
using Module.IOInterface.Code;
using System.Collections.Concurrent;
using System.Windows;

namespace Component.IOInterface
{
    public abstract partial class DataInterfaceBase : IIOUnit
    {
    }
}
