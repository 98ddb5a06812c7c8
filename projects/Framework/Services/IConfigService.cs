namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// Reads and writes the Operator Tools configuration settings.
    /// </summary>
    public interface IConfigService
    {
        bool MissingConfig();
        string GetConfigValue(dynamic page, string key, dynamic producingUnit);
        void SetConfigValue(string key, string value);
        System.Collections.Generic.IEnumerable<IValidatorResult> ValidateConfiguration(params IConfigurationValidator[] validators);
    }
}
