/*
 * Defines plain data classes that describe validation rules, each with a property type and an
 * error message. Subclasses add length limits, a generic minimum and maximum, or a pattern string,
 * and no class checks or enforces anything itself.
 */
using System;
using System.ServiceModel;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class RSValidation
    {
        public Type PropertyType { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class RSRequiredValidation : RSValidation
    {
    }

    public class RSStringLengthValidation : RSValidation
    {
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
    }

    public class RSRangeValidation<T> : RSValidation
    {
        public T MinValue { get; set; }

        public T MaxValue { get; set; }
    }

    public class RSRegularExpressionValidation : RSValidation
    {
        public string Pattern { get; set; }
    }
}
