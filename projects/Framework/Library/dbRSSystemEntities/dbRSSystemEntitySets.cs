using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Library.dbRSSystemEntities
{
    /// <summary>
    /// There are no comments for dbRSSystemModel.FieldValuesLong in the schema.
    /// </summary>
    /// <KeyProperties>
    /// fieldDefinitionId
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesLong")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class FieldValuesLong : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FieldValuesLong object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesLong CreateFieldValuesLong(global::System.Guid fieldDefinitionId, global::System.Int64 value)
        {
            // The factory sets every non-nullable property, so an object built here passes the
            // schema's not-null rules before it is ever attached to a context.
            FieldValuesLong fieldValuesLong = new FieldValuesLong();
            fieldValuesLong.fieldDefinitionId = fieldDefinitionId;
            fieldValuesLong.value = value;
            return fieldValuesLong;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for fieldDefinitionId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            // Part of the entity key. With key properties only, the table holds at most one long
            // value per field definition.
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Assigning the same key again skips change tracking. Without this check,
                // re-setting the key on an attached entity would still report a change, and Entity
                // Framework rejects changes to key properties of tracked objects.
                if (_fieldDefinitionId != value)
                {
                    // The order matters. The partial hook runs while the old value is still
                    // stored. ReportPropertyChanging must come before the assignment so the state
                    // manager records the original value. ReportPropertyChanged then marks the
                    // property as modified.
                    OnfieldDefinitionIdChanging(value);
                    ReportPropertyChanging("fieldDefinitionId");
                    // For a value type, SetValidValue passes the value through unchanged. It is
                    // called anyway so every setter follows the same pattern.
                    _fieldDefinitionId = StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                    OnfieldDefinitionIdChanged();
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        /// <summary>
        /// If no other part of this partial class implements these hooks, the compiler removes both
        /// the declarations and their calls, so they cost nothing.
        /// </summary>
        partial void OnfieldDefinitionIdChanging(global::System.Guid value);
        partial void OnfieldDefinitionIdChanged();
    
        /// <summary>
        /// There are no comments for value in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 value
        {
            // Not a key, so there is no equality guard: assigning an unchanged value still marks
            // the property as modified and it is written on save.
            get
            {
                return _value;
            }
            set
            {
                // The same order as the key setter: hook, report changing, store, report changed,
                // hook.
                OnvalueChanging(value);
                ReportPropertyChanging("value");
                _value = StructuralObject.SetValidValue(value, "value");
                ReportPropertyChanged("value");
                OnvalueChanged();
            }
        }
        private global::System.Int64 _value;
        partial void OnvalueChanging(global::System.Int64 value);
        partial void OnvalueChanged();

        #endregion

    }
    
    /// <summary>
    /// There are no comments for dbRSSystemModel.FieldValuesNVarChar512 in the schema.
    /// </summary>
    /// <KeyProperties>
    /// fieldDefinitionId
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesNVarChar512")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class FieldValuesNVarChar512 : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FieldValuesNVarChar512 object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesNVarChar512 CreateFieldValuesNVarChar512(global::System.Guid fieldDefinitionId, global::System.String value)
        {
            // Passing a null value throws here, because the value setter rejects null.
            FieldValuesNVarChar512 fieldValuesNVarChar512 = new FieldValuesNVarChar512();
            fieldValuesNVarChar512.fieldDefinitionId = fieldDefinitionId;
            fieldValuesNVarChar512.value = value;
            return fieldValuesNVarChar512;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for fieldDefinitionId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            // The only key, so at most one short-text value is stored per field definition.
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Skips the key-change report when the same Guid is assigned again. This keeps an
                // attached entity from raising a key-modification error.
                if (_fieldDefinitionId != value)
                {
                    OnfieldDefinitionIdChanging(value);
                    ReportPropertyChanging("fieldDefinitionId");
                    _fieldDefinitionId = StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                    OnfieldDefinitionIdChanged();
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        partial void OnfieldDefinitionIdChanging(global::System.Guid value);
        partial void OnfieldDefinitionIdChanged();
    
        /// <summary>
        /// There are no comments for value in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String value
        {
            // The type name suggests a length limit, but neither this setter nor SetValidValue
            // checks the length. A string that is too long is only rejected by the database when
            // it is saved.
            get
            {
                return _value;
            }
            set
            {
                OnvalueChanging(value);
                ReportPropertyChanging("value");
                // The false argument marks the property as non-nullable, so assigning null throws
                // a ConstraintException instead of storing it.
                _value = StructuralObject.SetValidValue(value, false, "value");
                ReportPropertyChanged("value");
                OnvalueChanged();
            }
        }
        private global::System.String _value;
        partial void OnvalueChanging(global::System.String value);
        partial void OnvalueChanged();

        #endregion

    }
    
    /// <summary>
    /// There are no comments for dbRSSystemModel.FieldValuesNVarCharMax in the schema.
    /// </summary>
    /// <KeyProperties>
    /// fieldDefinitionId
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesNVarCharMax")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class FieldValuesNVarCharMax : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new FieldValuesNVarCharMax object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesNVarCharMax CreateFieldValuesNVarCharMax(global::System.Guid fieldDefinitionId, global::System.String value)
        {
            // A null value throws here, because the value setter rejects null. An empty string is
            // accepted.
            FieldValuesNVarCharMax fieldValuesNVarCharMax = new FieldValuesNVarCharMax();
            fieldValuesNVarCharMax.fieldDefinitionId = fieldDefinitionId;
            fieldValuesNVarCharMax.value = value;
            return fieldValuesNVarCharMax;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for fieldDefinitionId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            // The only key, so each field definition has at most one long-text value in this
            // table.
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Avoids reporting a key change when the value is unchanged, which attached
                // entities would reject.
                if (_fieldDefinitionId != value)
                {
                    OnfieldDefinitionIdChanging(value);
                    ReportPropertyChanging("fieldDefinitionId");
                    _fieldDefinitionId = StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                    OnfieldDefinitionIdChanged();
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        partial void OnfieldDefinitionIdChanging(global::System.Guid value);
        partial void OnfieldDefinitionIdChanged();
    
        /// <summary>
        /// There are no comments for value in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String value
        {
            // Non-key setter: it always reports a change, even when the text is identical.
            get
            {
                return _value;
            }
            set
            {
                OnvalueChanging(value);
                ReportPropertyChanging("value");
                // Non-nullable: assigning null throws a ConstraintException. An empty string
                // passes.
                _value = StructuralObject.SetValidValue(value, false, "value");
                ReportPropertyChanged("value");
                OnvalueChanged();
            }
        }
        private global::System.String _value;
        partial void OnvalueChanging(global::System.String value);
        partial void OnvalueChanged();

        #endregion

    }
    
    /// <summary>
    /// There are no comments for dbRSSystemModel.Module in the schema.
    /// </summary>
    /// <KeyProperties>
    /// id
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="Module")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Module : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Module object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="moduleName">Initial value of the moduleName property.</param>
        /// <param name="moduleVersion">Initial value of the moduleVersion property.</param>
        /// <param name="addedDate">Initial value of the addedDate property.</param>
        /// <param name="addedBy">Initial value of the addedBy property.</param>
        /// <param name="moduleData">Initial value of the moduleData property.</param>
        public static Module CreateModule(global::System.Guid id, global::System.String moduleName, global::System.String moduleVersion, global::System.DateTime addedDate, global::System.Guid addedBy, global::System.String moduleData)
        {
            // All six values are required. A null moduleName, moduleVersion or moduleData throws
            // before the object is returned.
            Module module = new Module();
            module.id = id;
            module.moduleName = moduleName;
            module.moduleVersion = moduleVersion;
            module.addedDate = addedDate;
            module.addedBy = addedBy;
            module.moduleData = moduleData;
            return module;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid id
        {
            // The single key. moduleName and moduleVersion are not keys, so this class does
            // nothing to stop two modules with the same name and version.
            get
            {
                return _id;
            }
            set
            {
                // Re-assigning the same id is ignored, so the factory and deserialization do not
                // trip the key-change check.
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Guid _id;
        partial void OnidChanging(global::System.Guid value);
        partial void OnidChanged();
    
        /// <summary>
        /// There are no comments for moduleName in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String moduleName
        {
            get
            {
                return _moduleName;
            }
            // A null name throws a ConstraintException. Every assignment, even one with the same
            // text, marks the property as modified.
            set
            {
                OnmoduleNameChanging(value);
                ReportPropertyChanging("moduleName");
                _moduleName = StructuralObject.SetValidValue(value, false, "moduleName");
                ReportPropertyChanged("moduleName");
                OnmoduleNameChanged();
            }
        }
        private global::System.String _moduleName;
        partial void OnmoduleNameChanging(global::System.String value);
        partial void OnmoduleNameChanged();
    
        /// <summary>
        /// There are no comments for moduleVersion in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String moduleVersion
        {
            get
            {
                return _moduleVersion;
            }
            // The version is kept as free text, with no format check here. Comparing versions as
            // strings is ordinal, not numeric: for example, "10" sorts before "9".
            set
            {
                OnmoduleVersionChanging(value);
                ReportPropertyChanging("moduleVersion");
                _moduleVersion = StructuralObject.SetValidValue(value, false, "moduleVersion");
                ReportPropertyChanged("moduleVersion");
                OnmoduleVersionChanged();
            }
        }
        private global::System.String _moduleVersion;
        partial void OnmoduleVersionChanging(global::System.String value);
        partial void OnmoduleVersionChanged();
    
        /// <summary>
        /// There are no comments for addedDate in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime addedDate
        {
            get
            {
                return _addedDate;
            }
            // The DateTime is stored exactly as given, with no conversion to UTC or local time.
            // Callers must decide which Kind they store.
            set
            {
                OnaddedDateChanging(value);
                ReportPropertyChanging("addedDate");
                _addedDate = StructuralObject.SetValidValue(value, "addedDate");
                ReportPropertyChanged("addedDate");
                OnaddedDateChanged();
            }
        }
        private global::System.DateTime _addedDate;
        partial void OnaddedDateChanging(global::System.DateTime value);
        partial void OnaddedDateChanged();
    
        /// <summary>
        /// There are no comments for addedBy in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid addedBy
        {
            get
            {
                return _addedBy;
            }
            // addedBy is a plain Guid with no navigation property, so this class does not check
            // that it matches any other record.
            set
            {
                OnaddedByChanging(value);
                ReportPropertyChanging("addedBy");
                _addedBy = StructuralObject.SetValidValue(value, "addedBy");
                ReportPropertyChanged("addedBy");
                OnaddedByChanged();
            }
        }
        private global::System.Guid _addedBy;
        partial void OnaddedByChanging(global::System.Guid value);
        partial void OnaddedByChanged();
    
        /// <summary>
        /// There are no comments for moduleData in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String moduleData
        {
            get
            {
                return _moduleData;
            }
            // moduleData is required: null throws. The content is stored whole as a string.
            set
            {
                OnmoduleDataChanging(value);
                ReportPropertyChanging("moduleData");
                _moduleData = StructuralObject.SetValidValue(value, false, "moduleData");
                ReportPropertyChanged("moduleData");
                OnmoduleDataChanged();
            }
        }
        private global::System.String _moduleData;
        partial void OnmoduleDataChanging(global::System.String value);
        partial void OnmoduleDataChanged();

        #endregion

    }
    
    /// <summary>
    /// There are no comments for dbRSSystemModel.ReferenceLink in the schema.
    /// </summary>
    /// <KeyProperties>
    /// referenceDefinitionId, referenceId
    /// </KeyProperties>
    [EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="ReferenceLink")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ReferenceLink : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ReferenceLink object.
        /// </summary>
        /// <param name="referenceDefinitionId">Initial value of the referenceDefinitionId property.</param>
        /// <param name="referenceId">Initial value of the referenceId property.</param>
        public static ReferenceLink CreateReferenceLink(global::System.Guid referenceDefinitionId, global::System.Guid referenceId)
        {
            // Both key parts must be set. Two links with the same pair collide as the same entity.
            ReferenceLink referenceLink = new ReferenceLink();
            referenceLink.referenceDefinitionId = referenceDefinitionId;
            referenceLink.referenceId = referenceId;
            return referenceLink;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for referenceDefinitionId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid referenceDefinitionId
        {
            // The first half of the composite key. Neither half identifies a link by itself.
            get
            {
                return _referenceDefinitionId;
            }
            set
            {
                // The guard prevents a key-change error when the same value is assigned to an
                // attached link.
                if (_referenceDefinitionId != value)
                {
                    OnreferenceDefinitionIdChanging(value);
                    ReportPropertyChanging("referenceDefinitionId");
                    _referenceDefinitionId = StructuralObject.SetValidValue(value, "referenceDefinitionId");
                    ReportPropertyChanged("referenceDefinitionId");
                    OnreferenceDefinitionIdChanged();
                }
            }
        }
        private global::System.Guid _referenceDefinitionId;
        partial void OnreferenceDefinitionIdChanging(global::System.Guid value);
        partial void OnreferenceDefinitionIdChanged();
    
        /// <summary>
        /// There are no comments for referenceId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid referenceId
        {
            // The second half of the composite key. Each referenceId can appear once per
            // referenceDefinitionId.
            get
            {
                return _referenceId;
            }
            set
            {
                // As above: an unchanged Guid is not reported, so re-assigning the key does no
                // harm.
                if (_referenceId != value)
                {
                    OnreferenceIdChanging(value);
                    ReportPropertyChanging("referenceId");
                    _referenceId = StructuralObject.SetValidValue(value, "referenceId");
                    ReportPropertyChanged("referenceId");
                    OnreferenceIdChanged();
                }
            }
        }
        private global::System.Guid _referenceId;
        partial void OnreferenceIdChanging(global::System.Guid value);
        partial void OnreferenceIdChanged();

        #endregion

    }

 
}
