using GalaSoft.MvvmLight;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls.ScheduleView;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// Helper class which represents one ShiftType option.
    /// </summary>
    public class ShiftTypeOption
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShiftTypeOption" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="shiftType">The shift type.</param>
        /// <param name="order">The order.</param>
        public ShiftTypeOption(string name, ShiftType shiftType, int order)
        {
            this.Order = order;
            this.Name = name;
            this.ShiftType = shiftType;
        }

        /// <summary>
        /// Gets the order.
        /// </summary>
        public int Order { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the ShiftType.
        /// </summary>
        public ShiftType ShiftType { get; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returns Name so that controls which show an item's text, rather than a bound
            // property, display the option's name.
            return Name;
        }
    }
}
