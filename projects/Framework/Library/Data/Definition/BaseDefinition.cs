using System;
using System.Collections.Generic;

namespace Library.Data.Definition
{
    /// <summary>
    /// Common fields for entity and field definitions.
    /// </summary>
    public class BaseDefinition
    {
        //Must have a single unique id
        public Guid Id { get; set; } ///<  This is a unique identifier for the object

        //Must have a caption - immutable
        public string Caption { get; set; } ///<  This is a Caption displayed to users

        //Source may be updated in the future
        public Guid Source { get; set; } ///<  Source is the id for the installation that defined this field

        //Must have a timestamp of the first registration
        public DateTime CreateDate { get; set; } ///<  CreateDate is the date and put this information into the system

        //May have a timestamp of the last registration and may be updated
        public DateTime LastUpdate { get; set; } ///<  LastUpdate is always updated when new information is entered

        //May have a published flag that is set to true when a item is published and may not be change afterwards
        public bool Published { get; set; } ///<  Defines if the values of this entity may be changed

        //May have an isreadonly flag that is set if this is a predefined entry and may not be changed - may only be set at registration
        public bool IsReadOnly { get; set; } ///<  Defines if the values of this entity may be changed
        
        //Plugin Dependencies - Contain a list of pluginversions that must be loaded for this entity definition to exist
        public bool PluginDefined
        {
            // This is derived and has no setter. It is true only when PluginDependencies is
            // non-null and holds at least one entry; null and empty both give false.
            get
            {
                if (PluginDependencies == null)
                 return false;
                else
                    if (PluginDependencies.Count > 0)
                        return true;
                    else
                        return false;
            }
        }

        /// <summary>
        /// This is a public field with an empty default. Assigning null makes PluginDefined false.
        /// </summary>
        public List<Guid> PluginDependencies = new List<Guid>();

        /// <summary>
        /// This is a manual switch used for synchronisation and is independent of Published and
        /// IsReadOnly.
        /// </summary>
        public bool Disabled { get; set; } ///< If true the valuetype is disabled - used foe manual synchronization

        public Guid ChangeGuid { get; set; }  ///< This is the guid for the installation that updated this data item in the installation

    }

    //Base object for entitydefinition
    public class EntityDefinition : BaseDefinition
    {
        /// <summary>
        /// The GUID of the type this entity type derives from.
        /// </summary>
        public Guid BaseTypeId { get; set; }

        public bool IsDimension { get; set; }
    }

    //Base object for fielddefinition
    public class FieldDefinition : BaseDefinition
    {
        //updatable Information
        ///<summary>
        ///Mandatory information needed
        /// </summary>
        public Guid EntityTypeId { get; set; }
        /// <summary>
        /// These are GUIDs for the owning entity type, the data type and the referenced endpoint.
        /// </summary>
        public Guid DataTypeId { get; set; }
        /// <summary>
        /// EndPointId is only meaningful together with IsReference.
        /// </summary>
        public Guid EndPointId { get; set; }  //This field must contain the same values 
        ///<summary>
        ///Additional Information
        /// </summary>
        public string DestinationCaption { get; set; }

        /// <summary>
        /// The reference flags work together. ManyReference describes this side and
        /// ManyReferenceEndPoint describes the endpoint side.
        /// </summary>
        public bool IsReference { get; set; }
        public bool ManyReference { get; set; }
        public bool ManyReferenceEndPoint { get; set; }  //Does the endpoint contain many references

        public bool IsCaption { get; set; }
        public bool IsRequired { get; set; }
        public bool IsUnique { get; set; }
        public bool IsAction { get; set; }
        public bool IsWorkFlow { get; set; }
        public bool AutoGenerateField { get; set; }
        public bool IsCalculatedField { get; set; }

        public string Category { get; set; }
        public string GuiEditor { get; set; }
        public string CalculationQuery { get; set; }
        /// <summary>
        /// DefaultValue is stored as a string, matching how FieldData stores values.
        /// </summary>
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        public int ExecutionType { get; set; }
        public bool AutoGenerateFieldEndPoint { get; set; }
        /// <summary>
        /// Order is a long used to sort fields.
        /// </summary>
        public long Order { get; set; }

    }
}
