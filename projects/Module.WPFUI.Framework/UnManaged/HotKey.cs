// A global key combination: the key and its modifiers that the tabbed window manager handles.
using System.Windows.Input;

namespace UnManaged
{
    public class HotKey
    {
        public Key Key { get; set; }

        public KeyModifier KeyModifiers { get; set; }
    }
}
