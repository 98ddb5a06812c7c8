/*
 * Sets up editing of a rule workflow stored on an item. A new item gets a generated template
 * serialized to XML in its Activity member, while an existing item is used as it is, and both
 * paths keep the item in _currentWorkflow. IsNew and Activity are reached through dynamic, so the
 * item's shape is only checked at run time. The template is a root with a Boolean Start input and
 * a Boolean End output, built by a virtual method that a subclass can replace.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using DataRepositoryShared;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class WorkflowProductionFlowRuleViewModel : WorkflowBindingViewModel
    {
        public WorkflowProductionFlowRuleViewModel(IUnityContainer container, IRSProxyItem item, ILocalizationService localizationService)
            : this(container, item, false, null, null, localizationService)
        {
        }

        public WorkflowProductionFlowRuleViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference, ILocalizationService localizationService)
            : base(container, item, newItem, parentItem, parentReference, localizationService)
        {
        }
        /// <summary>
        /// The item's IsNew member is bound at run time. An item without that member throws a
        /// RuntimeBinderException, and a value that is not a bool fails the conversion.
        /// </summary>
        protected override bool IsNew(object item)
        {
            return ((dynamic)item).IsNew;
        }

        /// <summary>
        /// An existing workflow needs no template, so the item itself becomes the current workflow
        /// unchanged.
        /// </summary>
        protected override void InitializeExisting(object item)
        {
            _currentWorkflow = item;
        }

        /// <summary>
        /// Because this method is virtual, InitializeNew picks up a subclass's template; the weight
        /// view model swaps in a Double-typed version.
        /// </summary>
        protected virtual IComponent BuildNewWorkflowTemplate()
        {
            ComponentFactory cf = _container.Resolve<ComponentFactory>();
            IComponent root = cf.CreateComponent("root");

            // The exported Start property is linked to the inner Start primitive's
            // InternalInstance, giving the rule a single Boolean entry point at the top of the
            // layout.
            IProperty startProp = root.AddProperty("Start", typeof(Boolean));
            startProp.Presentation.Position.X = 180;
            startProp.Presentation.Position.Y = 5;
            startProp.Presentation.IsLocked = true;
            startProp.Presentation.IsSystemDefined = true;
            IPrimitiveComponent startComp = cf.CreatePrimitiveComponent("Start", typeof(Boolean));
            startComp.Presentation.Position.X = 180;
            startComp.Presentation.Position.Y = 10;
            startComp.Presentation.IsLocked = true;
            root.AddComponent(startComp);
            IProperty startp = startComp.Properties.ByName("InternalInstance");
            root.AddExportedPropertyLink(startProp, startp);

            // End mirrors Start at the bottom of the layout (Y 420 and 450). The primitive's
            // InternalInstance is linked out to the exported End property, which carries the
            // rule's result.
            IPrimitiveComponent endComp = cf.CreatePrimitiveComponent("End", typeof(Boolean));
            endComp.Presentation.Position.X = 180;
            endComp.Presentation.Position.Y = 420;
            endComp.Presentation.IsLocked = true;
            root.AddComponent(endComp);
            IProperty endProp = root.AddProperty("End", typeof(Boolean));
            endProp.Presentation.Position.X = 180;
            endProp.Presentation.Position.Y = 450;
            endProp.Presentation.IsLocked = true;
            endProp.Presentation.IsSystemDefined = true;
            var endp = endComp.Properties.ByName("InternalInstance");
            root.AddExportedPropertyLink(endp, endProp);


            root.AddReference(cf.CreateReference("Planning.Rules"));
            root.AddReference(cf.CreateReference("Logic"));

            return root;
        }
        /// <summary>
        /// Builds a fresh template on each call, stores its XML on the item as an
        /// RSWorkflowXmlString, and only then records the item as current.
        /// </summary>
        protected override void InitializeNew(object item)
        {
            IComponent root = BuildNewWorkflowTemplate();

            ((dynamic)item).Activity = new RSWorkflowXmlString() { Value = root.ToXml() };
            _currentWorkflow = item;
        }
    }
}
