using System;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Settings
{
    /// <summary>
    /// Represents a setting that has a value associated with it, A setting is defined as an attribute attached to an RSObject
    /// </summary>
    public class SettingItem : SettingBaseItem
    {

        /// <summary>
        /// The entity types that have an overridden value for this setting. If this list is 0, the setting has no overrides.
        /// </summary>
        public List<Object> DimensionEntities { get; set; } = new List<Object>();
        

        /// <summary>
        /// Creates a new setting item using the specified proxyitem
        /// </summary>
        /// <param name="proxyItem">The RSProxy item to create the setting item with</param>
        public SettingItem(dynamic proxyItem)
            : base()
        {
            // Both ProxyItem and SettingProxyItem are assigned from this argument, so a null value
            // would break every later dynamic lookup.
            if (proxyItem == null)
                throw new System.ArgumentNullException();
            // The proxy item we will be getting attributes out of
            ProxyItem = proxyItem;

            // The setting definition object on which we will be getting attributes
            SettingProxyItem = proxyItem;

            // Populate the dimension entities that carry a setting overrides
            this.DimensionEntities.AddRange(proxyItem.AvailableSettingDimensions);

            this.InitializeOverrides();


        }

        /// <summary>
        /// Returns the number of the setting, which is the Category number plus the setting number
        /// </summary>
        public string SettingNumber
        {
            get
            {
                dynamic proxy = this.ProxyItem;
                // Without a category the number is only the setting's own number, with no dotted
                // prefix; for example a category numbered 3 and a setting numbered 2 give "3.2".
                if (proxy.SettingCategory != null)
                {
                    // Generate settings number, appending child settings
                    return proxy.SettingCategory.SettingNumber + "." + proxy.SettingNumber;
                }
                // No category
                else
                    return proxy.SettingNumber;

            }
        }

        /// <summary>
        /// Returns true if this setting has overridden values
        /// </summary>
        public bool HasOverrides { get { return this.Overrides.Count > 0; } }

        /// <summary>
        /// Gets a value indicating whether this instance can be overriden.
        /// </summary>
        public bool CanBeOverriden
        {
            // More than one dimension entity is needed for a value to be overridden at a level
            // other than the first.
            get { return this.DimensionEntities.Count > 1; }
        }


        /// <summary>
        /// Updates the value for the specific dimension
        /// </summary>
        public void UpdateValue()
        {
            // HasOverrides is recomputed from Overrides, so it is raised after the value is
            // written to let bindings read the new count.
            this.SetValueForDimension(this.Value, this.DimensionItem);
            this.NotifyPropertyChanged("HasOverrides");
        }


        /// <summary>
        /// Gets the group key for the specified value
        /// </summary>
        /// <param name="value">The value to get the group key for</param>
        /// <returns>An object to use for a grouping key</returns>
        private dynamic GetGroupKey(dynamic value)
        {
            // Special case if the value is an IEnumerable that's not a string
            if (!(value is string) && value is System.Collections.IEnumerable)
            {
                // Collection values become a string of their item IDs sorted by ID, so two
                // collections with the same IDs in a different order fall into the same group.
                List<dynamic> items = new List<dynamic>(value as IEnumerable<dynamic>);

                // Join all the IDs together
                value = string.Join("", items.OrderBy(x => x.ID).Select(x => x.ID));
            }

            return value;
        }


        /// <summary>
        /// Initializes the overrides.
        /// </summary>
        private void InitializeOverrides()
        {

            // With no dimension entities the setting cannot vary, so the override list stays
            // empty.
            if (this.DimensionEntities.Count > 0)
            {
                // Get all the producing units for the dimension
                List<IRSProxyItem> allDimensions = this.GetProducingUnitsForDimension(null);

                // Group by the value
                List<IGrouping<object, KeyValuePair<IRSProxyItem, dynamic>>> groupingValues = this.GetCurrentProducingUnitValues(allDimensions).GroupBy(x => this.GetGroupKey(x.Value)).OrderByDescending(x => x.Count()).ToList();

                // Track the producing units we've already accounted for
                List<IRSProxyItem> groupedAlready = new List<IRSProxyItem>();

                // With one group or none, every unit shares the same value and no overrides are
                // created. Skip(1) leaves the largest group, taken as the default, without
                // overrides; when two groups tie in size, the one that sorts first is treated as
                // the default.
                if (groupingValues.Count > 1)
                {
                    // For anything that isn't the largest group, add an override
                    foreach(IGrouping<object, KeyValuePair<IRSProxyItem, dynamic>> groupValue in groupingValues.Skip(1).ToList())
                    {
                        // Section overrides are only considered when one of the dimension entities
                        // is the section type; otherwise every unit in a minority group gets its
                        // own unit override below.
                        if (this.DimensionEntities.Any(x => ((dynamic)x).EntityTypeID == DataRepositoryShared.RSEntityTypes.RSSection))
                        { 
                            // Add a scrolls override
                            foreach (IGrouping<object, KeyValuePair<IRSProxyItem, dynamic>> scrollValues in groupValue.Where(x => ((dynamic)x.Key).Section != null).GroupBy(x => ((dynamic)x.Key).Section).ToList())
                            {
                                // Only override the section when several of its units share this value and they make up more than half of the section
                                dynamic scrolls = ((dynamic)scrollValues.FirstOrDefault().Key).Section;
                                // Comparing against Count / 2.0 keeps odd sizes strict: a section
                                // of 5 units needs at least 3 matching units, and a section of 4
                                // needs 3, since exactly half is not a majority.
                                if (scrollValues.Count() > 1 && scrollValues.Count() > scrolls.ProducingUnits.Count / 2.0)
                                {
                                    // Units added to groupedAlready here are skipped by the unit
                                    // loop below, so a unit covered by a section override never
                                    // gets a second, unit-level override.
                                    this.Overrides.Add(new SettingOverride(scrolls, this.ProxyItem.Model.GetItem(new Guid("654794dd-ac37-4f41-8304-9fb26c723972")), this));

                                    // Add these units into the grouped list
                                    foreach (KeyValuePair<IRSProxyItem, dynamic> kv in scrollValues)
                                        groupedAlready.Add(kv.Key);
                                }
                            }

                        }

                        // Add a producing unit override for the rest
                        foreach (KeyValuePair<IRSProxyItem, dynamic> value in groupValue)
                        {
                            IRSProxyItem pu = value.Key;
                            // The check stops one unit from being overridden twice within a group,
                            // whether it was already taken by a section override or appears again
                            // in the same group.
                            if (!groupedAlready.Contains(value.Key))
                            {
                                this.Overrides.Add(new SettingOverride(pu, this.ProxyItem.Model.GetItem(new Guid("aaee278c-4859-48d1-aa1b-53fa22cbc3df")), this));
                                groupedAlready.Add(pu);
                            }
                        }
                    }
                }

                // Sort by the caption
                groupedAlready = groupedAlready.OrderBy(x => x.Caption).ToList();
            }
        }

    }
}
