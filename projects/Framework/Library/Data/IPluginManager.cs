using System;
using System.Collections.Generic;
using Library.Data.Definition;

namespace Library.Data
{
    /// <summary>
    /// A data manager that can also import and package plugins.
    /// </summary>
    public interface IPluginManager : IDataManager
    {
        //Imports the plugin change into the datamodel
        void ImportPlugin(Plugin newPlugin);

        //Theses items must define all dependencies in a new model
        void PackagePlugin(string pluginName, Version pluginVersion, List<EntityDefinition> entityDefinitions, List<FieldDefinition> fieldDefinitions, List<EntityData> entityDataItems, List<FieldData> entityFieldData);
    }
}
