/*
 * Describes column and reference properties as types serializable by data contract. RSMetaProperty
 * holds the settings both kinds share, such as caption, data type, validations, security ID and
 * the disabled flag. RSMetaColumn and RSMetaReference add their own flags, formats and queries.
 * Each subclass has a Clone method that copies its scalar settings but gives the copy a fresh,
 * empty ValidationSettings list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class RSMetaProperty
{
    [DataMember]
    public long ID { get; set; }

    [DataMember]
    public string Caption { get; set; }

    [DataMember]
    public System.Guid DataType { get; set; }

    [DataMember]
    public List<RSValidation> ValidationSettings { get; set; }

    [DataMember]
    public long SecurityID { get; set; }

    [DataMember]
    public bool Disabled { get; set; }

    /// <summary>
    /// Hide has no DataMember attribute, so DataContractSerializer leaves it out and it exists only
    /// on the in-memory object.
    /// </summary>
    public bool Hide { get; set; }
}

[DataContract]
public class RSMetaColumn : RSMetaProperty
{
    [DataMember]
    public bool IsCaption { get; set; }

    [DataMember]
    public long ColumnType { get; set; }

    [DataMember]
    public bool Unique { get; set; }

    [DataMember]
    public bool Required { get; set; }

    /// <summary>
    /// Clone copies this reference as it is, so a mutable default object ends up shared between the
    /// original and the clone.
    /// </summary>
    [DataMember]
    public object DefaultValue { get; set; }

    [DataMember]
    public string Format { get; set; }

    [DataMember]
    public bool IsCalculated { get; set; }

    [DataMember]
    public string CalculationQuery { get; set; }

    [DataMember]
    public bool IsBaseColumn { get; set; }

    /// <summary>
    /// Copies every data-member setting of this column. ValidationSettings starts as a new empty
    /// list rather than a copy of the source's rules. Hide is not set, so it is false on the clone.
    /// </summary>
    public RSMetaColumn Clone()
    {
        return new RSMetaColumn
        {
            IsBaseColumn = this.IsBaseColumn,
            CalculationQuery = this.CalculationQuery,
            Caption = this.Caption,
            ColumnType = this.ColumnType,
            DataType = this.DataType,
            DefaultValue = this.DefaultValue,
            Disabled = this.Disabled,
            Format = this.Format,
            ID = this.ID,
            IsCalculated = this.IsCalculated,
            IsCaption = this.IsCaption,
            Required = this.Required,
            SecurityID = this.SecurityID,
            Unique = this.Unique,
            ValidationSettings = new List<RSValidation>()
        };
    }
}

[DataContract]
public class RSMetaReference : RSMetaProperty
{
    [DataMember]
    public bool BaseColumn { get; set; }

    [DataMember]
    public long ReferenceType { get; set; }

    [DataMember]
    public bool Unique { get; set; }

    [DataMember]
    public bool Required { get; set; }

    [DataMember]
    public string QueryString { get; set; }

    [DataMember]
    public bool IsReadonly { get; set; }

    [DataMember]
    public bool IsBaseReference { get; set; }

    [DataMember]
    public System.Guid ReferenceDataType { get; set; }

    [DataMember]
    public List<long> ReferenceRSItemID { get; set; }

    /// <summary>
    /// A null ReferenceRSItemID stays null on the clone. Otherwise the ID
    /// list is copied, so changing it on the clone leaves the original unchanged.
    /// </summary>
    public RSMetaReference Clone()
    {
        // As in RSMetaColumn.Clone, ValidationSettings is replaced by an empty list and Hide stays
        // false.
        return new RSMetaReference
        {
            BaseColumn = this.BaseColumn,
            Caption = this.Caption,
            DataType = this.DataType,
            Disabled = this.Disabled,
            ID = this.ID,
            IsBaseReference = this.IsBaseReference,
            IsReadonly = this.IsReadonly,
            QueryString = this.QueryString,
            ReferenceDataType = this.ReferenceDataType,
            ReferenceType = this.ReferenceType,
            Required = this.Required,
            SecurityID = this.SecurityID,
            Unique = this.Unique,
            ValidationSettings = new List<RSValidation>(),
            ReferenceRSItemID = this.ReferenceRSItemID == null ? null : new List<long>(this.ReferenceRSItemID)
        };
    }
}
