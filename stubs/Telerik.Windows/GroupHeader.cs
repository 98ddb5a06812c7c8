// Stand-in for Telerik UI for WPF: the schedule view's group header (the container a group header
// style selector is given), with the key of its group.
namespace Telerik.Windows.Controls
{
    public class GroupHeader : System.Windows.Controls.ContentControl
    {
        public object GroupKey { get; set; }
    }
}
