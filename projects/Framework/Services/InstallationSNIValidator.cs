/*
 * Fails validation only when the installation's SNI is null, and any non-null value passes. Unlike
 * the caption check, it does not reject empty values.
 */
namespace ALNEVIO.RSProduction.Framework.Services
{
    public class InstallationSNIValidator : ConfigurationValidatorBase
    {
        public InstallationSNIValidator(Data.Model.IDataModel model, UI.Model.IEnvironment environment, params ConfigurationSections[] sections) : base(model, environment, sections)
        {
        }

        public override IValidatorResult IsValid()
        {
            if (Environment.Installation.SNI == null)
            {
                return new ValidatorResult(false, "No SNI");
            }
            else
            {
                return new ValidatorResult(true, "");
            }
        }
    }
}
