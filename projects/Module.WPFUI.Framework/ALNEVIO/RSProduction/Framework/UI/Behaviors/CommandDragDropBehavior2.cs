/*
 * Lets a view model drive drag and drop on a RadDiagram through two commands. Once attached, the
 * behavior hooks the diagram's four RadDragAndDropManager events. The query handlers only grant
 * permission by asking CanExecute, and the info handlers run Execute. Each handler builds a fresh
 * DragDropParameter from the diagram's GraphSource items and the current drag status. The dragged
 * item is taken from the source element's DataContext and travels to the drop handlers as the drag
 * payload.
 */
using System.Windows;

using System.Windows.Interactivity;
using System.Windows.Input;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls;
using System.Windows.Controls;


namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    public class CommandDragDropBehavior2 : Behavior<RadDiagram>
    {
        /// <summary>
        /// Asked during the drag query and run during drag info; while it is null, this behavior
        /// never sets a drag query result to true.
        /// </summary>
        public static readonly DependencyProperty DragCommandProperty =
            DependencyProperty.Register("DragCommand", typeof(ICommand), typeof(CommandDragDropBehavior2), new PropertyMetadata(null));

        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.Register("DropCommand", typeof(ICommand), typeof(CommandDragDropBehavior2), new PropertyMetadata(null));

        /// <summary>
        /// Template for the drag cue built in OnDragInfo; with null, the ContentControl still shows
        /// the payload, just without a template.
        /// </summary>
        public static readonly DependencyProperty DragCueTemplateProperty =
            DependencyProperty.Register("DragCueTemplate", typeof(DataTemplate), typeof(CommandDragDropBehavior2), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            base.OnAttached();
            RadDragAndDropManager.AddDragQueryHandler(this.AssociatedObject, this.OnDragQuery);
            RadDragAndDropManager.AddDragInfoHandler(this.AssociatedObject,this.OnDragInfo);
            RadDragAndDropManager.AddDropQueryHandler(this.AssociatedObject, this.OnDropQuery);
            RadDragAndDropManager.AddDropInfoHandler(this.AssociatedObject, this.OnDropInfo);
        }
        /// <summary>
        /// Runs before the dragged item is known, so the parameter has no DraggedItem and
        /// CanExecute must decide from the items and status alone. QueryResult is only ever set to
        /// true here; otherwise it keeps whatever value it already had.
        /// </summary>
        public void OnDragQuery(object sender, DragDropQueryEventArgs args)
        {
            DragDropParameter Parameter = new DragDropParameter()
            {
                ItemsSource = this.AssociatedObject.GraphSource.Items,
                DragStatus = args.Options.Status,
            };
            if (DragCommand != null && DragCommand.CanExecute(Parameter))
            {
                args.QueryResult = true;
            }
        }

        public void OnDragInfo(object sender, DragDropEventArgs args)
        {
            DragDropParameter Parameter = new DragDropParameter()
            {
                DraggedItem = ((FrameworkElement)args.Source).DataContext,
                ItemsSource = this.AssociatedObject.GraphSource.Items,
                DragStatus = args.Options.Status,
            };
            if (DragCommand != null && DragCommand.CanExecute(Parameter))
            {
                DragCommand.Execute(Parameter);
                // Read after Execute, so a command that replaces DraggedItem on the parameter
                // changes what is carried to the drop handlers.
                args.Options.Payload = Parameter.DraggedItem;

                // A cue that is already set is kept; a new one is built only when none exists.
                if (args.Options.DragCue == null)
                {

                    var DragVisual = new ContentControl();
                    DragVisual.ContentTemplate = DragCueTemplate;
                    DragVisual.Content = args.Options.Payload;
                    args.Options.DragCue = DragVisual;
                }
            }
        }
        public void OnDropQuery(object sender, DragDropQueryEventArgs args)
        {
            DragDropParameter Parameter = new DragDropParameter()
            {
                DraggedItem = args.Options.Payload,
                ItemsSource = this.AssociatedObject.GraphSource.Items,
                DragStatus = args.Options.Status,
            };
            if (DropCommand != null && DropCommand.CanExecute(Parameter))
            {
                // Refuses a drop back onto the element the drag started from, even when the
                // command would accept it.
                if (args.Options.Source != args.Options.Destination)
                {
                    args.QueryResult = true;
                }
            }
        }
        public void OnDropInfo(object sender, DragDropEventArgs args)
        {
            DragDropParameter Parameter = new DragDropParameter()
            {
                DraggedItem = args.Options.Payload,
                ItemsSource = this.AssociatedObject.GraphSource.Items,
                DragStatus = args.Options.Status,
            };
            if (DropCommand != null && DropCommand.CanExecute(Parameter))
            {
                DropCommand.Execute(Parameter);
            }
        }

        public ICommand DragCommand
        {
            get { return (ICommand)GetValue(DragCommandProperty); }
            set { SetValue(DragCommandProperty, value); }
        }

        public ICommand DropCommand
        {
            get { return (ICommand)GetValue(DropCommandProperty); }
            set { SetValue(DropCommandProperty, value); }
        }
        public DataTemplate DragCueTemplate
        {
            get { return (DataTemplate)GetValue(DragCueTemplateProperty); }
            set { SetValue(DragCueTemplateProperty, value); }
        }
    }
}
