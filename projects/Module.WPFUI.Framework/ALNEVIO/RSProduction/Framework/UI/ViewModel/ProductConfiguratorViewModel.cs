/*
 * Backs a product configuration screen that maps licenses to product features and features to
 * model elements, all read through the environment's product feature handler. The constructor
 * wires commands and loads sorted license and feature lists. Choosing a license splits features
 * into included and available. Choosing a feature, editing the filter text or toggling the
 * packaged filter rebuilds two element trees, grouped by entity type, while keeping each group's
 * expansion state. Include and exclude commands first update the feature through the handler, then
 * move the selected nodes between the two trees without a full rebuild.
 */
using Common.Interfaces;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Library.DataRepositoryShared.Xml;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Helpers;
using Microsoft.Practices.Unity;
using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using Library.DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class ProductConfiguratorViewModel : ViewModelBase
    {
        #region Declarations
        private readonly ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment;
        private readonly IUnityContainer container;
        private readonly ILog log;
        private readonly IMessenger messenger;
        private readonly IDispatcherHelper dispatcher;
        /// <summary>
        /// Expansion state of the available tree's group nodes, keyed by group ID (the entity type
        /// ID); entries persist across rebuilds for the life of the view model.
        /// </summary>
        private Dictionary<Guid, bool> isExpandedAvailable = new Dictionary<Guid, bool>();
        /// <summary>
        /// Same as isExpandedAvailable but for the included tree, so one type can be expanded in
        /// one tree and collapsed in the other.
        /// </summary>
        private Dictionary<Guid, bool> isExpandedIncluded = new Dictionary<Guid, bool>();
        private ILicenseBase currentLicense;
        private IProductFeature currentFeature;
        /// <summary>
        /// Starts empty so the Contains checks in UpdateFeatureUI match every caption until the
        /// user types.
        /// </summary>
        private string filterString = "";
        private bool filterPackagedElements;
        #endregion

        #region Properties
        public ObservableCollection<ILicenseBase> Licenses { get; } = new ObservableCollection<ILicenseBase>();
        public ObservableCollection<IProductFeature> AvailableFeatures { get; } = new ObservableCollection<IProductFeature>();
        public ObservableCollection<IProductFeature> IncludedFeatures { get; } = new ObservableCollection<IProductFeature>();
        public ObservableCollection<IProductFeature> AllFeatures { get; } = new ObservableCollection<IProductFeature>();
        public ObservableCollection<FeatureElementUI> AvailableElements { get; } = new ObservableCollection< FeatureElementUI>();
        public ObservableCollection<FeatureElementUI> SelectedElementsToInclude { get; } = new ObservableCollection<FeatureElementUI>();
        public ObservableCollection<FeatureElementUI> IncludedElements { get; } = new ObservableCollection<FeatureElementUI>();
        public ObservableCollection<FeatureElementUI> SelectedElementsToExclude { get; } = new ObservableCollection<FeatureElementUI>();
        #endregion

        #region Constructor
        public ProductConfiguratorViewModel(IUnityContainer container, ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment, ILog log) : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.log = log;
            InitUI();
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Commands are created before any data loads, so they exist even if loading throws; any
        /// exception is logged and IsBusy is reset in the finally block.
        /// </summary>
        private void InitUI()
        {
            IsBusy = true;
            // Assigns the field rather than the property, so no change notification or tree
            // rebuild runs during construction.
            filterPackagedElements = true;
            try
            {
                LicenseSelectedCommand = new RelayCommand<ILicenseBase>(LicenseSelectedAction);
                FeatureSelectedCommand = new RelayCommand<IProductFeature>(FeatureSelectedAction);
                CopyFeatureCommand = new RelayCommand(CopyFeatureAction);
                UpdateConfluenceCommand = new RelayCommand(UpdateConfluenceAction);
                IncludeElementCommand = new RelayCommand(IncludeElement);
                ExcludeElementCommand = new RelayCommand(ExcludeElement);
                ExportFeaturesCommand = new RelayCommand(ExportFeaturesAction);
                TestLicenseCommand = new RelayCommand<Guid>(TestLicenseAction);

                // An empty feature list triggers one cache refresh before the lists below are
                // filled.
                if(environment.ProductFeatureHandler.GetAllFeatures().Count() == 0)
                {
                    environment.ProductFeatureHandler.RefreshCaches();
                }

                Licenses.Clear();
                foreach (var license in environment.LicenseHandler.AllLicenses.OrderBy(x => x.Name))
                {
                    Licenses.Add(license);
                }
                // The property setter only raises a notification; the feature lists are filled
                // only by LicenseSelectedAction.
                CurrentLicense = Licenses.FirstOrDefault();

                foreach (var feature in environment.ProductFeatureHandler.GetAllFeatures().OrderBy(x => x.Name))
                {
                    AllFeatures.Add(feature);
                }
                CurrentFeature = AllFeatures.FirstOrDefault();

            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, "InitUI");
            }
            finally
            {
                IsBusy = false;
            }

        }
        #endregion
        /// <summary>
        /// Moves one leaf node into the group node for its entity type in the target collection.
        /// Groups are matched by ID against the element's EntityTypeID. A missing target group is
        /// created and captioned from the model item for that type.
        /// </summary>
        private void MoveElement(FeatureElementUI element, ObservableCollection<FeatureElementUI> from, ObservableCollection<FeatureElementUI> to)
        {
            element.IsSelected = false;

            var fromGroup = from.FirstOrDefault(x => x.ID == element.Context.EntityTypeID);
            var toGroup = to.FirstOrDefault(x => x.ID == element.Context.EntityTypeID);

            if (fromGroup != null)
            {
                fromGroup.Remove(element);
            }

            if (toGroup != null)
            {
                toGroup.Add(element);
            }
            else
            {
                toGroup = new FeatureElementUI()
                {
                    ID = element.Context.EntityTypeID,
                    Name = environment.Model.GetItem(element.Context.EntityTypeID).Caption
                };
                toGroup.Children.Add(element);
                to.Add(toGroup);
            }
        }

        /// <summary>
        /// Does nothing without a current feature. Group nodes have no Context, so selected groups
        /// are only deselected and never moved; only their selected leaf children move.
        /// </summary>
        private void MoveElements(ObservableCollection<FeatureElementUI> from, ObservableCollection<FeatureElementUI> to)
        {
            if (currentFeature != null)
            {
                var selectedElements = GetSelectedElements(from);

                foreach (var element in selectedElements)
                {
                    if (element.Context != null)
                    {
                        MoveElement(element, from, to);
                    }
                    else
                    {
                        element.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// The handler is updated before the UI nodes move, so the tree reflects a change that has
        /// already been applied to the feature.
        /// </summary>
        private void ExcludeElement()
        {
            var selectedElements = GetSelectedElements(IncludedElements);

            foreach (var element in selectedElements.Where(x => x.Context != null))
            {
                environment.ProductFeatureHandler.RemoveElementFromFeature(currentFeature, element.Context);
            }

            MoveElements(IncludedElements, AvailableElements);
        }

        /// <summary>
        /// Mirror of ExcludeElement: adds each selected leaf to the current feature, then moves
        /// those nodes from the available tree to the included tree.
        /// </summary>
        private void IncludeElement()
        {
            var selectedElements = GetSelectedElements(AvailableElements);

            foreach (var element in selectedElements.Where(x => x.Context != null))
            {
                environment.ProductFeatureHandler.AddElementToFeature(currentFeature, element.Context);
            }

            MoveElements(AvailableElements, IncludedElements);
        }

        /// <summary>
        /// Depth-first walk that lists a selected node before any selected descendants. For
        /// example, a selected group with two selected children yields three entries, and the group
        /// is later skipped for having no Context.
        /// </summary>
        private List<FeatureElementUI> GetSelectedElements(IEnumerable<FeatureElementUI> elements)
        {
            var selectedElements = new List<FeatureElementUI>();

            foreach (var element in elements)
            {
                if (element.IsSelected)
                {
                    selectedElements.Add(element);
                }

                selectedElements.AddRange(GetSelectedElements(element.Children));
            }
            return selectedElements;
        }

        /// <summary>
        /// These getters build their Guid on each read; the values are exposed read-only, one of
        /// them being Guid.Empty.
        /// </summary>
        public Guid NoLicense
        {
            get { return Guid.Empty; }
        }

        public Guid TrackLicense
        {
            get { return new Guid("4d8da7d1-f422-4ab4-9178-b378b9fabb8e"); }
        }

        public Guid PulseLicense
        {
            get { return new Guid("1fa7583e-0ff2-428e-ae71-57f5fbf79fc5"); }
        }

        public Guid TeamLicense
        {
            get { return new Guid("b1d4197d-0d96-4f91-8183-8529d2787c8c"); }
        }

        /// <summary>
        /// Assigns FeaturePreviewTest through dynamic binding, so the member is resolved at run
        /// time and a missing member throws a RuntimeBinderException.
        /// </summary>
        private void TestLicenseAction(Guid license)
        {
            ((dynamic)environment.ProductFeatureHandler).FeaturePreviewTest = license;
        }

        /// <summary>
        /// Serializes every element known to the handler under an RSEntities root and copies the
        /// XML text to the clipboard. The converter takes the entity definitions read dynamically
        /// from the resolved DataManager.
        /// </summary>
        private void ExportFeaturesAction()
        {

            var items = environment.ProductFeatureHandler.GetAllElements().ToList();

            var serializer = new XmlSerializer();

            var converter = new DataConverter(((dynamic)environment.Container.Resolve<DataManager>()).EntityDefinitions, environment.Container.Resolve<ISerializeHelper>());
            var element = serializer.ToXml("RSEntities", converter.UnBoxItems(items));

            System.Windows.Clipboard.SetText(element);
        }

        /// <summary>
        /// Loads a fixed model item, exposes the environment to a new console script scope as
        /// _environment, and runs the item's Code value as Python in that scope.
        /// </summary>
        private void UpdateConfluenceAction()
        {
            dynamic item = environment.Model.GetItem(new Guid("6365be5f-a5b2-4a01-9580-e86ebb54a36c"));
            var scriptScope = container.Resolve<IPythonHost>().CreateConsoleScope();

            scriptScope.SetVariable("_environment", environment);

            item.Python.ExecuteExpression(item.Code.Value, scriptScope);
        }

        public string FilterString
        {
            get { return filterString; }
            // Rebuilds both element trees on every assignment, even when the text is unchanged.
            set 
            {
                filterString = value;
                UpdateFeatureUI();
            }
        }

        /// <summary>
        /// Requires a current feature. Name, ID and IsNew are assigned after CopyProperties, so the
        /// copy gets a fresh ID and a " Copy" suffix instead of the original's values before it is
        /// saved.
        /// </summary>
        private void CopyFeatureAction()
        {
            dynamic feature = environment.Model.CreateNew(DataRepositoryShared.RSEntityTypes.ProductFeature);
            dynamic original = environment.Model.GetItem(currentFeature.ID);

            feature = ALNEVIO.RSProduction.Utils.TypeHelper.CopyProperties(original, feature);

            feature.Name = original.Name + " Copy";
            feature.ID = Guid.NewGuid();
            feature.IsNew = true;

            environment.Model.Save(feature);
        }

        /// <summary>
        /// The CurrentFeature setter only notifies, so the rebuild here is what refreshes the
        /// element trees for the chosen feature.
        /// </summary>
        private void FeatureSelectedAction(IProductFeature feature)
        {
            CurrentFeature = feature;
            UpdateFeatureUI();
        }

        /// <summary>
        /// Expansion flags are saved before the collections are cleared, because the rebuilt group
        /// nodes are new objects.
        /// </summary>
        private void UpdateFeatureUI()
        {
            foreach (var element in AvailableElements)
            {
                isExpandedAvailable[element.ID] = element.IsExpanded;
            }

            foreach (var element in IncludedElements)
            {
                isExpandedIncluded[element.ID] = element.IsExpanded;
            }

            AvailableElements.Clear();
            IncludedElements.Clear();

            if (currentFeature != null)
            {
                // Filtering is a case-insensitive substring test on Caption. For example, filter
                // "men" matches "Main Menu".
                var _availableElements = environment.ProductFeatureHandler.GetAllElements().Where(x => x.Caption.ToLower().Contains(filterString.ToLower()));
                var _includedElements = environment.ProductFeatureHandler.GetAllElements(currentFeature).Where(x => x.Caption.ToLower().Contains(filterString.ToLower()));

                if (FilterPackagedElements)
                {
                    // With the packaged filter on, only elements whose Features collection is
                    // empty are kept, read through dynamic.
                    _availableElements = _availableElements.Cast<dynamic>().Where(x => x.Features.Count == 0).Cast<IRSProxyItem>();
                }

                IncludedElements.AddRange(BuildElementTree(_includedElements));
                // Elements already in the current feature are removed from the available set, so
                // an element shows in at most one tree.
                AvailableElements.AddRange(BuildElementTree(_availableElements.Except(_includedElements)));

                // Only groups seen in an earlier rebuild get their saved state back; new groups
                // keep their default.
                foreach (var element in AvailableElements.Where(x => isExpandedAvailable.ContainsKey(x.ID)))
                {
                    element.IsExpanded = isExpandedAvailable[element.ID];
                }

                foreach (var element in IncludedElements.Where(x => isExpandedIncluded.ContainsKey(x.ID)))
                {
                    element.IsExpanded = isExpandedIncluded[element.ID];
                }
            }
        }

        /// <summary>
        /// Builds a two-level tree with one group node per entity type and leaf nodes carrying the
        /// proxy item as Context. Because items are sorted by caption before GroupBy, groups appear
        /// in the order of their alphabetically first item. Leaves are then re-sorted by their
        /// display name.
        /// </summary>
        private List<FeatureElementUI> BuildElementTree(IEnumerable<IRSProxyItem> elements)
        {
            var elementsTree = new List<FeatureElementUI>();

            foreach (var elementType in elements.OrderBy(x => x.Caption).GroupBy(x => x.EntityTypeID))
            {
                var uiElement = new FeatureElementUI()
                {
                    ID = elementType.Key,
                    Name = environment.Model.GetItem(elementType.Key).Caption
                };

                elementType.Select(x =>
                   new FeatureElementUI()
                   {
                       ID = ((IRSProxyItem)x).ID,
                       Name = GetElementCaption(x),
                       Context = (IRSProxyItem)x,
                       Icon = GetElementIcon(x)
                   }).OrderBy(x => x.Name)
                   .ToList()
                   .ForEach(x => uiElement.Children.Add(x));

                elementsTree.Add(uiElement);
            }

            return elementsTree;
        }

        /// <summary>
        /// Appends the captions of the features that already contain the item. For example, item
        /// "Save" in features "A" and "B" gives "Save      - A | B"; with no features the detail
        /// caption is returned alone.
        /// </summary>
        private string GetElementCaption(dynamic item)
        {
            var joinAS = " | ";

            var associatedFeatures = String.Join(joinAS,((IEnumerable<IRSProxyItem>)item.Features).Select(x => x.Caption));

            if (!String.IsNullOrWhiteSpace(associatedFeatures))
            {
                associatedFeatures = "      - " + associatedFeatures;
            }

            return $"{GetElementDetailCaption(item)}{associatedFeatures}";
        }
        /// <summary>
        /// Menu items with operator tools enabled get an "Operator tools \" prefix; otherwise a
        /// parent menu adds "Parent \ Caption". Python scripts with a namespace become
        /// "Namespace.Caption". Every other case, including a menu item with neither, falls back to
        /// the plain caption.
        /// </summary>
        private static string GetElementDetailCaption(dynamic item)
        {
            if (item.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSMenuItem)
            {
                if (item.OperatorToolsEnabled)
                {
                    return string.Format("Operator tools \\ {0}", item.Caption);
                }
                else if (item.ParentMenu != null)
                {
                    return string.Format("{0} \\ {1}", item.ParentMenu.Caption, item.Caption);
                }
            }

            if (item.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSPythonScript && !string.IsNullOrWhiteSpace(item.Namespace))
            {
                return string.Format("{0}.{1}", item.Namespace, item.Caption);
            }

            return item.Caption;
        }

        /// <summary>
        /// Returns either a BitmapImage or a resource path string, hence the dynamic return type. A
        /// script's Base64 custom image is decoded into a bitmap; otherwise scripts get the
        /// standard Python icon and other types get a path built from their entity type ID.
        /// </summary>
        private dynamic GetElementIcon(dynamic item)
        {
            if (item.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSPythonScript)
            {
                // PropertyExists is checked first so items without a CustomImage member do not
                // throw when it is read dynamically.
                if (TypeHelper.PropertyExists(item, "CustomImage") && item.CustomImage != null && !String.IsNullOrWhiteSpace(item.CustomImage.Base64))
                {
                    byte[] data = System.Convert.FromBase64String(item.CustomImage.Base64);
                    var converter = new System.Windows.Media.Imaging.BitmapImage();

                    converter.BeginInit();
                    converter.StreamSource = new MemoryStream(data);
                    converter.EndInit();

                    return converter;
                }

                return "/RSPResource;component/Images/Icons/Workflow/Python.png";
            }
            else
            {
                return $"/RSPResource;component/Images/EntityIcons/{item.EntityTypeID}";
            }
        }

        /// <summary>
        /// Updates the selection and then refills both feature lists; the CurrentLicense setter
        /// alone does not.
        /// </summary>
        private void LicenseSelectedAction(ILicenseBase license)
        {
            CurrentLicense = license;
            UpdateLicenseUI();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Features whose IDs are in the license's EnablesProductFeatures list become included, and
        /// all the rest become available. With no license selected, both lists stay empty.
        /// </summary>
        private void UpdateLicenseUI()
        {
            AvailableFeatures.Clear();
            IncludedFeatures.Clear();

            if (currentLicense != null)
            {
                foreach (var feature in environment.ProductFeatureHandler.GetAllFeatures().Where(x => currentLicense.EnablesProductFeatures.Contains(x.ID)))
                {
                    IncludedFeatures.Add(feature);
                }

                foreach (var feature in environment.ProductFeatureHandler.GetAllFeatures().Except(IncludedFeatures))
                {
                    AvailableFeatures.Add(feature);
                }
            }
        }

        public RelayCommand<ILicenseBase> LicenseSelectedCommand
        {
            get; private set;
        }
        public RelayCommand<IProductFeature> FeatureSelectedCommand
        {
            get; private set;
        }
        public RelayCommand CopyFeatureCommand
        {
            get; private set;
        }
        public RelayCommand ExportFeaturesCommand
        {
            get; private set;
        }
        public RelayCommand<Guid> TestLicenseCommand
        {
            get; private set;
        }
        public RelayCommand UpdateConfluenceCommand
        {
            get; private set;
        }
        public RelayCommand IncludeElementCommand
        {
            get; private set;
        }
        public RelayCommand ExcludeElementCommand
        {
            get; private set;
        }
        #region properties
        /// <summary>
        /// Raises a notification only when the value actually changes; no lists are rebuilt here.
        /// </summary>
        public ILicenseBase CurrentLicense
        {
            get
            {
                return currentLicense;
            }

            set
            {
                if (value != currentLicense)
                {
                    currentLicense = value;
                    NotifyPropertyChanged("CurrentLicense");
                }
            }
        }
        /// <summary>
        /// Raises a notification only when the value changes; the element trees are rebuilt by
        /// FeatureSelectedAction, not here.
        /// </summary>
        public IProductFeature CurrentFeature
        {
            get
            {
                return currentFeature;
            }

            set
            {
                if (currentFeature != value)
                {
                    currentFeature = value;
                    NotifyPropertyChanged("CurrentFeature");
                }
            }
        }
        /// <summary>
        /// Unlike FilterString, the trees are rebuilt only when the flag actually changes.
        /// </summary>
        public bool FilterPackagedElements
        {
            get
            {
                return filterPackagedElements;
            }

            set
            {
                if (filterPackagedElements != value)
                {
                    filterPackagedElements = value;
                    NotifyPropertyChanged("FilterPackagedElements");
                    UpdateFeatureUI();
                }
            }
        }
        #endregion
    }
}
