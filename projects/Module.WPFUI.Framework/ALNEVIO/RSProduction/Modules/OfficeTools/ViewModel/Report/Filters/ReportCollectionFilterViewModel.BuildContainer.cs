/*
 * Recursively turns a report collection into nested tab controls: a category with sub-items
 * becomes a RadTabControl whose tabs hold the containers built for each child. A report-only
 * category returns null and is flagged to build its view model instead. Each tab is tagged with
 * its collection instance, gets a header backed by its category and a click handler, and is added
 * to _hookedElements. Tab-change handling is attached once all tabs are in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

using ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters;

using GalaSoft.MvvmLight.Command;

using Microsoft.Practices.Unity;

using Telerik.Windows;
using Telerik.Windows.Controls;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.CSharp.RuntimeBinder;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        private object BuildContainer(CollectionInstance collectionInstance)
        {

            RadTabControl rtcResult = null;

            dynamic selectedCategory = collectionInstance.Collection;

            // A category with a report but no sub-items is a leaf: it gets no container, only the
            // flag that its view model should be built.
            if (selectedCategory.Report != null &&
                (selectedCategory.CollectionItems == null || selectedCategory.CollectionItems.Count < 1))
            {
                collectionInstance.BuildViewModel = true;
                return null;
            }

            //build rad tab control
            if (selectedCategory.CollectionItems != null &&
               selectedCategory.CollectionItems.Count > 0)
            {
                rtcResult = new RadTabControl();
                rtcResult.TabOrientation = Orientation.Horizontal;
                if (selectedCategory.DisplayType != null)
                {
                    SetDisplayTypeOnRadTabControl(rtcResult, selectedCategory.DisplayType.DisplayID);
                }

                // A category with its own report as well as sub-items gets an extra first tab with
                // no content, placed before its children.
                if (selectedCategory.Report != null)
                {
                    dynamic instance = CreateCollectionInstance(selectedCategory, collectionInstance);
                    instance.BuildViewModel = true;
                    RadTabItem rti = new RadTabItem() { Content = null, Tag = instance };
                    rti.Header = new RSTabHeader()
                    {
                        BackendInstance = selectedCategory
                    };
                    SetTemplates(rtcResult, rti);
                    rti.MouseLeftButtonUp += tab_MouseLeftButtonUp;
                    _hookedElements.Add(rti);
                    rtcResult.Items.Add(rti);
                }

                // Children are sorted by descending SortOrder, then by Name, so SortOrder 5 "B", 5
                // "A" and 2 "C" give tabs A, B, C.
                foreach (dynamic dynamicCategory in (selectedCategory.CollectionItems as IEnumerable<dynamic>).OrderByDescending(x => x.SortOrder).ThenBy(x => x.Name))
                {
                    // Skips a child whose report fails the product feature check.
                    if (!(dynamicCategory.Report != null && !env.ProductFeatureHandler.IsValid(dynamicCategory.Report)))
                    {
                        dynamic instance = CreateCollectionInstance(dynamicCategory, collectionInstance);
                        // Also skips a child with no report whose sub-items are missing or include
                        // no valid report; this test looks only one level down.
                        if (!(instance.Collection.Report == null &&
                            (instance.Collection.CollectionItems == null || !(instance.Collection.CollectionItems as IEnumerable<dynamic>).Any(x => env.ProductFeatureHandler.IsValid(x.Report)))))
                        {
                            // The recursive result is null for a leaf child, which leaves that
                            // tab's content empty until its view model is built.
                            dynamic control = BuildContainer(instance);
                            RadTabItem tab = new RadTabItem() { Content = control, Tag = instance };
                            tab.Header = new RSTabHeader()
                            {
                                BackendInstance = dynamicCategory
                            };
                            SetTemplates(rtcResult, tab);
                            tab.MouseLeftButtonUp += tab_MouseLeftButtonUp;
                            _hookedElements.Add(tab);
                            rtcResult.Items.Add(tab);
                        }
                    }
                
                }

                HookTabChanged(rtcResult);
            }

            // Stays null when the category has neither a report nor sub-items, and in that case no
            // build flag is set.
            return rtcResult;
        }

    }
}
