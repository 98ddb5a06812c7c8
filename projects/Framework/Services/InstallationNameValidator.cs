/*
 * Fails validation when the installation caption in the environment is null or empty. Otherwise it
 * passes with an empty message.
 */
namespace ALNEVIO.RSProduction.Framework.Services
{
    public class InstallationNameValidator: ConfigurationValidatorBase
    {
        public InstallationNameValidator(Data.Model.IDataModel model, UI.Model.IEnvironment environment, params ConfigurationSections[] sections):base(model, environment, sections)
        {
        }

        public override IValidatorResult IsValid()
        {
            // Installation is dereferenced directly, so a null Installation throws instead of
            // returning a failed result.
            if (string.IsNullOrEmpty(Environment.Installation.Caption)){
                return new ValidatorResult(false, "No caption");
            }
            else
            {
                return new ValidatorResult(true, "");
            }
        }
    }
}
