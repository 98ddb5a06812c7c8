/*
 * Weight variant of the production flow rule view model. It inherits the handling of new and
 * existing items and replaces only the template: the same Start-to-End layout, but with Double
 * instead of Boolean for the exported properties and their primitives. Its references are
 * Planning.Weights and Math instead of Planning.Rules and Logic. Because InitializeNew calls the
 * virtual builder, a new weight item receives this template's XML in its Activity.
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
    public class WorkflowProductionFlowWeightViewModel : WorkflowProductionFlowRuleViewModel
    {
        public WorkflowProductionFlowWeightViewModel(IUnityContainer container, IRSProxyItem item, ILocalizationService localizationService)
            : this(container, item, false, null, null, localizationService)
        {
        }

        public WorkflowProductionFlowWeightViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference, ILocalizationService localizationService)
            : base(container, item, newItem, parentItem, parentReference, localizationService)
        {
        }
        /// <summary>
        /// Positions and lock flags copy the rule template exactly, so only the value type and the
        /// references differ between the two.
        /// </summary>
        protected override IComponent BuildNewWorkflowTemplate()
        {
            ComponentFactory cf = _container.Resolve<ComponentFactory>();
            IComponent root = cf.CreateComponent("root");

            // The exported property and the primitive it links to are both declared as Double,
            // matching the End pair below.
            IProperty startProp = root.AddProperty("Start", typeof(Double));
            startProp.Presentation.Position.X = 180;
            startProp.Presentation.Position.Y = 5;
            startProp.Presentation.IsLocked = true;
            startProp.Presentation.IsSystemDefined = true;
            IPrimitiveComponent startComp = cf.CreatePrimitiveComponent("Start", typeof(Double));
            startComp.Presentation.Position.X = 180;
            startComp.Presentation.Position.Y = 10;
            startComp.Presentation.IsLocked = true;
            root.AddComponent(startComp);
            IProperty startp = startComp.Properties.ByName("InternalInstance");
            root.AddExportedPropertyLink(startProp, startp);

            IPrimitiveComponent endComp = cf.CreatePrimitiveComponent("End", typeof(Double));
            endComp.Presentation.Position.X = 180;
            endComp.Presentation.Position.Y = 420;
            endComp.Presentation.IsLocked = true;
            root.AddComponent(endComp);
            IProperty endProp = root.AddProperty("End", typeof(Double));
            endProp.Presentation.Position.X = 180;
            endProp.Presentation.Position.Y = 450;
            endProp.Presentation.IsLocked = true;
            endProp.Presentation.IsSystemDefined = true;
            var endp = endComp.Properties.ByName("InternalInstance");
            root.AddExportedPropertyLink(endp, endProp);


            // These two references replace the base template's Planning.Rules and Logic; the
            // weight graph shares no reference with the rule graph.
            root.AddReference(cf.CreateReference("Planning.Weights"));
            root.AddReference(cf.CreateReference("Math"));

            return root;
        }
    }
}
