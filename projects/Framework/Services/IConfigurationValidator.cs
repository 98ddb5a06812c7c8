using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// The parts of the configuration a validator checks (ConfigService picks validators by them).
    /// </summary>
    public enum ConfigurationSections
    {
        RsOperator,
        OperatorTools,
        OperatorToolsInstallationNumber
    }

    /// <summary>
    /// One configuration check, run by ConfigService for the sections it belongs to.
    /// </summary>
    public interface IConfigurationValidator
    {
        HashSet<ConfigurationSections> Sections { get; set; }

        IValidatorResult IsValid();
    }

    /// <summary>
    /// The outcome of a configuration check and its description.
    /// </summary>
    public interface IValidatorResult
    {
        bool IsValid { get; }

        string ResultDescription { get; }
    }
}
