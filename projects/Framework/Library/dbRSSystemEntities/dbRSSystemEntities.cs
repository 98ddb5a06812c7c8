/*
 * Maps rows of the dbRSSystemModel onto EntityObject subclasses. Each class has a Guid key, a
 * static Create factory that fills its non-nullable properties, and properties whose setters pass
 * every write through the change tracker. A setter calls ReportPropertyChanging, then validates
 * and stores the value with StructuralObject.SetValidValue, then calls ReportPropertyChanged; this
 * lets an attached context take the original value and mark the property modified before
 * SaveChanges. Key setters skip all three steps when the new value equals the current one. The
 * value classes pair a field definition id, which is their whole key, with one typed value.
 */
namespace Library.dbRSSystemEntities
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="CustomFieldDefinition")]
    public class CustomFieldDefinition : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new CustomFieldDefinition object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="entityTypeId">Initial value of the entityTypeId property.</param>
        /// <param name="dataTypeId">Initial value of the dataTypeId property.</param>
        /// <param name="caption">Initial value of the caption property.</param>
        /// <param name="isCaption">Initial value of the isCaption property.</param>
        /// <param name="isRequired">Initial value of the isRequired property.</param>
        /// <param name="isUnique">Initial value of the isUnique property.</param>
        /// <param name="isCalculatedField">Initial value of the isCalculatedField property.</param>
        /// <param name="disabled">Initial value of the disabled property.</param>
        public static CustomFieldDefinition CreateCustomFieldDefinition(global::System.Guid id, global::System.Guid entityTypeId, global::System.Guid dataTypeId, global::System.String caption, global::System.Boolean isCaption, global::System.Boolean isRequired, global::System.Boolean isUnique, global::System.Boolean isCalculatedField, global::System.Boolean disabled)
        {
            // Values go in through the public setters rather than the backing fields, so each is
            // checked by SetValidValue. A null caption therefore throws a ConstraintException
            // here, not later at SaveChanges. calculationQuery is not a parameter because it may
            // be null, so it stays null until set.
            CustomFieldDefinition customFieldDefinition = new CustomFieldDefinition();
            customFieldDefinition.id = id;
            customFieldDefinition.entityTypeId = entityTypeId;
            customFieldDefinition.dataTypeId = dataTypeId;
            // If caption is null, the exception is thrown here, after id and the two type ids are
            // already set, and the half-built object is never returned.
            customFieldDefinition.caption = caption;
            customFieldDefinition.isCaption = isCaption;
            customFieldDefinition.isRequired = isRequired;
            customFieldDefinition.isUnique = isUnique;
            customFieldDefinition.isCalculatedField = isCalculatedField;
            customFieldDefinition.disabled = disabled;
            // The returned object is detached. It is saved only after being added to a context,
            // for example through AddToCustomFieldDefinitions.
            return customFieldDefinition;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id
        {
            get
            {
                return _id;
            }
            set
            {
                // id is the entity key, and this guard makes assigning the value it already holds
                // a no-op. Entity Framework refuses a different value on an entity a context is
                // tracking, because a tracked entity's key cannot change. Set the key before
                // attaching or adding the object.
                if (_id != value)
                {
                    // Changing must run before the field is written so the tracker can capture the
                    // original value, and Changed must run after, to record the modification.
                    // Entity Framework rejects a Changed call that has no Changing before it.
                    ReportPropertyChanging("id");
                    // For a Guid, SetValidValue returns the value unchanged, so this line only
                    // stores it. The overload that can reject input is the string one used by
                    // caption.
                    _id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                }
            }
        }
        /// <summary>
        /// Writing this field directly skips both Report calls, so an attached context would not
        /// see the change and SaveChanges would not save it. Assign through id instead.
        /// </summary>
        private global::System.Guid _id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid entityTypeId
        {
            get
            {
                return _entityTypeId;
            }
            set
            {
                // Unlike the key setter, this one has no equality guard. Even assigning the
                // current value reports a change to the tracker.
                ReportPropertyChanging("entityTypeId");
                _entityTypeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "entityTypeId");
                ReportPropertyChanged("entityTypeId");
            }
        }
        /// <summary>
        /// A plain Guid with no navigation property in this class, so loading the row it points to
        /// is up to the calling code.
        /// </summary>
        private global::System.Guid _entityTypeId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid dataTypeId
        {
            get
            {
                return _dataTypeId;
            }
            set
            {
                ReportPropertyChanging("dataTypeId");
                // Follows the same unguarded pattern as entityTypeId. A value set on a new object
                // is sent as-is at SaveChanges, with no check in this class beyond the type.
                _dataTypeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "dataTypeId");
                ReportPropertyChanged("dataTypeId");
            }
        }
        private global::System.Guid _dataTypeId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String caption
        {
            get
            {
                return _caption;
            }
            set
            {
                ReportPropertyChanging("caption");
                // The false argument marks caption as non-nullable, matching IsNullable=false
                // above. A null throws a ConstraintException, so the factory and every later
                // assignment need a non-null string.
                _caption = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false, "caption");
                ReportPropertyChanged("caption");
            }
        }
        /// <summary>
        /// A new object holds null here until the factory or the setter fills it. Reading caption
        /// before then returns null even though the column is non-nullable.
        /// </summary>
        private global::System.String _caption;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isCaption
        {
            get
            {
                return _isCaption;
            }
            set
            {
                ReportPropertyChanging("isCaption");
                // A Boolean cannot be null, so SetValidValue passes the value through. The only
                // effect of this block beyond storing the value is the change notification around
                // it.
                _isCaption = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isCaption");
                ReportPropertyChanged("isCaption");
            }
        }
        private global::System.Boolean _isCaption;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                ReportPropertyChanging("isRequired");
                // isRequired is only stored. No setter in this class reads it, so enforcing it
                // falls to code that inspects the definition.
                _isRequired = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isRequired");
                ReportPropertyChanged("isRequired");
            }
        }
        private global::System.Boolean _isRequired;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isUnique
        {
            get
            {
                return _isUnique;
            }
            set
            {
                ReportPropertyChanging("isUnique");
                // Only the flag is stored. No uniqueness check runs in this class, so any such
                // rule must be applied by code that reads the flag.
                _isUnique = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isUnique");
                ReportPropertyChanged("isUnique");
            }
        }
        private global::System.Boolean _isUnique;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isCalculatedField
        {
            get
            {
                return _isCalculatedField;
            }
            set
            {
                ReportPropertyChanging("isCalculatedField");
                // Stored independently of calculationQuery. Nothing here requires a query when
                // this flag is true or clears the query when it is false.
                _isCalculatedField = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isCalculatedField");
                ReportPropertyChanged("isCalculatedField");
            }
        }
        private global::System.Boolean _isCalculatedField;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String calculationQuery
        {
            get
            {
                return _calculationQuery;
            }
            set
            {
                ReportPropertyChanging("calculationQuery");
                // The true argument lets null through, matching IsNullable=true. That is why this
                // is the only property of the class the factory does not take.
                _calculationQuery = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true, "calculationQuery");
                ReportPropertyChanged("calculationQuery");
            }
        }
        private global::System.String _calculationQuery;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean disabled
        {
            get
            {
                return _disabled;
            }
            set
            {
                ReportPropertyChanging("disabled");
                // The factory takes disabled as a required argument, so a definition it creates
                // never relies on the field's default of false.
                _disabled = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "disabled");
                ReportPropertyChanged("disabled");
            }
        }
        private global::System.Boolean _disabled;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="CustomReferenceDefinition")]
    public class CustomReferenceDefinition : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new CustomReferenceDefinition object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="referenceType">Initial value of the referenceType property.</param>
        /// <param name="parentCaption">Initial value of the parentCaption property.</param>
        /// <param name="childCaption">Initial value of the childCaption property.</param>
        /// <param name="isReadOnly">Initial value of the isReadOnly property.</param>
        /// <param name="isRequired">Initial value of the isRequired property.</param>
        /// <param name="isUnique">Initial value of the isUnique property.</param>
        /// <param name="disabled">Initial value of the disabled property.</param>
        /// <param name="sourceReferenceId">Initial value of the sourceReferenceId property.</param>
        /// <param name="destinationReferenceId">Initial value of the destinationReferenceId property.</param>
        public static CustomReferenceDefinition CreateCustomReferenceDefinition(global::System.Guid id, global::System.Int64 referenceType, global::System.String parentCaption, global::System.String childCaption, global::System.Boolean isReadOnly, global::System.Boolean isRequired, global::System.Boolean isUnique, global::System.Boolean disabled, global::System.Guid sourceReferenceId, global::System.Guid destinationReferenceId)
        {
            // Every property of this class is non-nullable, so the factory takes all ten and sets
            // each one through its setter. A null parentCaption or childCaption throws a
            // ConstraintException before the object is returned.
            CustomReferenceDefinition customReferenceDefinition = new CustomReferenceDefinition();
            customReferenceDefinition.id = id;
            customReferenceDefinition.referenceType = referenceType;
            customReferenceDefinition.parentCaption = parentCaption;
            customReferenceDefinition.childCaption = childCaption;
            customReferenceDefinition.isReadOnly = isReadOnly;
            customReferenceDefinition.isRequired = isRequired;
            customReferenceDefinition.isUnique = isUnique;
            customReferenceDefinition.disabled = disabled;
            customReferenceDefinition.sourceReferenceId = sourceReferenceId;
            // The two reference Guids are set after the string captions, so a null caption throws
            // before these are assigned.
            customReferenceDefinition.destinationReferenceId = destinationReferenceId;
            return customReferenceDefinition;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id
        {
            get
            {
                return _id;
            }
            set
            {
                // Uses the same key guard as the other classes. An equal value returns early with
                // no notification, and Entity Framework refuses a new key on a tracked entity.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Guid _id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int64 referenceType
        {
            get
            {
                return _referenceType;
            }
            set
            {
                ReportPropertyChanging("referenceType");
                // referenceType is a 64-bit integer. Any meaning of its values lies outside this
                // class, which stores whatever number it is given.
                _referenceType = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "referenceType");
                ReportPropertyChanged("referenceType");
            }
        }
        private global::System.Int64 _referenceType;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String parentCaption
        {
            get
            {
                return _parentCaption;
            }
            set
            {
                ReportPropertyChanging("parentCaption");
                // parentCaption and childCaption are both passed with false, so each rejects null
                // with a ConstraintException, checked independently of the other.
                _parentCaption = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false, "parentCaption");
                ReportPropertyChanged("parentCaption");
            }
        }
        private global::System.String _parentCaption;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String childCaption
        {
            get
            {
                return _childCaption;
            }
            set
            {
                ReportPropertyChanging("childCaption");
                _childCaption = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false, "childCaption");
                ReportPropertyChanged("childCaption");
            }
        }
        private global::System.String _childCaption;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                ReportPropertyChanging("isReadOnly");
                // isReadOnly is only a stored flag. No setter in this class consults it, so it
                // does not block writes to this object's own properties.
                _isReadOnly = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isReadOnly");
                ReportPropertyChanged("isReadOnly");
            }
        }
        private global::System.Boolean _isReadOnly;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isRequired
        {
            get
            {
                return _isRequired;
            }
            set
            {
                ReportPropertyChanging("isRequired");
                // This is the same stored-only flag as in CustomFieldDefinition. The two classes
                // keep separate isRequired, isUnique and disabled values with no link between
                // them.
                _isRequired = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isRequired");
                ReportPropertyChanged("isRequired");
            }
        }
        private global::System.Boolean _isRequired;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean isUnique
        {
            get
            {
                return _isUnique;
            }
            set
            {
                ReportPropertyChanging("isUnique");
                _isUnique = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "isUnique");
                ReportPropertyChanged("isUnique");
            }
        }
        private global::System.Boolean _isUnique;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean disabled
        {
            get
            {
                return _disabled;
            }
            set
            {
                ReportPropertyChanging("disabled");
                _disabled = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "disabled");
                ReportPropertyChanged("disabled");
            }
        }
        /// <summary>
        /// The backing fields are private and written only by their setters, so the change tracker
        /// sees every edit made through this class's public surface.
        /// </summary>
        private global::System.Boolean _disabled;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid sourceReferenceId
        {
            get
            {
                return _sourceReferenceId;
            }
            set
            {
                ReportPropertyChanging("sourceReferenceId");
                // sourceReferenceId and destinationReferenceId are plain Guid columns with no
                // navigation properties here. Each setter reports only its own change, so updating
                // one leaves the other untouched.
                _sourceReferenceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "sourceReferenceId");
                ReportPropertyChanged("sourceReferenceId");
            }
        }
        private global::System.Guid _sourceReferenceId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid destinationReferenceId
        {
            get
            {
                return _destinationReferenceId;
            }
            set
            {
                ReportPropertyChanging("destinationReferenceId");
                // Like the other non-key setters, assigning destinationReferenceId reports a
                // change even when the Guid is the one already stored.
                _destinationReferenceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "destinationReferenceId");
                ReportPropertyChanged("destinationReferenceId");
            }
        }
        private global::System.Guid _destinationReferenceId;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="EntityInstance")]
    public class EntityInstance : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new EntityInstance object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="entityTypeId">Initial value of the entityTypeId property.</param>
        public static EntityInstance CreateEntityInstance(global::System.Guid id, global::System.Guid entityTypeId)
        {
            // This class has only id and entityTypeId, so the factory fills the whole object.
            EntityInstance entityInstance = new EntityInstance();
            entityInstance.id = id;
            entityInstance.entityTypeId = entityTypeId;
            // entityInstance is detached here. AddToEntityInstances or EntityInstances.AddObject
            // puts it in the Added state.
            return entityInstance;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id
        {
            get
            {
                return _id;
            }
            set
            {
                // Guarded like every key in these classes. A repeated value is ignored, and a
                // changed key must be set before the instance is attached or added.
                if (_id != value)
                {
                    ReportPropertyChanging("id");
                    _id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "id");
                    ReportPropertyChanged("id");
                }
            }
        }
        private global::System.Guid _id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid entityTypeId
        {
            get
            {
                return _entityTypeId;
            }
            set
            {
                // entityTypeId is not part of the key, so it can change on a tracked instance. The
                // change is reported and written at the next SaveChanges.
                ReportPropertyChanging("entityTypeId");
                _entityTypeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "entityTypeId");
                ReportPropertyChanged("entityTypeId");
            }
        }
        private global::System.Guid _entityTypeId;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesBool")]
    public class FieldValuesBool : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new FieldValuesBool object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesBool CreateFieldValuesBool(global::System.Guid fieldDefinitionId, global::System.Boolean value)
        {
            // The factory takes the key and the value. As with every factory here, it returns a
            // detached object that is saved only after being added to a context.
            FieldValuesBool fieldValuesBool = new FieldValuesBool();
            fieldValuesBool.fieldDefinitionId = fieldDefinitionId;
            fieldValuesBool.value = value;
            return fieldValuesBool;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // fieldDefinitionId is the whole key of this class. Within one context, only one
                // FieldValuesBool per field definition id can be tracked, and adding a second with
                // the same id fails.
                if (_fieldDefinitionId != value)
                {
                    ReportPropertyChanging("fieldDefinitionId");
                    // The string passed to both Report calls and to SetValidValue must match the
                    // model's property name exactly, or the tracker cannot find the member.
                    _fieldDefinitionId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean value
        {
            get
            {
                return _value;
            }
            set
            {
                ReportPropertyChanging("value");
                // Inside this setter, value is the setter's incoming argument, which hides the
                // property of the same name. SetValidValue therefore receives the new value, and
                // the result goes to _value.
                _value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "value");
                ReportPropertyChanged("value");
            }
        }
        /// <summary>
        /// Defaults to false until set. The factory always assigns it, but an object made with new
        /// FieldValuesBool() keeps false.
        /// </summary>
        private global::System.Boolean _value;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesDateTime")]
    public class FieldValuesDateTime : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new FieldValuesDateTime object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesDateTime CreateFieldValuesDateTime(global::System.Guid fieldDefinitionId, global::System.DateTime value)
        {
            // Has the same shape as CreateFieldValuesBool, but with a DateTime value. The DateTime
            // is stored exactly as given, Kind included, with no conversion in this class.
            FieldValuesDateTime fieldValuesDateTime = new FieldValuesDateTime();
            fieldValuesDateTime.fieldDefinitionId = fieldDefinitionId;
            fieldValuesDateTime.value = value;
            return fieldValuesDateTime;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Uses the same key guard as the other value classes. The key is fieldDefinitionId
                // alone, so one context can track only one DateTime value per field definition id.
                if (_fieldDefinitionId != value)
                {
                    ReportPropertyChanging("fieldDefinitionId");
                    _fieldDefinitionId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime value
        {
            get
            {
                return _value;
            }
            set
            {
                ReportPropertyChanging("value");
                // SetValidValue returns the DateTime unchanged, so this setter does no range or
                // time-zone check.
                _value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "value");
                ReportPropertyChanged("value");
            }
        }
        /// <summary>
        /// A new object holds DateTime.MinValue here until the factory or the setter assigns a
        /// value.
        /// </summary>
        private global::System.DateTime _value;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesDouble")]
    public class FieldValuesDouble : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new FieldValuesDouble object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesDouble CreateFieldValuesDouble(global::System.Guid fieldDefinitionId, global::System.Double value)
        {
            // Builds a double value row. The value is stored as given, so NaN or infinities reach
            // the tracker unchanged.
            FieldValuesDouble fieldValuesDouble = new FieldValuesDouble();
            fieldValuesDouble.fieldDefinitionId = fieldDefinitionId;
            fieldValuesDouble.value = value;
            return fieldValuesDouble;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Assigning the same key again is ignored. Any other change of key belongs before
                // the object is added to a context.
                if (_fieldDefinitionId != value)
                {
                    ReportPropertyChanging("fieldDefinitionId");
                    _fieldDefinitionId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Double value
        {
            get
            {
                return _value;
            }
            set
            {
                ReportPropertyChanging("value");
                // As in the other value classes, value here is the setter's incoming argument.
                // Every assignment reports a change, even one of an equal number.
                _value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "value");
                ReportPropertyChanged("value");
            }
        }
        /// <summary>
        /// Starts at 0 until the factory or the setter fills it.
        /// </summary>
        private global::System.Double _value;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="FieldValuesInt")]
    public class FieldValuesInt : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new FieldValuesInt object.
        /// </summary>
        /// <param name="fieldDefinitionId">Initial value of the fieldDefinitionId property.</param>
        /// <param name="value">Initial value of the value property.</param>
        public static FieldValuesInt CreateFieldValuesInt(global::System.Guid fieldDefinitionId, global::System.Int32 value)
        {
            // Builds an Int32 value row. SetValidValue returns an int unchanged, so there is no
            // range check beyond the type itself.
            FieldValuesInt fieldValuesInt = new FieldValuesInt();
            fieldValuesInt.fieldDefinitionId = fieldDefinitionId;
            fieldValuesInt.value = value;
            return fieldValuesInt;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid fieldDefinitionId
        {
            get
            {
                return _fieldDefinitionId;
            }
            set
            {
                // Uses the same single-column key as the other value classes. One context cannot
                // track two FieldValuesInt objects with the same field definition id.
                if (_fieldDefinitionId != value)
                {
                    ReportPropertyChanging("fieldDefinitionId");
                    _fieldDefinitionId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "fieldDefinitionId");
                    ReportPropertyChanged("fieldDefinitionId");
                }
            }
        }
        private global::System.Guid _fieldDefinitionId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 value
        {
            get
            {
                return _value;
            }
            set
            {
                ReportPropertyChanging("value");
                // Changing comes before the store and Changed follows it, as in every setter here.
                // Reordering them breaks how Entity Framework records the change.
                _value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, "value");
                ReportPropertyChanged("value");
            }
        }
        /// <summary>
        /// Writing _value directly bypasses change tracking, so only the value property should
        /// assign it.
        /// </summary>
        private global::System.Int32 _value;
    }
}
