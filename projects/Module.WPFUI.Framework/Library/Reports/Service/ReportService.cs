/*
 * Turns a dynamic report template into a connected graph of filter view models and pushes report
 * rows through that graph. BuildFilters resolves each template filter's type, builds it through
 * the Unity container and applies any per-filter XML settings matched by filter ID. It then wires
 * each template link by subscribing the target to the source's FilteredSourceChanged event and
 * adding the target to the source's ChildFilters. RunFilters feeds the input into the first
 * external source filter, executes that filter and its descendants level by level, and reads the
 * first external destination filter's FilteredSource. GetSettingsString writes the XML that
 * BuildFilters can read back, CopyTemplate saves a clone with remapped links, and DisposeFilter
 * removes the event subscriptions.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Unity;

namespace Library.Reports.Service
{

    /// <summary>
    /// All members are static; the only state kept between calls is the static
    /// RequestFilterExecution handler that BuildFilters attaches to every filter it creates.
    /// </summary>
    public class ReportService
    {
        /// <summary>
        /// Run the tempalte with the specified data
        /// </summary>
        /// <param name="template">template to run</param>
        public static List<ReportDataItem> RunTemplate(dynamic template, List<ReportDataItem> input)
        {
            // Builds a fresh filter graph with an empty settings string, so each filter keeps only
            // the settings it gets when it is constructed.
            return RunFilters(BuildFilters(template), input);
        }

        public static List<ReportDataItem> RunFilters(List<FilterViewModelBase> filters, List<ReportDataItem> input)
        {
            List<ReportDataItem> result = new List<ReportDataItem>();

            var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;

            // Only the first filter of each endpoint type is used; any further source or
            // destination filters are ignored.
            var InputFilter = filters.FirstOrDefault(x => x is ExternalSourceViewModel);
            var OutputFilter = filters.FirstOrDefault(x => x is ExternalDestinationViewModel);

            // Returns null rather than an empty list when either endpoint is absent, so callers
            // must tell this apart from a run that produced no rows.
            if (InputFilter == null || OutputFilter == null) return null;

            // A null input becomes an empty list so the source filter never receives a null
            // Source.
            InputFilter.Source = input == null ? new List<ReportDataItem>() : input;

            ExecuteFilter(InputFilter);

            // The rows are copied into a new list, so later changes to the destination's
            // FilteredSource collection do not change what the caller received.
            result.AddRange(OutputFilter.FilteredSource);

            return result;
        }
        
        /// <summary>
        /// Reads the destination's current rows without executing anything and returns an empty
        /// list when the graph has no destination filter.
        /// </summary>
        public static List<ReportDataItem> GetCurrentOutputFromFilters(List<FilterViewModelBase> filters)
        {
            List<ReportDataItem> result = new List<ReportDataItem>();

            var OutputFilter = filters.FirstOrDefault(x => x is ExternalDestinationViewModel);
            if (OutputFilter != null)
            {
                result.AddRange(OutputFilter.FilteredSource);
            }

            return result;
        }

        /// <summary>
        /// Gets an XML string of all the settings
        /// </summary>
        public static string GetSettingsString(dynamic filters)
        {
            string filtersStr = "";
            // A collection is handled item by item, and each item is cast to FilterViewModelBase,
            // so an item of any other type throws.
            if (filters is IEnumerable)
            {
                foreach (dynamic item in filters)
                {
                    filtersStr += GetSettings((FilterViewModelBase)item);
                }
            }
            else if (filters is FilterViewModelBase)
            {
                filtersStr = GetSettings(filters);
            }

            // Any other value, including null, gives "<Filters></Filters>". For two filters with
            // IDs A and B the result is "<Filters><Filter ID="A">…</Filter><Filter
            // ID="B">…</Filter></Filters>".
            return "<Filters>" + filtersStr + "</Filters>";
        }


        private static string GetSettings(FilterViewModelBase filter)
        {
            // The filter's settings text is inserted unescaped. BuildFilters keeps only the first
            // child node of each Filter element, so settings spread over several sibling nodes are
            // partly lost on the round trip.
            return (@"<Filter ID=""" + filter.BackendInstance.ID.ToString() + @""">" + filter.GetSettingsString() + "</Filter>");
        }

        /// <summary>
        /// Build filters from the specified template
        /// </summary>
        public static List<FilterViewModelBase> BuildFilters(dynamic template)
        {
            return BuildFilters(template, "");
        }

        /// <summary>
        /// Build the specified filters
        /// </summary>
        public static List<FilterViewModelBase> BuildFilters(dynamic template, string filterSettings)
        {
            DateTime startTime = DateTime.Now;

            List<FilterViewModelBase> result = new List<FilterViewModelBase>();

            IUnityContainer container = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Container;
            ILog logger = container.Resolve<ILog>();
            ITypeResolver typeResolver = container.Resolve<ITypeResolver>();

            // One render context is shared by every filter built in this call.
            RenderContext context = new RenderContext() { DesignTimeMode = false };

            // Maps a filter ID to the settings XML parsed from filterSettings; the template's own
            // filter ID is the key used for the lookup further down.
            Dictionary<Guid, string> nodeDictionary = new Dictionary<Guid, string>();

            try
            {
                if (!string.IsNullOrEmpty(filterSettings))
                {
                    foreach (XElement element in XElement.Parse(filterSettings).Elements("Filter"))
                    {
                        Guid ID = new Guid();
                        // An element whose ID is not a valid GUID is skipped. A missing ID
                        // attribute throws and lands in the catch below, which abandons the
                        // remaining elements.
                        if (Guid.TryParse(element.Attribute("ID").Value.ToString(), out ID))
                        {
                            // A duplicate ID overwrites the earlier entry, so the last one wins.
                            // For <Filter ID="…"><S a="1"/></Filter> the stored value is "<S
                            // a="1"/>".
                            nodeDictionary[ID] = element.FirstNode.ToString();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Parsing errors are only logged. Filters are still built, with whatever settings
                // were read before the failure.
                logger.Error("Malformed settings string when building filters: " + e.ToString(), "BuildFilters");
            }



            // Each filter has its own try block, so one filter that fails to build is logged and
            // left out without stopping the others.
            foreach (var item in template.Filters)
            {
                try
                {
                    if (item.FullTypeName != null) //Very important! make sure type metadata can be resolved first!
                    {
                        // When the type name does not resolve, the filter is skipped without a log
                        // entry.
                        Type viewModelType = typeResolver.Resolve(item.FullTypeName);
                        if (viewModelType != null)
                        {
                            // The ParameterOverride names must match the constructor parameter
                            // names "item" and "context" of the resolved view model type.
                            FilterViewModelBase viewModel = container.Resolve(viewModelType, new ParameterOverride("item", (IRSProxyItem)item), new ParameterOverride("context", context)) as FilterViewModelBase;

                            if (nodeDictionary.ContainsKey((Guid)item.ID))
                            {
                                // Settings from filterSettings are applied only when the string
                                // contained an entry for this filter's ID.
                                viewModel.ParseSettings(nodeDictionary[(Guid)item.ID], false, true);
                            }


                            viewModel.IsLoading = false;
                            viewModel.ViewIsLoaded = true;

                            // The filter is shown during rendering only if it is exposed.
                            viewModel.VisibleDuringRendering = viewModel.IsExposed;

                            //We just want to act when someone requests execution
                            viewModel.RequestFilterExecution +=
                                new EventHandler<FilterViewModelBase.RequestExecutionEventArgs>(RequestFilterExecution);

                            // The result keeps template order, which decides which source and
                            // destination filters RunFilters picks first.
                            result.Add(viewModel);
                        }
                    }
                    else
                    {
                        logger.Warning("Error loading filter with FullTypeName == null", "BuildFilters");
                    }
                }
                catch (Exception e)
                {
                    logger.UnhandledException(e, "BuildFilters");
                }
            }

            //Lets try to make the links a bit smarter
            foreach (var lnk in template.Links)
            {
                try
                {
                    if (!string.IsNullOrEmpty(lnk.SourceID))
                    {
                        // new Guid throws on a malformed SourceID or DestinationID, or on a null
                        // DestinationID. The outer catch logs this and skips only that link.
                        FilterViewModelBase FilterSource = result.FirstOrDefault(i => i.ID == new Guid(lnk.SourceID));
                        FilterViewModelBase FilterTarget = result.FirstOrDefault(i => i.ID == new Guid(lnk.DestinationID));

                        if (FilterSource != null && FilterTarget != null)
                        {
                            try
                            {
                                // A target accepts only one incoming link; the first link in
                                // template order wins, and later ones are logged and dropped.
                                if (!FilterTarget.IsConnected)
                                {
                                    // The event subscription carries data changes from source to
                                    // target, while ChildFilters is what ExecuteFilter walks.
                                    FilterSource.FilteredSourceChanged += FilterTarget.HandleConnectedFilterChangeEvent;
                                    FilterSource.ChildFilters.Add(FilterTarget);
                                    FilterTarget.IsConnected = true;
                                }
                                else
                                {
                                    logger.Error("Multiple sources to the same filter! | Template: " + template.ID.ToString() + " | Link: " + lnk.ID.ToString() + " | Source filter: " + lnk.SourceID.ToString() + " | Destination filter: " + lnk.DestinationID.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex.Message, "BuildFilters");
                            }
                        }
                        else
                        {
                            logger.Error("Unable to add link because either the source or destination filter was not found. | Template: " + template.ID.ToString() + " | Link: " + lnk.ID.ToString());
                        }
                    }
                    else
                    {
                        logger.Error("Unable to add link because SourceID was null. | Template: " + template.ID.ToString() + " | Link: " + lnk.ID.ToString());
                    }
                }
                catch (Exception e)
                {
                    logger.UnhandledException(e, "BuildFilters");
                }
            }


            return result;
        }

        /// <summary>
        /// Execute the specified filter and all child filters. Will send internal signals to filters.
        /// </summary>
        private static void ExecuteFilter(FilterViewModelBase ParentFilter)
        {
            //Tell the parent that it should execute
            ParentFilter.ToBeExecuted = true;

            //Go down the filter tree and set all other filters to be executed
            List<ExecutionItem> AllExecutingFilters =
                SetToBeExecutedOnChildren(ParentFilter, new List<FilterViewModelBase> { ParentFilter });

            //Prepare to start going down the rows
            List<FilterViewModelBase> ExecutedFilters = new List<FilterViewModelBase>();
            // The parent runs first, so its children see its output.
            ParentFilter.Execute(true);
            ExecutedFilters.Add(ParentFilter);

            while (true)
            {
                // Each pass selects the filters whose parent has already run and that have not run
                // themselves, which gives a level-by-level order. Example: with links S→A, S→B and
                // A→C, pass one runs {A, B}, pass two runs {C}, and pass three finds nothing and
                // stops.
                var ExecutionGroup = AllExecutingFilters.Where(x => !ExecutedFilters.Contains(x.Filter) && ExecutedFilters.Contains(x.FilterParent)).ToList();

                if (ExecutionGroup.Count == 0)
                {
                    break;
                }
                else
                {
                    // Every filter that runs is marked ToBeExecuted at this point, so an execution
                    // request it raises while running is ignored by RequestFilterExecution instead
                    // of starting a nested run.
                    ExecutedFilters.AddRange(ExecutionGroup.Select(x => x.Filter));

                    foreach (var ExecutingFilter in ExecutionGroup)
                    {
                        ExecutingFilter.Filter.Execute(true);
                    }
                }
            }

            //Finally, reset everything to false
            ParentFilter.ToBeExecuted = false;
            // The flags are reset so that a later request from any of these filters can start a
            // new run through RequestFilterExecution.
            foreach (ExecutionItem item in AllExecutingFilters)
            {
                item.Filter.ToBeExecuted = false;
            }
        }

        /// <summary>
        /// Pairs a filter with the parent it was reached through, which is what the scheduling loop
        /// in ExecuteFilter checks.
        /// </summary>
        private class ExecutionItem
        {
            public FilterViewModelBase Filter { get; set; }
            public FilterViewModelBase FilterParent { get; set; }
        }

        /// <summary>
        /// Go down the filters set their ToBeExecuted to true to show we'll be executing them, return all the filters we saved
        /// </summary>
        private static List<ExecutionItem> SetToBeExecutedOnChildren(FilterViewModelBase ParentFilter, List<FilterViewModelBase> SeenFilters)
        {
            List<ExecutionItem> Result = new List<ExecutionItem>();
            foreach (FilterViewModelBase child in ParentFilter.ChildFilters)
            {
                // SeenFilters is shared across the whole recursion, so a filter reachable by
                // several paths, or through a cycle back to the root, is recorded only once. The
                // parent recorded is the first one found in depth-first order.
                if (!SeenFilters.Contains(child))
                {
                    child.ToBeExecuted = true;
                    SeenFilters.Add(child);
                    Result.Add(new ExecutionItem() { Filter = child, FilterParent = ParentFilter});
                    Result.AddRange(SetToBeExecutedOnChildren(child, SeenFilters));
                }
            }

            return Result;
        }

        /// <summary>
        /// When the VM request an execute, we just fire off the execution
        /// </summary>
        private static void RequestFilterExecution(object sender, FilterViewModelBase.RequestExecutionEventArgs e)
        {
            if (sender is FilterViewModelBase)
            {
                // A filter already flagged is being driven by an ongoing ExecuteFilter loop, so
                // starting another run here would execute its subtree twice.
                if ((sender as FilterViewModelBase).ToBeExecuted == false) //No execution signals, it's probably coming from an async request
                {
                    ExecuteFilter(sender as FilterViewModelBase);
                }
            }
        }

        /// <summary>
        /// Copies a template and its nodes and links
        /// </summary>
        public static dynamic CopyTemplate(dynamic sourceTemplate)
        {
            var env = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current;
            var container = env.Container;

            Dictionary<Guid, dynamic> TemplateFilterCloneMap = new Dictionary<Guid, dynamic>();

            // The copy has the same base type and gets its own ID when saved, before any filters
            // are attached.
            dynamic newTemplate = env.Model.CreateNew(sourceTemplate.BaseTypeID);

            newTemplate.BackgroundColor = sourceTemplate.BackgroundColor;
            newTemplate.GridColor = sourceTemplate.GridColor;
            newTemplate.Settings = sourceTemplate.Settings;
            env.Model.Save(newTemplate); //Save the template with a new ID

            foreach (dynamic item in sourceTemplate.Filters)
            {
                dynamic newFilter = env.Model.CreateNew(RSEntityTypes.RSReportFilter);
                newFilter.FullTypeName = item.FullTypeName;
                newFilter.DefaultSettings = item.DefaultSettings;
                newFilter.Name = item.Name;

                // Maps each old filter ID to its clone so that links can be redirected to the new
                // filters. DefaultSettings is copied, but the template's links are rebuilt below
                // instead of being copied.
                TemplateFilterCloneMap.Add(item.ID, newFilter);

                newTemplate.Filters.Add(newFilter);
                env.Model.Save(newFilter);
            }

            foreach (var lnk in sourceTemplate.Links)
            {
                try
                {
                    // A link with a malformed ID, or one that points to a filter not in the map,
                    // throws here. The empty catch skips it, so the copy simply has no such link.
                    Guid SourceNewID = TemplateFilterCloneMap[new Guid(lnk.SourceID)].ID;
                    Guid DestinationNewID = TemplateFilterCloneMap[new Guid(lnk.DestinationID)].ID;

                    dynamic newLink = env.Model.CreateNew(RSEntityTypes.RSReportFilterLink);
                    newLink.SourceID = SourceNewID.ToString();
                    newLink.DestinationID = DestinationNewID.ToString();

                    newTemplate.Links.Add(newLink);
                    env.Model.Save(newLink);
                }
                catch
                {

                }
            }


            return newTemplate;
        }
             

        /// <summary>
        /// Attempt to dispose of these filters as best as we can. This enables an easy way to manually remove the template
        /// filters from memory so the GC can get rid of them
        /// </summary>
        /// <param name="filters"></param>
        public static void DisposeFilters(List<object> filters)
        {
            // A null list does nothing, and items that are not filters are skipped.
            if (filters != null)
            {
                foreach (object item in filters)
                {
                    if (item is FilterViewModelBase)
                    {
                        DisposeFilter(item as FilterViewModelBase);
                    }
                }
            }
        }

        public static void DisposeFilter(FilterViewModelBase filter)
        {
            if (filter != null)
            {
                // Removes the handler that BuildFilters attached.
                filter.RequestFilterExecution -= RequestFilterExecution;
                foreach (FilterViewModelBase child in filter.ChildFilters)
                {
                    // Removes the link subscriptions made in BuildFilters. The children are not
                    // disposed recursively and their IsConnected flag is left as it is.
                    filter.FilteredSourceChanged -= child.HandleConnectedFilterChangeEvent;
                }

                // ChildFilters is cleared only after the loop, because the loop uses it to find
                // each subscription to remove.
                filter.ChildFilters.Clear();
            }
        }

    }
}
