/*
 * Supplies a Telerik diagram graph of filter view models and the links between them. Adding a
 * connection subscribes the target to the source's FilteredSourceChanged event and seeds the
 * target's Source with the source's current FilteredSource; removing the connection undoes both.
 * Filters and connections live in two observable collections, which are exposed through both the
 * generic and non-generic graph interfaces.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Diagrams.Core;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{


    /// <summary>
    /// Directed link from a source filter to a target filter, carrying an opaque backend object
    /// alongside.
    /// </summary>
    public class FilterConnection : ILink<FilterViewModelBase>, ILink
    {
        public FilterConnection(FilterViewModelBase source, FilterViewModelBase dest,  object backendLink)
        {
            Source = source;
            Target = dest;
            BackendLink = backendLink;
        }

        public object BackendLink { get; set; }

        public FilterViewModelBase Source { get; set; }

        public FilterViewModelBase Target { get; set; }

        /// <summary>
        /// The non-generic setters cast to FilterViewModelBase, so assigning a value of any other
        /// type throws InvalidCastException.
        /// </summary>
        object ILink.Source { get { return Source; } set { Source = (FilterViewModelBase)value; } }
        object ILink.Target { get { return Target; } set { Target = (FilterViewModelBase)value; } }
    }

    public class FilterGraphCollection : IGraphSource<FilterViewModelBase>, IGraphSource
    {
        System.Collections.ObjectModel.ObservableCollection<FilterViewModelBase> _filters = new System.Collections.ObjectModel.ObservableCollection<FilterViewModelBase>();

        System.Collections.ObjectModel.ObservableCollection<FilterConnection> _connections = new System.Collections.ObjectModel.ObservableCollection<FilterConnection>();

        public IEnumerable<FilterViewModelBase> Items { get { return _filters; } }

        public IEnumerable<ILink<FilterViewModelBase>> Links { get { return _connections; } }

        System.Collections.IEnumerable IGraphSource.Items { get { return _filters; } }

        IEnumerable<ILink> IGraphSource.Links { get { return _connections; } }

        /// <summary>
        /// Removes only the node; connections touching this filter stay in the link list and keep
        /// their event subscriptions.
        /// </summary>
        public void RemoveFilter(FilterViewModelBase filter)
        {
            if (_filters.Contains(filter))
            {
                _filters.Remove(filter);
            }
        }

        /// <summary>
        /// Connections that are not in the list are ignored.
        /// </summary>
        public void RemoveConnection(FilterConnection connection)
        {
            if (_connections.Contains(connection))
            {
                if (connection.Target != null && connection.Source != null)
                {
                    connection.Source.FilteredSourceChanged -= connection.Target.HandleConnectedFilterChangeEvent;
                    // Clearing the target's Source detaches it from the data it received through
                    // this link.
                    connection.Target.Source = null;
                }

                _connections.Remove(connection);
            }
        }

        public void AddFilter(FilterViewModelBase filter)
        {
            _filters.Add(filter);
        }

        /// <summary>
        /// A connection missing either end is dropped without error and never reaches the link
        /// list.
        /// </summary>
        public void AddConnection(FilterConnection connection)
        {
            //connections exchange the filtered results of one filter with another filter
            if (connection.Source != null && connection.Target != null)
            {
                connection.Source.FilteredSourceChanged += connection.Target.HandleConnectedFilterChangeEvent;
                // The event reports only later changes, so the source's current result is copied
                // in right away.
                connection.Target.Source = connection.Source.FilteredSource;

                // Adding the same connection twice subscribes the handler twice and lists the
                // connection twice.
                _connections.Add(connection);
            }
            
        }
    }
}
