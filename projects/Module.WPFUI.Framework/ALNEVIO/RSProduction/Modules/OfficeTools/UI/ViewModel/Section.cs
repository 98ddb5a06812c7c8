/*
 * A resource that forms a tree. Each Section holds child Sections in SubSections and a back link
 * in Parent, plus its own Measurements and ShiftInstances. The default constructor creates all
 * three collections empty and leaves Parent null. Nothing here sets Parent or adds children, so
 * callers must keep Parent and SubSections consistent.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System.Collections.ObjectModel;

    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;
    using Telerik.Windows.Controls;

    public class Section : Resource
    {
        #region Fields

        private bool isDirty;

        #endregion Fields

        #region Constructors

        public Section()
            : base()
        {
            SubSections = new ObservableCollection<Section>();
            Measurements = new ObservableCollection<Measurement>();
            ShiftInstances = new ObservableCollection<ShiftInstance>();
            GUID = new System.Guid();
            IsDirty = false;
        }

        /// <summary>
        /// Chaining to the default constructor makes the collections exist before the copy. IsDirty
        /// is reset after it, so a loaded section starts clean.
        /// </summary>
        public Section(IRSProxyItem Item)
            : this()
        {
            RSBaseItem = Item;
            TypeHelper.CopyProperties(Item, this);
            IsDirty = false;
        }

        #endregion Constructors

        #region Properties

        public dynamic RSBaseItem { get; set; }

        public string Name
        {
            get
            {
                return this.DisplayName;
            }

            set
            {
                this.ResourceName = value;
                this.DisplayName = value;
                // ResourceType keeps the GUID text from the moment Name is set, so a later GUID
                // assignment does not update it.
                this.ResourceType = GUID.ToString();
            }
        }

        public System.Guid GUID { get; set; }
        public Section Parent { get; set; }
        public ObservableCollection<Section> SubSections { get; set; }
        public ObservableCollection<Measurement> Measurements { get; set; }
        public ObservableCollection<ShiftInstance> ShiftInstances { get; set; }

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                isDirty = value;
            }
        }

        #endregion Properties
    }
}
