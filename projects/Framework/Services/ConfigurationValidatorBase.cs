/*
 * Base for configuration checks. Each subclass receives the data model, the environment and the
 * configuration sections it covers, and implements IsValid to return a pass or fail result with a
 * message.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public abstract class ConfigurationValidatorBase : IConfigurationValidator
    {
        public IDataModel Model { get; }

        public HashSet<ConfigurationSections> Sections { get; set; } = new HashSet<ConfigurationSections>();
        public IEnvironment Environment { get; }

        /// <summary>
        /// A null model or environment throws ArgumentNullException. The sections array is copied
        /// into a set, so a section passed twice is stored once.
        /// </summary>
        protected ConfigurationValidatorBase(IDataModel model,IEnvironment environment, params ConfigurationSections[] sections)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            Environment = environment ?? throw new ArgumentNullException(nameof(environment));
            this.Sections = new HashSet<ConfigurationSections>(sections);
        }


        public abstract IValidatorResult IsValid();
    }
}
