using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.Workflow.Actions
{
    /// <summary>
    /// Workflow step that gives the entity picked in its editor (the entity type and entity IDs
    /// that EntityPickerComponentViewModel stores) as SelectedEntity; nothing picked gives null.
    /// </summary>
    public class EntityPickerAction : IAction
    {
        private IDataModel model;

        public Guid? SelectedEntityTypeID { get; set; }

        public Guid? SelectedEntityID { get; set; }

        public IRSProxyItem SelectedEntity { get; private set; }

        public void Initialize(IUnityContainer container)
        {
            model = container.Resolve<IDataModel>();
        }

        public void Invoke()
        {
            SelectedEntity = SelectedEntityID.HasValue
                ? model.GetItem(SelectedEntityTypeID ?? Guid.Empty, SelectedEntityID.Value, true)
                : null;
        }
    }
}
