/*
 * Defines a custom diagram shape styled by its own theme template; its serialization overrides
 * simply defer to the base shape.
 */
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    public class EntityShape : RadDiagramShapeBase
    {
        public EntityShape()
        {
            // Makes WPF look up the default style keyed by EntityShape.
            DefaultStyleKey = typeof(EntityShape);
        }

        #region Override methods

        public override void Deserialize(SerializationInfo info)
        {
            base.Deserialize(info);
        }

        public override SerializationInfo Serialize()
        {
            return base.Serialize();
        }

        #endregion
    }
}
