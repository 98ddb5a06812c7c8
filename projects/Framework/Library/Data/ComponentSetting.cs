/*
 * One named string setting belonging to the component given by ComponentID, as IComponent supplies
 * and receives them.
 */
using System;

namespace Library.Data
{
    public class ComponentSetting
    {
        public Guid Id { get; set; }

        public Guid ComponentID { get; set; }

        public string SettingName
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
