namespace Library.Utils.UI
{
    /// <summary>
    /// How much of the client an installation shows; read from the installation's number, with
    /// ClassicMode as the fallback.
    /// </summary>
    public enum UIExperienceMode
    {
        ClassicMode,
        Modern,
        AdvancedMode,
        NonPrivateInstallationAdvancedAdmin,
        AllSuperAdminAdvanced
    }
}
