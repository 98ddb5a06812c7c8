/*
 * Builds runtime CLR proxy classes with Reflection.Emit from metadata entities, one public class
 * per entity, named by the entity ID Guid string. BuildTypeCache calls BuildTypes, which removes
 * duplicate definitions and the RSObject root, and defines TypeBuilders for root entities on one
 * of three framework classes. It then defines derived entities once all their ancestors exist and
 * strips inherited columns from clones of them. BuildProxyType then emits each class's properties,
 * an InitializeFields method, script-backed methods, command fields and a constructor, and creates
 * the type. The static typeBuilders list and typeCache dictionary are shared by every instance.
 * CreateInstance only returns an object for entity type IDs already put into typeCache by
 * BuildTypeCache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Library.DataProxy.Helpers;
using DataRepositoryShared.Data;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.Data
{
    /// <summary>
    /// Turns RSMetaEntity definitions into emitted classes and creates instances of them; all
    /// generated classes implement IRSProxyItem and derive, directly or through other generated
    /// classes, from RSProxyItem, RSViewModelProxyItem or RSEventProxyItem.
    /// </summary>
    public class RSItemDataProxy : IRSItemDataProxy
    {
        /// <summary>
        /// Base-type IDs that mark an entity as a root: an entity whose BaseTypeID is one of these
        /// three, or equals its own ID, is built on a framework class rather than on another
        /// generated class.
        /// </summary>
        private static readonly Guid[] dotNetBaseEntityID = new Guid[] { RSEntityTypes.RSDataProxyItem, RSEntityTypes.RSViewModelProxyItem, RSEntityTypes.RSEventProxyItem };
        /// <summary>
        /// Static, so it holds every TypeBuilder defined by any instance and any earlier BuildTypes
        /// call; GetTypeBuilder searches it by simple name, and the first builder with a matching
        /// Guid name wins.
        /// </summary>
        private static List<TypeBuilder> typeBuilders = new List<TypeBuilder>();
        /// <summary>
        /// Used both as the dynamic assembly name and as the namespace prefix of every generated
        /// type's full name.
        /// </summary>
        protected virtual string NAME_SPACE { get { return "ALNEVIO.RSProduction.Framework.Data.ProxyTypes"; } }

        /// <summary>
        /// Static map from entity type ID to created type, filled by BuildTypeCache with
        /// Dictionary.Add, so building a type whose ID is already present throws ArgumentException.
        /// </summary>
        internal static Dictionary<Guid, Type> typeCache = new Dictionary<Guid, Type>();

        /// <summary>
        /// Filled lazily by CreateInstance with the constructor it uses for each entity type ID, so
        /// later instances skip the GetConstructors lookup.
        /// </summary>
        internal static ConcurrentDictionary<Guid, ConstructorInfo> typeConstructors = new ConcurrentDictionary<Guid, ConstructorInfo>();

        /// <summary>
        /// Set to the local time when BuildTypeCache finishes; exposed through TypeCacheBuildDate.
        /// </summary>
        private DateTime lastTypeBuild;
        /// <summary>
        /// Becomes true after the first BuildTypeCache, even if some types failed to build and were
        /// left out.
        /// </summary>
        private bool typesBuilt = false;

        private ILog log;
        private ITypeResolver typeResolver;

        /// <summary>
        /// typeResolver maps entity type Guids that have no generated builder to existing CLR
        /// types; log receives warnings and caught build exceptions.
        /// </summary>
        public RSItemDataProxy(ITypeResolver typeResolver, ILog log)
        {
            this.typeResolver = typeResolver;
            this.log = log;
        }

        /// <summary>
        /// Keys each created type by parsing its Name back into a Guid; this works because
        /// DefineTypeBuilder gives every type the full name NAME_SPACE plus the entity ID string,
        /// so Name is just the Guid text. Types whose build threw are logged inside BuildTypes and
        /// are not returned, so they never reach the cache.
        /// </summary>
        public void BuildTypeCache(List<RSMetaEntity> items)
        {
            // An ID already in the static cache, e.g. from a second call with overlapping
            // entities, makes Add throw and stops the remaining adds.
            foreach (var t in BuildTypes(items))
                typeCache.Add(new Guid(t.Name), t);
            typesBuilt = true;
            lastTypeBuild = DateTime.Now;
        }

        public bool TypeCacheBuilt
        {
            get { return typesBuilt; }
        }

        public IList<Type> TypeCache
        {
            get
            {
                // Returns a new list copied from the dictionary values, so callers can't change
                // the cache through it.
                return typeCache.Values.ToList();
            }
        }


        public DateTime TypeCacheBuildDate
        {
            get { return lastTypeBuild; }
        }

        /// <summary>
        /// Selects the roots among items; BuildTypes defines these first, on framework classes.
        /// </summary>
        private List<RSMetaEntity> GetBaseTypes(List<RSMetaEntity> items)
        {
            return items.Where(i => IsBaseType(i)).ToList();
        }

        /// <summary>
        /// Example: an entity with ID X and BaseTypeID X is a root, as is one whose BaseTypeID is
        /// RSViewModelProxyItem; an entity whose BaseTypeID names another metadata entity is not.
        /// </summary>
        private static bool IsBaseType(RSMetaEntity definition)
        {
            return definition.BaseTypeID == definition.ID || dotNetBaseEntityID.Contains((definition.BaseTypeID));
        }

        /// <summary>
        /// Maps a root entity to its framework class; a self-referencing root gets RSProxyItem. The
        /// cases match IsBaseType one for one, so for entries chosen by GetBaseTypes the
        /// TypeAccessException is not reached.
        /// </summary>
        private Type GetBaseType(RSMetaEntity definition)
        {
            if (definition.ID == definition.BaseTypeID)
                return typeof(RSProxyItem);
            
            if (definition.BaseTypeID == RSEntityTypes.RSDataProxyItem)
                return typeof(RSProxyItem);
            
            if (definition.BaseTypeID == RSEntityTypes.RSViewModelProxyItem)
                return typeof(RSViewModelProxyItem);
            
            if (definition.BaseTypeID == RSEntityTypes.RSEventProxyItem)
                return typeof(RSEventProxyItem);

            throw new TypeAccessException("Unknown base type");
        }

        /// <summary>
        /// Returns the created CLR types in creation order: roots first, then derived entities in
        /// the order their builders were defined. Each failed type is logged and left out of the
        /// returned list.
        /// </summary>
        internal IEnumerable<Type> BuildTypes(List<RSMetaEntity> metaEntities)
        {
            var builtTypes = new List<Guid>();


            // Every call defines a new dynamic assembly with the same name in the current
            // application domain; builders from earlier calls stay in the static typeBuilders
            // list.
            var myDomain = System.Threading.Thread.GetDomain();
            var myAsmName = new AssemblyName();
            myAsmName.Name = NAME_SPACE;
            // Remove duplicate entityinition
            var entityDefinition = new Dictionary<Guid, RSMetaEntity>();
            // The first definition seen for an ID is kept; later ones with the same ID are logged
            // and dropped.
            foreach (var entityDef in metaEntities)
            {
                if (!entityDefinition.ContainsKey(entityDef.ID))
                    entityDefinition.Add(entityDef.ID, entityDef);
                else
                    log.Warning($"Duplicate type definition, discarding: {entityDef.Caption} with id: {entityDef.ID}", "BuildTypes");
            }

            //Remove the RSObject root type
            var reducedMetaEntitities = entityDefinition.Values.Where(i => !(i.BaseTypeID == RSEntityTypes.RSObject && i.ID == RSEntityTypes.RSObject)).ToList();

            // Run-only access keeps the assembly in memory without a save option.
            var myAssemBuilder = myDomain.DefineDynamicAssembly(
              myAsmName,
               AssemblyBuilderAccess.Run);
            // Generate a single-module assembly.
            var modBuilder = myAssemBuilder.DefineDynamicModule(myAsmName.Name);

            var list = new List<Type>();
            // Splits definitions into roots and derived entities; Except works here because
            // baseTypes holds the same object references as reducedMetaEntitities, so default
            // reference equality matches them.
            var baseTypes = GetBaseTypes(reducedMetaEntitities);

            var nonbaseTypes = reducedMetaEntitities.Except(baseTypes).ToList();

            builtTypes = new List<Guid>();
            //generate perminent base types.
            foreach (var rsMetaEntity in baseTypes)
            {
                // The entity ID string becomes the type's simple name, which is how
                // GetTypeBuilder, BuildProxyType and BuildTypeCache later find the type again.
                var typeName = rsMetaEntity.ID.ToString();
                var baseType = GetBaseType(rsMetaEntity);
                // Only defines the builder; the members are emitted later in BuildProxyType, after
                // every builder exists, so properties and parameters can refer to any generated
                // type.
                DefineTypeBuilder(modBuilder, typeName, baseType);
                builtTypes.Add(new Guid(typeName));
            }

            //generate temp base types
            var tempBaseTypes = new Dictionary <Guid, List<System.Guid>>();
            // Records each derived entity's ancestor chain, used to decide when it can be defined
            // and which columns it inherits.
            foreach (var rsMetaEntity in nonbaseTypes)
            {
                var listB = new List<Guid>();
                // Example: with C based on B and B based on root A, the list for C becomes [B, A];
                // the chain stops at a root or at a parent ID not in the list.
                GetBaseTypes(reducedMetaEntitities, rsMetaEntity, listB);
                tempBaseTypes.Add(rsMetaEntity.ID, listB);
            }
            //Generate temp types fields from the baseTypes and remove all calculated fields
            var tempTypes = new List<RSMetaEntity>();
            // Each pass defines the derived entities whose ancestors all have builders; entries
            // leave tempBaseTypes as they are defined, and the loop ends when none are left.
            while (tempBaseTypes.Count > 0)
            {
                // The Where predicate reads builtTypes as items are added, so a child listed after
                // its parent can be defined in the same pass. Example: order [C, B] with C based
                // on B needs two passes; order [B, C] needs one.
                foreach (var rsMetaEntity in nonbaseTypes.Where(x => !builtTypes.Contains(x.ID)))
                {
                    var baseTypes2 = tempBaseTypes[rsMetaEntity.ID];
                    //Check that all base types are built
                    var baseTypesNotBuild = false;
                    // The direct parent must already be a TypeBuilder because it becomes the new
                    // type's base class.
                    baseTypes2.ForEach(x =>
                    {
                        if (!builtTypes.Contains(x)) baseTypesNotBuild = true;
                    });
                    if (baseTypesNotBuild) continue;
                    var typeName = rsMetaEntity.ID.ToString();
                    // The parent is looked up by name in the static builder list, so it may also
                    // be a builder defined by an earlier call.
                    var baseType = GetTypeBuilder(rsMetaEntity.BaseTypeID.ToString());
                    DefineTypeBuilder(modBuilder, typeName, baseType);
                    // Removing the entry moves the while loop towards its end condition.
                    tempBaseTypes.Remove(rsMetaEntity.ID);
                    builtTypes.Add(new Guid(typeName));
                    // Columns are stripped from the clone returned by Clone, and the clone, not
                    // rsMetaEntity, is what BuildProxyType later builds.
                    var clonedType = rsMetaEntity.Clone();
                    // Drops every column whose key appears on any ancestor, so the subclass
                    // declares only its own fields and inherits the rest from its generated base.
                    // Example: ancestor A has Name and C has Name and Size, so C's clone keeps
                    // only Size. Ancestor IDs came from lookups in reducedMetaEntitities, so
                    // FirstOrDefault finds them.
                    foreach (var baseTypeKey in baseTypes2)
                    {
                        var baseType2 = baseTypeKey;
                        foreach (var parentField in
                            reducedMetaEntitities.FirstOrDefault(i => i.ID == baseType2).Columns)
                        {
                            if (clonedType.Columns.ContainsKey(parentField.Key))
                                clonedType.Columns.Remove(parentField.Key);
                        }
                    }
                    // tempTypes is filled in definition order, so every derived entity follows its
                    // ancestors in the creation loop below.
                    tempTypes.Add(clonedType);
                }
            }

            // Generate the final proxy types that we can use
            foreach (var item in baseTypes)
            {
                // A failure in one type is logged and that type is skipped; the others are still
                // created.
                try
                {
                    var itemName = item.ID.ToString();
                    var clrType = BuildProxyType(modBuilder, itemName, item);
                    list.Add(clrType);
                }
                catch (Exception ex)
                {
                    log.UnhandledException(ex, "BuildTypes");
                }
            }
            //Generate the final proxy types that we can use
            foreach (var item in tempTypes)
            {
                // Derived types are created after all roots, in the parent-before-child order of
                // tempTypes.
                try
                {
                    var itemName = item.ID.ToString();
                    var clrType = BuildProxyType(modBuilder, itemName, item);
                    list.Add(clrType);
                }
                catch (Exception ex)
                {
                    log.UnhandledException(ex, "BuildTypes");
                }
            }
            return list;
        }


        /// <summary>
        /// Recursive method gets all base types and store them in order from top to lowest types should only be used for several module dictionaries
        /// </summary>
        /// <param name="entityDefinitions"></param>
        /// <param name="definition"></param>
        /// <param name="list"></param>
        private static void GetBaseTypes(List<RSMetaEntity> entityDefinitions, RSMetaEntity definition, List<Guid> list)
        {
            // Appends the nearest parent first and then walks upwards; a root definition adds
            // nothing, and a parent ID missing from entityDefinitions ends the chain without being
            // added.
            if (!IsBaseType(definition))
            {
                var parent = entityDefinitions.Where(x => x.ID == definition.BaseTypeID).FirstOrDefault();
                if (parent != null)
                {
                    list.Add(definition.BaseTypeID);

                    GetBaseTypes(entityDefinitions, parent, list);
                }
            }

        }

        private string GetFullTypeNames(string typeName)
        {
            // Example: with the default NAME_SPACE and ID g the full name is that namespace, a
            // dot, then the Guid text of g.
            return NAME_SPACE + "." + typeName;
        }

        private void DefineTypeBuilder(ModuleBuilder modBuilder, string typeName, Type baseType)
        {

            // Each generated class is public and lists IRSProxyItem as an interface, next to
            // whatever the base class already implements.
            TypeBuilder typeBuilder = modBuilder.DefineType(GetFullTypeNames(typeName), TypeAttributes.Public, baseType, new Type[] { typeof(IRSProxyItem) });
            // Registered so GetTypeBuilder can find this builder later as a parent, a property
            // type or the target of BuildProxyType.
            typeBuilders.Add(typeBuilder);
            return;
        }


        /// <summary>
        /// Returns the caption with illegal characters removed and throws ArgumentException when
        /// nothing remains, e.g. for a caption made only of illegal characters.
        /// </summary>
        private string ValidateMethodName(string name)
        {
            if (string.IsNullOrEmpty(TypeHelper.RemoveIllegalChars(name)))
                throw new ArgumentException($"Method name {name} is not legal");

            return TypeHelper.RemoveIllegalChars(name);
        }


        /// <summary>
        /// Fills the builder already defined for typeName by BuildTypes and then creates it, so
        /// BuildTypes has to have defined that name first.
        /// </summary>
        internal Type BuildProxyType(ModuleBuilder modBuilder, string typeName, RSMetaEntity item)
        {
            var myTypeBuilder = GetTypeBuilder(typeName);
            // Backing fields keyed by column ID string; InitializeFields and the command
            // constructor look fields up here, so a column missing from it gets no initialization.
            var fields = new Dictionary<string, FieldInfo>();
            // Emitted methods keyed by their validated name, used below to point command delegates
            // at them.
            var methods = new Dictionary<string, MethodInfo>();

            // Blank captions fall back to the entity ID text for the class Display name.
            var caption = String.IsNullOrWhiteSpace(item.Caption) ? item.ID.ToString() : item.Caption;
            var classDisplay = CreateTypeDisplayAttribute(caption);

            myTypeBuilder.SetCustomAttribute(classDisplay);

            // DataContract on the class plus DataMember on properties built by BuildProperty
            // controls which members DataContract serialization includes.
            myTypeBuilder.SetCustomAttribute(BuildSimpleAttribute(typeof(DataContractAttribute)));
            foreach (var col in item.Columns.Values)
            {
                // An empty caption is only logged; building the column goes on.
                if (String.IsNullOrEmpty(col.Caption))
                    log.Information(
                        $"Entity: {item.Caption}, EntityID: {item.ID}, EntityBaseTypeID: {item.BaseTypeID}, FieldID: {col.ID}, FieldDataType: {col.DataType}", "BuildProxyType");
             
                // Columns with reserved names are skipped entirely, so they get no field, no
                // property and no fields entry.
                if(IllegalCaptionName(col)) continue;

                try
                {
                    // The first matching test wins, so order matters: e.g. a column flagged both
                    // calculated and reference gets a read-only calculated property, and an action
                    // column is built as an action whatever its data type.
                    if (col.IsAction)
                        BuildActionProperty(myTypeBuilder, col, fields);
                    else if (col.DataType.Equals(RSEntityTypes.RSViewModelCommand))
                        BuildCommandProperty(myTypeBuilder, col, fields);
                    else if (col.DataType.Equals(RSEntityTypes.RSObservableCollection))
                        BuildObservableCollectionProperty(myTypeBuilder, col, fields);
                    else if (col.IsCalculated)
                        BuildCalculatedProperty(myTypeBuilder, col, fields);
                        else if (col.IsReference)
                        BuildReferenceProperty(myTypeBuilder, col, fields);
                    else
                        BuildValueProperty(myTypeBuilder, col, fields);
                }
                catch (Exception ex)
                {
                    // A failing column is logged and the next column is still built.
                    log.UnhandledException(ex, "BuildProxyType");
                }

            }


            // Emitted after every column so the fields dictionary is complete when the init IL is
            // generated.
            BuildFieldInitializeMethod(myTypeBuilder, item, fields);
            ConstructorBuilder ctor0 = null;
            // With no Methods, the type gets neither script methods nor command fields and falls
            // through to the default constructor.
            if (item.Methods != null)
            {
                foreach (var methodItem in item.Methods.Values)
                {
                    try
                    {
                        // A method that fails is logged and left out of the methods dictionary.
                        BuildMethod(myTypeBuilder, item, methodItem, methods);
                    }
                    catch (Exception ex)
                    {
                        log.UnhandledException(ex, "TypeBuilder");
                    }
                }
                //Generate all _command fields which should build an ICommand command link
                var methodCommandItems = item.Methods.Values.Where(m => m.GenerateCommand && m.Parameters.Count < 2).ToList();
                // Only methods flagged GenerateCommand with zero or one parameter get a command
                // field; when any exist, a custom parameterless constructor is emitted to fill
                // those fields.
                if (methodCommandItems.Count > 0)
                {
                    
                    /// Build fields and properties
                    foreach (var methodItem in methodCommandItems)
                    {

                        try
                        {
                            RSMetaField fieldDef = null;
                            // Zero parameters give an RSRelayCommand field and one parameter an
                            // RSRelayCommandWithParameter field; the field reuses the method ID so
                            // the constructor loop can find it in fields by methodItem.ID.
                            if (methodItem.Parameters.Count == 0)
                            {
                                fieldDef = new RSMetaField
                                {
                                    ID = methodItem.ID,
                                    Caption = ValidateMethodName(methodItem.Caption + "Command"),
                                    DataType = RSEntityTypes.RSRelayCommand,
                                    AutoGenerateField = false,
                                    IsReference = false,
                                    ManyReference = false
                                };
                            }
                            else if (methodItem.Parameters.Count == 1)
                            {
                                fieldDef = new RSMetaField
                                {
                                    ID = methodItem.ID,
                                    Caption = ValidateMethodName(methodItem.Caption + "Command"),
                                    DataType = RSEntityTypes.RSRelayCommandWithParameter,
                                    AutoGenerateField = false,
                                    IsReference = false,
                                    ManyReference = false
                                };
                            }
                            if (fieldDef != null)
                            {
                                // Registered in fields under the method ID, so a method ID equal
                                // to a column ID hits the duplicate check in BuildProperty, which
                                // is caught and logged below.
                                BuildProperty(myTypeBuilder, fieldDef,
                                BuildValuePropertyWithoutPropertyChangedSetMethodIL,
                                BuildValuePropertyGetMethodIL,

                                fields, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.UnhandledException(ex, "TypeBuilder");
                        }
                    }
                    // Replaces the default constructor for this type; instances created by
                    // CreateInstance run it.
                    ctor0 = myTypeBuilder.DefineConstructor(
                        MethodAttributes.Public,
                        CallingConventions.HasThis,
                        Type.EmptyTypes);


                    var buildConstructorILGenerator = ctor0.GetILGenerator();
                    
                    //Call base constructor.
                    ConstructorInfo baseConstructor = myTypeBuilder.BaseType.GetConstructor(Type.EmptyTypes);

                    // The base class's public parameterless constructor runs before any command
                    // fields are set.
                    buildConstructorILGenerator.Emit(OpCodes.Ldarg_0);
                    buildConstructorILGenerator.Emit(OpCodes.Call, baseConstructor);


                    foreach (var methodItem in methodCommandItems)
                    {
                        try
                        {
                            Type itemPredecate = null;
                            Type itemCommand = null;
                            ConstructorInfo predecateContructor = null;
                            // Two copies of this: the first is the target of the final stfld, the
                            // second is the target object passed to the delegate constructor.
                            buildConstructorILGenerator.Emit(OpCodes.Ldarg_0);
                            buildConstructorILGenerator.Emit(OpCodes.Ldarg_0);



                            // The method is found by its validated caption and the destination
                            // field by the method ID; a missing entry throws KeyNotFoundException,
                            // which is logged.
                            var methodTarget = methods[ValidateMethodName(methodItem.Caption)];
                            var fieldDest = fields[methodItem.ID.ToString()];

                            // Ldftn pushes a native pointer to the generated method; with the
                            // second this it forms the (object, IntPtr) pair every delegate
                            // constructor takes.
                            buildConstructorILGenerator.Emit(OpCodes.Ldftn, methodTarget);

                            //return type of the method
                            if (methodItem.Parameters.Count == 0)
                            {
                                // Zero-parameter methods are wrapped in Action and passed to the
                                // command type the resolver gives for RSRelayCommand.
                                itemPredecate = typeof(Action);
                                itemCommand = typeResolver.GetCLRType(RSEntityTypes.RSRelayCommand);
                            }
                            else if (methodItem.Parameters.Count == 1)
                            {
                                // One-parameter methods are wrapped in Action<object> and passed
                                // to the RSRelayCommandWithParameter type.
                                itemPredecate = typeof(Action<>).MakeGenericType(typeof(object));
                                itemCommand = typeResolver.GetCLRType(RSEntityTypes.RSRelayCommandWithParameter);
                            }
                            // Every delegate type has a constructor taking the target object and a
                            // method pointer, which is what Ldftn plus this supplies.
                            predecateContructor = itemPredecate.GetConstructor(new[] { typeof(object), typeof(IntPtr) });

                            // The command type must have a constructor taking exactly that
                            // delegate type, or this returns null.
                            var predecateActionDestContructor = itemCommand.GetConstructor(new[] { itemPredecate });


                            // Stack trace: [this, this, fnptr] becomes [this, delegate], then
                            // [this, command], and stfld stores the command into the field.
                            buildConstructorILGenerator.Emit(OpCodes.Newobj, predecateContructor);
                            buildConstructorILGenerator.Emit(OpCodes.Newobj, predecateActionDestContructor);
                            buildConstructorILGenerator.Emit(OpCodes.Stfld, fieldDest);
                        }
                        catch (Exception ex)
                        {
                            log.UnhandledException(ex, "TypeBuilder");
                        }
                    }
                    // Return after all command fields are assigned.
                    buildConstructorILGenerator.Emit(OpCodes.Ret);

                }
            }

            // Types without command methods get a public default constructor that calls the base
            // parameterless constructor.
            if (ctor0 == null)
            {
                ctor0 = myTypeBuilder.DefineDefaultConstructor(MethodAttributes.Public);
            }
            // CreateType finalizes the class; after this the builder can't take more members.
            return myTypeBuilder.CreateType();
        }

        private Type[] GetParameterTypes(RSMetaMethod methodItem)
        {
            // Parameters are ordered by Position and each DataType is resolved through GetType, so
            // a generated builder is preferred over the resolver; BuildMethod reads arguments in
            // the same order.
            return methodItem.Parameters.Values.OrderBy(p => p.Position).Select(p => GetType(p.DataType)).ToArray();
        }


        /// <summary>
        /// Emits a method whose body puts this and each argument into a fresh script scope and runs
        /// the script for methodItem.ID through ExecutePythonMethod, returning its result cast to
        /// the declared return type.
        /// </summary>
        private MethodBuilder BuildMethod(TypeBuilder typeBuilder, RSMetaEntity item, RSMetaMethod methodItem, Dictionary<string, MethodInfo> methods)
        {
            try
            {
                MethodBuilder mb = null;
                var methodName = ValidateMethodName(methodItem.Caption);
                Type returnType = GetType(methodItem.ReturnDataType);


                // VtableLayoutMask has the same value as NewSlot, so this layout starts a new
                // vtable slot instead of overriding. FamANDAssem | Family is 2 | 4 = 6, the value
                // of Public, so these methods are public.
                var virtualLayout = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig |
                                    MethodAttributes.VtableLayoutMask;
                const MethodAttributes attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig;
                var overrideMethod = false;
                // Finds a base method with the same name, the same return type and the same
                // parameter count; parameter types are not compared.
                var methodInfoBody = typeBuilder.BaseType.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance)
                        .Where(x => x.Name == methodName).ToList().FirstOrDefault(x => x.ReturnParameter.ParameterType == returnType && x.GetParameters().Count() == methodItem.Parameters.Count);
                if (methodInfoBody != null)
                {
                    // Overrides when the base is anything other than RSProxyItem, or when the
                    // matching RSProxyItem method is virtual; a non-virtual RSProxyItem match gets
                    // a new-slot method that hides it.
                    if (typeBuilder.BaseType != null && (typeBuilder.BaseType != typeof(RSProxyItem) || methodInfoBody.IsVirtual))
                    {
                        overrideMethod = true;

                        mb = typeBuilder.DefineMethod(
                            methodName,
                            attributes,
                            returnType,
                            GetParameterTypes(methodItem));

                        // Binds the new method explicitly to the base method it replaces.
                        typeBuilder.DefineMethodOverride(mb, methodInfoBody);
                    }
                    else
                        mb = typeBuilder.DefineMethod(
                            methodName,
                            virtualLayout,
                            returnType,
                            GetParameterTypes(methodItem));

                }
                else
                {
                    // No base match, so the method takes a new slot.
                    mb = typeBuilder.DefineMethod(
                        methodName,
                        virtualLayout,
                        returnType,
                        GetParameterTypes(methodItem));

                }


                var generator = mb.GetILGenerator();
                // Reflection handles used by the emitted body; _python and ExecutePythonMethod are
                // looked up on RSProxyItem including non-public members.
                var CreateEmptyScopeM = typeof(IPythonHost).GetMethod("CreateEmptyScope");
                var _python = typeof(RSProxyItem).GetField("_python", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                var setVariableM = typeof(IScriptScope).GetMethod("SetVariable");
                var execM = typeof(RSProxyItem).GetMethod("ExecutePythonMethod", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                // Local 0 holds the scope; for non-void methods local 1 holds the return value,
                // which the Stloc_1 below depends on.
                var scope = generator.DeclareLocal(typeof(IScriptScope));
                if (returnType != typeof(void))
                    generator.DeclareLocal(returnType);

                // scope = this._python.CreateEmptyScope(); every call of the generated method
                // works in a new scope.
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, _python); //method on type
                generator.EmitCall(OpCodes.Callvirt, CreateEmptyScopeM, null);
                generator.Emit(OpCodes.Stloc, scope);

                // The instance itself goes into the scope as _this.
                generator.Emit(OpCodes.Ldloc, scope); //type
                generator.Emit(OpCodes.Ldstr, "_this");
                generator.Emit(OpCodes.Ldarg_0); //type
                generator.EmitCall(OpCodes.Callvirt, setVariableM, null);

                // Argument 0 is this, so user parameters start at index 1.
                var argUsed = 1;
                foreach (var parameter in methodItem.Parameters.Values.OrderBy(p => p.Position).ToList())
                {

                    // Each argument goes into the scope under its parameter caption, in Position
                    // order to match GetParameterTypes; value types are boxed first so a reference
                    // is passed.
                    var parameterType = GetType(parameter.DataType);
                    generator.Emit(OpCodes.Ldloc, scope); //type
                    generator.Emit(OpCodes.Ldstr, parameter.Caption);
                    generator.Emit(OpCodes.Ldarg, argUsed++);
                    if (parameterType.IsValueType)
                    {
                        generator.Emit(OpCodes.Box, parameterType);
                    }

                    generator.EmitCall(OpCodes.Callvirt, setVariableM, null);


                }
                // Calls ExecutePythonMethod(method ID string, scope) on this; its result is left
                // on the stack.
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldstr, methodItem.ID.ToString());
                generator.Emit(OpCodes.Ldloc, scope);
                generator.EmitCall(OpCodes.Callvirt, execM, null);

                // The choice is made on the metadata ReturnDataType compared with RSVoid. Example:
                // an int return is unboxed, stored in local 1 and reloaded; a void method pops the
                // result before returning.
                if (methodItem.ReturnDataType != RSEntityTypes.RSVoid)
                {
                    if(returnType.IsValueType)
                        generator.Emit(OpCodes.Unbox_Any, returnType);
                    else
                        generator.Emit(OpCodes.Castclass, returnType);
                    generator.Emit(OpCodes.Stloc_1); //Store return value
                    generator.Emit(OpCodes.Ldloc_1);
                }
                else
                    generator.Emit(OpCodes.Pop);
                generator.Emit(OpCodes.Ret);
                // Keyed by the emitted name; a second method with the same validated caption makes
                // Add throw, which is rethrown and logged by BuildProxyType.
                methods.Add(mb.Name, mb);

                return mb;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Collection properties get a plain getter and a setter that stores the value without
        /// validation or change notification.
        /// </summary>
        private void BuildObservableCollectionProperty(TypeBuilder typeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            BuildProperty(typeBuilder, col,
                BuildValuePropertyWithoutPropertyChangedSetMethodIL,
                BuildValuePropertyGetMethodIL,
                fields);

        }

        /// <summary>
        /// Builds the column as a reference property, then an extra property named caption plus
        /// Command, typed RSRelayCommandWithParameter. That extra property is kept out of fields,
        /// so neither InitializeFields nor the constructor assigns it.
        /// </summary>
        private void BuildCommandProperty(TypeBuilder typeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            BuildReferenceProperty(typeBuilder, col, fields);
            var fieldDef = new RSMetaField
            {
                Caption = col.Caption + "Command",
                DataType = RSEntityTypes.RSRelayCommandWithParameter,
                AutoGenerateField = false,
                IsReference = false,
                ManyReference = false
            };
            BuildProperty(typeBuilder, fieldDef,
                BuildValuePropertyWithoutPropertyChangedSetMethodIL,
                BuildValuePropertyGetMethodIL,
                fields,
                false);
        }

        /// <summary>
        /// Case-insensitive match on the cleaned caption against the reserved names, e.g. a column
        /// captioned ID or Model is skipped.
        /// </summary>
        private bool IllegalCaptionName(RSMetaField col)
        {
            var validColCaption = TypeHelper.RemoveIllegalChars(col.Caption).ToLower();

            return validColCaption == "id" || validColCaption == "entitypeid" || validColCaption == "basetypeid" || validColCaption == "caption" || validColCaption == "disabled" || validColCaption == "isnew" || validColCaption == "model";
        }

        /// <summary>
        /// Many-references get a notifying setter and a getter that creates the collection on first
        /// read; single references get a setter that hands the value to SetSingleReference.
        /// </summary>
        private void BuildReferenceProperty(TypeBuilder myTypeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            if (col.ManyReference)
            {
                BuildProperty(myTypeBuilder, col,
                    BuildValuePropertySetMethodIL,
                    BuildValueNullCheckPropertyGetMethodIL,
                    fields);
            }
            else
            {
                BuildProperty(myTypeBuilder, col,
                    BuildSingleReferencePropertySetMethodIL,
                    BuildValuePropertyGetMethodIL,
                    fields);
            }
        }

        /// <summary>
        /// Calculated columns get only a getter, which asks CalculateValue on every read; a backing
        /// field is still defined but is not initialized.
        /// </summary>
        private void BuildCalculatedProperty(TypeBuilder myTypeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            BuildProperty(myTypeBuilder, col, null,
                BuildCalculatedValuePropertyGetMethodIL,
                fields);
        }

        /// <summary>
        /// Action columns get only a getter that calls ExecuteAction on every read.
        /// </summary>
        private void BuildActionProperty(TypeBuilder myTypeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            BuildProperty(myTypeBuilder, col, null,
               BuildActionValuePropertyGetMethodIL,
               fields);
        }

        /// <summary>
        /// Ordinary value columns get a plain getter and the validating, notifying setter.
        /// </summary>
        private void BuildValueProperty(TypeBuilder myTypeBuilder, RSMetaField col, Dictionary<string, FieldInfo> fields)
        {
            BuildProperty(myTypeBuilder, col,
                BuildValuePropertySetMethodIL,
                BuildValuePropertyGetMethodIL,
                fields);
        }

        /// <summary>
        /// Returns the builder as a Type, or null when no generated type has that Guid name.
        /// </summary>
        public static Type GetTypeBuilderType(string typeName)
        {
            return GetTypeBuilder(typeName);
        }

        static TypeBuilder GetTypeBuilder(string typeName)
        {
            // Matches the simple Name, the Guid text, across all builders ever defined, and
            // returns the first match.
            return typeBuilders.FirstOrDefault(tp => tp.Name == typeName);
        }

        /// <summary>
        /// Protected backing field named underscore plus the cleaned caption, typed as the property
        /// type.
        /// </summary>
        private FieldBuilder BuildProtectedField(TypeBuilder typeBuilder, RSMetaField col, Type type)
        {
            return typeBuilder.DefineField(CreateFieldName(col.Caption), type, FieldAttributes.Family);
        }
        // Builds the init method specific for each generated type. This will only run once with the fetched data from the database
        private MethodBuilder BuildFieldInitializeMethod(TypeBuilder typeBuilder, RSMetaEntity entity, Dictionary<string, FieldInfo> fields)
        {
            // Emits a virtual InitializeFields(RSEntity, IDataModel) that copies stored values
            // from the entity's fields into the backing fields. fieldNotBuilt counts
            // many-reference columns that got no init code; it is only counted here.
            var fieldNotBuilt = 0;
            // Left true, so every emitted catch block wraps and rethrows instead of swallowing the
            // error.
            var allowInitExceptionsThrow = true;
            try
            {
                MethodBuilder mb = null;
                var getRSField = typeof(RSEntity).GetMethod("get_FieldData");
                var idxFieldGuid = typeof(Dictionary<Guid, RSField>).GetMethod("get_Item");
                var getDataValue = typeof(RSField).GetMethod("get_DataValue");
                var tryGetField = typeof(RSEntity).GetMethod("GetField");
                var _serializehelper = typeof(RSProxyItem).GetField("_serializeHelper");
                var deserializeM = typeof(ISerializeHelper).GetMethod("DeserializeObject");
                var guidEmpty = typeof(Guid).GetConstructor(new Type[] { typeof(string) });

                if (typeBuilder.BaseType != null)
                {
                    const MethodAttributes attributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig;

                    mb = typeBuilder.DefineMethod(
                       "InitializeFields",
                       attributes,
                       typeof(void),
                       new Type[] { typeof(RSEntity), typeof(IDataModel) });
                }
                else
                {
                    const MethodAttributes virtualLayout = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.VtableLayoutMask;
                    mb = typeBuilder.DefineMethod(
                       "InitializeFields",
                       virtualLayout,
                       typeof(void),
                       new Type[] { typeof(RSEntity), typeof(IDataModel) });

                }



                //Scope starts here
                var generator = mb.GetILGenerator();
                
                //Generate in try catch block for Fields so the recover because some fields might not have saved data.
                var fieldValue = generator.DeclareLocal(typeof(object));
                // Local order matters because the IL below uses indexes: 0 object value, 1 int
                // counter, 2 caught exception, 3 Guid, 4 List of Guid, 5 collection object.
                var argExceptionCounter = generator.DeclareLocal(typeof(int));
                var genException = generator.DeclareLocal(typeof(Exception));
                var guidType = generator.DeclareLocal(typeof(Guid));
                var guidList = generator.DeclareLocal(typeof(List<Guid>));
                var objectType = generator.DeclareLocal(typeof(object));

                //Only call the Object.InitializeFields on types that are not basetypes of internal RSProxyItem, 
                // InitializeFields needs to be empty for these baseTypes since most baseTypes will have many overriding
                // baseTypes. This is fine if the types are already built. Imagine the issues however if RSProxyItem overrode the InitializeFields
                // and we have different types overriding RSProxyItem.
                if (typeBuilder.BaseType != null && typeBuilder.BaseType != typeof(RSProxyItem))
                {
                    // For a generated parent, the parent's InitializeFields runs first with the
                    // same arguments, which fills the inherited fields that were stripped from
                    // this entity's columns.
                    var baseMethod = typeBuilder.BaseType.GetMethod("InitializeFields");
                    if (baseMethod != null)
                    {
                        typeBuilder.DefineMethodOverride(mb, baseMethod);
                        generator.Emit(OpCodes.Ldarg_0);
                        generator.Emit(OpCodes.Ldarg_1);
                        generator.Emit(OpCodes.Ldarg_2);
                        generator.Emit(OpCodes.Call, baseMethod);
                    }

                }

                // Calculated columns are left out since their values come from CalculateValue.
                var fieldList = entity.Columns.Values.Where(x => !x.IsCalculated).ToList();
                foreach (var field in fieldList)
                {
                    // The resolver type decides below whether the deserialized object has to be
                    // unboxed.
                    var fieldType = typeResolver.GetCLRType(field.DataType);

                    // Value fields are those flagged as none of reference, workflow, action or
                    // calculated; the stored DataValue is deserialized with the field's DataType
                    // as a Guid. Each field gets its own try block.
                    if (IsValuePropertyField(field))
                    {
                        generator.BeginExceptionBlock();
                        var skipLabel = generator.DefineLabel();

                        // Stack trace: [helper], [helper, Guid(DataType)], then
                        // entity.GetField(field ID).DataValue, then DeserializeObject(guid, value)
                        // leaves one object, stored in local 0.
                        generator.Emit(OpCodes.Ldarg_0);
                        generator.Emit(OpCodes.Ldfld, _serializehelper);
                        generator.Emit(OpCodes.Ldstr, field.DataType.ToString());
                        generator.Emit(OpCodes.Newobj, guidEmpty);

                        generator.Emit(OpCodes.Ldarg_1);
                        generator.Emit(OpCodes.Ldstr, field.ID.ToString());
                        generator.Emit(OpCodes.Callvirt, tryGetField);

                        generator.Emit(OpCodes.Callvirt, getDataValue);
                        generator.Emit(OpCodes.Callvirt, deserializeM);

                        generator.Emit(OpCodes.Stloc_0); //Store deserialized result
                        //Skip null values
                        generator.Emit(OpCodes.Ldloc_0);
                        // A null result branches past the assignment, so the field keeps its
                        // default value.
                        generator.Emit(OpCodes.Ldnull);
                        generator.Emit(OpCodes.Ceq);
                        generator.Emit(OpCodes.Brtrue_S, skipLabel);

                        //Start assigning
                        generator.Emit(OpCodes.Ldarg_0);
                        // Value types are unboxed to the resolver type; reference types are stored
                        // as they are.
                        generator.Emit(OpCodes.Ldloc_0);
                        if (fieldType.IsValueType)
                        {
                            generator.Emit(OpCodes.Unbox_Any, fieldType);
                        }
                        // The fields indexer throws for a column with no backing field, such as
                        // one skipped by IllegalCaptionName or with no resolvable type; that
                        // leaves this method through the rethrow below and fails the type's build.
                        generator.Emit(OpCodes.Stfld, fields[field.ID.ToString()]);
                        generator.MarkLabel(skipLabel);
                     
                        ///Exception block
                        generator.BeginCatchBlock(typeof(Exception));
                        // The exception goes into local 2; the field and entity IDs are pushed as
                        // the message, and new Exception(message, original) is thrown so the
                        // original stays as InnerException.
                        generator.Emit(OpCodes.Stloc_2); //Store exception

                        var exceptionType2 = typeof(Exception);
                        var exceptionCotr2 = exceptionType2.GetConstructor(new[] { typeof(string), exceptionType2 });


                        generator.Emit(OpCodes.Ldstr, $"Exception thrown when trying to set Field: {field.Caption} / {field.ID} at entity with id: {entity.ID}");

                        if (allowInitExceptionsThrow)
                        {
                            //Recreate exception wiith explanation, exception will contain stack-trace aswell as message.
                            generator.Emit(OpCodes.Ldloc_2); //Load exception
                            generator.Emit(OpCodes.Newobj, exceptionCotr2);
                            generator.Emit(OpCodes.Throw);
                        }
                        generator.EndExceptionBlock();
                        //End exceptionblock
                    }
                    else if (field.IsReference && !field.ManyReference)
                    {
                        // Single reference: DataValue holds a List of Guid; the first ID is
                        // resolved through the model and stored. Example: stored [g1] calls
                        // GetItem(Guid.Empty, g1, false); a null value or an empty list leaves the
                        // field unset.
                        generator.BeginExceptionBlock();
                        var skipLabel = generator.DefineLabel();
                        //Don't fetch reference data if its a list see 
                        generator.Emit(OpCodes.Ldarg_1);
                        // DataValue is used directly here, not deserialized as in the value
                        // branch.
                        generator.Emit(OpCodes.Ldstr, field.ID.ToString());
                        generator.Emit(OpCodes.Callvirt, tryGetField);


                        generator.Emit(OpCodes.Callvirt, getDataValue);
                        generator.Emit(OpCodes.Stloc_0); //Store deserialized result
                        //Skip null values
                        generator.Emit(OpCodes.Ldloc_0);
                        generator.Emit(OpCodes.Ldnull);
                        generator.Emit(OpCodes.Ceq);
                        generator.Emit(OpCodes.Brtrue_S, skipLabel);
                        //Skip se4cond check 
                        var countListM = typeof(List<Guid>).GetMethod("get_Count");
                        // A DataValue that isn't a List of Guid makes Castclass throw, which the
                        // catch wraps; the list is kept in local 4.
                        generator.Emit(OpCodes.Ldloc_0);
                        generator.Emit(OpCodes.Castclass, typeof(List<Guid>));
                        generator.Emit(OpCodes.Stloc_S, 4);
                        generator.Emit(OpCodes.Ldloc_S, 4);
                        generator.Emit(OpCodes.Callvirt, countListM);
                        generator.Emit(OpCodes.Ldc_I4, 0);
                        generator.Emit(OpCodes.Ceq);
                        generator.Emit(OpCodes.Brtrue_S, skipLabel);
                             
                        //Assign single reference use the first value "The will always be only one"
                        var listAtM = typeof(List<Guid>).GetMethod("get_Item");
                        // Only index 0 is read; any further IDs are ignored.
                        generator.Emit(OpCodes.Ldloc_S, 4);
                        generator.Emit(OpCodes.Ldc_I4, 0);
                        generator.Emit(OpCodes.Callvirt, listAtM);
                        generator.Emit(OpCodes.Stloc_3);
                        
                        // Pushes the model, Guid.Empty, the referenced ID in local 3 and 0 as
                        // false for the bool parameter of GetItem.
                        generator.Emit(OpCodes.Ldarg_2);
                        generator.Emit(OpCodes.Ldsfld, typeof(Guid).GetField("Empty"));
                        generator.Emit(OpCodes.Ldloc_3);
                        generator.Emit(OpCodes.Ldc_I4, 0);
                        var getItemM = typeof(IDataModel).GetMethod("GetItem", new Type[] { typeof(Guid), typeof(Guid), typeof(bool) });
                        generator.Emit(OpCodes.Callvirt, getItemM);
                        generator.Emit(OpCodes.Stloc_0);

                        generator.Emit(OpCodes.Ldloc_0);
                        generator.Emit(OpCodes.Ldnull);
                        generator.Emit(OpCodes.Ceq);
                        generator.Emit(OpCodes.Brtrue_S, skipLabel);

                        var fieldBuilder = fields[field.ID.ToString()];
                        generator.Emit(OpCodes.Ldarg_0);
                        generator.Emit(OpCodes.Ldloc_0);
                        generator.Emit(OpCodes.Stfld, fieldBuilder);
                        
                        generator.MarkLabel(skipLabel);

                        // End exeption and write to log file
                        generator.BeginCatchBlock(typeof(Exception));
                        generator.Emit(OpCodes.Stloc_2); //Store exception

                        var exceptionType2 = typeof(Exception);
                        var exceptionCotr2 = exceptionType2.GetConstructor(new[] { typeof(string), exceptionType2 });


                        generator.Emit(OpCodes.Ldstr, $"Exception thrown while init single reference field: {field.Caption} / {field.ID} at entity with id: {entity.ID}");

                        if (allowInitExceptionsThrow)
                        {
                            //Recreate exception wiith explanation, exception will contain stack-trace aswell as message.
                            generator.Emit(OpCodes.Ldloc_2); //Load exception
                            generator.Emit(OpCodes.Newobj, exceptionCotr2);
                            generator.Emit(OpCodes.Throw);
                        }
                        generator.EndExceptionBlock();



                    }
                    else if (field.ManyReference)
                    {
                        // The element type is resolved when the IL is built; a null type or a
                        // failure here emits no code for this column and increments fieldNotBuilt.
                        var propertyType = GetType(field.DataType);
                        try
                        {
                            if (propertyType != null)
                            {
                                // A null constructor means the element type isn't a proxy type or
                                // has no usable collection constructor; the column is skipped with
                                // a warning and no IL.
                                var constructor = GetManyReferenceCollectionConstructor(field, propertyType);

                                if (constructor == null)
                                {
                                    log.Warning($"TypeBuilder: FieldInitialize method will not build init-code for property. Could not find default constructor for type: {field.Caption}, when building initilizedmethod on type: {field.DataType}", "BuildFieldInitializeMethod");
                                    continue;
                                }

                                generator.BeginExceptionBlock();
                                var loop = generator.DefineLabel();
                                var end = generator.DefineLabel();
                                var cont = generator.DefineLabel();
                                var skipLabel = generator.DefineLabel();

                                // The field is looked up before any IL for this column is emitted.
                                var fieldBuilder = fields[field.ID.ToString()];
                                //Don't fetch reference data if its a list see 
                                generator.Emit(OpCodes.Ldarg_1);
                                generator.Emit(OpCodes.Ldstr, field.ID.ToString());
                                generator.Emit(OpCodes.Callvirt, tryGetField);


                                generator.Emit(OpCodes.Callvirt, getDataValue);
                                // As for single references, DataValue is expected to be a List of
                                // Guid; null skips the column.
                                generator.Emit(OpCodes.Stloc_0); //Store deserialized result
                                //Skip null values
                                generator.Emit(OpCodes.Ldloc_0);
                                generator.Emit(OpCodes.Ldnull);
                                generator.Emit(OpCodes.Ceq);
                                generator.Emit(OpCodes.Brtrue_S, skipLabel);

                                // The list goes to local 4 and its count to local 1; a count of 0
                                // skips the column, so the field stays null for the lazy getter to
                                // fill.
                                var countListM2 = typeof(List<Guid>).GetMethod("get_Count");
                                generator.Emit(OpCodes.Ldloc_0);
                                generator.Emit(OpCodes.Castclass, typeof(List<Guid>));
                                generator.Emit(OpCodes.Stloc_S, 4);
                                generator.Emit(OpCodes.Ldloc_S, 4);
                                generator.Emit(OpCodes.Callvirt, countListM2);
                                generator.Emit(OpCodes.Stloc_1);
                                // Temp collection item
                                generator.Emit(OpCodes.Ldloc_1);
                                generator.Emit(OpCodes.Ldc_I4_0);
                                generator.Emit(OpCodes.Ceq);
                                generator.Emit(OpCodes.Brtrue_S, skipLabel);
                                // The new collection is stored in local 5 and in the field before
                                // the loop, so even if every lookup returns null the field holds
                                // an empty collection.
                                generator.Emit(OpCodes.Newobj, constructor);
                                generator.Emit(OpCodes.Stloc_S, 5);
                                generator.Emit(OpCodes.Ldarg_0);
                                generator.Emit(OpCodes.Ldloc_S, 5);
                                generator.Emit(OpCodes.Stfld, fieldBuilder);
                                // Counts down: local 1 is decremented first and then used as the
                                // index. Example: count 3 reads indexes 2, 1, 0 and then stops at
                                // 0, so items are added in reverse stored order.
                                generator.MarkLabel(loop);
                                generator.Emit(OpCodes.Ldloc_1);
                                generator.Emit(OpCodes.Ldc_I4_0);
                                generator.Emit(OpCodes.Ceq);
                                generator.Emit(OpCodes.Brtrue_S, end);
                                generator.Emit(OpCodes.Ldloc_1);
                                generator.Emit(OpCodes.Ldc_I4_1);
                                generator.Emit(OpCodes.Sub);
                                generator.Emit(OpCodes.Stloc_1);

                                var listAtM = typeof(List<Guid>).GetMethod("get_Item");
                                generator.Emit(OpCodes.Ldloc_S, 4);
                                generator.Emit(OpCodes.Ldloc_1);
                                generator.Emit(OpCodes.Callvirt, listAtM);
                                generator.Emit(OpCodes.Stloc_3);

                                // Each ID is resolved with GetItem(Guid.Empty, id, false); a null
                                // result jumps to cont and is not added.
                                generator.Emit(OpCodes.Ldarg_2);
                                generator.Emit(OpCodes.Ldsfld, typeof(Guid).GetField("Empty"));
                                generator.Emit(OpCodes.Ldloc_3);
                                generator.Emit(OpCodes.Ldc_I4, 0);
                                var getItemM2 = typeof(IDataModel).GetMethod("GetItem", new Type[] { typeof(Guid), typeof(Guid), typeof(bool) });
                                generator.Emit(OpCodes.Callvirt, getItemM2);
                                generator.Emit(OpCodes.Stloc_0);

                                generator.Emit(OpCodes.Ldloc_0);
                                generator.Emit(OpCodes.Ldnull);
                                generator.Emit(OpCodes.Ceq);
                                generator.Emit(OpCodes.Brtrue_S, cont);

                                // InternalAdd is called as a virtual RSReferenceCollectionBase
                                // method on the new collection.
                                var listType = typeof(RSReferenceCollectionBase);
                                var addM = listType.GetMethod("InternalAdd");
                                generator.Emit(OpCodes.Ldloc_S, 5);
                                generator.Emit(OpCodes.Ldloc_0);
                                generator.Emit(OpCodes.Callvirt, addM);
                                generator.MarkLabel(cont);
                                generator.Emit(OpCodes.Br, loop);
                                generator.MarkLabel(end);

                                // The collection gets the cleaned caption as PropertyName after it
                                // has been filled.
                                var setPropertyNameM = typeof(RSReferenceCollectionBase).GetMethod("set_PropertyName");
                                generator.Emit(OpCodes.Ldloc_S, 5);
                                generator.Emit(OpCodes.Ldstr, field.Caption.RemoveIllegalChars());
                                generator.Emit(OpCodes.Callvirt, setPropertyNameM);


                                // The change handler is registered only after the loop, so the
                                // items added during initialization come before registration.
                                var registerM = typeof(IRSProxyItem).GetMethod("RegisterChangeHandler");
                                generator.Emit(OpCodes.Ldarg_0);
                                generator.Emit(OpCodes.Ldloc_S, 5);
                                generator.Emit(OpCodes.Callvirt, registerM);

                                generator.MarkLabel(skipLabel);

                                // End exeption and write to log file
                                generator.BeginCatchBlock(typeof(Exception));
                                // Same wrap-and-rethrow as the other branches, with a message
                                // naming the many-reference field.
                                generator.Emit(OpCodes.Stloc_2); //Store exception

                                var exceptionType = typeof(Exception);
                                var exceptionCotr = exceptionType.GetConstructor(new[] { typeof(string), exceptionType });


                                generator.Emit(OpCodes.Ldstr, $"Exception thrown while init many reference field: {field.Caption} / {field.ID} at entity with id: {entity.ID}");

                                if (allowInitExceptionsThrow)
                                {
                                    //Recreate exception wiith explanation, exception will contain stack-trace aswell as message.
                                    generator.Emit(OpCodes.Ldloc_2); //Load exception
                                    generator.Emit(OpCodes.Newobj, exceptionCotr);
                                    generator.Emit(OpCodes.Throw);
                                }
                                generator.EndExceptionBlock();
                            }
                            else
                            {
                                // No element type was found, so only the counter records this
                                // column.
                                fieldNotBuilt++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A build-time failure for this column is logged and counted; the next
                            // column is still processed.
                            log.UnhandledException(ex, "BuildFieldInitializeMethod");
                            fieldNotBuilt++;
                        }
                    }
                }

                //End Method
                generator.Emit(OpCodes.Ret);

                return mb;
            }
            catch (OutOfMemoryException ex)
            {
                // On out of memory the error is logged and the process ends with exit code 8;
                // Environment.Exit doesn't return normally, so the rethrow after it is not
                // reached.
                log.UnhandledException("Exiting the application because this could result in a faulty model.", ex, "BuildFieldInitializeMethod");

                Environment.Exit(8);
                throw;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Value properties are not reference properties and are not created with any build in getter set, since they are created at once with the entity, are not methods or actions, calcuated values or workflow fields
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool IsValuePropertyField(RSMetaField field)
        {
            // Make sure we skip calc properties, 
            return !field.IsReference && !field.IsWorkFlow && !field.IsAction && !field.IsCalculated && !field.IsWorkFlow;
        }

        private string CreateFieldName(string name)
        {
            // Example: caption Name gives the field name _Name, provided RemoveIllegalChars leaves
            // Name unchanged.
            return "_" + name.RemoveIllegalChars();
        }

        /// <summary>
        /// Prefers a generated builder whose name is the Guid text, so an entity reference resolves
        /// to the proxy class being built; otherwise asks typeResolver, which may return null.
        /// </summary>
        private Type GetType(Guid entityTypeID)
        {
            var foundType = GetTypeBuilderType(entityTypeID.ToString());
            //Look in the ITypeResolver if null
            if (foundType == null)
                return typeResolver.GetCLRType(entityTypeID);
            return foundType;

        }

        private void BuildProperty(TypeBuilder typeBuilder, RSMetaField col,
              Action<MethodBuilder, RSMetaField, FieldBuilder> setMethodILGenerator,
              Action<MethodBuilder, RSMetaField, FieldBuilder> getMethodILGenerator,
             Dictionary<string, FieldInfo> fields, bool addToFieldDictionary = true)
        {
            var idString = col.ID.ToString();
            // Uses the non-short-circuit & so both operands are evaluated; the throw happens only
            // when the ID is already present and the field is meant to be added.
            if (fields.ContainsKey(idString) & addToFieldDictionary)
                throw new Exception($"Duplicate field ID [{idString}] found while generating proxy type");

            // With no resolvable type nothing is emitted for the column, so it also gets no fields
            // entry.
            var type = GetType(col.DataType);
            if (type == null)
            {
                log.Warning($"Could not build property: {col.Caption} type is null could not find type: {col.DataType}", "BuildProperty");
                return;
            }
            // Many-references become RSReferenceCollection<T> of the element type, which must
            // derive from RSProxyItem or implement IRSProxyItem, else the property is skipped with
            // a warning. Example: an element of generated entity E gives RSReferenceCollection of
            // E's builder.
            if (col.IsReference && col.ManyReference)
            {
                if (!type.IsSubclassOf(typeof(RSProxyItem)) && !typeof(IRSProxyItem).IsAssignableFrom(type))
                {
                    log.Warning($"Could not build many reference property: {col.Caption} type does not implement IRSProxyItem", "BuildProperty");
                    return;
                }
                else
                    type = typeof(RSReferenceCollection<>).MakeGenericType(type);
            }

            // The field is defined even for getter-only properties whose getters never read it.
            var fieldBuilder = BuildProtectedField(typeBuilder, col, type);

            if (addToFieldDictionary)
                fields.Add(idString, fieldBuilder);

            // The property name is the cleaned caption, which also names the get_ and set_ methods
            // below.
            var propertyBuilder = typeBuilder.DefineProperty(col.Caption.RemoveIllegalChars(), PropertyAttributes.HasDefault, type, null);
            CreateAnnotations(propertyBuilder, col);


            // Getter-bearing properties are marked DataMember so the class's DataContract
            // serializes them.
            if (getMethodILGenerator != null)
                propertyBuilder.SetCustomAttribute(BuildSimpleAttribute(typeof(DataMemberAttribute)));

            //Simple setter and getters, all code for setters and getters will be in the method il build methods passed as parameters.
            const MethodAttributes getSetAttr =
                MethodAttributes.Public | MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig |
                MethodAttributes.SpecialName;

            // Public, FamANDAssem and Family combine to the access value of Public; SpecialName
            // and HideBySig mark it as a property accessor. The setter takes one argument of the
            // property type and its IL comes from the passed generator.
            if (setMethodILGenerator != null)
            {
                var setter = typeBuilder.DefineMethod("set_" + col.Caption.RemoveIllegalChars(),
                       getSetAttr, null, new Type[] { type });
                setMethodILGenerator(setter, col, fieldBuilder);
                propertyBuilder.SetSetMethod(setter);
            }

            // The getter returns the property type and takes no arguments.
            if (getMethodILGenerator != null)
            {
                var getter = typeBuilder.DefineMethod("get_" + col.Caption.RemoveIllegalChars(),
                        getSetAttr, type, Type.EmptyTypes);

                getMethodILGenerator(getter, col, fieldBuilder);
                propertyBuilder.SetGetMethod(getter);
            }
        }

        /// <summary>
        /// Adds IsCaption and IsExpression attributes carrying the column ID string when flagged,
        /// then the Display attribute; any failure is rethrown with the column caption in the
        /// message.
        /// </summary>
        private void CreateAnnotations(PropertyBuilder propertyBuilder, RSMetaField col)
        {
            try
            {
                if (col != null)
                {
                    RSMetaField column = col;

                    if (column.IsCaption)
                        propertyBuilder.SetCustomAttribute(BuildSimpleAttribute(typeof(IsCaptionAttribute), new object[] { col.ID.ToString() }));
                    if (column.IsCalculated)
                        propertyBuilder.SetCustomAttribute(BuildSimpleAttribute(typeof(IsExpressionAttribute), new object[] { col.ID.ToString() }));
                }
                propertyBuilder.SetCustomAttribute(CreateDisplayAttribute(col));
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to create property annotation for col: " + col.Caption, ex);
            }
        }

        /// <summary>
        /// Returns the backing field as it is.
        /// </summary>
        private void BuildValuePropertyGetMethodIL(MethodBuilder propertyGetMethodBuilder, RSMetaField baseCol, FieldBuilder field)
        {
            var generator = propertyGetMethodBuilder.GetILGenerator();

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, field);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// On first read with a null field, creates the collection, stores it, sets PropertyName,
        /// registers it with RegisterChangeHandler and returns the field. With no constructor
        /// found, returns before emitting any IL, leaving the getter without a body.
        /// </summary>
        private void BuildValueNullCheckPropertyGetMethodIL(MethodBuilder propertyGetMethodBuilder, RSMetaField baseCol, FieldBuilder field)
        {
            var col = baseCol;

            var generator = propertyGetMethodBuilder.GetILGenerator();
            var jmp = generator.DefineLabel();

            var proxyTypeBuilder = GetType(col.DataType);

            var constructor = GetManyReferenceCollectionConstructor(col, proxyTypeBuilder);

            if (constructor == null)
                return;
            generator.DeclareLocal(typeof(object));

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, field);
            // A non-null field jumps straight to the return, so the collection is created and
            // registered only once per instance.
            generator.Emit(OpCodes.Brtrue_S, jmp);
            generator.Emit(OpCodes.Newobj, constructor);
            generator.Emit(OpCodes.Stloc_S, 0);
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldloc_S, 0);
            generator.Emit(OpCodes.Stfld, field);
            
            
            var setNameM = typeof(RSReferenceCollectionBase).GetMethod("set_PropertyName");
            generator.Emit(OpCodes.Ldloc_S, 0);
            generator.Emit(OpCodes.Ldstr, col.Caption.RemoveIllegalChars());
            generator.Emit(OpCodes.Callvirt, setNameM);

            var registerM = typeof(IRSProxyItem).GetMethod("RegisterChangeHandler");
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldloc_S, 0);
            generator.Emit(OpCodes.Callvirt, registerM);

            generator.MarkLabel(jmp);
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, field);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Returns the parameterless constructor of RSReferenceCollection&lt;T&gt;, or null with a
        /// warning when T is not a proxy type or has no such constructor.
        /// </summary>
        private ConstructorInfo GetManyReferenceCollectionConstructor(RSMetaField col, Type proxyTypeBuilder)
        {
            if (!proxyTypeBuilder.IsSubclassOf(typeof(RSProxyItem)) && !typeof(IRSProxyItem).IsAssignableFrom(proxyTypeBuilder))
            {
                log.Warning($"FieldInitialize method will not build init-code for property for many reference property: {col.Caption} with datatype {col.DataType} does not implement IRSProxyItem. FieldID {col.ID}", "GetManyReferenceCollectionConstructor");
                return null;
            }

            var listType = typeof(RSReferenceCollection<>).MakeGenericType(proxyTypeBuilder);
            ConstructorInfo constructor = null;
            // A generic closed over an uncreated TypeBuilder can't be queried for constructors, so
            // TypeBuilder.GetConstructor maps the open generic's constructor onto the constructed
            // type; otherwise the constructor is looked up directly.
            if (proxyTypeBuilder is TypeBuilder)
            {
                var col2 = typeof(RSReferenceCollection<>).GetConstructor(Type.EmptyTypes);
                constructor = TypeBuilder.GetConstructor(listType, col2);
            }
            else
            {
                constructor = listType.GetConstructor(Type.EmptyTypes);
            }
            if (constructor == null)
                log.Warning($"TypeBuilder: FieldInitialize method will not build init-code for property. Could not find default constructor for type: {col.Caption}, when building initilizedmethod on type: {col.DataType}", "GetManyReferenceCollectionConstructor");
            return constructor;
        }

        /// <summary>
        /// Stores the argument into the field with no validation, BeforePropertyChanged check or
        /// change events; used for command and observable collection properties.
        /// </summary>
        private void BuildValuePropertyWithoutPropertyChangedSetMethodIL(
            MethodBuilder propertySetMethodBuilder, RSMetaField col, FieldBuilder field)
        {
            var propertyName = col.Caption.RemoveIllegalChars();

            var type = typeResolver.GetCLRType(col.DataType);

            var generator = propertySetMethodBuilder.GetILGenerator();

            generator.DeclareLocal(type);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, field);
            generator.Emit(OpCodes.Stloc, 0);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Stfld, field);

            generator.Emit(OpCodes.Nop);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Emits the full setter: optional TryValidate for required columns, then a
        /// BeforePropertyChanged veto, then the store and change events.
        /// </summary>
        private void BuildValuePropertySetMethodIL(
            MethodBuilder propertySetMethodBuilder, RSMetaField col, FieldBuilder field)
        {
            var propertyName = col.Caption.RemoveIllegalChars();

            var type = typeResolver.GetCLRType(col.DataType);

            var generator = propertySetMethodBuilder.GetILGenerator();

            generator.DeclareLocal(type);

            var markEnd = generator.DefineLabel();

            // Required columns call TryValidate(name, value) first; value types are boxed for the
            // object parameter.
            if (col.Required)
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldstr, propertyName);
                generator.Emit(OpCodes.Ldarg_1);
                if (type.IsValueType)
                {
                    generator.Emit(OpCodes.Box, type);
                }

                generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("TryValidate"), new[] { typeof(string), typeof(object) });
            }

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldstr, propertyName);
            generator.Emit(OpCodes.Ldarg_1);
            if (type.IsValueType)
            {
                generator.Emit(OpCodes.Box, type);
            }
            // A false result from BeforePropertyChanged jumps to the end, leaving the field
            // unchanged and raising no events.
            generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("BeforePropertyChanged"), new[] { typeof(string), typeof(object) });
            generator.Emit(OpCodes.Brfalse_S, markEnd);

            // The old value is kept in local 0 so RaiseValuePropertyChanged receives the previous
            // value, not the new one.
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, field);
            generator.Emit(OpCodes.Stloc, 0);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Stfld, field);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldstr, propertyName);
            generator.Emit(OpCodes.Ldloc_0);
            if (type.IsValueType)
            {
                generator.Emit(OpCodes.Box, type);
            }
            generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("RaiseValuePropertyChanged"), new[] { typeof(string), typeof(object) });

            // Caption columns also raise a change for Caption, since the item's caption depends on
            // this value.
            if (col.IsCaption)
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldstr, "Caption");
                generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("RaisePropertyChanged"), new[] { typeof(string) });
            }
            generator.MarkLabel(markEnd);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Emits a getter that calls CalculateValue(column ID string, typeof(T)) on every read and
        /// converts the object result. Example: an int column unboxes the result to int; a
        /// reference type is cast.
        /// </summary>
        private void BuildCalculatedValuePropertyGetMethodIL(
            MethodBuilder propertyGetMethodBuilder, RSMetaField col, FieldBuilder field)
        {
            var generator = propertyGetMethodBuilder.GetILGenerator();

            var type = typeResolver.GetCLRType(col.DataType);
            generator.DeclareLocal(type);
            var label = generator.DefineLabel();

            generator.Emit(OpCodes.Nop);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldstr, col.ID.ToString());
            generator.Emit(OpCodes.Ldtoken, type);
            generator.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) }));
            generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("CalculateValue", new Type[] { typeof(string), typeof(Type) }), null);
            if (type.IsValueType)
            {
                generator.Emit(OpCodes.Unbox_Any, type);
            }
            else
            {
                generator.Emit(OpCodes.Castclass, type);
            }
            generator.Emit(OpCodes.Stloc_0);
            generator.Emit(OpCodes.Br_S, label);
            generator.MarkLabel(label);
            generator.Emit(OpCodes.Ldloc_0);
            generator.Emit(OpCodes.Ret);
        }


        /// <summary>
        /// Same shape as the calculated getter, but calls ExecuteAction with the column ID and the
        /// resolved type on each read.
        /// </summary>
        private void BuildActionValuePropertyGetMethodIL(
            MethodBuilder propertyGetMethodBuilder, RSMetaField col, FieldBuilder field)
        {
            var generator = propertyGetMethodBuilder.GetILGenerator();

            var type = typeResolver.GetCLRType(col.DataType);
            generator.DeclareLocal(type);
            var label = generator.DefineLabel();

            generator.Emit(OpCodes.Nop);

            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldstr, col.ID.ToString());
            generator.Emit(OpCodes.Ldtoken, type);
            generator.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) }));
            generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("ExecuteAction", new Type[] { typeof(string), typeof(Type) }), null);
            if (type.IsValueType)
            {
                generator.Emit(OpCodes.Unbox_Any, type);
            }
            else
            {
                generator.Emit(OpCodes.Castclass, type);
            }
            generator.Emit(OpCodes.Stloc_0);
            generator.Emit(OpCodes.Br_S, label);
            generator.MarkLabel(label);
            generator.Emit(OpCodes.Ldloc_0);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// The setter only calls SetSingleReference(value, property name); the field is not written
        /// directly here.
        /// </summary>
        private void BuildSingleReferencePropertySetMethodIL(
            MethodBuilder propertySetMethodBuilder, RSMetaField col, FieldBuilder field)
        {
            var propertyName = col.Caption.RemoveIllegalChars();

            var type = typeResolver.GetCLRType(col.DataType);

            var generator = propertySetMethodBuilder.GetILGenerator();
            
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldarg_1);
            generator.Emit(OpCodes.Ldstr, propertyName);
            generator.EmitCall(OpCodes.Callvirt, typeof(RSProxyItem).GetMethod("SetSingleReference"), new[] { typeof(IRSProxyItem), typeof(string) });

            generator.Emit(OpCodes.Nop);
            generator.Emit(OpCodes.Ret);
        }

        private CustomAttributeBuilder CreateTypeDisplayAttribute(string displayName)
        {
            var dispayAttrType = typeof(DisplayAttribute);
            var propNameProp = dispayAttrType.GetProperty("Name");
            // Class-level Display attribute with only Name set, to the caption or the ID fallback.
            return new CustomAttributeBuilder(dispayAttrType.GetConstructor(Type.EmptyTypes), new object[] { }, new[] { propNameProp }, new object[] { displayName });
        }

        /// <summary>
        /// Name, ShortName and GroupName all take the column caption; AutoGenerateField and Order
        /// come from the column, with Order cast to int.
        /// </summary>
        private CustomAttributeBuilder CreateDisplayAttribute(RSMetaField col)
        {
            var dispayAttrType = typeof(DisplayAttribute);
            var propNameProp = dispayAttrType.GetProperty("Name");
            var shortNamepProp = dispayAttrType.GetProperty("ShortName");
            var groupNameProp = dispayAttrType.GetProperty("GroupName");
            var propOrderProp = dispayAttrType.GetProperty("Order");
            var autoGenerateProp = dispayAttrType.GetProperty("AutoGenerateField");
            var order = (int)col.Order;

            return new CustomAttributeBuilder(dispayAttrType.GetConstructor(Type.EmptyTypes), new object[] { },
                new[] { propNameProp, shortNamepProp, groupNameProp, autoGenerateProp, propOrderProp },
                new object[] { col.Caption, col.Caption, col.Caption, col.AutoGenerateField, order });
        }

        private CustomAttributeBuilder BuildSimpleAttribute(Type attributeType)
        {
            // Uses the attribute's public parameterless constructor; a type without one passes
            // null to CustomAttributeBuilder.
            return new CustomAttributeBuilder(attributeType.GetConstructor(Type.EmptyTypes), new object[] { });
        }

        private CustomAttributeBuilder BuildSimpleAttribute(Type attributeType, object[] constructorParams)
        {
            // Uses the attribute's single-string constructor, as IsCaptionAttribute and
            // IsExpressionAttribute need.
            return new CustomAttributeBuilder(attributeType.GetConstructor(new Type[] { typeof(string) }), constructorParams);
        }

        /// <summary>
        /// Returns null when the entity type has no cached type; otherwise creates an instance and
        /// sets ID, EntityTypeID and BaseTypeID. InitializeFields is not called here.
        /// </summary>
        public IRSProxyItem CreateInstance(RSEntity item)
        {
            IRSProxyItem propertyItem = null;

            if (typeCache.ContainsKey(item.EntityTypeId))
            {
                var t = typeCache[item.EntityTypeId];
                // Two threads may both look up the constructor; TryAdd keeps the first and the
                // indexer below reads whichever was stored.
                if (!typeConstructors.ContainsKey(item.EntityTypeId))
                {
                    // Each generated class defines exactly one public constructor, the command
                    // constructor or the default one, so index 0 is the parameterless constructor.
                    typeConstructors.TryAdd(item.EntityTypeId, t.GetConstructors()[0]);
                }
                // Invoke(null) runs the parameterless constructor, including any command field
                // setup.
                propertyItem = typeConstructors[item.EntityTypeId].Invoke(null) as IRSProxyItem;
                propertyItem.ID = item.Id;
                propertyItem.EntityTypeID = item.EntityTypeId;
                propertyItem.BaseTypeID = item.BaseTypeId;
            }
            return propertyItem;
        }


    }


}
