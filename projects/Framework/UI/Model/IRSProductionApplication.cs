namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    /// <summary>
    /// The running client application, as the framework asks it to show a prompt, close or restart
    /// (the client's start registers it; the framework module registers the IO metric client and
    /// power calculator only when it is missing).
    /// </summary>
    public interface IRSProductionApplication
    {
        void ShowMessagePrompt(string caption, string message);

        void CloseApplication(bool option);

        void RestartApplication(bool option1, int seconds, bool option2, string argument1, string argument2, string argument3, string argument4, string argument5);
    }
}
