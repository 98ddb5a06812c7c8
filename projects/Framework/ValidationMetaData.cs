/*
 * Defines validation rules as data-contract types. RSValidation carries the property type and
 * error message, and each subclass adds its own limits: a minimum and maximum string length, a
 * generic minimum and maximum value, or a regular-expression pattern.
 */
using System.Runtime.Serialization;

[DataContract]
public class RSValidation
{
    [DataMember]
    public System.Type PropertyType { get; set; }

    [DataMember]
    public string ErrorMessage { get; set; }
}

[DataContract]
public class RSRequiredValidation : RSValidation
{
}

[DataContract]
public class RSStringLengthValidation : RSValidation
{
    [DataMember]
    public int MinLength { get; set; }

    [DataMember]
    public int MaxLength { get; set; }
}

[DataContract]
public class RSRangeValidation<T> : RSValidation
{
    [DataMember]
    public T MinValue { get; set; }

    [DataMember]
    public T MaxValue { get; set; }
}

[DataContract]
public class RSRegularExpressionValidation : RSValidation
{
    [DataMember]
    public string Pattern { get; set; }
}
