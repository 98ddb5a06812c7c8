using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// Configuration service that runs a fixed set of validators and reads or writes Operator Tools
    /// settings, preferring a page's own entries and a producing-unit override.
    /// </summary>
    public class ConfigService : IConfigService
    {
        private readonly IDataModel model;
        private readonly List<IConfigurationValidator> configurationValidators = new List<IConfigurationValidator>();
        /// <summary>
        /// Validators are added in this order, so results come back in this order when all sections
        /// are checked.
        /// </summary>
        public ConfigService(IDataModel model, IEnvironment environment)
        {
            this.model = model;
            configurationValidators.Add(new MeasurePointExistsValidator(model, environment, ConfigurationSections.RsOperator, ConfigurationSections.OperatorTools));
            configurationValidators.Add(new MeasurePointNameValidator(model, environment, ConfigurationSections.RsOperator, ConfigurationSections.OperatorTools));
            configurationValidators.Add(new InstallationNameValidator(model, environment, ConfigurationSections.RsOperator, ConfigurationSections.OperatorToolsInstallationNumber));
            configurationValidators.Add(new InstallationSNIValidator(model, environment, ConfigurationSections.RsOperator, ConfigurationSections.OperatorToolsInstallationNumber));
        }
        public IEnumerable<IValidatorResult> ValidateConfiguration(params ConfigurationSections[] configurationSections)
        {
            // An empty section list means every validator runs; otherwise only validators sharing
            // at least one requested section run.
            var validators = configurationSections.Length != 0 ?
                configurationValidators.Where(x => x.Sections.Overlaps(configurationSections)) :
                configurationValidators;
            // Lazy: IsValid runs when the result is enumerated, once per enumeration.
            return validators.Select(x => x.IsValid());
            
        }
        public IEnumerable<IValidatorResult> ValidateConfiguration(params IConfigurationValidator[] validators)
        {
            return validators.Select(x => x.IsValid());
        }

        public bool ConfigurationsAreValid(params ConfigurationSections[] configurationSections)
        {
            // All stops at the first invalid result, so later validators are not run.
            return ValidateConfiguration(configurationSections).All(x => x.IsValid);
        }

        public bool MissingConfig()
        {
            return true;
        }

        /// <summary>
        /// Retrieve the value for setting key. Only checks for overrides if produc
        /// unit is specified, and even if it is specified it only has to be accurate
        /// if we have more than one possible configuration (unique keys). This should
        /// only be the case on old tree configs. We should never have 2 keys with the same
        /// name for a single page, unless one of them has an override. So even if actual
        /// unit is either not provided, or is not accurate, we'll still be able to find
        /// the correct value for configurations with a single entry.
        /// </summary>
        /// <param name="key">Configuration setting key.</param>
        /// <param name="producingUnit">Producing unit name (has to exist, not fully-qualified name).</param>
        public string GetConfigValue(dynamic page, string key, dynamic producingUnit)
        {
            string retval=key;
            dynamic value = null;
            if (page != null)
            {
                // A page entry with the key wins over the shared settings entry.
                value = ((IEnumerable<dynamic>)page.GetReferenceInfo("Configurations").Items).FirstOrDefault(c => c.Key == key);
            }

            if (value == null)
            {
                // Shared settings are searched only when no page was given or the page has no
                // entry with this key.
                value = model.GetItems(RSEntityTypes.RSOperatorToolsConfiguration, true).FirstOrDefault(c => ((dynamic)c).Key == key);
            }

            if(value!=null)
            {
                retval = value.Value;

                // Overrides are checked only when a unit is given; a null unit returns the base
                // value.
                if (producingUnit != null)
                {
                    var overrides = ((IRSProxyItem)value).GetReferenceInfo("Overrides").Items.Cast<dynamic>();
                    // Overrides without a producing unit are skipped; units are matched by ID and
                    // the first match wins.
                    dynamic overrideItem = overrides.FirstOrDefault(o => o.ProducingUnit != null && o.ProducingUnit.ID == producingUnit.ID);

                    if (overrideItem != null)
                    {
                        return overrideItem.Value;
                    }
                }

                return retval;
            }

            // An unknown key yields an empty string; retval's initial key value is never returned.
            return "";
        }

        /// <summary>
        /// Set Operator Tools configuration setting.
        /// </summary>
        /// <param name="key">Configuration setting key.</param>
        /// <param name="value">Configuration setting value.</param>
        public void SetConfigValue(string key, string value)
        {
            // Only updates an existing shared setting; an unknown key is silently ignored and
            // nothing is created.
            dynamic config = model.GetItems(RSEntityTypes.RSOperatorToolsConfiguration, true).FirstOrDefault(c => ((dynamic)c).Key == key);
            if (config != null)
            {
                config.Value = value;
                model.Save(config);
            }
        }
    }
}
