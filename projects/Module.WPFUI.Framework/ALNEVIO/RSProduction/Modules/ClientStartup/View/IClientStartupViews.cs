using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.ClientStartup.View
{
    /// <summary>The installation selection's view, as the container resolves it.</summary>
    public interface IInstallationSelectionView : IView
    {
    }

    /// <summary>The terminal type choice's view, as the container resolves it.</summary>
    public interface ISelectTerminalTypeView : IView
    {
    }

    /// <summary>The log-in's view, as the container resolves it.</summary>
    public interface IAuthenticationView : IView
    {
    }

    /// <summary>The framework loading screen's view, as the container resolves it.</summary>
    public interface IFrameworkLoadingView : IView
    {
    }
}
