/*
 * Passes only when the data model holds at least one RSScheduleTemplate item. Otherwise it fails
 * with a message.
 */
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class  SchedulingExistsValidator: ConfigurationValidatorBase
    {
        public SchedulingExistsValidator(Data.Model.IDataModel model, UI.Model.IEnvironment environment, params ConfigurationSections[] sections) : base(model, environment, sections)
        {
        }

        public override IValidatorResult IsValid()
        {
            // Any stops at the first template found, so the item sequence is not read in full.
            if (Model.GetItems(DataRepositoryShared.RSEntityTypes.RSScheduleTemplate).Cast<object>().Any() == false){
                return new ValidatorResult(false, "No RSScheduleTemplates");
            }
            return new ValidatorResult(true, "");
        }
    }
}
