using System;
using System.Collections.Generic;
using Library.Data.Definition;

namespace Library.Data
{
    /// <summary>
    /// A bundle of definitions and data items that can be imported into a repository as a unit.
    /// </summary>
    public class Plugin
    {
        //The Unique ID for this plugin
        public Guid Id { get; set; }

        //The caption Name
        public string Caption { get; set; }

        //The Version of this plugin - cannot be changed.
        public long Revision { get; set; }

        //The user who created the initial plugin
        public Guid CreatedBy { get; set; }

        //When the plugin was added to this repository
        public DateTime AddedDate { get; set; }

        //By whom was the plugin imported to the repository
        public Guid AddedBy { get; set; }

        //All Entity Defintions that should be imported
        public List<EntityDefinition> EntityDefinitions { get; set; }

        //All Field Defintions that should be imported
        public List<FieldDefinition> FieldDefinitions { get; set; }

        //List of items to be included
        public List<EntityData> EntityDataItems { get; set; }

        //List of items to be included
        public List<FieldData> FieldDataItems { get; set; }
    }
}
