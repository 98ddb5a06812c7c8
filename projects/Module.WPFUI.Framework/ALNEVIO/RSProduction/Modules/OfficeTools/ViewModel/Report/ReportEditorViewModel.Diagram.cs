using System;
using System.Linq;
using System.Windows;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using DataRepositoryShared;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// The report editor's diagram: the template's filters and links as a graph, filters added
    /// from the filter library or removed, connections drawn between them, and the grid layout
    /// shown as a layout filter on the diagram that filters are dropped into.
    /// </summary>
    public partial class ReportEditorViewModel
    {
        private readonly FilterGraphCollection graphSource = new FilterGraphCollection();
        private readonly RenderContext renderContext = new RenderContext { DesignTimeMode = true };
        private LayoutEditorViewModel currentLayoutView;
        private ILayout currentLayout;
        protected dynamic internalTemplateItem;

        private IUnityContainer container
        {
            get { return Framework.UI.Model.Environment.Current.Container; }
        }

        private ITypeResolver resolver
        {
            get { return container.Resolve<ITypeResolver>(); }
        }

        public FilterGraphCollection GraphSource
        {
            get { return graphSource; }
        }

        public ILayout CurrentLayout
        {
            get { return currentLayout; }
            set { currentLayout = value; NotifyPropertyChangedGUI(() => CurrentLayout); }
        }

        /// <summary>Whether the report has a grid layout: the layout filter is on the diagram.</summary>
        public bool UseGridLayout
        {
            get { return currentLayoutView != null; }
            set
            {
                if (value && currentLayoutView == null)
                {
                    currentLayoutView = GraphSource.Items.OfType<LayoutEditorViewModel>().FirstOrDefault()
                        ?? (LayoutEditorViewModel)CreateNewFilter(typeof(LayoutEditorViewModel));
                }
                else if (!value && currentLayoutView != null)
                {
                    RemoveFilter(currentLayoutView);
                    currentLayoutView = null;
                    CurrentLayout = null;
                }
                NotifyPropertyChangedGUI(() => UseGridLayout);
            }
        }

        /// <summary>Loads the template's filters and links into the diagram.</summary>
        protected void LoadTemplate(dynamic template)
        {
            internalTemplateItem = template;
            foreach (var item in template.Filters)
            {
                Type filterType = item.FullTypeName == null ? null : resolver.Resolve((string)item.FullTypeName);
                if (filterType != null)
                    AddFilterFor((IRSProxyItem)item, filterType);
            }
            foreach (var link in template.Links)
            {
                if (string.IsNullOrEmpty(link.SourceID) || string.IsNullOrEmpty(link.DestinationID))
                    continue;
                var source = GraphSource.Items.FirstOrDefault(x => x.ID == new Guid(link.SourceID));
                var target = GraphSource.Items.FirstOrDefault(x => x.ID == new Guid(link.DestinationID));
                if (source != null && target != null)
                    Connect(source, target, link);
            }
            currentLayoutView = GraphSource.Items.OfType<LayoutEditorViewModel>().FirstOrDefault();
        }

        private FilterViewModelBase AddFilterFor(IRSProxyItem item, Type filterType)
        {
            var filter = (FilterViewModelBase)container.Resolve(filterType, new ParameterOverride("item", item), new ParameterOverride("context", renderContext));
            filter.IsLoading = false;
            filter.ViewIsLoaded = true;
            GraphSource.AddFilter(filter);
            return filter;
        }

        /// <summary>A filter of the type on a new filter item of the template.</summary>
        public FilterViewModelBase CreateNewFilter(Type filterType)
        {
            dynamic item = Framework.UI.Model.Environment.Current.Model.CreateNew(RSEntityTypes.RSReportFilter);
            item.FullTypeName = filterType.FullName;
            if (internalTemplateItem != null)
                internalTemplateItem.Filters.Add(item);
            return AddFilterFor((IRSProxyItem)item, filterType);
        }

        /// <summary>Adds the library's filter to the diagram, at the position where it was dropped.</summary>
        public FilterViewModelBase AddFilterItem(FilterItem filterItem, Point? position = null)
        {
            Type filterType = resolver.Resolve(filterItem.TypeName);
            if (filterType == null)
                return null;
            var filter = CreateNewFilter(filterType);
            if (position.HasValue)
                filter.Position = position.Value;
            return filter;
        }

        /// <summary>Removes the filter and its connections from the diagram and disables its item.</summary>
        public void RemoveFilter(FilterViewModelBase filter)
        {
            foreach (FilterConnection connection in GraphSource.Links.Cast<FilterConnection>().Where(x => x.Source == filter || x.Target == filter).ToList())
                RemoveConnection(connection);
            GraphSource.RemoveFilter(filter);
            if (filter.BackendInstance != null)
                filter.BackendInstance.Disabled = true;
            if (filter == currentLayoutView)
            {
                currentLayoutView = null;
                CurrentLayout = null;
            }
        }

        /// <summary>Joins the filters with a new link of the template: the source hands its result on to the target.</summary>
        public void AddConnection(FilterViewModelBase source, FilterViewModelBase target)
        {
            if (source == null || target == null || source == target || target.IsConnected)
                return;
            dynamic link = Framework.UI.Model.Environment.Current.Model.CreateNew(RSEntityTypes.RSReportFilterLink);
            link.SourceID = source.ID.ToString();
            link.DestinationID = target.ID.ToString();
            if (internalTemplateItem != null)
                internalTemplateItem.Links.Add(link);
            Connect(source, target, link);
        }

        private void Connect(FilterViewModelBase source, FilterViewModelBase target, object link)
        {
            GraphSource.AddConnection(new FilterConnection(source, target, link));
            source.ChildFilters.Add(target);
            target.IsConnected = true;
        }

        public void RemoveConnection(FilterConnection connection)
        {
            if (connection.Source != null && connection.Target != null)
            {
                connection.Source.ChildFilters.Remove(connection.Target);
                connection.Target.IsConnected = false;
            }
            GraphSource.RemoveConnection(connection);
            var link = connection.BackendLink as IRSProxyItem;
            if (link != null)
                link.Disabled = true;
        }

        /// <summary>Draws the filter above the others: it moves to the end of the diagram's items.</summary>
        public void BringToFront(FilterViewModelBase filter)
        {
            if (filter == null || !GraphSource.Items.Contains(filter) || GraphSource.Items.Last() == filter)
                return;
            GraphSource.RemoveFilter(filter);
            GraphSource.AddFilter(filter);
        }

        public void PutLayoutInFront()
        {
            BringToFront(currentLayoutView);
        }

        /// <summary>A filter dropped on the layout goes into the cell under the position.</summary>
        public void ContentDropped(Point position, FilterViewModelBase filter)
        {
            var layout = CurrentLayout as GridLayoutViewModel;
            if (layout != null)
                layout.DropOnCell(position, filter);
        }

        /// <summary>Highlights the layout cell under the mouse.</summary>
        public void UpdateMouseOvers(Point position, bool dragging)
        {
            var layout = CurrentLayout as GridLayoutViewModel;
            if (layout != null)
                layout.HighlightCell(position, dragging);
        }
    }
}
