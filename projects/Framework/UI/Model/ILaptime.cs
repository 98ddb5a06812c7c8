/*
 * Start returns a Task that callers can await, while Stop and OpenPage run synchronously. All
 * three take untyped objects.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Threading.Tasks;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    public interface ILaptime
    {
        Task Start(object lap);

        void Stop(object lap);

        void OpenPage(object page);
    }
}
