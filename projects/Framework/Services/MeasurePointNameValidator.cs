/*
 * Fails when any RSProducingUnit item in the data model has a null or empty caption. It passes
 * with an empty message otherwise, including when the model has no such items.
 */
using DataRepositoryShared;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class MeasurePointNameValidator : ConfigurationValidatorBase
    {
        public MeasurePointNameValidator(Data.Model.IDataModel model, UI.Model.IEnvironment environment, params ConfigurationSections[] sections) : base(model, environment, sections)
        {
        }

        public override IValidatorResult IsValid()
        {
            // The filter is deferred and Any stops at the first item without a caption, so the
            // items are not always all read.
            var measurePointsWithoutName = Model.GetItems(RSEntityTypes.RSProducingUnit).Where(x => string.IsNullOrEmpty(x.Caption));
            if (measurePointsWithoutName.Any())
            {
                return new ValidatorResult(false, "Measure points without name");
            }
            else
            {
                return new ValidatorResult(true, "");
            }
        }
    }
}
