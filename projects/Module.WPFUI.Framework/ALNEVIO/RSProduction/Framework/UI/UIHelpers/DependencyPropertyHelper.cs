using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.UIHelpers
{
    public static class DependencyPropertyHelper
    {
        /// <summary>
        /// Listens for changes to the named property by binding it to a new attached property, and
        /// calls the callback on each change.
        /// </summary>
        public static void RegisterForNotification(string propertyName, FrameworkElement element, PropertyChangedCallback callback)
        {
            //Bind to a dependency property 
            // This is an empty UserControl with the sole purpose of getting notifications for this property.
            Binding b = new Binding(propertyName) { Source = element };
            // Registering a name twice throws, so this can be called only once per property name.
            var prop = DependencyProperty.RegisterAttached("ListenAttached" + propertyName,
                typeof(object), typeof(UserControl), new PropertyMetadata(callback));

            element.SetBinding(prop,b);
        }
    }
}
