/*
 * A shift template shown as a ScheduleView appointment, with a Name, a Color mirrored into its
 * BaseCategory brush, a default length, and dirty and deleted flags. Both constructors run
 * Initialize, which creates a fresh Category and sets End five hours after Start. The proxy
 * constructor then copies the item's properties and reads its Color. ShiftInstance.ShiftBase
 * copies BaseCategory and Name from a Shift into each instance it is given.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System.Windows.Media;

    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.ScheduleView;

    /// <summary>
    /// The shift.
    /// </summary>
    public class Shift : Appointment
    {
        #region Fields

        private Color color;
        private bool isDeleted;
        private bool isDirty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Shift"/> class.
        /// </summary>
        public Shift()
        {
            this.Initialize();
        }

        public Shift(IRSProxyItem Item)
            : this()
        {
            RSBaseItem = Item;
            TypeHelper.CopyProperties(Item, this);
            // Assigning the field skips the Color setter, so this line does not rebuild the
            // BaseCategory brush. Because RSBaseItem is dynamic, a proxy without a Color member
            // fails only at run time.
            this.color = ((dynamic)RSBaseItem).Color;
            IsDirty = false;
        }

        #endregion Constructors

        #region Properties

        public Category BaseCategory { get; set; }
        public dynamic RSBaseItem { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The initialize.
        /// </summary>
        private void Initialize()
        {
            IsDirty = false;
            this.color = new Color();
            this.BaseCategory = new Category();
            // The five hours equals the defaultHours initial value, which is set before any
            // constructor body runs.
            this.End = this.Start.AddHours(5);
            IsDirty = false;
            IsDeleted = false;
        }

        #endregion Methods
        public System.Guid ShiftGUID { get; set; }

        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        private int defaultHours = 5;
        public int DefaultHours
        {
            get
            {
                return defaultHours;
            }

            set
            {
                defaultHours = value;
                // End is recomputed only here, so a later change to Start does not move End. For
                // example, Start 08:00 with DefaultHours 8 gives End 16:00.
                this.End = this.Start.AddHours(defaultHours);
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        public Color Color
        {
            get
            {
                return this.color;
            }

            set
            {
                this.color = value;

                // BaseCategory must exist before this runs. Initialize creates it in every
                // constructor, but assigning null to BaseCategory would make this setter throw.
                this.BaseCategory.CategoryBrush = new SolidColorBrush(this.color);
            }
        }

        /// <summary>
        /// Gets or sets the is deleted.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return this.isDeleted;
            }

            set
            {
                this.isDeleted = value;
            }
        }

        /// <summary>
        /// Gets or sets the is dirty.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }

            set
            {
                this.isDirty = value;
            }
        }

        #endregion Properties
    }
}
