/*
 * Backs a Python code editor view. It holds the script text, offers commands to refresh it or
 * prepend a standard block of import lines, and builds a browsable list of the members of a chosen
 * entity type. Entity types come from the data model. Choosing one raises a change notice for
 * Properties, whose getter calls GetFields and GetMethods to walk that type and each of its base
 * types. Two built-in types are described by reflection over their client model classes, and every
 * other type is described from its stored field, reference and method definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System.Windows;
using DataRepositoryShared;
using System.Windows.Media;
using System.ComponentModel.DataAnnotations;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    public class PythonCodeEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed to the base class and also kept here so the window controller can be resolved
        /// later.
        /// </summary>
        private IUnityContainer _container;
        private IDataModel _dataModel;

        private string _python = "";
        public string Python
        {
            get
            {
                return _python;
            }
            set
            {
                // Only a changed value raises the notification, so assigning the same text does
                // not make bindings refresh.
                if (_python != value)
                {
                    _python = value;
                    NotifyPropertyChanged(() => Python);
                }
            }
        }

        public RelayCommand Refresh { get; set; }

        public RelayCommand AddCommonImports { get; set; }

        public RelayCommand<object> OpenCommand { get; set; }
        public RelayCommand<object> CopyGuidCommand { get; set; }

        private IWindowController _windowController;
        /// <summary>
        /// Resolved from the container on first access and then cached, so the lookup happens only
        /// when a command needs the controller.
        /// </summary>
        private IWindowController windowController
        {
            get
            {
                if (_windowController == null)
                {
                    _windowController = _container.Resolve<IWindowController>();
                }

                return _windowController;
            }
        }
        public PythonCodeEditorViewModel(string python, IUnityContainer container, IDataModel dataModel) : base(container)
        {
            _container = container;
            _dataModel = dataModel;
            _python = python;
            // Re-raises the Python notice without changing the text, so bound views re-read the
            // current value.
            Refresh = new RelayCommand(() =>
            {
                NotifyPropertyChanged(() => Python);
            });
            AddCommonImports = new RelayCommand(() =>
            {

                // The import block, then a blank line, then the existing script. Each run prepends
                // the block again, so running the command twice gives two copies.
                Python = "import System" + Environment.NewLine +
                    "from System import *" + Environment.NewLine +
                    "import clr" + Environment.NewLine +
                    "clr.ImportExtensions(System.Linq)" + Environment.NewLine +
                    "from DataRepositoryShared import * \t\t\t\t\t\t        #RSEntityTypes" + Environment.NewLine +
                    "from System.Collections.Generic import *\t\t\t\t        #List etc" + Environment.NewLine +
                    "from System.Windows.Media import Color\t\t\t\t\t        #Color" + Environment.NewLine +
                    "#from ALNEVIO.RSProduction.Framework.UI.IxnoLor import IxnoLor    #IxnoLor" + Environment.NewLine +
                    "from ALNEVIO.RSProduction.Data.Client.Model import * \t\t        #OEEDataItem etc" + Environment.NewLine +
                    "from ALNEVIO.RSProduction.Framework.Data.Model import *\t        #ReportDataItem etc" + Environment.NewLine +
                    Environment.NewLine + Python;

                // The setter has already notified if the text changed; this raises the notice
                // again in every case.
                NotifyPropertyChanged(() => Python);
            });
            OpenCommand = new RelayCommand<object>((parameter) =>
            {
                // Passes the selected row's Item, which is the stored field, reference child or
                // method definition. Rows built by reflection and the two ID rows leave Item
                // unset.
                windowController.ShowEditViewPopup(SelectedProperty.Item);
            });
            CopyGuidCommand = new RelayCommand<object>((parameter) =>
            {
                // Stops when no row is selected or the row has no item, as with reflection-built
                // rows and the ID rows.
                if (SelectedProperty?.Item == null) return;
                Clipboard.SetText(SelectedProperty.Item.ID.ToString());
            });

        }

        /// <summary>
        /// One row of the member list: a name, a type text and the underlying definition object.
        /// The Display attributes order the first two columns in grids that auto-generate fields
        /// and keep Item out of them.
        /// </summary>
        public class PropertyItem
        {
            [Display(Order = 10, AutoGenerateField = true)]
            public string PropertyName { get; set; }
            [Display(Order = 20, AutoGenerateField = true)]
            public string DataType { get; set; }
            [Display(AutoGenerateField = false)]
            public dynamic Item { get; set; }
        }
        private PropertyItem _selectedProperty;

        public PropertyItem SelectedProperty
        {
            get
            {
                return _selectedProperty;
            }
            // Raises no change notification; the commands read the value only when they run.
            set
            {
                _selectedProperty = value;
            }
        }

        //Kiválasztott Entity Type
        public List<IRSProxyItem> EntityTypes
        {
            get
            {
                // Queried from the data model on every read and sorted by Caption, so each binding
                // refresh rebuilds the list.
                return _dataModel.GetItems(RSEntityTypes.RSEntityDefinition,true).OrderBy(x=>x.Caption).ToList();
            }
        }
        private IRSProxyItem _selectedEntityType;

        public dynamic SelectedEntityType
        {
            get
            {
                return _selectedEntityType;
            }
            set
            {
                // Notifies Properties rather than this property; the Properties getter then
                // rebuilds the whole list, methods included.
                _selectedEntityType = value;
                NotifyPropertyChanged(() => Properties);
            }
        }
        //Az EntityTypeban definiált Properties-ek alapján generál egy listát a jelenlegi objectben szereplő propertykkel
        public List<PropertyItem> Properties
        {
            get
            {
                //Alapból visszaadja az EntityTypehoz rendelt tulajdonságokat
                List<PropertyItem> Properties = new List<PropertyItem>();
                // With no type selected the result is only Methods, which is then empty as well,
                // so the list is empty.
                if (SelectedEntityType != null)
                {
                    Properties = GetFields(SelectedEntityType);

                    // Pseudo-rows that carry the type's ID, and its base type's ID, as text in the
                    // DataType column, so they sort in among the fields. _BaseTypeID is added only
                    // when a base exists and differs from the type.
                    Properties.Add(new PropertyItem() { PropertyName = "_EntityTypeID", DataType = SelectedEntityType.ID.ToString() });
                    if (SelectedEntityType.BaseType != null && SelectedEntityType.BaseType != SelectedEntityType)
                    {
                        Properties.Add(new PropertyItem() { PropertyName = "_BaseTypeID", DataType = SelectedEntityType.BaseType.ID.ToString() });
                    }
                }

                // Fields are sorted by name, then the already sorted methods follow. Union
                // compares PropertyItem by reference, and every row is a new object, so no row is
                // dropped.
                return Properties.OrderBy(x => x.PropertyName).Union(Methods).ToList();
            }
        }


        public List<PropertyItem> Methods
        {
            get
            {
                List<PropertyItem> Methods = new List<PropertyItem>();
                if (SelectedEntityType != null)
                {

                    #region Method creation
                    Methods = GetMethods(SelectedEntityType);

                    #endregion

                }

                // Sorts, then drops any name starting with get_ or set_, such as the property
                // accessor methods that reflection reports for the two built-in types.
                return Methods.OrderBy(x => x.PropertyName).Where(x=> !x.PropertyName.StartsWith("get_") && !x.PropertyName.StartsWith("set_")).ToList();
            }
        }

        /// <summary>
        /// Lists the type's own methods first and its base type's methods after them, recursing
        /// until a type has no base or names itself as its base.
        /// </summary>
        private List<PropertyItem> GetMethods(dynamic EntityType)
        {
            List<PropertyItem> MethodList = new List<PropertyItem>();
            if (EntityType.ID == DataRepositoryShared.RSEntityTypes.RSOEEDataItem)
            {
                var itemobject = new ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem();
                // Type.GetMethods also returns inherited public methods, so entries such as
                // ToString() with DataType System.String appear too.
                foreach (var method in itemobject.GetType().GetMethods().Where(x => x.IsPublic).ToList())
                {
                    var RS = new PropertyItem();
                    // For example, a method Foo(int count, string name) returning nothing becomes
                    // "Foo(System.Int32 count, System.String name)" with DataType "System.Void".
                    RS.PropertyName = method.Name + "(" + string.Join(", ",method.GetParameters().OrderBy(x=>x.Position).Select(x => x.ParameterType.ToString() + " " + x.Name).ToList()) + ")";
                    RS.DataType = method.ReturnType.ToString();
                    MethodList.Add(RS);
                }
            }
            else if (EntityType.ID == DataRepositoryShared.RSEntityTypes.RSStopItem)
            {
                var itemobject = new ALNEVIO.RSProduction.Data.Client.Model.RSStopItem();
                foreach (var method in itemobject.GetType().GetMethods().Where(x => x.IsPublic).ToList())
                {
                    var RS = new PropertyItem();
                    RS.PropertyName = method.Name + "(" + string.Join(", ", method.GetParameters().OrderBy(x => x.Position).Select(x => x.ParameterType.ToString() + " " + x.Name).ToList()) + ")";
                    RS.DataType = method.ReturnType.ToString();
                    MethodList.Add(RS);
                }
            }
            else
            {
                foreach (var method in EntityType.Methods)
                {
                    var RS = new PropertyItem();
                    
                    
                    // Parameters are ordered by Position, and each shows its data type text
                    // followed by its caption. A null ReturnDataType leaves DataType null.
                    RS.PropertyName = method.Caption + "(" + string.Join(", ", ((RSReferenceCollectionBase)method.Parameters).Cast<dynamic>().OrderBy(x => x.Position).Select(x => x.DataType.ToString() + " " + x.Caption).ToList()) + ")";
                    RS.DataType = method.ReturnDataType?.ToString();
                    RS.Item = method;
                    MethodList.Add(RS);

                }
            }
          
            if (EntityType.BaseType != null && EntityType.BaseType != EntityType)
            {
                MethodList.AddRange(GetMethods(EntityType.BaseType));
            }

            return MethodList;
        }

        /// <summary>
        /// Builds the type's field rows and then its incoming reference rows, and appends the same
        /// for each base type through recursion.
        /// </summary>
        private List<PropertyItem> GetFields(dynamic EntityType)
        {
            //Alapból visszaadja az EntityTypehoz rendelt tulajdonságokat
            List<PropertyItem> PropertyList = new List<PropertyItem>();
            if (EntityType.ID == DataRepositoryShared.RSEntityTypes.RSOEEDataItem)
            {
                var itemobject = new ALNEVIO.RSProduction.Data.Client.Model.RSOEEDataItem();
                System.Reflection.PropertyInfo[] propInfos = itemobject.GetType().GetProperties(); //Itt propertyt szedünk ki
                // Each public property becomes a row whose DataType is the full type name, such as
                // "System.Int32". Item stays unset, so these rows cannot be opened or copied.
                foreach (var prop in propInfos)
                {
                    var RS = new PropertyItem();
                    RS.PropertyName = prop.Name;
                    RS.DataType = prop.PropertyType.ToString();
                    PropertyList.Add(RS);
                }
            }
            else if (EntityType.ID == DataRepositoryShared.RSEntityTypes.RSStopItem)
            {
                var itemobject = new ALNEVIO.RSProduction.Data.Client.Model.RSStopItem();
                System.Reflection.PropertyInfo[] propInfos = itemobject.GetType().GetProperties(); //Itt propertyt szedünk ki
                foreach (var prop in propInfos)
                {
                    var RS = new PropertyItem();
                    RS.PropertyName = prop.Name;
                    RS.DataType = prop.PropertyType.ToString();
                    PropertyList.Add(RS);
                }
            }
            else
            {
                foreach (var field in EntityType.FieldDefinitions)
                {
                    var RS = new PropertyItem();
                    RS.PropertyName = field.Caption;
                    if (field.DataType != null)
                    {
                        // For example, a reference field whose data type caption is "Order" shows
                        // "Order (SingleReference)" or "Order (ManyReference)". A plain field
                        // shows only the caption, and a missing data type shows "(unknown)".
                        RS.DataType = field.IsReference
                            ? (!field.IsManyReference ? field.DataType.Caption + " (SingleReference)" : field.DataType.Caption + " (ManyReference)")
                            : field.DataType.Caption;
                    }
                    else
                    {
                        RS.DataType = "(unknown)";
                    }
                    RS.Item = field;
                    PropertyList.Add(RS);
                }

                //Nem maga a field lesz a referencia szóval itt hozok létre valami hasonlót 
                foreach(var child in EntityType.DataTypeChilds)
                {
                    // Only reference children become rows. Each is named by DestinationCaption,
                    // typed by child.EntityType's caption, and marked single or many by
                    // IsManyReferenceEndPoint.
                    if (child.IsReference)
                    {
                        PropertyItem PI = new PropertyItem();
                        PI.PropertyName = child.DestinationCaption;
                        PI.Item = child;

                        if (child.DataType != null)
                        {
                            PI.DataType = child.IsReference
                                ? (!child.IsManyReferenceEndPoint ? child.EntityType.Caption + " (SingleReference)" : child.EntityType.Caption + " (ManyReference)")
                                : child.EntityType.Caption;
                        }
                        else
                        {
                            PI.DataType = "(unknown)";
                        }
                        PropertyList.Add(PI);
                    }
                }
            }
            // Base type rows are appended without removing duplicates. The Properties getter sorts
            // the combined list, so the order built here does not reach the view.
            if (EntityType.BaseType != null && EntityType.BaseType != EntityType)
            {
                PropertyList.AddRange(GetFields(EntityType.BaseType));
            }

            return PropertyList;
        }
    }
}
