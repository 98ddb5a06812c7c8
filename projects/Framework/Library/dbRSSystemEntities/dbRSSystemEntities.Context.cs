/*
 * Gives the rest of the program an Entity Framework ObjectContext over the dbRSSystemEntities
 * container. Every constructor binds to that container and turns on lazy loading. Each typed
 * property hands out an ObjectSet for one entity set, and each AddTo method queues a new object
 * for insertion into a set chosen by name. The ObjectSet properties and the AddTo helpers use the
 * same entity-set name strings, and the model resolves these only at run time, so both must stay
 * in step with it. Nothing reaches the database until SaveChanges is called on the context.
 */
namespace Library.dbRSSystemEntities
{
    using System.Data.Objects;
    using System.Data.EntityClient;
    
    /// <summary>
    /// Each instance keeps its own change tracker and its own cached ObjectSet objects, so entities
    /// attached through one context are not tracked by another.
    /// </summary>
    public class dbRSSystemEntities : ObjectContext
    {
        /// <summary>
        /// The "name=" form makes Entity Framework read the connection string stored under that
        /// name in the application configuration. The second argument sets the default container,
        /// so the set names below need no container prefix.
        /// </summary>
        public dbRSSystemEntities()
            : base("name=dbRSSystemEntities", "dbRSSystemEntities")
        {
    		// This is set in all three constructors, so whichever one is used, related objects
    		// reached through navigation properties are fetched on first access instead of needing
    		// an explicit load.
    		ContextOptions.LazyLoadingEnabled = true;
    	}

        /// <summary>
        /// Takes a full entity connection string, or a "name=" reference, in place of the fixed
        /// configuration entry; the container name stays fixed.
        /// </summary>
        public dbRSSystemEntities(string connectionString)
            : base(connectionString, "dbRSSystemEntities")
        {
    		ContextOptions.LazyLoadingEnabled = true;
    	}

        /// <summary>
        /// Uses an EntityConnection the caller has already built instead of creating one from a
        /// string; the container name stays fixed.
        /// </summary>
        public dbRSSystemEntities(EntityConnection connection)
            : base(connection, "dbRSSystemEntities")
        {
    		ContextOptions.LazyLoadingEnabled = true;
    	}

    	/// <summary>
    	/// These fields start null and are filled by the matching property on first read. After
    	/// that, the same ObjectSet is returned for the life of the context.
    	/// </summary>
    	private ObjectSet<CustomEntityDefinition> _CustomEntityDefinitions;
    	private ObjectSet<CustomFieldDefinition> _CustomFieldDefinitions;
    	private ObjectSet<CustomReferenceDefinition> _CustomReferenceDefinitions;
    	private ObjectSet<EntityInstance> _EntityInstances;
    	private ObjectSet<FieldValuesBool> _FieldValuesBoolSet;
    	private ObjectSet<FieldValuesDateTime> _FieldValuesDateTimeSet;
    	private ObjectSet<FieldValuesDouble> _FieldValuesDoubleSet;
    	private ObjectSet<FieldValuesInt> _FieldValuesIntSet;
    	private ObjectSet<FieldValuesLong> _FieldValuesLongs;
    	private ObjectSet<FieldValuesNVarChar512> _FieldValuesNVarChar512Set;
    	private ObjectSet<FieldValuesNVarCharMax> _FieldValuesNVarCharMaxSet;
    	private ObjectSet<Module> _Modules;
    	private ObjectSet<ReferenceLink> _ReferenceLinks;

    	public ObjectSet<CustomEntityDefinition> CustomEntityDefinitions
    	{
    	    get
    	    {
    	        // The first read of the property creates the set. Every later read, such as a
    	        // second query in the same context, gets the cached instance and skips
    	        // CreateObjectSet.
    	        if ((_CustomEntityDefinitions == null))
    	        {
    	            // The string must equal the entity set name in the container. A mismatch still
    	            // compiles but fails when the property is first read.
    	            _CustomEntityDefinitions = base.CreateObjectSet<CustomEntityDefinition>("CustomEntityDefinitions");
    	        }
    	        return _CustomEntityDefinitions;
    	    }
    	}

    	public ObjectSet<CustomFieldDefinition> CustomFieldDefinitions
    	{
    	    get
    	    {
    	        if ((_CustomFieldDefinitions == null))
    	        {
    	            _CustomFieldDefinitions = base.CreateObjectSet<CustomFieldDefinition>("CustomFieldDefinitions");
    	        }
    	        return _CustomFieldDefinitions;
    	    }
    	}
    	
    	public ObjectSet<CustomReferenceDefinition> CustomReferenceDefinitions
    	{
    	    get
    	    {
    	        if ((_CustomReferenceDefinitions == null))
    	        {
    	            _CustomReferenceDefinitions = base.CreateObjectSet<CustomReferenceDefinition>("CustomReferenceDefinitions");
    	        }
    	        return _CustomReferenceDefinitions;
    	    }
    	}

    	public ObjectSet<EntityInstance> EntityInstances
    	{
    	    get
    	    {
    	        if ((_EntityInstances == null))
    	        {
    	            _EntityInstances = base.CreateObjectSet<EntityInstance>("EntityInstances");
    	        }
    	        return _EntityInstances;
    	    }
    	}

    	public ObjectSet<FieldValuesBool> FieldValuesBoolSet
    	{
    	    get
    	    {
    	        if ((_FieldValuesBoolSet == null))
    	        {
    	            _FieldValuesBoolSet = base.CreateObjectSet<FieldValuesBool>("FieldValuesBoolSet");
    	        }
    	        return _FieldValuesBoolSet;
    	    }
    	}

    	public ObjectSet<FieldValuesDateTime> FieldValuesDateTimeSet
    	{
    	    get
    	    {
    	        if ((_FieldValuesDateTimeSet == null))
    	        {
    	            _FieldValuesDateTimeSet = base.CreateObjectSet<FieldValuesDateTime>("FieldValuesDateTimeSet");
    	        }
    	        return _FieldValuesDateTimeSet;
    	    }
    	}
    	
    	public ObjectSet<FieldValuesDouble> FieldValuesDoubleSet
    	{
    	    get
    	    {
    	        if ((_FieldValuesDoubleSet == null))
    	        {
    	            _FieldValuesDoubleSet = base.CreateObjectSet<FieldValuesDouble>("FieldValuesDoubleSet");
    	        }
    	        return _FieldValuesDoubleSet;
    	    }
    	}

    	public ObjectSet<FieldValuesInt> FieldValuesIntSet
    	{
    	    get
    	    {
    	        if ((_FieldValuesIntSet == null))
    	        {
    	            _FieldValuesIntSet = base.CreateObjectSet<FieldValuesInt>("FieldValuesIntSet");
    	        }
    	        return _FieldValuesIntSet;
    	    }
    	}

    	public ObjectSet<FieldValuesLong> FieldValuesLongs
    	{
    	    get
    	    {
    	        if ((_FieldValuesLongs == null))
    	        {
    	            // This set is named FieldValuesLongs, while most value sets end in Set. The
    	            // property, the field, this string and the AddTo helper must all use the
    	            // model's name.
    	            _FieldValuesLongs = base.CreateObjectSet<FieldValuesLong>("FieldValuesLongs");
    	        }
    	        return _FieldValuesLongs;
    	    }
    	}

    	public ObjectSet<FieldValuesNVarChar512> FieldValuesNVarChar512Set
    	{
    	    get
    	    {
    	        if ((_FieldValuesNVarChar512Set == null))
    	        {
    	            _FieldValuesNVarChar512Set = base.CreateObjectSet<FieldValuesNVarChar512>("FieldValuesNVarChar512Set");
    	        }
    	        return _FieldValuesNVarChar512Set;
    	    }
    	}
    	
    	public ObjectSet<FieldValuesNVarCharMax> FieldValuesNVarCharMaxSet
    	{
    	    get
    	    {
    	        if ((_FieldValuesNVarCharMaxSet == null))
    	        {
    	            _FieldValuesNVarCharMaxSet = base.CreateObjectSet<FieldValuesNVarCharMax>("FieldValuesNVarCharMaxSet");
    	        }
    	        return _FieldValuesNVarCharMaxSet;
    	    }
    	}

    	public ObjectSet<Module> Modules
    	{
    	    get
    	    {
    	        if ((_Modules == null))
    	        {
    	            _Modules = base.CreateObjectSet<Module>("Modules");
    	        }
    	        return _Modules;
    	    }
    	}

    	public ObjectSet<ReferenceLink> ReferenceLinks
    	{
    	    get
    	    {
    	        if ((_ReferenceLinks == null))
    	        {
    	            _ReferenceLinks = base.CreateObjectSet<ReferenceLink>("ReferenceLinks");
    	        }
    	        return _ReferenceLinks;
    	    }
    	}

    	/// <summary>
    	/// AddObject attaches the entity to the named set in the Added state, so it is inserted on
    	/// the next SaveChanges. If an entity with the same key is already tracked, the call fails.
    	/// </summary>
    	public void AddToCustomEntityDefinitions(CustomEntityDefinition customEntityDefinition)
        {
            base.AddObject("CustomEntityDefinitions", customEntityDefinition);
        }

    	public void AddToCustomFieldDefinitions(CustomFieldDefinition customFieldDefinition)
        {
            base.AddObject("CustomFieldDefinitions", customFieldDefinition);
        }
    	
    	public void AddToCustomReferenceDefinitions(CustomReferenceDefinition customReferenceDefinition)
        {
            base.AddObject("CustomReferenceDefinitions", customReferenceDefinition);
        }

    	public void AddToEntityInstances(EntityInstance entityInstance)
        {
            base.AddObject("EntityInstances", entityInstance);
        }

    	public void AddToFieldValuesBoolSet(FieldValuesBool fieldValuesBool)
        {
            base.AddObject("FieldValuesBoolSet", fieldValuesBool);
        }

    	public void AddToFieldValuesDateTimeSet(FieldValuesDateTime fieldValuesDateTime)
        {
            base.AddObject("FieldValuesDateTimeSet", fieldValuesDateTime);
        }
    	
    	public void AddToFieldValuesDoubleSet(FieldValuesDouble fieldValuesDouble)
        {
            base.AddObject("FieldValuesDoubleSet", fieldValuesDouble);
        }

    	public void AddToFieldValuesIntSet(FieldValuesInt fieldValuesInt)
        {
            base.AddObject("FieldValuesIntSet", fieldValuesInt);
        }

    	public void AddToFieldValuesLongs(FieldValuesLong fieldValuesLong)
        {
            // The set name here matches the FieldValuesLongs property, not a Set-suffixed form, so
            // both must change together if the model renames the set.
            base.AddObject("FieldValuesLongs", fieldValuesLong);
        }

    	public void AddToFieldValuesNVarChar512Set(FieldValuesNVarChar512 fieldValuesNVarChar512)
        {
            base.AddObject("FieldValuesNVarChar512Set", fieldValuesNVarChar512);
        }
    	
    	public void AddToFieldValuesNVarCharMaxSet(FieldValuesNVarCharMax fieldValuesNVarCharMax)
        {
            base.AddObject("FieldValuesNVarCharMaxSet", fieldValuesNVarCharMax);
        }

    	public void AddToModules(Module module)
        {
            base.AddObject("Modules", module);
        }

    	public void AddToReferenceLinks(ReferenceLink referenceLink)
        {
            // Same effect as ReferenceLinks.AddObject(referenceLink), since both resolve to the
            // same entity set by name.
            base.AddObject("ReferenceLinks", referenceLink);
        }

    }
}
