/*
 * Lists the producing units that have no measure point category and the available category items,
 * and saves the units when the view model goes to sleep. Each category item is wrapped in a
 * CategoryType whose Name joins its production type name and caption. Both lists are filled once
 * in the constructor and sorted for display. Show reports whether any uncategorized units were
 * found.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Settings
{
    /// <summary>
    /// MP MetaData View model
    /// </summary>
    public class MPMetaDataViewModel : ViewModelBase
    {
        public ObservableCollection<IRSProxyItem> MeasurePoints { get; set; } = new ObservableCollection<IRSProxyItem>();
        public ObservableCollection<CategoryType> CategoryTypes { get; set; } = new ObservableCollection<CategoryType>();

        private IUnityContainer container;
        private IEnvironment environment;

        public MPMetaDataViewModel(IUnityContainer container, IEnvironment environment) : base(container)
        {
            this.container = container;
            this.environment = environment;
            // MeasurePointCategory is read through dynamic, so the member is looked up at runtime
            // on each item; the units are ordered by Caption.
            MeasurePoints.AddRange(environment.Model.GetItems
            (DataRepositoryShared.RSEntityTypes.RSProducingUnit, true).Where(x => ((dynamic)x).MeasurePointCategory == null).OrderBy(x => x.Caption));

            var categoryTypes = environment.Model.GetItems(new Guid("63a336a8-b71b-481b-b844-df7c053f3e22"), true);
            var items = new List<CategoryType>();
            foreach (var cat in categoryTypes)
            {
                CategoryType item = new CategoryType();
                item.Category = cat;
                // Example: a category captioned "A" whose ProductionType name is "B" gets Name
                // "B/A"; if either the production type or its name is null, the Name is just "A".
                if (((dynamic)cat).ProductionType != null && ((dynamic)cat).ProductionType.Name != null)
                {
                    item.Name = ((dynamic)cat).ProductionType.Name + "/" + cat.Caption;
                }
                else
                {
                    item.Name = cat.Caption;
                }
                items.Add(item);
            }

            // Sorting by the composed Name groups the entries by their production type prefix.
            CategoryTypes.AddRange(items.OrderBy(x => x.Name));
        }

        /// <summary>
        /// Only MeasurePoints is saved here; CategoryTypes is never written back.
        /// </summary>
        protected override void GoingToSleep()
        {
            // handles changes in control settings
            environment.Model.Save(MeasurePoints);
        }

        /// <summary>
        /// Returns false when no uncategorized producing unit was loaded.
        /// </summary>
        public bool Show()
        {
            if (MeasurePoints.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs a category item from the model with the label built for it in the view model
    /// constructor.
    /// </summary>
    public class CategoryType
    {
        public string Name { get; set; }

        public IRSProxyItem Category { get; set; }
    }
}
