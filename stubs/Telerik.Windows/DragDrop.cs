// Stand-in for Telerik UI for WPF's drag and drop (Telerik.Windows.DragDrop, .Behaviors,
// Telerik.Windows.Controls.DragDrop): handler registration kept per element, payload look-up, the
// dragged items of a type and the data converter base. No drag is started here; the handlers are kept for whoever raises them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public object Data { get; set; }
        public object DragVisual { get; set; }
        public DragDropEffects AllowedEffects { get; set; }
        public bool Cancel { get; set; }
    }

    public class DragEventArgs : RoutedEventArgs
    {
        public IDataObject Data { get; set; }
        public DragDropEffects Effects { get; set; }
        /// <summary>The drop point relative to the element; no drag runs here, so it is the element's origin.</summary>
        public Point GetPosition(IInputElement relativeTo) { return new Point(0, 0); }
    }

    public static class DragDropManager
    {
        private static readonly ConditionalWeakTable<DependencyObject, List<Delegate>> handlers = new ConditionalWeakTable<DependencyObject, List<Delegate>>();

        /// <summary>
        /// The handler is only added to a list kept for the element and is never called in this
        /// stub, whereas Telerik's DragDropManager attaches it as a routed event handler that fires
        /// when a drag starts or a drop lands on the element.
        /// </summary>
        public static void AddDragInitializeHandler(DependencyObject element, EventHandler<DragInitializeEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
        public static void AddDropHandler(DependencyObject element, EventHandler<DragEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
    }

    public static class DragDropPayloadManager
    {
        /// <summary>The data stored under the format, or null.</summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            var data = draggedData as IDataObject;
            return data != null && data.GetDataPresent(format) ? data.GetData(format) : null;
        }
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    public static class DataObjectHelper
    {
        /// <summary>Whether the dragged data holds items of the type.</summary>
        public static bool GetDataPresent(object data, Type format, bool autoConvert = false)
        {
            return GetData(data, format, autoConvert) != null;
        }

        /// <summary>
        /// The dragged items of the type: those stored in a data object under any of its formats,
        /// or the data itself (an item or a list of items); null when none is of the type.
        /// </summary>
        public static System.Collections.IEnumerable GetData(object data, Type format, bool autoConvert = false)
        {
            var payloads = new List<object>();
            var dataObject = data as IDataObject;
            if (dataObject != null)
            {
                foreach (var name in dataObject.GetFormats(autoConvert))
                    payloads.Add(dataObject.GetData(name, autoConvert));
            }
            else
                payloads.Add(data);
            var items = new List<object>();
            foreach (var payload in payloads)
            {
                var list = payload as System.Collections.IEnumerable;
                if (list != null && !(payload is string))
                {
                    foreach (var item in list)
                        if (format.IsInstanceOfType(item)) items.Add(item);
                }
                else if (format.IsInstanceOfType(payload))
                    items.Add(payload);
            }
            return items.Count > 0 ? items : null;
        }
    }

    public class DataConverter
    {
        public virtual string[] GetConvertToFormats() { return new string[0]; }
        public virtual bool CanConvertTo(string format) { return Array.IndexOf(GetConvertToFormats(), format) >= 0; }
        public virtual object ConvertTo(object data, string format) { return null; }
    }

    public class DragDropState
    {
        public IEnumerable<object> DraggedItems { get; set; }
        public object SourceItemsSource { get; set; }
        public object TargetItemsSource { get; set; }
        public int InsertIndex { get; set; }
    }

    public class ListBoxDragDropBehavior
    {
        public virtual void DragDropCompleted(DragDropState state) { }
        protected virtual IEnumerable<object> CopyDraggedItems(DragDropState state) { return state.DraggedItems; }
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus { None, DragQuery, DragInProgress, DragComplete, DragCancel, DropDestinationQuery, DropSourceQuery, DropPossible, DropImpossible, DropComplete, DropCancel }

    public class DragDropOptions
    {
        public object Source { get; set; }
        public object Destination { get; set; }
        public object Payload { get; set; }
        public object DragCue { get; set; }
        public DragStatus Status { get; set; }
    }

    public class DragDropEventArgs : RoutedEventArgs
    {
        public DragDropOptions Options { get; set; } = new DragDropOptions();
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public bool? QueryResult { get; set; }
    }

    public static class RadDragAndDropManager
    {
        private static readonly ConditionalWeakTable<DependencyObject, List<Delegate>> handlers = new ConditionalWeakTable<DependencyObject, List<Delegate>>();

        /// <summary>
        /// Each handler is only stored in a list for the element, and no drag raises it in this
        /// stub, unlike Telerik's RadDragAndDropManager, which calls these handlers as a drag is
        /// queried, moves and is dropped.
        /// </summary>
        public static void AddDragQueryHandler(DependencyObject element, EventHandler<DragDropQueryEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
        public static void AddDragInfoHandler(DependencyObject element, EventHandler<DragDropEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
        public static void AddDropQueryHandler(DependencyObject element, EventHandler<DragDropQueryEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
        public static void AddDropInfoHandler(DependencyObject element, EventHandler<DragDropEventArgs> handler) { handlers.GetOrCreateValue(element).Add(handler); }
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    public class TreeViewDragDropOptions
    {
        public const string Key = "TreeViewDragDropOptions";
        public IEnumerable<object> DraggedItems { get; set; }
    }
}
