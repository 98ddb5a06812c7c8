/*
 * Immutable validation outcome: a validity flag plus a description that defaults to an empty
 * string.
 */
namespace ALNEVIO.RSProduction.Framework.Services
{
    public class ValidatorResult : IValidatorResult
    {
        public ValidatorResult(bool isValid, string resultDescription = "")
        {
            IsValid = isValid;
            ResultDescription = resultDescription;
        }

        public bool IsValid { get; }

        public string ResultDescription { get; }
    }
}
