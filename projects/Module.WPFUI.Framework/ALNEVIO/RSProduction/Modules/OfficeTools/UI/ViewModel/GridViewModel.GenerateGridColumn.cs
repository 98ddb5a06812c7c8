/*
 * Builds one Telerik grid column for a field, starting from a view field setting or from a meta
 * field whose definition is looked up in the model. The field definition's entity and data types,
 * checked against RelatedTypes, decide the column's unique name, whether it counts as a reference,
 * and which entity type is reflected to find the bound property's type. Columns without a
 * configured GUI control go to AutoGenerateControl; the others get sort, group and filter paths
 * and a cell template built from the control's XAML.
 */
using System;
using System.Linq;

using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Utils;
using System.Windows.Controls;
using System.Windows;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Telerik.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Services;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class GridViewModel : ViewModelBase, IGridViewModel
    {
        /// <summary>
        /// Genererar en Telerik GridViewDataColumn baserat på ett viewfältdefinition.
        /// </summary>
        /// <param name="viewFieldSetting">Viewfältdefinitionen, eller null om fältdefinitionen ska hämtas från metafältet. Om viewFieldSetting är null
        /// måste ett metaFieldDefinition anges.</param>
        /// <param name="metaFieldDefinition">Metafältdefinitionen, eller null om fältdefinitionen ska hämtas från viewfältet. Om metaFieldDefinition är
        /// null måste ett viewFieldSetting anges.</param>
        public GridViewDataColumn GenerateGridColumn(dynamic viewFieldSetting, RSMetaField metaFieldDefinition)
        {
            string uniqueName = "";
            dynamic fieldDefinition = null;
            dynamic propFieldDefinition = null;
            if (viewFieldSetting != null)
            {
                fieldDefinition = viewFieldSetting.FieldDefinition;
            }
            else if (metaFieldDefinition != null)
            {
                // A field definition matches by the meta field's own ID or its reference endpoint
                // ID; the first match is used, and null results if none match.
                fieldDefinition = _environment.Model.GetItems(RSEntityTypes.RSFieldDefinition, true).FirstOrDefault(x => x.ID == metaFieldDefinition.ID || x.ID == metaFieldDefinition.ReferenceEndpointID);
            }
            dynamic entityType = null;
            bool isReference = false;

            // When both sides are related types, the entity type is inspected; only a
            // many-reference that is not its own endpoint takes the destination caption and counts
            // as a reference.
            if (RelatedTypes.Contains(fieldDefinition.EntityType.ID.ToString()) && RelatedTypes.Contains(fieldDefinition.DataType.ID.ToString()))
            {
                entityType = fieldDefinition.EntityType;
                if (fieldDefinition.IsManyReference && fieldDefinition.IsManyReferenceEndPoint)
                    uniqueName = fieldDefinition.Caption;
                else if (fieldDefinition.IsManyReference)
                {
                    uniqueName = fieldDefinition.DestinationCaption;
                    isReference = true;
                }
                else
                    uniqueName = fieldDefinition.Caption;
            }
            else
            {
                // With one related side, a related data type gives a reference named by its
                // destination caption and inspected through the data type.
                if (RelatedTypes.Contains(fieldDefinition.EntityType.ID.ToString()))
                {
                    uniqueName = fieldDefinition.Caption;
                    entityType = fieldDefinition.EntityType;
                }
                else if (RelatedTypes.Contains(fieldDefinition.DataType.ID.ToString()))
                {
                    uniqueName = fieldDefinition.DestinationCaption;
                    isReference = true;
                    entityType = fieldDefinition.DataType;
                }
                else
                {
                    uniqueName = fieldDefinition.Caption;
                    entityType = fieldDefinition.EntityType;
                }
            }

            // An existing item of the entity type, or a new one when the model has none, is the
            // sample object from which TypeHelper resolves the property named uniqueName.
            propFieldDefinition = _environment.Model.GetItems((Guid)entityType.ID, true).FirstOrDefault();
            if(propFieldDefinition == null)
            {
                propFieldDefinition = _environment.Model.CreateNew(entityType.ID);
            }
            
            // The cleaned name becomes UniqueName and the property path, while the header shows
            // the localized caption.
            uniqueName = uniqueName.RemoveIllegalChars();
            string caption = _localizationService.GetFieldTranslation(fieldDefinition, isReference, BaseType);

            GridViewDataColumn gridViewDataColumn = new GridViewDataColumn();
            gridViewDataColumn.Header = caption;
            gridViewDataColumn.UniqueName = uniqueName;
            dynamic propertyInfo = TypeHelper.GetPropertyInfo(propFieldDefinition, uniqueName);

            // Without a configured GUI control, AutoGenerateControl sets up the column and the
            // settings below are skipped.
            if(viewFieldSetting == null || viewFieldSetting.GuiControl == null)
            {
                AutoGenerateControl(gridViewDataColumn, fieldDefinition, uniqueName, caption, propertyInfo.PropertyType, metaFieldDefinition);
                return gridViewDataColumn;
            }

            gridViewDataColumn.IsSortable = true;
            gridViewDataColumn.IsGroupable = true;
            gridViewDataColumn.IsFilterable = true;
            string modifiedUniqueName = uniqueName;
            // Proxy items are sorted, grouped and filtered by their caption text, so a property
            // Owner gives the path Owner.Caption and a string filter type.
            if(typeof(IRSProxyItem).IsAssignableFrom(propertyInfo.PropertyType))
            {
                modifiedUniqueName = uniqueName + ".Caption";
                gridViewDataColumn.FilterMemberType = typeof(string);
            }
            else
                gridViewDataColumn.FilterMemberType = propertyInfo.PropertyType;
            gridViewDataColumn.GroupMemberPath = modifiedUniqueName;
            gridViewDataColumn.SortMemberPath = modifiedUniqueName;
            gridViewDataColumn.FilterMemberPath = modifiedUniqueName;
           
            if (viewFieldSetting != null)
            {
                // The @Property placeholder in the control's XAML is replaced by the cleaned
                // unique name, and the template is created under the view field setting's ID.
                string template = ((string)viewFieldSetting.GuiControl.XAMLSource.Value).Replace("@Property", uniqueName);
                gridViewDataColumn.IsReadOnly = true;
                gridViewDataColumn.CellTemplate = XamlService.GetDataTemplate(viewFieldSetting.ID.ToString(), template);
            }
            return gridViewDataColumn;
        }
    }
}
