/*
 * Telerik schedule view resource that carries an extra string Key alongside the name passed to the
 * base.
 */
namespace Library.GUIControls.Model
{
    using Telerik.Windows.Controls;

    public class RSScheduleViewResource : Resource
    {
        public RSScheduleViewResource(string name, string key)
            : base(name)
        {
            this.Key = key;
        }

        public string Key { get; set; }
    }
}
