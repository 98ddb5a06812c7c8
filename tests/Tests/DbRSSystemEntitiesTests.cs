/*
 * Checks the entity model embedded in the dbRSSystemEntities assembly without opening a database.
 * The conceptual, store and mapping resources are read into EntityFramework 6 item collections,
 * and building the mapping collection validates it against the other two. The conceptual model is
 * then compared with the EntityObject classes in the entity namespace. For each class, the
 * properties marked with EdmScalarPropertyAttribute must match the entity type's properties by
 * name, its key members by the EntityKeyProperty flag, and its EDM primitive types by CLR type.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Xml;
using Library.dbRSSystemEntities;
using Xunit;

namespace Tests
{
    public class DbRSSystemEntitiesTests
    {
        /// <summary>
        /// Opens an embedded resource by its exact manifest name.
        /// </summary>
        static XmlReader Resource(string name)
        {
            return XmlReader.Create(typeof(dbRSSystemEntities).Assembly.GetManifestResourceStream(name));
        }

        // Mono's System.Data.Entity lacks the schemas it validates metadata with, so the model the
        // context names (res://*/dbRSSystemEntities.*) is loaded and its mapping checked with
        // EntityFramework 6's readers, then held against the entity classes.
        [Fact]
        public void ModelMetadataLoadsMapsAndMatchesEntityClasses()
        {
            var conceptual = new EdmItemCollection(new[] { Resource("dbRSSystemEntities.csdl") });
            var store = new StoreItemCollection(new[] { Resource("dbRSSystemEntities.ssdl") });
            // The mapping collection is built from both the conceptual and the store collections,
            // so all three files must agree.
            var mapping = new StorageMappingItemCollection(conceptual, store, new[] { Resource("dbRSSystemEntities.msl") });

            // On the store side, the entity set Module, matched case-sensitively, must map to the
            // table tblModules.
            Assert.Equal("tblModules", store.GetEntityContainer("dbRSSystemModelStoreContainer").GetEntitySetByName("Module", false).Table);
            // Under Mono, Framework's types with WPF-typed fields fail to load once the framework module has run.
            System.Type[] types;
            // If some types fail to load, only those that did load are kept.
            try { types = typeof(dbRSSystemEntities).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var classes = types.Where(t => t.Namespace == "Library.dbRSSystemEntities" && t.IsSubclassOf(typeof(EntityObject))).ToList();
            var container = conceptual.GetEntityContainer("dbRSSystemEntities");
            // One class per entity set is expected.
            Assert.Equal(classes.Count, container.BaseEntitySets.Count);
            foreach (var type in classes)
            {
                // Conceptual type names are the class names prefixed with dbRSSystemModel.
                var entity = conceptual.GetItem<EntityType>("dbRSSystemModel." + type.Name);
                var properties = type.GetProperties().Where(p => p.GetCustomAttribute<EdmScalarPropertyAttribute>() != null).ToList();
                // Both name lists are sorted before comparing, so declaration order does not
                // matter.
                Assert.Equal(properties.Select(p => p.Name).OrderBy(n => n), entity.Properties.Select(p => p.Name).OrderBy(n => n));
                Assert.Equal(properties.Where(p => p.GetCustomAttribute<EdmScalarPropertyAttribute>().EntityKeyProperty).Select(p => p.Name).OrderBy(n => n), entity.KeyMembers.Select(p => p.Name).OrderBy(n => n));
                foreach (var p in properties)
                    Assert.Equal(p.PropertyType, ((PrimitiveType)entity.Properties[p.Name].TypeUsage.EdmType).ClrEquivalentType);
            }
        }
    }
}
