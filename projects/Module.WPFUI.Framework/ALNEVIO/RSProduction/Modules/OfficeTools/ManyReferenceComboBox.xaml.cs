/*
 * Code-behind for a multi-select combo box that edits a reference collection on a proxy item.
 * Checking or unchecking an item adds it to or removes it from two lists: the collection reached
 * through ParentItem and PropertyName, and the local SelectedList. It then rebuilds the box's
 * placeholder text from the captions in SelectedList. ParentItem, PropertyName and SelectedList
 * must all be set before the first check arrives.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Utils;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Interaction logic for ManyReferenceComboBox.xaml
    /// </summary>
    public partial class ManyReferenceComboBox
    {
        public ManyReferenceComboBox()
        {
            InitializeComponent();
            // Each command passes the clicked item as its parameter to Checked or Unchecked.
            CheckedClick = new RelayCommand<object>(Checked);
            UncheckedClick = new RelayCommand<object>(Unchecked);
        }


        public void Checked(object obj)
        {
            // Looks up the property named by PropertyName on ParentItem by reflection; it must
            // hold an RSReferenceCollectionBase.
            var reflist = TypeHelper.GetProperty(ParentItem, PropertyName) as RSReferenceCollectionBase;
            // The Contains check stops a repeated check from adding a duplicate to either list;
            // the dynamic casts let the runtime pick the Add overload that matches the item's
            // actual type.
            if (!reflist.Contains(obj))
            {
                reflist.Add((dynamic)obj);
                SelectedList.Add((dynamic)obj);
            }
            GenerateText();
        }

        private void GenerateText()
        {
            var converter = new LanguageConverter();

            // Each caption goes through LanguageConverter, and the results are joined with commas;
            // for example, captions A and B give "A, B". An empty selection gives an empty string.
            ItemsBox.EmptyText = string.Join(", ", SelectedList.Select(x => converter.Convert(((dynamic)x).Caption, null, null, null)).ToArray());
        }

        public void Unchecked(object obj)
        {
            var reflist = TypeHelper.GetProperty(ParentItem, PropertyName) as RSReferenceCollectionBase;
            // The item is removed from both lists only when the reference collection holds it, so
            // the two lists stay in step only if they started in step.
            if (reflist.Contains(obj))
            {
                reflist.Remove((dynamic)obj);
                SelectedList.Remove((dynamic)obj);
            }
            GenerateText();
        }

        private static void ChangedItem(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
                       
        }

        /// <summary>
        /// These dependency properties let XAML bind the target item and property; each one
        /// registers ChangedItem, which has an empty body, as its change callback.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register("PropertyName", typeof(string), typeof(ManyReferenceComboBox), 
            new PropertyMetadata(ChangedItem));

        public static readonly DependencyProperty PropertyCaptionProperty = DependencyProperty.Register("PropertyCaption", typeof(string), typeof(ManyReferenceComboBox), 
            new PropertyMetadata(ChangedItem));

        public static readonly DependencyProperty ParentItemProperty = DependencyProperty.Register("ParentItem", typeof (IRSProxyItem), typeof(ManyReferenceComboBox), 
            new PropertyMetadata(ChangedItem));

        public RelayCommand<object> CheckedClick { get; set; }
        public RelayCommand<object> UncheckedClick { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Replacing SelectedList raises no notification and does not rebuild the text.
        /// </summary>
        public ObservableCollection<object> SelectedList { get { return _selectedList; } set {  _selectedList = value; } }
        public ObservableCollection<object> ExposedList
        {
            get { return _exposedList; }
            set
            {
                _exposedList = value;
                NotifyPropertyChanged("ExposedList");
                // Assigning ExposedList also refreshes the display from the current SelectedList,
                // so SelectedList must already be set.
                GenerateText();
            }
        }

        public IRSProxyItem ParentItem
        {
            get { return (IRSProxyItem)GetValue(ParentItemProperty); }
            set
            {
                SetValue(ParentItemProperty, value);
            }
        }

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set
            {
                
                SetValue(PropertyNameProperty, value);
            }
        }

        public string PropertyCaption
        {
            get { return (string)GetValue(PropertyCaptionProperty); }
            set
            {
                
                SetValue(PropertyCaptionProperty, value);
            }
        }

        ObservableCollection<object> _selectedList;
        ObservableCollection<object> _exposedList;

    }
}
