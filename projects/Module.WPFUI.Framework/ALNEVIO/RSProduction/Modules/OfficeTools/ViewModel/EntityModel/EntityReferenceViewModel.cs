/*
 * Links two entity view models as a Telerik diagram connection; the untyped ILink ends read and
 * write the same typed Source and Target.
 */
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel
{
    public class EntityReferenceViewModel : ILink<EntityViewModel>
    {
        #region Required properties

        public EntityReferenceViewModel(EntityViewModel source, EntityViewModel target)
        {
            Source = source;
            Target = target;
        }

        public string Name { get; set; }

        #endregion

        #region Implementation of ILink<EntityViewModel>

        public EntityViewModel Source { get; set; }
        public EntityViewModel Target { get; set; }

        /// <summary>
        /// Setting an object that is not an EntityViewModel throws InvalidCastException; null
        /// passes through the cast.
        /// </summary>
        object ILink.Source { get { return Source; } set { Source = (EntityViewModel)value; } }
        object ILink.Target { get { return Target; } set { Target = (EntityViewModel)value; } }

        #endregion


    }
}
