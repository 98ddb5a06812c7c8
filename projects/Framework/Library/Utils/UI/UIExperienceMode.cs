namespace Library.Utils.UI
{
    /// <summary>
    /// How much of the client an installation shows; read from the installation's number, with
    /// ClassicMode as the fallback. The advanced mode is the modern (tabbed) UI that the office
    /// tools module opens.
    /// </summary>
    public enum UIExperienceMode
    {
        ClassicMode,
        AdvancedMode,
        NonPrivateInstallationAdvancedAdmin,
        AllSuperAdminAdvanced,
        Modern = AdvancedMode
    }
}
