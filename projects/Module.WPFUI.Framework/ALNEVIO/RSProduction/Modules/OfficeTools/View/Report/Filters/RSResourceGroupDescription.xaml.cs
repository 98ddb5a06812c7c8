/*
 * Extends Telerik's ResourceGroupDescription with its own PropertyChanged event and a Dispose
 * method that detaches every subscriber from that event, so the object stops calling back into
 * listeners.
 */
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public class RSResourceGroupDescription : Telerik.Windows.Controls.ResourceGroupDescription, INotifyPropertyChanged
    {
        protected override event PropertyChangedEventHandler PropertyChanged;
         
        public void Dispose()
        {
            RemoveAllEventHandlers();
        }

        protected void RemoveAllEventHandlers()
        {
            // A null event means no subscribers, so nothing needs removing.
            if (this.PropertyChanged != null)
            {
                foreach (var d in this.PropertyChanged.GetInvocationList().ToList())
                {
                    this.PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }
    }
}
