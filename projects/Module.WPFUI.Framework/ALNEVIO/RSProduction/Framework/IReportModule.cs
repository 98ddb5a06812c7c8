using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework
{
    /// <summary>
    /// The report module: the container its report types are registered in, which the office
    /// tools module also hands its window controller to.
    /// </summary>
    public interface IReportModule
    {
        IUnityContainer Container { get; }
    }
}
