using System.ComponentModel;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Library.GUIControls.Model
{
    /// <summary>
    /// A schedule category named after an appointment's item whose brush can be recoloured later;
    /// the change is announced so the appointment shown in the schedule takes the new colour.
    /// </summary>
    public class NotifyCategory : ICategory, INotifyPropertyChanged
    {
        private Brush categoryBrush;

        public NotifyCategory(string categoryName, Brush categoryBrush)
        {
            CategoryName = categoryName;
            this.categoryBrush = categoryBrush;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string CategoryName { get; private set; }

        public string DisplayName
        {
            get { return CategoryName; }
        }

        public Brush CategoryBrush
        {
            get { return categoryBrush; }
            set
            {
                if (categoryBrush != value)
                {
                    categoryBrush = value;
                    var handler = PropertyChanged;
                    if (handler != null) handler(this, new PropertyChangedEventArgs("CategoryBrush"));
                }
            }
        }
    }
}
