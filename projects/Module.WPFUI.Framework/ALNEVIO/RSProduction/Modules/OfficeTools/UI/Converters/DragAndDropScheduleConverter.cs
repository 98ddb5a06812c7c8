/*
 * Drag-and-drop data converter that offers only the ScheduleView Appointment type as a target
 * format, yet returns null from every conversion.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.Converters
{
    public class DragAndDropScheduleConverter : Telerik.Windows.DragDrop.Behaviors.DataConverter
    {
        public override object ConvertTo(object data, string format)
        {
            return null;
        }

        public override string[] GetConvertToFormats()
        {
            // The format string is the full assembly-qualified type name.
            return new string[] { typeof(Telerik.Windows.Controls.ScheduleView.Appointment).AssemblyQualifiedName };
        }
    }
}
