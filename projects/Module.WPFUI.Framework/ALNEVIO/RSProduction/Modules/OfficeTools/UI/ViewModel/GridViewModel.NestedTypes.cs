/*
 * Covers grid behaviour and helper types: refreshing reloads data on a background task, adding a
 * row creates an empty item of the grid's base type, and view-setting flags come from how many
 * GridViewSettings exist. Disposal detaches from the parent item's reference collection and
 * empties Items before the base cleanup runs. Nested types describe sub-entities and create
 * scripts, filter operator identifiers and grid columns, and a runtime check compares an item's
 * data type with BaseType.
 */
using System;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Collections;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using Telerik.Windows.Data;
using System.Windows;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Utils;
using System.Timers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IGridViewModel
    {
        #region Functions

        /// <summary>
        /// Callers get control back at once and cannot await the load, because the task returned by
        /// Task.Run is discarded.
        /// </summary>
        public void Refresh()
        {
            Task.Run(() => LoadData(this));
        }

        #endregion

        public void AddingNewItemHandler(Telerik.Windows.Controls.GridView.GridViewAddingNewEventArgs e)
        {
			// The grid inserts whatever CreateEmptyItem builds for BaseType, not a
			// default-constructed object.
			e.NewObject = CreateEmptyItem(BaseType);
        }

		public bool UseViewSetting
		{
			get{
				// With exactly one setting, UseViewSetting is true but ShowViewSettingsBox is
				// false, so the setting applies without a selector being shown.
				return GridViewSettings.Count > 0;
			}
		}

        public bool ShowViewSettingsBox
        {
            get
            {
                return GridViewSettings.Count > 1;
            }
        }
        public Guid CurrentViewID
        {
            get
            {
                // With no view selected this yields Guid.Empty.
                if (SelectedViewSetting == null) return default(Guid);
                return SelectedViewSetting.ID;
            }
        }

        public class SubType
        {
            public string Caption { get; set; }
            public virtual string LanguageString
            {
                get{
                    // For example, Caption "Order" gives "ENTITY_ORDER". A null Caption throws
                    // here, and the setter discards any assigned value.
                    return "ENTITY_" + Caption.ToUpper();
                }
                set{

                }
            }
            public Guid EntityID { get; set; }

            public Guid CreateScriptID { get; set; }

            public string Information { get; set; }
        }

        public class CreateScriptType : SubType
        {
            public override string LanguageString
            {
                get
                {
                    // Create scripts use their caption as-is, without the prefix or upper-casing.
                    return Caption;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_parentItem != null)
            {
                // The handler hangs on the collection held in the parent property named by
                // _parentReference, so it is removed from that same collection.
                RSReferenceCollectionBase subReferences = _parentItem.GetProperty<RSReferenceCollectionBase>(_parentReference.ParentPropertyName);
                if (subReferences != null) subReferences.InternalCollectionChangedEvent -= this.col_InternalCollectionChangedEvent;
            }
            if (Items != null) {
                // Clear runs between suspend and resume so listeners are not notified of the
                // removals one by one during teardown.
                Items.SuspendCollectionChangeNotification();
                Items.Clear();
                Items.ResumeCollectionChangeNotification();
            }

            base.Dispose(disposing);
        }

        public RelayCommand SaveGridView { get; set; }

        public RelayCommand SaveGridViewAs { get; set; }

		#region Filtering

		public static class FilterTypes
		{
			/// <summary>
			/// Each filter operator, from text matches to comparisons and null or empty checks, has
			/// its own fixed Guid.
			/// </summary>
			public static Guid Contains =  new Guid("913cfabc-3368-4abe-841b-fa68a0cbfcf1");
			public static Guid DoesNotContain =  new Guid("a822c682-a0a8-4d68-9ac3-b724307bf1ef");
			public static Guid EndsWith =  new Guid("40c83f48-64a7-451d-93c2-1d0afa871511");
			public static Guid IsContainedIn =  new Guid("eb5df604-1150-4ecc-9a6a-bf6d34643aac");
			public static Guid IsEmpty =  new Guid("23f57709-ef11-4d95-a17d-78a0f841fe7c");
			public static Guid IsEqualTo =  new Guid("a5b6b6ea-7130-43ab-b193-be47c52a8384");
			public static Guid IsGreaterThan =  new Guid("dad95117-5212-4964-8a84-8b61d8f35068");
			public static Guid IsGreaterThanOrEqualTo =  new Guid("1fda9e44-78a4-4de7-8482-dc2f63658a31");
			public static Guid IsLessThan =  new Guid("f70c6c87-2e19-4850-95c5-6182abf73360");
			public static Guid IsLessThanOrEqualTo =  new Guid("4a1f508f-c4e6-43ee-a7a9-fd2afa240db1");
			public static Guid IsNotEmpty =  new Guid("e55b850f-a5e9-44ad-b62c-d601de9109cc");
			public static Guid IsNotEqualTo =  new Guid("345aa01a-a97b-46f4-a04d-71d8fb092d04");
			public static Guid IsNotNull =  new Guid("bfd39e95-9c96-4ea3-b444-6a2f95e1e055");
			public static Guid IsNull =  new Guid("8ac71f6f-3b74-424e-ab6c-4d09653c7811");
			public static Guid StartsWith =  new Guid("97e513ed-5313-4ae5-a06c-95d5a81e1823");
		}

		/// <summary>
		/// Used to represent a data grid column including its caption, visibility and field definition
		/// </summary>
		public class RSColumn
		{
			public string Caption { get; set; }
			public Object UserControl { get; set; }
			public DataRepositoryShared.Syncronization.RSMetaField FieldDefinition { get; set; }
			public bool Visible {get; set;}
		}

		/// <summary>
		/// Checks whether the item has a data type matching the base type of the grid.
		/// </summary>
		private bool IsValidItem(dynamic x)
		{
			// Members are bound at runtime, so an object without a DataType member throws, while a
			// null DataType yields false.
			return x.DataType != null && x.DataType.ID == BaseType;
		}

		#endregion
	}
}
