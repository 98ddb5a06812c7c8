using System;
using System.Collections.Generic;
using System.Xml;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    /// <summary>
    /// Component built from a .NET type: each public property of the type stands as a class
    /// property, fed by a visible property of the same name through an exported link.
    /// </summary>
    abstract class DotNetWrapper : Component, IPrimitiveComponent {

        private readonly List<IClassProperty> _classProperties = new List<IClassProperty>();

        public void AddClassProperty(ClassProperty property) {
            property.Parent = this;
            _classProperties.Add(property);
        }
    }

    /// <summary>
    /// Wraps an object held in the InternalInstance property; running it copies the object's
    /// property values to the component's properties.
    /// </summary>
    class TypeDotNetWrapper : DotNetWrapper, ITypeDotNetWrapper {

        public string TypeName { get; set; }

        public object Instance {
            get { return GetPropertyByName("InternalInstance")?.Value; }
        }

        public override IComponent Clone(IComponent parentClone) {
            var clone = new TypeDotNetWrapper();
            CopyComponentStructure(clone, parentClone);
            clone.TypeName = TypeName;
            return clone;
        }

        protected override void WriteComponentStartNode(XmlWriter xml) {
            base.WriteComponentStartNode(xml);
            xml.WriteAttributeString("TypeName", TypeName);
        }
    }

    /// <summary>
    /// Runs a Python script stored in the data model (or its local copy) with the component's
    /// properties as variables.
    /// </summary>
    class PythonWrapper : Component, IPythonWrapper {

        public Guid PythonScriptID { get; set; }

        public bool UseLocalScript {
            get { return GetPropertyByName("UseLocalScriptCopy")?.Value as bool? ?? false; }
        }

        public string PythonScript {
            get {
                var script = GetPropertyByName("Script")?.Value;
                return script is RSPythonString s ? s.Value : script?.ToString();
            }
        }

        public override IComponent Clone(IComponent parentClone) {
            var clone = new PythonWrapper();
            CopyComponentStructure(clone, parentClone);
            clone.PythonScriptID = PythonScriptID;
            return clone;
        }

        protected override void WriteComponentStartNode(XmlWriter xml) {
            base.WriteComponentStartNode(xml);
            xml.WriteAttributeString("PythonScriptID", PythonScriptID.ToString());
        }
    }

    class ConditionalComponent : Component, IConditionalComponent {

        public IComponent TrueBranch { get; set; }

        public IComponent FalseBranch { get; set; }

        public override IComponent Clone(IComponent parentClone) {
            var clone = new ConditionalComponent();
            CopyComponentStructure(clone, parentClone);
            clone.TrueBranch = TrueBranch == null ? null : clone.GetComponentByName(TrueBranch.Name);
            clone.FalseBranch = FalseBranch == null ? null : clone.GetComponentByName(FalseBranch.Name);
            return clone;
        }
    }

    class ExecuteOnTrueComponent : Component, IExecuteOnTrueComponent {

        public override IComponent Clone(IComponent parentClone) {
            var clone = new ExecuteOnTrueComponent();
            CopyComponentStructure(clone, parentClone);
            return clone;
        }
    }
}
