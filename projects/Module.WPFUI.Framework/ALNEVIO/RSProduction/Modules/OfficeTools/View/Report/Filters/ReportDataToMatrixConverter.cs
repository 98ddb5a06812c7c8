/*
 * Turns a List<ReportDataItem> into a WPF Grid laid out as a matrix. Each top-level item becomes a
 * column headed by its GroupCaption, and the first item's children supply the row captions. A cell
 * shows the DataPoint of a child, or of the top-level item itself when the first item has no
 * children. An optional numeric converter parameter acts as a threshold that colours parseable
 * cells green or red. Column 0 and row 0 hold the headers, so data indices are shifted by one.
 * ConvertBack returns null, so only the forward direction produces anything.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    public class ReportDataToMatrixConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Any other value, including null, yields null, leaving the bound content empty.
            if (!(value is List<ReportDataItem>))
            {
                return null;
            }

            // A missing or non-numeric parameter leaves ok false, and then no cell is coloured.
            // Parsing uses the current thread culture, not the culture argument.
            double treshold = -1;
            Boolean ok = false;
            ok = double.TryParse(parameter as String, out treshold);


            List<ReportDataItem> TypesList = value as List<ReportDataItem>;

            // An empty list produces no grid.
            if (TypesList.Count <= 0)
            {
                return null;
            }
            // Only the first item is checked; its child list decides the row layout for every
            // column.
            if (TypesList[0].ReportDataItems == null)
            {
                return null;
            }

            Grid resultGrid = new Grid();
            // Auto-sized header column and header row at index 0.
            resultGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            resultGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });


            // For example, three items give four columns: the header column plus three star
            // columns sharing the remaining width equally.
            for (int i = 0; i < TypesList.Count; i++)
            {
                resultGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                Border border = new Border();
                TextBlock tb = new TextBlock() { Text = TypesList[i].GroupCaption };
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                border.Child = tb;
                resultGrid.Children.Add(border); //Adding the feature of row and column position
                Grid.SetRow(border, 0);
                Grid.SetColumn(border, i + 1); //+1 because of row/column header

            }


            //output the rows header
            for (int j = 0; j < TypesList[0].ReportDataItems.Count(); j++)
            {
                // Two children on the first item give star-sized rows 1 and 2, captioned in column
                // 0.
                resultGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                Border border = new Border();
                TextBlock tb = new TextBlock() { Text = TypesList[0].ReportDataItems[j].GroupCaption };
                border.Child = tb;
                resultGrid.Children.Add(border); //Adding the feature of row and column position
                Grid.SetRow(border, j + 1);
                Grid.SetColumn(border, 0);
            }

            //Output the data


            if (TypesList[0].ReportDataItems.Count() <= 0)
            {
                // With no children there is a single data row, row 1, with no caption in column 0,
                // showing each top-level item's own DataPoint.
                resultGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                for (int i = 0; i < TypesList.Count; i++)
                {
                    Border border = new Border();
                    TextBlock tb = new TextBlock() { Text = TypesList[i].DataPoint };

                    if (ok)
                    {

                        Double res = 0;

                        if (double.TryParse(TypesList[i].DataPoint, out res))
                        {

                            // A value equal to the threshold counts as green. With parameter "80",
                            // "80" is green and "79.5" is red, and text that does not parse keeps
                            // the default foreground.
                            if (res >= treshold)
                            {
                                tb.Foreground = new SolidColorBrush(Colors.Green);
                            }
                            else
                            {
                                tb.Foreground = new SolidColorBrush(Colors.Red);
                            }
                        }
                    }
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    // Each cell keeps a reference to the item it displays.
                    tb.Tag = TypesList[i];
                    border.Child = tb;
                    resultGrid.Children.Add(border); //Adding the feature of row and column position
                    Grid.SetRow(border, 1);
                    Grid.SetColumn(border, i + 1);

                }
            }
            else
            {
                for (int i = 0; i < TypesList.Count; i++)
                {
                    // Each column walks its own child list. Cells line up with the first item's
                    // row captions by index j, not by matching captions.
                    for (int j = 0; j < TypesList[i].ReportDataItems.Count(); j++)
                    {
                        Border border = new Border();
                        TextBlock tb = new TextBlock() { Text = TypesList[i].ReportDataItems[j].DataPoint };

                        if (ok)
                        {

                            Double res = 0;

                            if (double.TryParse(TypesList[i].ReportDataItems[j].DataPoint, out res))
                            {

                                // Same threshold rule as the single-row case: values at or above
                                // the threshold are green, lower ones red.
                                if (res >= treshold)
                                {
                                    tb.Foreground = new SolidColorBrush(Colors.Green);
                                }
                                else
                                {
                                    tb.Foreground = new SolidColorBrush(Colors.Red);
                                }
                            }
                        }

                        tb.HorizontalAlignment = HorizontalAlignment.Center;
                        tb.Tag = TypesList[i].ReportDataItems[j];
                        border.Child = tb;
                        resultGrid.Children.Add(border); //Adding the feature of row and column position
                        Grid.SetRow(border, j + 1);
                        Grid.SetColumn(border, i + 1);
                    }
                }
            }

            // A new Grid is built on every conversion, so each binding update recreates all header
            // and data cells.
            return resultGrid;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
