/*
 * Produces and accepts a filter setting holding, per report collection, the settings of changed
 * filters as an XML string. The getter walks the resolved collection instances and rewrites a
 * collection's entry in _deviantSettings when its grid report model is dirty, using only dirty
 * filters that have a backend instance. Every entry, rewritten or kept, is then joined under one
 * root element. The setter stores a changed string, calls CacheCollectionSettings and signals a
 * change of IsDirty.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class ReportCollectionFilterViewModel : FilterViewModelBase
    {
        [FilterSetting]
        public string ReportCollectionSettings
        {
            get
            {
                string serializedCollectionSettings = "<ReportCollectionSettings>";
                // Several instances can share a collection, so this list keeps a collection ID
                // from being written twice in one call; an ID is added only once a dirty model has
                // written it.
                List<Guid> resolvedCollectionIDs = new List<Guid>();
                foreach(CollectionInstance collectionInstance in _resolvedModels.Keys)
                {
                    // Only collections that have an active report
                    if(collectionInstance.Collection.Report != null )
                    {
                        if(!resolvedCollectionIDs.Contains(collectionInstance.Collection.ID))
                        {
                            GridReportViewModel collReportModel = _resolvedModels[collectionInstance];

                            // A null or clean model leaves the collection's earlier entry in
                            // place.
                            if(collReportModel != null && collReportModel.IsDirty)
                            {
                                if(_deviantSettings.ContainsKey( collectionInstance.Collection.ID ))
                                {
                                    _deviantSettings.Remove(collectionInstance.Collection.ID );
                                }
                                string collSetting = "<Collection Guid=\"" + collectionInstance.Collection.ID.ToString() + "\">";
                                // Add FilterSetting that are dirty and have a backend instance to the collection setting
                                collReportModel.Filters.Where(x => x.IsDirty && x.HasBackend).ToList()
                                    .ForEach(x => 
                                        {
                                                // Each filter becomes a FilterSetting element keyed
                                                // by its backend instance ID, wrapping the
                                                // GetSettingsString text inline.
                                                collSetting += "<FilterSetting Guid=\"" + x.BackendInstance.ID.ToString() + "\">";
                                                collSetting += x.GetSettingsString();
                                                collSetting += "</FilterSetting>";
                                            });
                                collSetting += "</Collection>";
                                // A dirty model whose filters are all clean or backend-less still
                                // yields an empty Collection element here.
                                _deviantSettings[collectionInstance.Collection.ID] = collSetting;
                                resolvedCollectionIDs.Add(collectionInstance.Collection.ID);
                            }
                        }
                    }
                }
                // If a "deviant setting" belongs to a collection that was not rewritten above, it's a setting based on information 
                // from a tab which has not been loaded. Keep the settings data intact so it is not lost during save.

                foreach(Guid devColid in _deviantSettings.Keys)
                {

                    serializedCollectionSettings += _deviantSettings[devColid ];

                }

                serializedCollectionSettings += "</ReportCollectionSettings>";
                // Parsing throws if the joined fragments are not well-formed XML; otherwise
                // ToString returns the XML re-formatted.
                return XElement.Parse(serializedCollectionSettings).ToString();
            }
            set
            {
                // String.Compare treats two nulls as equal, so assigning null again changes
                // nothing.
                if (String.Compare(_reportCollectionSettings, value) != 0)
                {
                    _reportCollectionSettings = value;
                    CacheCollectionSettings();
                    NotifyPropertyChanged(() => IsDirty);
                }
            }
        }
    }
}
