/*
 * Shows a workflow editor for a detail item whose Workflow property holds an RSWorkflow entity,
 * and creates and seeds a workflow when the item has none. The constructor resolves the data model
 * and picks InitializeNew or InitializeExisting through IsNew. It then resolves a
 * WorkflowEditorViewModel for that workflow and wires the editor's save and name callbacks back to
 * this class. InitializeNew builds a default component graph with BuildNewWorkflowTemplate and
 * stores it as XML in the workflow's Activity. On save, WorkflowOnSave links the current part to
 * both workflow and item, renames the workflow after the item and saves through the data model.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class WorkflowBindingViewModel : DetailsViewModel
    {
        /// <summary>
        /// Backing field for the hosted editor view; the setter raises change notification only
        /// when the reference actually changes.
        /// </summary>
        private UserControl _workflowEditor;

        public UserControl WorkflowEditor
        {
            get
            {
                return _workflowEditor;
            }
            set 
            {
                if (value != _workflowEditor)
                {
                    _workflowEditor = value;
                    NotifyPropertyChanged(() => WorkflowEditor);
                }
            }
        }

        protected IUnityContainer _container;
        protected IDataModel _model;
        /// <summary>
        /// Dynamic workflow entity, set once in the constructor before the editor is resolved;
        /// because IsNew treats a null Workflow as new, the existing path only runs with a non-null
        /// workflow.
        /// </summary>
        protected dynamic _currentWorkflow;
        private WorkflowEditorViewModel _workflowModel;

        public WorkflowBindingViewModel(IUnityContainer container, IRSProxyItem item, ILocalizationService localizationService)
            : this(container, item, false, null, null, localizationService)
        {
        }

        public WorkflowBindingViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, IRSProxyItem parentItem, RSReferenceInfo parentReference, ILocalizationService localizationService)
            : base(container, item, newItem, parentItem, parentReference, localizationService, null)
        {
            _container = container;
            _model = _container.Resolve<IDataModel>();

            // This must run before the editor is resolved below, since _currentWorkflow is passed
            // to it as a constructor argument.
            if (IsNew(item))
                InitializeNew(item);
            else
                InitializeExisting(item);

            // The string must match the workflowItem constructor parameter name of
            // WorkflowEditorViewModel, otherwise Unity does not apply this override.
            _workflowModel = _container.Resolve<WorkflowEditorViewModel>(new ParameterOverride("workflowItem", _currentWorkflow));
            // These delegates let the editor trigger saving and read or write the item name
            // without knowing the item's type.
            _workflowModel.OnSaveAction = WorkflowOnSave;
            _workflowModel.SetName = SetName;
            _workflowModel.GetName = GetName;
            _workflowModel.ShowNameTextBox = true;

            // The cast throws InvalidCastException if the editor's View is not a UserControl.
            WorkflowEditor = (UserControl)_workflowModel.View;
        }

        /// <summary>
        /// Gets the name from the current item 
        /// </summary>
        private string GetName()
        {
            // Bound at runtime, so an item without a Name member throws a RuntimeBinderException
            // here rather than at compile time.
            dynamic item = CurrentItem;
            return item.Name;
        }

        /// <summary>
        /// Sets the specified name
        /// </summary>
        /// <param name="name">The specified name.</param>
        private void SetName(string name)
        {
            dynamic item = CurrentItem;
            item.Name = name;
        }

        /// <summary>
        /// Determines whether the specified item is new
        /// </summary>
        /// <param name="item">The specified item.</param>
        /// <returns>
        ///   <c>true</c> if the specified item is new; otherwise, <c>false</c>.
        /// </returns>

        protected virtual bool IsNew(dynamic item)
        {
            // Either flag makes the item count as new, so an existing item that has lost its
            // workflow gets a fresh one instead of a null editor input.
            return item.IsNew || item.Workflow == null;
        }

        /// <summary>
        /// Initializes the existing.
        /// </summary>
        /// <param name="item">The item.</param>
        protected virtual void InitializeExisting(dynamic item)
        {
            // The item's own workflow entity is kept, not a copy made here, so editor changes land
            // on the object the item references.
            _currentWorkflow = item.Workflow;
        }

        public object CurrentWorkFlow
        {
            get
            {
                return _currentWorkflow;
            }
        }

        /// <summary>
        /// Handles the OnSave event of the WorkflowViewModel.
        /// </summary>
        private void WorkflowOnSave()
        {
            dynamic item = CurrentItem;
            // With no current part the linking is skipped, but the rename and the item save below
            // still run.
            if (CurrentPart != null)
            {
                // The Contains check keeps the part from being listed twice; the workflow itself
                // is saved here only when the part was newly added.
                if (!_currentWorkflow.Parts.Contains(CurrentPart))
                {
                    _currentWorkflow.Parts.Add(CurrentPart);
                    _model.Save(_currentWorkflow);
                }
                // The item's Parts list is checked separately, because the part may already be on
                // the workflow but not on the item, or the other way round.
                if (!item.Parts.Contains(CurrentPart))
                    item.Parts.Add(CurrentPart);
            }
            // The name is rewritten on every save, replacing the timestamp name from
            // InitializeNew; an item named "Door" gives "WorkFlow for SystemEventBinding:Door".
            _currentWorkflow.Name = "WorkFlow for SystemEventBinding:" + item.Name;
            _model.Save(CurrentItem);
        }


        protected override void Dispose(bool disposing)
        {
            if(_workflowModel != null)
            {
                // Clearing the callback stops the editor from calling WorkflowOnSave on this view
                // model after it is disposed.
                _workflowModel.OnSaveAction = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Initializes the new.
        /// </summary>
        /// <param name="item">The item.</param>
        protected virtual void InitializeNew(dynamic item)
        {
            dynamic currentWorkflow = _model.CreateNew(RSEntityTypes.RSWorkflow);
            // Placeholder name built from the current local time; WorkflowOnSave overwrites it on
            // the first save.
            currentWorkflow.Name = string.Format("SystemEventBinding {0}", DateTime.Now.ToString());
            currentWorkflow.Namespace = "System.Event.Bindings";
            IComponent component = BuildNewWorkflowTemplate();

            // The component graph is stored in serialized XML form, not as objects, on the
            // workflow entity.
            currentWorkflow.Activity = new RSWorkflowXmlString {Value = component.ToXml()};

            // Assigning the workflow to the item means a later IsNew check on this item no longer
            // sees a null Workflow.
            item.Workflow = currentWorkflow;

            _currentWorkflow = currentWorkflow;
        }

        /// <summary>
        /// Builds the new workflow template.
        /// </summary>
        protected virtual IComponent BuildNewWorkflowTemplate()
        {
            // Builds a root with three child composites (Observation, Actions, Actions executed)
            // plus an observer primitive; Position values are only layout coordinates for the
            // designer.
            var componentFactory = _container.Resolve<ComponentFactory>();
            IComponent workflow = componentFactory.CreateComponent("root");
            IComponent observation = componentFactory.CreateComponent("Observation");
            IExecuteOnTrueComponent actions = componentFactory.CreateExecuteOnTrueComponent("Actions");
            IExecuteOnTrueComponent actions2 = componentFactory.CreateExecuteOnTrueComponent("Actions executed");

            workflow.AddComponent(observation);
            workflow.AddComponent(actions);
            workflow.AddComponent(actions2);
            
            // Typing the primitive with the item's runtime type lets it hold the bound item
            // itself.
            IPrimitiveComponent eventBindingObserver = componentFactory.CreatePrimitiveComponent("SystemEventBinding", CurrentItem.GetType());
            eventBindingObserver.Presentation.Position.X = 250;
            eventBindingObserver.Presentation.Position.Y = 105;

            workflow.AddComponent(eventBindingObserver);

            // The root's exported property carries the item into the graph; it is linked to the
            // observer's InternalInstance, which later feeds all three children.
            IProperty eventProperty = workflow.AddProperty("SystemEventBinding",CurrentItem.GetType());
            eventProperty.Presentation.Position.X = 250;
            eventProperty.Presentation.Position.Y = 5;

            IProperty input = eventBindingObserver.Properties.ByName("InternalInstance");
            workflow.AddExportedPropertyLink(eventProperty, input);

            observation.Presentation.Position.X = 35;
            observation.Presentation.Position.Y = 280;

            // A bool value primitive inside Observation supplies its Condition output.
            IPrimitiveComponent eventBindingInit = componentFactory.CreatePrimitiveComponent("BoolValue", typeof(bool));
            observation.AddComponent(eventBindingInit);
            eventBindingInit.Presentation.Position.X = 145;
            eventBindingInit.Presentation.Position.Y = 520;

            IProperty observationEventProperty = observation.AddProperty("SystemEventBinding", CurrentItem.GetType());
            observationEventProperty.Presentation.Position.X = 100;
            observationEventProperty.Presentation.Position.Y = 15;
            
            IProperty observationConditionProperty = observation.AddProperty("Condition", typeof(bool));
            // Exports the bool primitive's value out of Observation through the Condition
            // property.
            observation.AddExportedPropertyLink(eventBindingInit.Properties.ByName("InternalInstance"), observationConditionProperty);

            observationConditionProperty.Presentation.Position.X = 145;
            observationConditionProperty.Presentation.Position.Y = 630;

            IPrimitiveComponent eventBindingObservation = componentFactory.CreatePrimitiveComponent("SystemEventBinding", CurrentItem.GetType());
            eventBindingObservation.Presentation.Position.X = 80;
            eventBindingObservation.Presentation.Position.Y = 115;
            observation.AddComponent(eventBindingObservation);
            // Observation receives the item through its own exported property and hands it to an
            // inner primitive.
            observation.AddExportedPropertyLink(observationEventProperty, eventBindingObservation.Properties.ByName("InternalInstance"));


            actions.Presentation.Position.X = 250;
            actions.Presentation.Position.Y = 420;
            IProperty eventActionProperty = actions.AddProperty("SystemEventBinding",CurrentItem.GetType());
            // Condition is looked up, not added, because the execute-on-true component already
            // exposes it.
            IProperty conditionActionProperty = actions.Properties.ByName("Condition");
            IPrimitiveComponent eventBindingAction = componentFactory.CreatePrimitiveComponent("SystemEventBinding",CurrentItem.GetType());
            eventBindingAction.Presentation.Position.X = 80;
            eventBindingAction.Presentation.Position.Y = 115;

            actions.AddComponent(eventBindingAction);
            
            actions.AddExportedPropertyLink(eventActionProperty, eventBindingAction.Properties.ByName("InternalInstance"));
            eventActionProperty.Presentation.Position.X = 100;
            eventActionProperty.Presentation.Position.Y = 15;

            actions2.Presentation.Position.X = 450;
            actions2.Presentation.Position.Y = 520;
            // Chains the Actions condition into Actions executed, so the second group follows the
            // same condition.
            workflow.AddLink(actions.Properties.ByName("Condition"), actions2.Properties.ByName("Condition"));


            IPrimitiveComponent eventBindingAction2 = componentFactory.CreatePrimitiveComponent("SystemEventBinding", CurrentItem.GetType());
            IProperty eventActionProperty2 = actions2.AddProperty("SystemEventBinding",CurrentItem.GetType());
            eventBindingAction2.Presentation.Position.X = 80;
            eventBindingAction2.Presentation.Position.Y = 115;
            
            actions2.AddComponent(eventBindingAction2);
            actions2.AddExportedPropertyLink(eventActionProperty2, eventBindingAction2.Properties.ByName("InternalInstance"));
            eventActionProperty2.Presentation.Position.X = 100;
            eventActionProperty2.Presentation.Position.Y = 15;


            // If loading or linking the script component fails, the error is logged and the
            // template is still returned without that node, with the remaining links made below.
            try
            {
                // Creates a script component from the stored item fetched with an empty first Guid
                // and the fixed second Guid.
                var setExecutedDate = componentFactory.CreatePythonComponent("SetExecutedDate", _model.GetItem(Guid.Empty, new Guid("8485fc00-5e34-4c2e-a92b-1107a7af55c2"), false));
                setExecutedDate.Presentation.Position.X = 200;
                setExecutedDate.Presentation.Position.Y = 200;

                actions2.AddComponent(setExecutedDate);
                // The script receives the item through its EventBinding property.
                actions2.AddLink(eventBindingAction2.Properties.ByName("InternalInstance"), setExecutedDate.Properties.ByName("EventBinding"));
            }
            catch(Exception e)
            {
                var log = _container.Resolve<ILog>();
                log.UnhandledException(e, "BuildNewWorkflowTemplate");
            }



            // Fans the observer's item out to the exported item property of each of the three
            // child composites.
            workflow.AddLink(input, eventActionProperty2);
            workflow.AddLink(input, observationEventProperty);
            workflow.AddLink(input, eventActionProperty);

            // Links Observation's condition output to the Actions condition, so the actions run on
            // the observed result.
            workflow.AddLink(observationConditionProperty, conditionActionProperty);

            return workflow;
        }

        /// <summary>
        /// Writes the string form of obj to the log as an information entry with "setTest" as its
        /// source; the comp argument is not read.
        /// </summary>
        private void setTest(IComponent comp, dynamic obj)
        {
            var log = _container.Resolve<ILog>();
            log.Information(obj.ToString(),"setTest");
        }
    }
}
