/*
 * Builds workflow component trees, either in code or from a saved XML description, and wraps .NET
 * types and stored Python scripts as primitive components. CreateComponent with an XML string
 * parses the text and hands the root element to CreateComponentFromXML. That method dispatches on
 * the element's Type attribute and recurses into child components. Container kinds then load their
 * properties, references and links from the XML, while wrapper kinds build their properties from a
 * CLR type or a script and only copy saved values onto them. ResolveType turns type names into
 * types through the ordered resolver list, and DeSerialize turns stored strings into values,
 * fetching referenced items from the IDataModel held in the Unity container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Workflow.Helpers;
using Microsoft.CSharp.RuntimeBinder;
using System.IO;
using System.Xml.Linq;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel
{
    public class ComponentFactory : IComponentFactory
    {
        /// <summary>
        /// Kept after construction because the data model is resolved from it lazily, only when a
        /// Python script, a proxy item or an item collection has to be loaded.
        /// </summary>
        private IUnityContainer _container;
        private ILog _log;

        /// <summary>
        /// Resolvers are tried in list order by ResolveType, so the default resolver added in the
        /// constructor always wins over any resolver appended later to this public list.
        /// </summary>
        public List<ITypeResolver> _typeResolvers = new List<ITypeResolver>();
        private ITypeResolver _defaultTypeResolver;

        /// <summary>
        /// The container must already hold an ILog and an ITypeResolver registration, since both
        /// are resolved here before any component can be built.
        /// </summary>
        public ComponentFactory(IUnityContainer container)
        {
            _log = container.Resolve<ILog>();
            _container = container;

            _defaultTypeResolver = container.Resolve<ITypeResolver>();
            _typeResolvers.Add(_defaultTypeResolver);
        }

        public IComponent CreateComponent(string name)
        {
            return new Component() { Name = name};
        }

        /// <summary>
        /// A null or empty string gives the same bare component as CreateComponent(name). Otherwise
        /// the Name attribute stored in the XML root is replaced by the name passed in, while
        /// nested components keep their stored names.
        /// </summary>
        public IComponent CreateComponent(string name, string xmlString)
        {
            if (String.IsNullOrEmpty(xmlString))
                return CreateComponent(name);

            StringReader loadingStream = new StringReader(xmlString);

            XElement node = XElement.Load(loadingStream);

            Component comp = CreateComponentFromXML(node) as Component;
            comp.Name = name;
            return comp;
        }


        public IReference CreateReference(string name)
        {
            return new Reference() { Name = name };
        }

        /// <summary>
        /// The component gets a readable and writable bool property named Condition that starts as
        /// false.
        /// </summary>
        public IExecuteOnTrueComponent CreateExecuteOnTrueComponent(string name)
        {
            ExecuteOnTrueComponent comp = new ExecuteOnTrueComponent() { Name = name };
            var property = comp.AddProperty("Condition", typeof(bool));
            property.CanRead = true;
            property.CanWrite = true;
            property.Value = false;
            return comp;
        }

        /// <summary>
        /// The two children must be named True and False, because the XML loader finds the branches
        /// again by exactly these names. They are placed side by side at (100,100) and (400,100),
        /// and each child is both a branch and a member of Components.
        /// </summary>
        public IConditionalComponent CreateConditionalComponent(string name)
        {
            ConditionalComponent comp = new ConditionalComponent() { Name = name };
            var trueComp = CreateComponent("True");
            trueComp.Presentation.Position = new Point() { X = 100, Y = 100 };
            var falseComp = CreateComponent("False");
            falseComp.Presentation.Position = new Point() { X = 400, Y = 100};
            comp.TrueBranch = trueComp;
            comp.FalseBranch = falseComp;

            // Adding the branches as ordinary children is what makes them saved and reloaded with
            // the rest of the tree.
            comp.Components.Add(trueComp);

            comp.Components.Add(falseComp);
            
            var property = comp.AddProperty("Condition", typeof(bool));
            property.CanRead = true;
            property.CanWrite = true;
            property.Value = false;
            return comp;
        }

         public IPrimitiveComponent CreatePrimitiveComponent(string name, string typeName)
        {

             // typeName must resolve through the resolvers, otherwise ResolveType returns null and
             // reading type.FullName fails.
             ActionTypeDotNetWrapper component = new ActionTypeDotNetWrapper();
             Type type = ResolveType(typeName);
             // The name is stored exactly as given, not as the resolved assembly-qualified name,
             // so a reload resolves it again the same way.
             component.TypeName = typeName;
             component.Name = name;
             component.Description = type.FullName;
             CreatePropertiesFromType(component, type);
             return component;
         }
        
         /// <summary>
         /// TypeTypeName stores the assembly-qualified name. ResolveType can read it back because
         /// it first tries the part before the first comma, which is the plain full type name.
         /// </summary>
         public IPrimitiveComponent CreatePrimitiveComponent(string name, Type type)
         {
             TypeDotNetWrapper component = new TypeDotNetWrapper();
             component.TypeName = type.AssemblyQualifiedName;
             component.Name = name;
             component.Description = type.FullName;

             // InternalInstance, typed as the wrapped type itself, is added before the per-member
             // properties that CreatePropertiesFromType creates.
             component.AddProperty("InternalInstance", type);

             CreatePropertiesFromType(component, type);

             return component;


         }
         

       
        /// <summary>
        /// The component kind is chosen only by the Type attribute, and an unlisted value throws.
        /// The three container kinds fall through to the shared property, reference and link
        /// loading below. The three wrapper kinds return early because their properties come from a
        /// type or a script.
        /// </summary>
        private IComponent CreateComponentFromXML(XElement node)
        {
            Component component = null;
            if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Component")
            {
                component = new Component();

                ParsePresentation(node, component);

                ParseExecutionMode(node, component);

                if (node.Attribute("Hash") != null) 
                {
                    component.Hash = node.Attribute("Hash").Value;
                }

                component.Name = node.Attribute("Name").Value;
                var att = node.Attribute("TraceExecutionEnabled");

                if(att != null)
                    component.TraceExecutionEnabled = Boolean.Parse(att.Value);
                
                // Add all sub components first
                var compNodes = node.Element("Components").Elements("Component").ToList();

                foreach (var compNode in compNodes)
                {
                    component.AddComponent(CreateComponentFromXML(compNode));
                }
            }
            else if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ConditionalComponent")
            {
                ConditionalComponent cond = new ConditionalComponent();

                ParsePresentation(node, cond);

                ParseExecutionMode(node, cond);

                cond.Name = node.Attribute("Name").Value;
                


                var compNodes = node.Element("Components").Elements("Component").ToList();

                foreach (var compNode in compNodes)
                {
                    cond.AddComponent(CreateComponentFromXML(compNode));
                }

                // First throws if no child has this name, and this happens outside the try below,
                // so the raw exception reaches the caller rather than the wrapped one.
                cond.TrueBranch = cond.Components.First(c => c.Name == "True");
                cond.FalseBranch = cond.Components.First(c => c.Name == "False");

                component = cond;
            }

            else if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ExecuteOnTrueComponent")
            {
                ExecuteOnTrueComponent cond = new ExecuteOnTrueComponent();

                ParsePresentation(node, cond);

                ParseExecutionMode(node, cond);

                cond.Name = node.Attribute("Name").Value;
                


                var compNodes = node.Element("Components").Elements("Component").ToList();

                foreach (var compNode in compNodes)
                {
                    cond.AddComponent(CreateComponentFromXML(compNode));
                }

                component = cond;
            }
            else if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.TypeDotNetWrapper")
            {

                // TypeName holds an assembly-qualified name here, and it is resolved to a Type so
                // that the Type overload of CreatePrimitiveComponent builds the properties again.
                Type comptype = ResolveType(node.Attribute("TypeName").Value);

                component =  CreatePrimitiveComponent(node.Attribute("Name").Value, comptype) as Component;
                ParsePresentation(node, component);

                ParseExecutionMode(node, component);

                // Only values are taken from the XML. The properties themselves were already
                // created from the type, so stored properties that no longer exist on the type are
                // skipped.
                ParseProperties(node, component);

                return component;
            }
            else if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ActionTypeDotNetWrapper")
            {
                component = CreatePrimitiveComponent(node.Attribute("Name").Value, node.Attribute("TypeName").Value) as Component;
                ParsePresentation(node, component);

                ParseExecutionMode(node, component);

                ParseProperties(node, component);

                return component;
            }
            else if (node.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.PythonWrapper")
            {
                // A missing or malformed PythonScriptID makes this throw before any fallback is
                // tried.
                var id = new Guid(node.Attribute("PythonScriptID").Value);
                

                // When there is no data model, or the stored script cannot be found, the component
                // is rebuilt from its saved property list by the fallback, so a workflow still
                // loads without the script.
                if (_container.IsRegistered<IDataModel>())
                {
                    var script = _container.Resolve<IDataModel>().GetItem(id);

                    if (script != null)
                    {
                        component = CreatePythonComponent(node.Attribute("Name").Value, script) as Component;
                    }


                }

                if (component == null)
                    component = CreatePythonComponentFallback(node.Attribute("Name").Value, node, id) as Component;


                ParsePresentation(node, component);

                ParseExecutionMode(node, component);

                var propertyNodes = GetProperties(node);

                //Parsa properties
                foreach (var propNode in propertyNodes)
                {
                    try
                    {
                        IProperty prop = component.GetPropertyByName(propNode.Attribute("Name").Value);
                        if (prop != null)
                        {
                            // Values go in through SetInternalValue, not through the Value setter
                            // that ParseProperties uses. A failure on one property is logged and
                            // the loop goes on with the next.
                            prop.SetInternalValue(DeSerialize(ResolveType(propNode.Attribute("DataType").Value), propNode.Attribute("Value").Value));
                        }
                        else
                            _log.Error("Property is null!", "CreateComponentFromXML");
                    }
                    catch (Exception e)
                    {
                        _log.UnhandledException(e, "CreateComponentFromXML");
                    }
                }

                return component;
            }
            else
            {
                throw new Exception("Unknown component type...");
            }





            // Reached only by Component, ConditionalComponent and ExecuteOnTrueComponent. A
            // missing Properties or Links element throws here and is rethrown below as "Unable to
            // load component".
            try
            {
                try
                {
                    // Loopa igenom och skapa alla egenskaper från xml
                    var propertyNodes = GetProperties(node);

                    foreach (var propertyNode in propertyNodes)
                    {
                        // Container properties do not exist yet, so each one is created with its
                        // resolved type and its deserialized value. One bad property ends this
                        // whole loop, since the try encloses it, and the properties already added
                        // stay.
                        IProperty prop = component.AddProperty(propertyNode.Attribute("Name").Value,
                                        ResolveType(propertyNode.Attribute("DataType").Value),
                                        DeSerialize(ResolveType(propertyNode.Attribute("DataType").Value),
                                        propertyNode.Attribute("Value").Value));
                        ParsePresentation(propertyNode, prop as Property);

                    }
				
                }
                catch (Exception ex)
                {
                    _log.UnhandledException(ex, "CreateComponentFromXML");
               
                }

                try
                {
                    // References are optional: without a References element the component simply
                    // has none.
                    if (node.Element("References") != null)
                    {
                        var referenceNodes = node.Element("References").Descendants("Reference").ToList();

                        foreach (var referenceNode in referenceNodes)
                        {
                            component.AddReference(CreateReference(referenceNode.Attribute("Name").Value));
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Warning("Unable to load any references from xml", ex, "CreateComponentFromXML");
                }

                // Skapa länkar
                var linkNodes = node.Element("Links").Descendants("Link").
                    Where(n => n.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Link").ToList();

                foreach (var linkNode in linkNodes)
                {
                    try
                    {
                        IProperty sourceProp = component.GetComponentPropertyByName(linkNode.Attribute("SourceComponent").Value, linkNode.Attribute("SourceProperty").Value);
                        IProperty destinationProp = component.GetComponentPropertyByName(linkNode.Attribute("DestinationComponent").Value, linkNode.Attribute("DestinationProperty").Value);
                        if(sourceProp !=null && destinationProp !=null)
                        {
                         var link =  component.AddLink(sourceProp, destinationProp);
                         ParsePresentation(linkNode, link);
                        }
                        else
                            _log.Error(sourceProp == null?"sourceProp null in "+component.Name:"destProp null in " + component.Name,"CreateComponentFromXML");
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "CreateComponentFromXML");
                    }
                }

                var exportedLinkNodes = node.Element("Links").Descendants("Link").
                    Where(n => n.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.ExportedPropertyLink").ToList();

                foreach (var linkNode in exportedLinkNodes)
                {
                    try
                    {
                        IProperty sourceProp = component.GetComponentPropertyByName(linkNode.Attribute("SourceComponent").Value, linkNode.Attribute("SourceProperty").Value);
                        IProperty destinationProp = component.GetComponentPropertyByName(linkNode.Attribute("DestinationComponent").Value, linkNode.Attribute("DestinationProperty").Value);
                    
                        if(sourceProp != null && destinationProp !=null)
                        {
                            // An exported link joins a property of this container with one of a
                            // child, found by the same name lookup as ordinary links.
                            var link = component.AddExportedPropertyLink(sourceProp, destinationProp);
                            ParsePresentation(linkNode, link);
                        }
                        else
                            _log.Error(sourceProp==null?"source null in "+component.Name+"s exported property"+linkNode.Name: "destination null in " + component.Name + "s exported property " + linkNode.Name, "CreateComponentFromXML");
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "CreateComponentFromXML");
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to load component", ex);
            }

            return  component;
        }


        /// <summary>
        /// Sets values only on properties that already exist on the component. Names that are not
        /// found are passed over silently, and any failure, such as a missing attribute or a bad
        /// value, is logged at debug level and the next property is tried.
        /// </summary>
        private void ParseProperties(XElement node, Component comp)
        {
            var propertyNodes = GetProperties(node);

            //Parsa properties
            foreach (var propNode in propertyNodes)
            {
                // Initialised outside the try so the debug message can report whatever was read
                // before the failure.
                string name = "";
                string type = "";

                try
                {
                    name = propNode.Attribute("Name").Value;
                    type = propNode.Attribute("DataType").Value;
                    IProperty prop = comp.GetPropertyByName(name);

                    if (prop != null)
                    {
                        prop.Value = DeSerialize(ResolveType(type),
                                    propNode.Attribute("Value").Value);
                    }

                }
                catch (Exception ex)
                {
                    _log.Debug("Field not found " + name + " on datatype " + type, "ParseProperties");
                }
            }
        }

        
        /// <summary>
        /// A missing attribute leaves the component's current mode untouched. An unparsable value
        /// makes TryParse yield 0, so the mode becomes (ExecutionMode)0.
        /// </summary>
        private void ParseExecutionMode(XElement node, Component component)
        {
            int exmode = 0;

            if (node.Attribute("ExecutionMode") != null)
            {
                int.TryParse(node.Attribute("ExecutionMode").Value, out exmode);

                component.ExecutionMode = (ExecutionMode)exmode;
               

            }
        }

        /// <summary>
        /// Builds a PythonWrapper from the saved property declarations alone: no Script or
        /// UseLocalScriptCopy property is added and no custom script accessors are set.
        /// Declarations whose DataType does not resolve are logged and left out.
        /// </summary>
        public IPrimitiveComponent CreatePythonComponentFallback(string name, XElement node, Guid id)
        {
            PythonWrapper pyComp = new PythonWrapper()
            {
                Name = name,
                Description = id.ToString(),
                PythonScriptID = id
            };

            var propertyNodes = GetProperties(node);
            foreach (var propertyNode in propertyNodes)
            {
                if (ResolveType(propertyNode.Attribute("DataType").Value) == null)
                {
                    _log.Error("Python script: " + id.ToString() + ", Property: " + propertyNode.Attribute("Name").Value + " got no DataType", "CreatePythonComponentFallback");
                }
                else
                {
                    Property newProp = new Property()
                    {
                        CanRead = true,
                        CanWrite = true,
                        DataType = ResolveType(propertyNode.Attribute("DataType").Value),
                        Name = propertyNode.Attribute("Name").Value,
                        Parent = pyComp
                    };

                    pyComp.AddProperty(newProp);
                }
            }

            return pyComp;
        }


        /// <summary>
        /// Any item whose runtime class name differs from the RSPythonScript enum name is rejected
        /// with ArgumentException. The script is read through dynamic, so its Name, Code and
        /// Parameters are bound at run time.
        /// </summary>
        public IPrimitiveComponent CreatePythonComponent(string name, IRSProxyItem pythonScript)
        {
            if (pythonScript == null)
                throw new ArgumentNullException("Unable to create component, the type specified cannot be null");

            if (pythonScript.GetType().Name == DataRepositoryShared.RSEntityTypes.RSPythonScript.ToString())
            {
                dynamic script = pythonScript;

                PythonWrapper pyComp = new PythonWrapper() { Name = name, Description = script.Name, PythonScriptID = pythonScript.ID };

                // Script and UseLocalScriptCopy are system-defined properties added ahead of the
                // script's own parameters.
                var proscript = pyComp.AddProperty("Script", _defaultTypeResolver.GetCLRType(RSEntityTypes.RSPythonString));

                proscript.CanWrite = true;
                proscript.CanRead = true;
                proscript.Presentation.IsSystemDefined = true;

                proscript.Value = script.Code;

                var useLocalScript = pyComp.AddProperty("UseLocalScriptCopy", typeof(Boolean));

                useLocalScript.Value = false;
                useLocalScript.CanWrite = true;
                useLocalScript.CanRead = true;
                useLocalScript.Presentation.IsSystemDefined = true;
                ((Property)useLocalScript).Description = "If true the component saves the script changes locally if false, the referenced PythonScript will be used";

                // Each script parameter becomes a plain property of the wrapper. Parameters
                // without a DataType are logged and skipped.
                foreach (dynamic propertyScript in script.Parameters)
                {
                    Property newProp = null;
                    if (propertyScript.DataType == null)
                    {
                        _log.Error("Python script: " + script.Name + ", Property: " + propertyScript.Name + " got no DataType");
                    }
                    else
                    {
                        bool CanRead = true;
                        bool CanWrite = true;

                        // Access flags come from the parameter only when TypeHelper reports an
                        // IsReadable member, otherwise both stay true. A parameter that is neither
                        // readable nor writable is opened both ways: IsReadable false and
                        // IsWritable true gives read false, write true, while both false gives
                        // true and true.
                        if (TypeHelper.PropertyExists(propertyScript, "IsReadable"))
                        {
                            var noAccess = !propertyScript.IsReadable && !propertyScript.IsWritable;
                            CanRead = propertyScript.IsReadable || noAccess;
                            CanWrite = propertyScript.IsWritable || noAccess;
                        }

                        newProp = new Property()
                        {
                            CanRead = CanRead,
                            CanWrite = CanWrite,
                            DataType = _defaultTypeResolver.GetCLRType(propertyScript.DataType.ID, true) ?? ResolveType("ALNEVIO.RSProduction.Framework.Data.ProxyTypes." + propertyScript.DataType.ID),
                            Name = propertyScript.Name,
                            Parent = pyComp
                        };

                        pyComp.AddProperty(newProp);
                    }

                }
                // This must come after the Script property exists, because it attaches that
                // property's custom accessors.
                InitPythonWrapperScriptProperty(pyComp, proscript);
                return pyComp;
            }
            else
            {
                throw new ArgumentException(string.Format("{0} is not a valid type, unable to create component.", pythonScript.EntityTypeID.ToString()));
            }
        }

        /// <summary>
        /// The accessors receive the owning component as comp to read its UseLocalScript flag, but
        /// the local value is kept on the captured component's Script property. When the flag is
        /// false, the code lives in the Code member of the data model item with the wrapper's
        /// PythonScriptID.
        /// </summary>
        private void InitPythonWrapperScriptProperty(PythonWrapper component, IProperty script)
        {
            script.CustomSetValueAction = (IComponent comp, object value) =>
            {

                var pythonComp = comp as PythonWrapper;

                if (pythonComp.UseLocalScript)
                {
                    component.GetPropertyByName("Script").SetInternalValue(value);
                }
                else
                {
                    var item = _container.Resolve<IDataModel>().GetItem(Guid.Empty, pythonComp.PythonScriptID);
                    TypeHelper.SetProperty(item, "Code", value);
                }
            };

            script.CustomGetValueAction = (IComponent comp) =>
            {

                var pythonComp = comp as PythonWrapper;

                if (pythonComp.UseLocalScript)
                {

                    return component.GetPropertyByName("Script").GetInternalValue();
                }
                else
                {
                    var item = _container.Resolve<IDataModel>().GetItem(Guid.Empty, pythonComp.PythonScriptID);
                    return TypeHelper.GetProperty(item, "Code");

                }
            };

        }

        /// <summary>
        /// Type.GetProperties returns public properties only. Each one yields a ClassProperty and a
        /// Property of the same name and type, joined by an exported link from the Property to the
        /// ClassProperty.
        /// </summary>
        private void CreatePropertiesFromType(DotNetWrapper component, Type type)
        {
            var pis = type.GetProperties();
            foreach (var pi in pis)
            {

                // A property is readable or writable here only if that accessor is public: a
                // public getter with a private setter gives CanRead true and CanWrite false.
                bool CanRead = pi.CanRead ? pi.GetGetMethod(true).IsPublic : false;
                bool CanWrite = pi.CanWrite ? pi.GetSetMethod(true).IsPublic : false;

                ClassProperty cprop = new ClassProperty()
                {
                    Parent = component,
                    DataType = pi.PropertyType,
                    Name = pi.Name,
                    CanRead = CanRead,
                    CanWrite = CanWrite

                };
                component.AddClassProperty(cprop);

                Property prop = new Property()
                {
                    Parent = component,
                    DataType = pi.PropertyType,
                    Name = pi.Name,
                    CanRead = CanRead,
                    CanWrite = CanWrite
                };
            
                component.AddProperty(prop);

                component.AddExportedPropertyLink(prop, cprop);

            }

        }
        
        /// <summary>
        /// Empty input gives the type's zero value, such as 0, false, an empty RSPythonString or
        /// Guid.Empty. A type not listed below gives null. Parse failures are wrapped as "Unable to
        /// deserialize value", and the numeric and date parses use the current culture.
        /// </summary>
        private object DeSerialize(Type type, string value)
        {
            try
            {
                if (type == typeof(string))
                    return value;
                if (type == typeof(Int64))
                {
                    if (string.IsNullOrEmpty(value))
                        return (Int64)0;

                    return Int64.Parse(value);
                }
                if (type == typeof(double))
                {
                    if (string.IsNullOrEmpty(value))
                        return (double)0;

                    return double.Parse(value);
                }
                if (type == typeof(Boolean))
                {
                    if (string.IsNullOrEmpty(value))
                        return false;

                    return Boolean.Parse(value);

                }
                if (type == typeof(Int32))
                {
                    if (string.IsNullOrEmpty(value))
                        return 0;

                    return Int32.Parse(value);

                }
                if (type == typeof(Single))
                {
                    if (string.IsNullOrEmpty(value))
                        return (float)0;

                    return Single.Parse(value);
                }
                if (type == typeof(DateTime))
                {
                    if (string.IsNullOrEmpty(value))
                        return new DateTime();

                    return DateTime.Parse(value);
                }

                if (type == typeof(RSPythonString))
                {
                    if (string.IsNullOrEmpty(value))
                        return new RSPythonString();

                    return new RSPythonString() { Value = value };
                }
                if (type == typeof(System.Collections.ObjectModel.ObservableCollection<object>))
                {
                    IDataModel model = _container.Resolve<IDataModel>();
                    Guid guid;
                    // Only the parts of the comma-separated list that parse as a GUID are kept,
                    // and each of them is looked up in the data model. For example, "a,<guid>"
                    // yields one item.
                    IEnumerable<IRSProxyItem> items = value.ToString().Split(',').
                            Where(x => Guid.TryParse(x, out guid)).Select(x => model.GetItem(new Guid(x)));
                         
                    return new System.Collections.ObjectModel.ObservableCollection<object>(items);
         
                }
               
                // Values typed as plain object are not restored and always come back as null.
                if (type == typeof(object))
                {
                    return null;
                }
                if (type == typeof(Guid))
                {
                    if (string.IsNullOrEmpty(value))
                        return Guid.Empty;
                    
                    return new Guid(value);
                }
                // Any IRSProxyItem type is stored as the item's GUID and fetched again from the
                // data model.
                if (typeof(IRSProxyItem).IsAssignableFrom(type))
                {
                    if (string.IsNullOrEmpty(value))
                        return null;

                    Guid propDataModelID = new Guid(value);

                    return _container.Resolve<IDataModel>().GetItem(propDataModelID);
                }
                
                
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to deserialize value", ex);
            }

            return null;
        }

        /// <summary>
        /// Descendants also finds nested Property elements, and the Type attribute filter keeps
        /// only plain Property entries. A node without a Properties element throws.
        /// </summary>
        private List<XElement> GetProperties(XElement node)
        {
            // Some properties denote fields in a component and some are not and we need to distinguish between these
            return node.Element("Properties").Descendants("Property").
                Where(n => n.Attribute("Type").Value == "ALNEVIO.RSProduction.Framework.Workflow.ComponentModel.Property").ToList();
        }
        
        /// <summary>
        /// Start values are position (100,100), size 48 by 48, unlocked and not system-defined.
        /// TryParse sets its output to 0 or false when it fails, so an unparsable x gives 0 rather
        /// than 100. A missing attribute throws and is logged, and values read before it stay: a
        /// parsed x with no y keeps y at 100.
        /// </summary>
        private void ParsePresentation(XElement node, IComponentModelItem comp)
        {
            double x = 100;
            double y = 100;
            double w = 48;
            double h = 48;
            bool systemDefined = false;
            bool locked = false;

            if (node.Element("Presentation") != null)
            {
                XElement presentationNode = node.Element("Presentation");

                if (presentationNode.Element("Position") != null)
                {
                    try
                    {
                        Double.TryParse(presentationNode.Element("Position").Attribute("x").Value, out x);
                        Double.TryParse(presentationNode.Element("Position").Attribute("y").Value, out y);
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "ParsePresentation");
                    }
                }

                if (presentationNode.Element("Size") != null)
                {
                    try
                    {
                        Double.TryParse(presentationNode.Element("Size").Attribute("w").Value, out w);
                        Double.TryParse(presentationNode.Element("Size").Attribute("h").Value, out h);
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "ParsePresentation");
                    }
                }

                if (presentationNode.Element("Settings") != null)
                {
                    try
                    {
                        Boolean.TryParse(presentationNode.Element("Settings").Attribute("locked").Value, out locked);
                        Boolean.TryParse(presentationNode.Element("Settings").Attribute("system").Value, out systemDefined);
                    }
                    catch (Exception ex)
                    {
                        _log.UnhandledException(ex, "ParsePresentation");
                    }
                }
            }

            // Presentation is always written, even when the node has no Presentation element.
            comp.Presentation.Position = new Point(x, y);
            comp.Presentation.Size = new Size(w, h);
            comp.Presentation.IsLocked = locked;
            comp.Presentation.IsSystemDefined = systemDefined;
        }


        /// <summary>
        /// Returns null when no resolver recognises the name, and callers decide what a null means.
        /// A null typeName throws at the Split call.
        /// </summary>
        private Type ResolveType(string typeName)
        {
            Type dataType = null;

            if (dataType == null)
            {
                foreach (ITypeResolver resolver in _typeResolvers)
                {
                    // Each resolver gets the name cut at the first comma first, which drops
                    // assembly details from an assembly-qualified name. The full name is tried
                    // only if that fails, and a match there is returned at once.
                    dataType = resolver.Resolve(typeName.Split(',')[0]);
                    if (dataType != null)
                        return dataType;

                    dataType = resolver.Resolve(typeName);
                    if (dataType != null)
                        return dataType;
                }
            }
            return dataType;
        }
                
    }
}
