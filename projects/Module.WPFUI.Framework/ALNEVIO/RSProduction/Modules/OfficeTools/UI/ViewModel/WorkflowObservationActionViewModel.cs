/*
 * Builds the default component graph for a new observation-and-actions workflow. A
 * ComponentFactory is resolved from the Unity container, and it assembles a root with three
 * children: an observation block, an "Actions" execute-on-true block and a locked, system-defined
 * "Actions executed" block. A Boolean condition flows from the observation's EndCondition, through
 * its exported Condition property, into Actions and then into Actions executed. Alongside it, the
 * edited item's event binding enters at the root and passes through a primitive component into
 * Actions executed. There it feeds a Python component, which is added only when its stored script
 * item can be loaded.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using DataRepositoryShared;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class WorkflowObservationActionViewModel : WorkflowBindingViewModel
    {
        public WorkflowObservationActionViewModel(IUnityContainer container, IRSProxyItem item, ILocalizationService localizationService)
            : this(container, item, false, null, null,localizationService)
        {
        }

        public WorkflowObservationActionViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference, ILocalizationService localizationService)
            : base(container, item, newItem, parentItem, parentReference, localizationService)
        {
        }
        /// <summary>
        /// Each component is created before its properties are looked up with ByName, so every link
        /// below comes after both of its ends exist.
        /// </summary>
        protected override IComponent BuildNewWorkflowTemplate()
        {
            var cf = _container.Resolve<ComponentFactory>();
            var root = cf.CreateComponent("root");
            var observation = cf.CreateComponent("Observation");
            var condition = cf.CreateExecuteOnTrueComponent("Actions");
            var executed = cf.CreateExecuteOnTrueComponent("Actions executed");

            // Of the three child blocks, only "Actions executed" is flagged here as system-defined
            // and locked. The observation and Actions blocks stay editable apart from the locked
            // items placed inside them.
            executed.Presentation.IsSystemDefined = true;
            executed.Presentation.IsLocked = true;

            root.AddComponent(observation);
            root.AddComponent(condition);
            root.AddComponent(executed);

            root.AddReference(cf.CreateReference("-xxx-"));

            // Each block has its own reference list. Observation and Actions share three entries,
            // only the observation block gets Logic and Logical, and only Actions gets the two
            // Action entries.
            observation.AddReference(cf.CreateReference("Event.Observation"));
            observation.AddReference(cf.CreateReference("Observation"));
            observation.AddReference(cf.CreateReference("Helpers"));
            observation.AddReference(cf.CreateReference("Logic"));
            observation.AddReference(cf.CreateReference("Logical"));
            observation.AddReference(cf.CreateReference("ALNEVIO.RSProduction"));

            condition.AddReference(cf.CreateReference("Event.Action"));
            condition.AddReference(cf.CreateReference("Action"));
            condition.AddReference(cf.CreateReference("Observation"));
            condition.AddReference(cf.CreateReference("Helpers"));
            condition.AddReference(cf.CreateReference("ALNEVIO.RSProduction"));

            // The primitive is typed with the runtime type of CurrentItem rather than a fixed
            // type, so the binding slot matches the concrete item being edited.
            var cp = cf.CreatePrimitiveComponent("SystemEventBinding", CurrentItem.GetType());
            cp.Presentation.Position.X = 250;
            cp.Presentation.Position.Y = 105;
            cp.Presentation.IsLocked = true;
            cp.Presentation.IsSystemDefined = true;

            root.AddComponent(cp);

            // export from root
            var rootProperty = root.AddProperty("SystemEventBinding", CurrentItem.GetType());
            rootProperty.Presentation.Position.X = 250;
            rootProperty.Presentation.Position.Y = 5;

            // parentProp is used again at the end of the method as the source of the link into
            // Actions executed, so it must keep pointing at this component's InternalInstance.
            var parentProp = cp.Properties.ByName("InternalInstance");
            var rootLink = root.AddExportedPropertyLink(rootProperty, parentProp);
            rootLink.Presentation.IsLocked = true;
            rootLink.Presentation.IsSystemDefined = true;

            observation.Presentation.Position.X = 105;
            observation.Presentation.Position.Y = 64;

            // EndCondition and StartCondition are Boolean primitives inside the observation block.
            // Only StartCondition gets a preset value (true), while EndCondition's
            // InternalInstance is what the block exports as its Condition.
            var ec = cf.CreatePrimitiveComponent("EndCondition", typeof(Boolean));

            observation.AddComponent(ec);
            ec.Presentation.IsLocked = true;
            ec.Presentation.Position.X = 408;
            ec.Presentation.Position.Y = 408;

            var sc = cf.CreatePrimitiveComponent("StartCondition", typeof(Boolean));
            observation.AddComponent(sc);

            sc.Presentation.IsLocked = true;
            sc.Presentation.Position.X = 16;
            sc.Presentation.Position.Y = 16;
            sc.Properties.ByName("InternalInstance").Value = true;

            // Exposes the observation result to the root. The root-level link at the end of the
            // method connects it to the Condition property of Actions.
            var condExprProp = observation.AddProperty("Condition", typeof(Boolean));
            var lp = observation.AddExportedPropertyLink(ec.Properties.ByName("InternalInstance"),
                                                         condExprProp);
            lp.Presentation.IsLocked = true;
            lp.Presentation.IsSystemDefined = true;

            condExprProp.Presentation.Position.X = 145;
            condExprProp.Presentation.Position.Y = 400;


            condition.Presentation.Position.X = 250;
            condition.Presentation.Position.Y = 64;

            // Kept for the final link from the observation result; the same property is fetched
            // again just below for the link from Actions to Actions executed.
            var condition_prop = condition.Properties.ByName("Condition");
            executed.Presentation.Position.X = 450;
            executed.Presentation.Position.Y = 520;

            // Chains the two execute-on-true blocks: the Condition of Actions drives the Condition
            // of Actions executed, so the executed branch follows whatever decides Actions.
            var link5 = root.AddLink(condition.Properties.ByName("Condition"),
                                     executed.Properties.ByName("Condition"));
            link5.Presentation.IsSystemDefined = true;
            link5.Presentation.IsLocked = true;

            // A second SystemEventBinding primitive sits inside Actions executed. It is paired
            // with an exported property of the same name and type, so the binding forwarded from
            // the root reaches this block.
            var cpb = cf.CreatePrimitiveComponent("SystemEventBinding", CurrentItem.GetType());
            var parentProp1 = executed.AddProperty("SystemEventBinding", CurrentItem.GetType());

            cpb.Presentation.Position.X = 80;
            cpb.Presentation.Position.Y = 115;

            executed.AddComponent(cpb);
            executed.AddExportedPropertyLink(parentProp1, cpb.Properties.ByName("InternalInstance"));
            parentProp1.Presentation.Position.X = 100;
            parentProp1.Presentation.Position.Y = 15;

            #region Set Execution Date Component

            // The Python component needs a stored item fetched from _model by a fixed id. Any
            // exception is logged through ILog and the template is still returned, either without
            // SetExecutedDate or, if the failure comes after AddComponent, without its
            // EventBinding link.
            try
            {
                var cp1 = cf.CreatePythonComponent("SetExecutedDate", _model.GetItem(Guid.Empty, new Guid("8485fc00-5e34-4c2e-a92b-1107a7af55c2"), false));
                cp1.Presentation.Position.X = 200;
                cp1.Presentation.Position.Y = 200;

                executed.AddComponent(cp1);
                executed.AddLink(cpb.Properties.ByName("InternalInstance"), cp1.Properties.ByName("EventBinding"));
            }
            catch (Exception err)
            {
                this._container.Resolve<ILog>().UnhandledException(err, "BuildNewWorkflowTemplate");
            }
            #endregion

            // Forwards the root binding component's InternalInstance into the exported
            // SystemEventBinding of Actions executed. This link is made whether or not the Python
            // component was added.
            var lnk = root.AddLink(parentProp, parentProp1);
            lnk.Presentation.IsSystemDefined = true;
            lnk.Presentation.IsLocked = true;


            // Closes the condition chain from the observation's exported Condition into Actions.
            // Unlike the other root links, this one is neither locked nor system-defined.
            root.AddLink(condExprProp, condition_prop);

            return root;
        }
    }
}
