/*
 * Reports the configuration as failing when the data model holds no items of the producing-unit
 * entity type, and as passing otherwise.
 */
namespace ALNEVIO.RSProduction.Framework.Services {
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using System.Linq;
    using DataRepositoryShared;

    public class MeasurePointExistsValidator : ConfigurationValidatorBase {
        public MeasurePointExistsValidator(IDataModel model, IEnvironment environment, params ConfigurationSections[] sections) :
            base(model, environment, sections) { }

        public override IValidatorResult IsValid() {
            // Any() stops at the first item found, so one producing unit is enough to pass, even
            // though the failure text speaks of measure points.
            if (!Model.GetItems(RSEntityTypes.RSProducingUnit, true).Any()) {
                return new ValidatorResult(false, "No measure points");
            }

            return new ValidatorResult(true, "");
        }
    }
}
