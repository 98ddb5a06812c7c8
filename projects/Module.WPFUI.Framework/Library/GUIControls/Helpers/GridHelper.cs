/*
 * Configures one Telerik grid column from a property name, its .NET type and its field metadata.
 * ConfigureColumn takes exactly one branch, tested in order: the CalculationQuery property, proxy
 * item references, GuiEditor overrides, date types, several special string types, Color, and
 * localized strings. Anything else falls back to a plain two-way bound column. Most branches swap
 * the cell for a template from XamlService. Read-only rules mix the field's IsReadOnly and
 * IsCalculated flags with whether the current user has admin rights, and each branch applies them
 * differently.
 */
namespace Library.GUIControls.Helpers
{
    using global::DataRepositoryShared;
    using global::DataRepositoryShared.Syncronization;
    using System;
    using System.Windows.Media;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.Infrastructure;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.Services;
    using Library.DataProxy.Model;
    using Telerik.Windows.Controls;

    public static class GridHelper
    {
        public static void ConfigureColumn(IEnvironment environment, ILog log, GridViewDataColumn col, string dataProperty, string languageString, Type dataType, RSMetaField fieldDefinition)
        {
            // The name test comes first, so it wins over any type-based branch below.
            if (dataProperty == "CalculationQuery")
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateExpressionLink(dataProperty);
            }
            else if (typeof(IRSProxyItem).IsAssignableFrom(dataType))
            {
                // Failures while setting up a reference column are logged as a warning instead of
                // thrown, which can leave the column only partly configured.
                try
                {
                    // Sorting, grouping and filtering use the referenced item's Caption as a
                    // string, e.g. property "Machine" gives the path "Machine.Caption".
                    var path = dataProperty + ".Caption";
                    col.IsSortable = true;
                    col.IsGroupable = true;
                    col.IsFilterable = true;
                    col.IsReadOnly = true;
                    col.GroupMemberPath = path;
                    col.SortMemberPath = path;
                    col.FilterMemberPath = path;
                    col.FilterMemberType = typeof(string);

                    // readonlyChild starts true. Admins always get false, while other users take
                    // the referenced type's IsReadOnly, read dynamically, and stay read-only if
                    // the type lookup returns null.
                    var readonlyChild = true;

                    if (!environment.CurrentUserHasAdminRights)
                    {
                        IRSProxyItem type = environment.Model.GetItem(fieldDefinition.DataType);
                        if (type != null)
                        {
                            readonlyChild = ((dynamic)type).IsReadOnly;
                        }
                    }
                    else
                    {
                        readonlyChild = false;
                    }
                    
                    // The first flag is set when the field is calculated, or is read-only and the
                    // user is not an admin. The second flag is set when the field is calculated or
                    // readonlyChild is true.
                    col.CellTemplate = XamlService.CreateSingleReferenceLink(fieldDefinition.ID.ToString(), dataProperty, fieldDefinition.IsCalculated || (fieldDefinition.IsReadOnly && !environment.CurrentUserHasAdminRights), (fieldDefinition.IsCalculated || readonlyChild));
                }
                catch (Exception ex)
                {
                    log.Warning(ex.ToString(), "ConfigureColumn");
                }
            }
            else if (fieldDefinition.GuiEditor != null && fieldDefinition.GuiEditor.Contains(dataProperty))
            {
                var props = fieldDefinition.GuiEditor.Split(';');

                foreach (var str in props)
                {
                    var spl = str.Split('=');
                    // Entries without '=' are ignored.
                    if (spl.Length > 1)
                    {
                        if (spl[0] == dataProperty && spl[1] == "ManyReferenceComboBox")
                        {
                            col.IsReadOnly = false;
                            col.CellTemplate = XamlService.CreateManyReferenceComboBox(dataProperty, languageString);
                        }
                    }
                }
            }
            else if (dataType == typeof(DateTime?) || dataType == typeof(DateTime))
            {
                // The column stays editable and validation errors show while the cell is in an
                // error state. Whether editing is allowed is passed to the picker instead:
                // calculated or read-only fields are locked regardless of admin rights.
                col.ValidatesOnDataErrors = GridViewValidationMode.InErrorState;
                col.IsReadOnly = false;
                col.CellTemplate = XamlService.CreateDateTimePicker(dataProperty, fieldDefinition.IsCalculated || fieldDefinition.IsReadOnly);
                col.IsSortable = true;
                col.IsGroupable = true;
                col.IsFilterable = true;
                col.GroupMemberPath = dataProperty;
                col.SortMemberPath = dataProperty;
                col.FilterMemberPath = dataProperty;
                col.FilterMemberType = dataType;
            }
            else if (dataType == typeof(RSHTMLString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateHTMLDocumentLink(dataProperty);
            }
            else if (dataType == typeof(RSXAMLString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateXamlDocumentLink(dataProperty);
            }
            else if (dataType == typeof(RSPathString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreatePathLink(dataProperty);
            }
            else if (dataType == typeof(RSWorkflowXmlString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateWorkflowLink(dataProperty);
            }
            else if (dataType == typeof(RSPythonString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreatePythonScriptLink(dataProperty);
            }
            else if (dataType == typeof(Color))
            {
                // As with dates, the color picker is locked for calculated or read-only fields
                // while the column itself stays editable.
                col.IsReadOnly = false;
                col.CellTemplate = XamlService.CreateColorPicker(dataProperty, fieldDefinition.IsCalculated || fieldDefinition.IsReadOnly);
            }
            else if (dataType == typeof(RSHtmlWebLinkString))
            {
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateHtmlWebLink(dataProperty);
            }
            else if (dataType == typeof(RSLocalizedString))
            {
                // Localized strings sort, group and filter on their LocalizedValue as a string,
                // e.g. "Name.LocalizedValue".
                col.IsSortable = true;
                col.IsGroupable = true;
                col.IsFilterable = true;
                col.GroupMemberPath = dataProperty + ".LocalizedValue";
                col.SortMemberPath = dataProperty + ".LocalizedValue";
                col.FilterMemberPath = dataProperty + ".LocalizedValue";
                col.FilterMemberType = typeof(string);
                col.IsReadOnly = true;
                col.CellTemplate = XamlService.CreateLocalizedString(dataProperty);
            }
            else
            {
                // Fallback for all other types: a plain two-way binding on the property, sortable,
                // groupable and filterable by its own type.
                col.DataType = dataType;
                col.DataMemberBinding = new System.Windows.Data.Binding(dataProperty);
                col.DataMemberBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
                col.IsSortable = true;
                col.IsGroupable = true;
                col.IsFilterable = true;
                col.GroupMemberPath = dataProperty;
                col.SortMemberPath = dataProperty;
                col.FilterMemberPath = dataProperty;
                col.FilterMemberType = dataType;

                // Admins can edit even calculated or read-only fields. For example, IsCalculated
                // true with an admin gives false, and with a non-admin gives true.
                col.IsReadOnly = (fieldDefinition.IsReadOnly || fieldDefinition.IsCalculated) && !environment.CurrentUserHasAdminRights;
            }
        }
    }
}
