namespace Library.dbRSSystemEntities
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="dbRSSystemModel", Name="CustomEntityDefinition")]
    public class CustomEntityDefinition : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new CustomEntityDefinition object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="caption">Initial value of the caption property.</param>
        public static CustomEntityDefinition CreateCustomEntityDefinition(global::System.Guid id, global::System.String caption)
        {
            CustomEntityDefinition customEntityDefinition = new CustomEntityDefinition();
            customEntityDefinition.id = id;
            customEntityDefinition.caption = caption;
            return customEntityDefinition;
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
        public global::System.String caption
        {
            get
            {
                return _caption;
            }
            set
            {
                ReportPropertyChanging("caption");
                _caption = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false, "caption");
                ReportPropertyChanged("caption");
            }
        }
        private global::System.String _caption;
    }
}
