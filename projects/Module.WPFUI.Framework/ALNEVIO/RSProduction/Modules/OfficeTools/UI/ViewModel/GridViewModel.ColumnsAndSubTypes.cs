using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Collections;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Newtonsoft.Json;
using DataRepositoryShared.Syncronization;
using GridViewDataColumn = Telerik.Windows.Controls.GridViewDataColumn;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
	public partial class GridViewModel : ViewModelBase, IGridViewModel
	{
	     /// <summary>
	     /// Replaces Columns with a new collection instead of changing it in place, keeping only
	     /// fields with AutoGenerateField set, in input order; GenerateGridColumn is passed null as
	     /// its first argument.
	     /// </summary>
	     protected virtual void GenerateColumns(List<RSMetaField> fields)
		 {
			 ObservableCollection<GridViewDataColumn> gridViewCols = new ObservableCollection<GridViewDataColumn>();
			 foreach (RSMetaField field in fields.Where(x => x.AutoGenerateField).ToList())
			 {
				 gridViewCols.Add(GenerateGridColumn(null, field));
			 }
			 Columns = gridViewCols;
		 }

         private void GenerateRSColumns()
         {
             var entity = _environment.MetaEntities[BaseType];
             if (entity != null)
             {
                 // Ordering by Order here sets the column order handed to GenerateColumns.
                 var availableFields = entity.Columns.Values.Where(x => x.ManyReference == false && x.AutoGenerateField).OrderBy(x => x.Order).ToList();
                 // An existing Columns layout is kept, and the visibility check below reads it.
                 if (Columns == null)
                 {
                     GenerateColumns(availableFields);
                 }
                 
                 List<RSColumn> columns = new List<RSColumn>();
                 foreach (var field in availableFields)
                 {
                     var col = columns.FirstOrDefault(x => x.FieldDefinition == field);
                     if (col == null)
                     {
                         col = new RSColumn();
                     }

                     columns.Add(col);

                     bool fieldIsField = false;

                     col.FieldDefinition = field;

                     // If the field's own ID is not in the model, its ReferenceEndpointID is
                     // tried, and fieldIsField tells the translation lookup which item was found.
                     var fieldDef = _environment.Model.GetItem(field.ID);
                     if (fieldDef == null)
                     {
                         fieldDef = _environment.Model.GetItem(field.ReferenceEndpointID);
                         fieldIsField = true;
                     }
                     if (fieldDef == null)
                     {
                         // A field that resolves to neither ID still gets a visible column, with a
                         // prefixed caption.
                         col.Caption = "FIELD ERROR: " + field.Caption;
                         col.Visible = true;
                     }
                     else
                     {
                         col.Caption = _localizationService.GetFieldTranslation(fieldDef, fieldIsField, BaseType);
                         // Visible only when some display column's UniqueName equals the field
                         // caption after RemoveIllegalChars.
                         col.Visible = Columns.Any(x => x.UniqueName == TypeHelper.RemoveIllegalChars(field.Caption));
                     }



                 }


                 // AllColumns is sorted by caption, not by the grid's column order.
                 AllColumns = new ObservableCollection<RSColumn>(columns.OrderBy(x => x.Caption));
             }
         }




         void col_InternalCollectionChangedEvent(object sender, CollectionChangedEventArgs e)
         {
             // Only Add and Remove actions with a non-null Item are mirrored; every other action
             // is ignored.
             if (e.Action == NotifyCollectionChangedAction.Add && e.Item != null)
             {
                _dispatcher.Invoke(() => Items.Add(e.Item));

             }

             if (e.Action == NotifyCollectionChangedAction.Remove && e.Item != null)
             {
                 _dispatcher.Invoke(() => Items.Remove(e.Item));

             }
         }

         private List<string> RelatedTypes
         {
             get
             {
                 // Built on first read and cached in relatedTypes: base type first, then children,
                 // then parents; later reads return the same list.
                 if (relatedTypes == null)
                 {
                     relatedTypes = new List<string>();
                     relatedTypes.Add(BaseType.ToString());
                     relatedTypes.AddRange(_environment.Model.TypeHierarchy.GetChildren(BaseType.ToString()));
                     relatedTypes.AddRange(_environment.Model.TypeHierarchy.GetParents(BaseType.ToString()));
                 }

                 return relatedTypes;
             }
         }

         private void InitializeSubTypes()
         {
             List<string> children = new List<string>();
             children.Add(BaseType.ToString());
             children.AddRange(_environment.Model.TypeHierarchy.GetChildren(BaseType.ToString()));

             SubTypes = new ObservableCollection<SubType>();
             // isFolder is true when at least one item returned for this type ID has
             // AttributeRelatedEntityDefinition equal to Keys.AssignedEntityID.
             bool isFolder = (_environment.Model.GetItems(new Guid("2495A4F6-AD28-45B6-B23A-AE4270AE110D"), true).Cast<object>().Count(x =>
                (Guid)_environment.Model.GetValue(x as IRSProxyItem, Keys.AttributeRelatedEntityDefinition, typeof(Guid)) == Keys.AssignedEntityID) > 0);
             // A base type with no children still gets sub types when isFolder is true; with
             // neither, HasSubTypes is not set and SubTypes stays empty.
             if (isFolder || children.Count > 1) //has sub types
             {
                 HasSubTypes = true;
                 var entList = _container.Resolve<DataManager>().EntityDefinitions;
                 foreach (var c in children)
                 {
                     Guid id = Guid.Empty;
                     // Entries that are not GUIDs, or not found in EntityDefinitions, are skipped
                     // without error.
                     if (Guid.TryParse(c, out id) && entList.ContainsKey(id))
                     {
                         SubTypes.Add(new SubType { Caption = entList[id].Caption, EntityID = id, CreateScriptID = Guid.Empty });
                         var scriptList = _environment.Model.GetItems(new Guid("2495A4F6-AD28-45B6-B23A-AE4270AE110D"), true).Cast<object>().Where(x =>
                                    (Guid)_environment.Model.GetValue(x as IRSProxyItem, Keys.AttributeRelatedEntityDefinition, typeof(Guid)) == Keys.AssignedEntityID).ToList();
                         // Because s is dynamic, Name, ID and Description are resolved at runtime.
                         // Each entity gets its plain entry, then one CreateScriptType per script,
                         // captioned "translated entity name - script name".
                         foreach (dynamic s in scriptList)
                         {
                             SubTypes.Add(new CreateScriptType
                             {
                                 Caption = string.Format("{0} - {1}", _environment.GetLanguageString("ENTITY_" + entList[id].Caption.ToUpper(), false), s.Name.ToString()),
                                 EntityID = id,
                                 CreateScriptID = s.ID,
                                 Information = s.Description.ToString(),
                             });
                         }
                     }
                 }
             }
         }
   

	
	}
}
