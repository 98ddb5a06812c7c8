using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        public void PopOutWindow(RadTabItem item)
        {
            //We need to do the steps:
            //Create a new new window
            //Take the Content from the tabItem that was double clicked
            //Swap in a Temporary placeholder
            //Store a reference to the content, and the Tab item in a list for when we close the window, so we can add it back
            //Then of course close the window when the close button is clicked
            Window wnd = new Window();
            object content = item.Content;


            // The placeholder replaces the tab's content before the content goes into the window,
            // because a WPF element can have only one logical parent and the window cannot take it
            // while the tab still holds it.
            item.Content = new TextBlock() { Text = "External window", VerticalAlignment = System.Windows.VerticalAlignment.Center, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, FontSize = 40.0, FontFamily = new System.Windows.Media.FontFamily("Segoe UI Light") };

            var report = FetchReportViewModel(item.Tag as CollectionInstance);
            // A tab that was never activated has no content yet, so the report's view is used
            // instead. If neither exists, the window opens empty.
            if (content == null && report != null)
            {
                content = report.View;
            }
            wnd.Width = 1024;
            wnd.Height = 768;
            // Tag must be a CollectionInstance here, or this line throws before the window is
            // shown.
            wnd.Title = env.GetLocalPrefixStringAutoUpperCaseDontAddMissing("MENU", (item.Tag as CollectionInstance).Collection.Name);
            wnd.Content = (System.Windows.FrameworkElement)content;
            wnd.Closing += wnd_Closing;

            wnd.Visibility = Visibility.Visible;
            // A disabled tab gets no mouse input, so the same tab cannot be popped out a second
            // time while its window is open.
            item.IsEnabled = false;

            // The entry is keyed by the window, and wnd_Closing looks it up with the indexer, so
            // every window hooked to wnd_Closing needs an entry here.
            _externalWindows[wnd] = new WindowModel();
            _externalWindows[wnd].CollectionInstance = (CollectionInstance)item.Tag;
            _externalWindows[wnd].TabItem = item;
            _externalWindows[wnd].Window = wnd;
            SetWindowFocusedModel(_externalWindows[wnd], report);
            _hookedElements.Add(wnd);
        }

        void wnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is System.Windows.Window)
            {
                var window = sender as System.Windows.Window;
                
                var content = window.Content;

                var item = _externalWindows[window];
                // The window must let go of the content before the tab can take it back, for the
                // same single-parent rule as when popping out.
                window.Content = null;

                item.TabItem.Content = content;
                item.TabItem.IsEnabled = true;
                // Model may be null, so the busy indicator is only cleared when a model was set.
                if (item.Model != null)
                    item.Model.ShowBusyIndicatior = false;

                if (item.TabItem.Content is FrameworkElement)
                {
                    (item.TabItem.Content as FrameworkElement).InvalidateMeasure();
                    (item.TabItem.Content as FrameworkElement).InvalidateArrange();
                }


                //Clean up
                window.Closing -= wnd_Closing;
                _hookedElements.Remove(window);
                _externalWindows.Remove(window);
                
            }
        }

        void tab_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This is a bitwise test, so Ctrl with Shift or Alt also pops the tab out.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && sender is RadTabItem)
            {
                PopOutWindow(sender as RadTabItem);
            }
        }

        void tab_PreviewSelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {

            if (e.AddedItems.Count > 0)
            {
                System.Collections.IList collection = e.AddedItems.ToEnumerable<System.Collections.IList>().FirstOrDefault();
                if (collection != null)
                    foreach (var i in collection)
                    {
                        if (i is RadTabItem && ((RadTabItem)i).Header is RSTabHeader)
                            (((RadTabItem)i).Header as RSTabHeader).Selected = true;
                    }
            }
            if (e.RemovedItems.Count > 0)
            {
                System.Collections.IList collection = e.RemovedItems.ToEnumerable<System.Collections.IList>().FirstOrDefault();
                if (collection != null)
                    foreach (var i in collection)
                    {
                        if (i is RadTabItem && ((RadTabItem)i).Header is RSTabHeader)
                            (((RadTabItem)i).Header as RSTabHeader).Selected = false;
                    }
            }
            // Leaving the event unhandled lets the selection change go on to the other handlers.
            e.Handled = false;
        }

        private WindowModel GetExternalWindow(CollectionInstance collection)
        {
            // A direct match wins. Otherwise _contentPath is walked from its last entry to its
            // first: for a path of [A, B, C], C is checked first, then B, then A. A nested tab
            // therefore resolves to the window of the nearest listed collection that was popped
            // out.
            var results = _externalWindows.Values.FirstOrDefault(x => x.CollectionInstance == collection);
            if (results == null && _contentPath.ContainsKey(collection))
            {
                //OK, now we need to go FROM top to bottom, and find the first one that actually has something in it
                for (int i = _contentPath[collection].Count - 1; i >= 0; i--)
                {
                    var parent = _contentPath[collection][i];

                    results = _externalWindows.Values.FirstOrDefault(x => x.CollectionInstance == parent);
                    if (results != null)
                        return results;
                }
            }
            return results;
        }

        private bool isThisActuallyShowing(RadTabItem tabItem)
        {
            // A tab counts as showing only when it is selected in _builtContainer, or when it sits
            // in a tab control held by a tab that counts as showing.
            if (tabItem.Parent == _builtContainer)
            {
                return (_builtContainer as RadTabControl).SelectedItem == tabItem; //Control is a child, so it should be visible if it's selected
            }
            else if (tabItem.Parent is RadTabControl && (tabItem.Parent as RadTabControl).Parent is RadTabItem)
            {
                return isThisActuallyShowing((tabItem.Parent as RadTabControl).Parent as RadTabItem);
            }
            return false;
        }

        void tab_SelectionChanged(object sender, Telerik.Windows.Controls.RadSelectionChangedEventArgs e)
        {
            if (env.IsServer)
            {
                dispatcherHelper.InvokeSynchronized(() =>
                    {
                        if (_builtContainer == null)
                            return;
                        //This is the event we want to trap (if our currently built Control's tabControl was what caused it)
                        var f = (sender as RadTabControl).SelectedItem as RadTabItem;


                        //This event may come in if a control at some point said selection has changed when this wasn't actually displayed, Okay, it's not meant to happen, but this executed in this instance because my TabControl was still bound to events...
                        //So Ignore the event
                        if (f == null || !isThisActuallyShowing(f))
                        {
                            // Marking the event handled stops other handlers from acting on a tab
                            // that is not displayed.
                            e.Handled = true;
                            return;
                        }

                        //This event may have actually been provoked by an included tabControl (which is a separate RUNTIME). so make that update first
                        if (f.Content is RadTabControl)
                        {
                            // The child control becomes the sender, so its own selected tab is the
                            // one that gets resolved.
                            tab_SelectionChanged(f.Content, e); //Manually run the event on the child tabControl
                            return;
                        }

                        if (f.Tag is ReportCollectionFilterViewModel.CollectionInstance)
                        {
                            var collection = (f.Tag as ReportCollectionFilterViewModel.CollectionInstance);
                            var report = FetchReportViewModel(collection);
                            if (report != null)
                            {
                                // Content is filled on first activation only, so an existing view
                                // is kept.
                                if (f.Content == null)
                                    f.Content = report.View;

                                var exwindow = GetExternalWindow(f.Tag as CollectionInstance);
                                if (exwindow != null)
                                {
                                    // The external window shows this report instead of the main one
                                    SetWindowFocusedModel(exwindow, report);
                                    // Returning here skips SetCurrentTabSetting and
                                    // SetMainFocusedModel, so a popped-out report never becomes
                                    // the remembered tab or the main focused model.
                                    return;
                                }

                                // This runs only for reports shown in the main view.
                                SetCurrentTabSetting(collection);
                                SetMainFocusedModel(report);

                            }
                        }
                    }, 60000);
            }
            else
            {

                // This branch runs the same steps as the server branch, but directly rather than
                // through dispatcherHelper.
                if (_builtContainer == null)
                    return;
                //This is the event we want to trap (if our currently built Control's tabControl was what caused it)
                var f = (sender as RadTabControl).SelectedItem as RadTabItem;


                //This event may come in if a control at some point said selection has changed when this wasn't actually displayed, Okay, it's not meant to happen, but this executed in this instance because my TabControl was still bound to events...
                //So Ignore the event
                if (f == null || !isThisActuallyShowing(f))
                {
                    e.Handled = true;
                    return;
                }

                //This event may have actually been provoked by an included tabControl (which is a separate RUNTIME). so make that update first
                if (f.Content is RadTabControl)
                {
                    tab_SelectionChanged(f.Content, e); //Manually run the event on the child tabControl
                    return;
                }


                if (f.Tag is ReportCollectionFilterViewModel.CollectionInstance)
                {
                    var collection = (f.Tag as ReportCollectionFilterViewModel.CollectionInstance);
                    var report = FetchReportViewModel(collection);
                    //This has a reportViewmodel, so we need to set our filter's focused model (for SQL and setting)
                    if (report != null)
                    {
                        if (f.Content == null)
                            f.Content = report.View;

                        var exwindow = GetExternalWindow(f.Tag as CollectionInstance);
                        if (exwindow != null)
                        {
                            // The external window shows this report instead of the main one
                            SetWindowFocusedModel(exwindow, report);
                            return;
                        }

                        //If we showed an external window we don't want to save the settings (since it doesn't actually show the settings)
                        //So we only want to do it if we haven't popped it out.
                        SetCurrentTabSetting(collection);
                        SetMainFocusedModel(report);
                    }
                }
            }
        }
    }
}
