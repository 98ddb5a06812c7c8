/*
 * Holds the bindable state a view uses to show one Endpoint's field definition table and its
 * columns. WindowHandle and IsBusy raise PropertyChanged whenever they are set. DataItemsource and
 * HeaderRowIndex are stored as dependency properties on the view model itself. The remaining
 * properties only expose private fields and never raise notifications. RSColumn pairs one column
 * with its FieldDefinition and its linked properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;

using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight;
using Microsoft.Practices.Unity;

using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.ValueFormatting;
using Telerik.Windows.Controls.FieldList;

using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Data;


using ALNEVIO.RSProduction.Framework.Service.Component;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public partial class GridViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IGridViewModel
    {
        #region 展示一份 Endpoint 资料的定义表(FieldDefinition)及表中所有的栏位(FieldDefinition.Columns)
        /// <summary>
        /// Plain auto-properties that raise no PropertyChanged, so a binding reads the new value
        /// only when it is set up or refreshed.
        /// </summary>
        public IEnumerable FlatTree { get; set; }

        public IEnumerable Columns { get; set; }

        private Int64? _windowHandle;
        public Int64? WindowHandle {
            get {
                return _windowHandle;
            }
            set {
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                _windowHandle = value;
                RaisePropertyChanged("WindowHandle");
            }
        }

        public RSDataSet DataItemsource {
            get {
                    // GetValue and SetValue require the base class to be a DependencyObject; the
                    // cast returns null while nothing has been set.
                    return (RSDataSet)GetValue(DataItemsourceProperty);
            }
            set {
                SetValue(DataItemsourceProperty, value);
            }
        }


        public int? HeaderRowIndex {
            get {
                return (int?)GetValue(HeaderRowIndexProperty);
            }
            set {
                SetValue(HeaderRowIndexProperty, value);
            }
        }


        #region dependency property definition for DataItemsource, HeaderRowIndex
        /// <summary>
        /// The registered name must match the CLR property name so bindings reach the same stored
        /// value; the change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty DataItemsourceProperty = DependencyProperty.Register("DataItemsource",
            typeof(RSDataSet),
            typeof(GridViewModel),
            new PropertyMetadata(new PropertyChangedCallback((sender, e) =>
            {
               
            })));

        /// <summary>
        /// The property is a nullable int, so null can be stored here as well as a row index.
        /// </summary>
        public static readonly DependencyProperty HeaderRowIndexProperty = DependencyProperty.Register("HeaderRowIndex",
            typeof(int?),
            typeof(GridViewModel),
            new PropertyMetadata(new PropertyChangedCallback((sender, e) =>
            {

            })));
        #endregion

        /// <summary>
        /// Read-only, with no change notification; a view sees a new value only after rebinding or
        /// when another property's notification triggers a re-read.
        /// </summary>
        public Endpoint CurrentEndpoint
        {
            get {
                return _currentEndpoint;                
            }
        }

        public String ErrorMessage {
            get {
                return _lastErrors;
            }
        }

        /// <summary>
        /// Raises IsBusy on every set, so a view can react to the flag being switched on and off.
        /// </summary>
        public Boolean IsBusy {
            get {
                return _isBusy;
            }
            set {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public Boolean RelatedFlatTreeIncludeReferenceFieldDefinition {
            get {
                return _isIncludeReferenceFieldDefinition;
            }
        }

        public Boolean RelatedFlatTreeIncludeChildEndpoint {
            get {
                return _isIncludeChildEndpoint;
            }
        }

        public IRSProxyItem SelectedRSFieldDefinition {
            get {
                return _selectedRSFieldDefinition;
            }
        }

        public RSEndpointGroup CurrentEndpointGroup {
            get {
                // A null _endpointGuid hides the group: with _endpointGroup set but _endpointGuid
                // null, this returns null.
                return _endpointGuid == null ? null : _endpointGroup;
            }
        }

        
        #endregion


        #region Calculated Properties

        /// <summary>
        /// A proxy item for one grid column, carrying its FieldDefinition and up to three
        /// FieldDefinitionProperty links, any of which may be left null.
        /// </summary>
        public class RSColumn: RSProxyItem
        {
            public FieldDefinition FieldDefinition { get; set; }
            public FieldDefinitionProperty LinkedProperty { get; set; }
            public FieldDefinitionProperty LinkedLabelProperty { get; set; }
            public FieldDefinitionProperty LinkedStringFormatProperty { get; set; }           
        }

        #endregion

    }
}
