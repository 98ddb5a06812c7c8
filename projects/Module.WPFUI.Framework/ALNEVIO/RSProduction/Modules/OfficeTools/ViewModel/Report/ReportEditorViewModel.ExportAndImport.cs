using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Generic;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public partial class ReportEditorViewModel : DiagramEditorViewModelBase, IDetailsViewModel
    {
        private void ParseSettings(string settings)
        {

            
        }

        private void ItemsChangedAction(Telerik.Windows.Controls.Diagrams.DiagramItemsChangedEventArgs args)
        {
             
        }


        //This function retrieves a string representation of the current layout blob that can be saved with the report. 
        private string GetLayoutSettingString()
        {
            if (CurrentLayout != null && CurrentLayout !=null)
            {
                return CurrentLayout.Settings;
            }
            else
            {
                return null;
            }
        }

        //This function provides an XElement string representing the Report and all elements associated with the report. 
        public string ExportToString()
        {
            string strReport = "<ReportTemplate>\n";
            foreach (var x in GraphSource.Items)
            {
                //Filter
                strReport += "<Filter" +
                " FullName=\"" + x.GetType().FullName + "\"" +
                ">\n";

                // Import matches the connection From/To strings against this exact text, so both
                // sides must use the same Guid.ToString format.
                strReport += "<Guid Value=\"" + x.ID.ToString() + "\"></Guid>\n";

                strReport += x.GetSettingsString();

                strReport += "</Filter>\n\n";
            }
            foreach(var x in GraphSource.Links)
            {
                // A missing end is written as an empty guid, which matches no imported filter, so
                // that connection is not restored on import.
                string source = x.Source == null ? "" : x.Source.ID.ToString();
                string target = x.Target == null ? "" : x.Target.ID.ToString();
                strReport += "<Connection" +
                " From=\"" + source + "\"" +
                " To=\"" + target + "\"" +
                "></Connection>\n";
            }

            string currentLayoutSettings = CurrentLayout == null ? "" : CurrentLayout.Settings;
            strReport += "<Layout>\n" + currentLayoutSettings + "\n</Layout>\n";

            // Written as ARGB so ColorFromHex can read it back. Opaque red becomes "#FFFF0000".
            string backgroundColorHex = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", this.BackgroundColor.Color.A, this.BackgroundColor.Color.R, this.BackgroundColor.Color.G, this.BackgroundColor.Color.B);
            string gridColorHex = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", this.GridColor.Color.A, this.GridColor.Color.R, this.GridColor.Color.G, this.GridColor.Color.B);
            strReport += "<Colors" +
            " Background=\"" + backgroundColorHex + "\"" +
            " Grid=\"" + gridColorHex + "\"" +
            "></Colors>";

            strReport += "</ReportTemplate>\n";


            // The filter settings strings are spliced in unescaped, so each must be a well-formed
            // XML fragment. Parse throws on anything else and re-indents the whole template.
            return XElement.Parse(strReport).ToString();
        }

        public void Import(string setting)
        {
            Dictionary<string, FilterViewModelBase> newFilters = new Dictionary<string, FilterViewModelBase>();
            XElement elm = XElement.Parse(setting);


            //For each Filter saved in the Report setting string, we create the corresponding filter in memory. 
            foreach (XElement filter in elm.Elements("Filter"))
            {
                var guidString = filter.Element("Guid").Attribute("Value").Value;
                var filterType = resolver.Resolve(filter.Attribute("FullName").Value);      //We retrieve the type of the filter from our fullname registry. 
                var newFilter = CreateNewFilter(filterType);                                //We use the CreateNewFilter utility to build our filter
                // Every Filter element must have a FilterSettings child, or this throws.
                string filterSettings = filter.Element("FilterSettings").ToString();        //We retrieve the saved settings for the filter.  

                newFilter.ParseSettings(filterSettings, false, true);       //The filter is parsed with the saved settings. 
                // A duplicate guid makes Add throw and aborts the whole import.
                newFilters.Add(guidString, newFilter);      //The new filter is added to our dictionary lookup. 
                
            }

            //For every connection saved in the Report setting string, we create the corresponding filter connection. 
            foreach (XElement connection in elm.Elements("Connection"))
            {
                string connectionFromGuid = connection.Attribute("From").Value.ToString();  //Retrieve the saved Guid of the connection source. 
                string connectionToGuid = connection.Attribute("To").Value.ToString();      //Retrieve the saved Guid of the connection target. 

                try
                {
                    AddConnection(newFilters[connectionFromGuid], newFilters[connectionToGuid]);    //Use the filter lookup to retrieve filters and join them in a new connection
                }
                catch
                {
                }
                
            }

            //Retrieve color settings and apply them to the background and grid color properties. 
            this.BackgroundColor = new SolidColorBrush(ColorFromHex(elm.Element("Colors").Attribute("Background").Value));
            this.GridColor = new SolidColorBrush(ColorFromHex(elm.Element("Colors").Attribute("Grid").Value));

            // Only child elements count as a layout; the empty Layout written when there is no
            // layout leaves the grid layout off.
            string layoutSetting = elm.Element("Layout").Elements().Count() > 0 ? elm.Element("Layout").Elements().FirstOrDefault().ToString() : "";
            if (!string.IsNullOrWhiteSpace(layoutSetting))
            {
                UseGridLayout = true;


                // Filters, connections and colours are already applied when this early return is
                // taken.
                if (currentLayoutView == null)
                {
                    container.Resolve<ILog>().Error("Error loading layout: Failed to fetch layout view filter!", "Import");
                    return;
                }

                // Cleared so the loop below joins every layout element, not just the first one
                // used for the test above.
                layoutSetting = "";

                //All elements of the layout stored in the Report setting string are combined to create the new layout object. 
                //The GridLayout is instantiated with the List of all existing filters to populate the layout with proper data sources. 
                elm.Element("Layout").Elements().ToList().ForEach(x => { layoutSetting += x.ToString(); });


                // Null items are dropped before the cast; any other item that is not a
                // FilterViewModelBase makes Cast throw.
                CurrentLayout = GridLayoutViewModel.BuildLayoutFromSettings(layoutSetting, GraphSource.Items
                    .Where(x => x != null)
                    .Cast<FilterViewModelBase>().ToList()
                    , true, this, container);
                currentLayoutView.SetLayout(CurrentLayout);
            }

        }

        //Utility function to convert color hex codes to System.Windows.Media.Color format. 
        public Color ColorFromHex(string hexCode)
        {
            Color retVal = new Color();
            hexCode = hexCode.TrimStart('#');
            // Expects eight hex digits in A, R, G, B order, as ExportToString writes them.
            // "#FF336699" gives A=255, R=51, G=102, B=153. Fewer digits make Substring throw.
            retVal.A = Byte.Parse(hexCode.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            retVal.R = Byte.Parse(hexCode.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            retVal.G = Byte.Parse(hexCode.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            retVal.B = Byte.Parse(hexCode.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
            return retVal;
        }
    }
}
