/*
 * Gives a component a settable TypeName on top of the shared component structure. Clone copies
 * that structure through CopyComponentStructure and then copies TypeName. The XML start element it
 * writes carries Type, Name and TypeName, and leaves out the ExecutionMode, TraceExecutionEnabled
 * and Hash attributes that the base element writes.
 */
using System;
using System.Xml;

namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    class ActionTypeDotNetWrapper : DotNetWrapper, IActionTypeDotNetWrapper {

        
        public ActionTypeDotNetWrapper() {
            
        }
        /// <summary>
        /// Builds a new wrapper rather than a plain Component, so the clone keeps this type and its
        /// TypeName.
        /// </summary>
        public override IComponent Clone(IComponent parentClone)
        {
            var clone = new ActionTypeDotNetWrapper();
            this.CopyComponentStructure(clone, parentClone);
            clone.TypeName = this.TypeName;

            return clone;
        }


        public string TypeName {
            get;
            set;
        }


        protected override void WriteComponentStartNode(XmlWriter xml)
        {
            xml.WriteStartElement("Component");
            xml.WriteAttributeString("Type", this.GetType().FullName);
            xml.WriteAttributeString("Name", this.Name.ToString());
            xml.WriteAttributeString("TypeName", this.TypeName.ToString());
        }
    }

}
