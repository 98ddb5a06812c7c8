/*
 * Declares the contract for the office tools module, adding switches between classic and modern UI
 * and a shutdown call.
 */
namespace ALNEVIO.RSProduction.Framework {
	public interface IOfficeToolsModule : IRSModule {
        void SwitchToClassicUI();
        void SwitchToModernUI();
        void Shutdown();
	}
}
