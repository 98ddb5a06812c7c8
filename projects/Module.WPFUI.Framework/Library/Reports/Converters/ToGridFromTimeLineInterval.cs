/*
 * A one-way WPF value converter turns a TimeLineInterval into a visual element. If the interval
 * carries bar data, it builds a single-column Grid of stacked rectangles whose star-sized row
 * heights are proportional to each bar's value above BarMin. Otherwise it builds a colored Border
 * holding the interval caption. Brushes are cached per color in static dictionaries shared by
 * every converter instance, so repeated conversions reuse the same brush objects.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.UI.Converters;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Library.Reports.Converters
{
    public class ToGridFromTimeLineInterval : IValueConverter
    {
        /// <summary>
        /// The static caches only ever gain entries, keyed by Color: background fills, caption
        /// foregrounds and right-edge borders.
        /// </summary>
        private static ColorContrastConverter conv = new ColorContrastConverter();
        private static Dictionary<Color, SolidColorBrush> foregroundCache = new Dictionary<Color, SolidColorBrush>();
        private static Dictionary<Color, SolidColorBrush> backgroundCache = new Dictionary<Color, SolidColorBrush>();
        private static Dictionary<Color, SolidColorBrush> borderCache = new Dictionary<Color, SolidColorBrush>();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is TimeLineInterval)
            {
                TimeLineInterval interval = value as TimeLineInterval;

                if (interval.BarData != null && interval.BarData.Count > 0)
                {
                    Grid g = new Grid();
                    g.ColumnDefinitions.Add(new ColumnDefinition());
                    // Height left over at the top once all bars are stacked. For example, BarMin
                    // 0, BarMax 100 and bars 30 and 20 give 100 - 0 - 50 = 50.
                    double onlyValue = interval.BarMax - interval.BarMin - interval.BarData.Sum(x => x.Value - interval.BarMin);
                    int rowindex = 0;

                    // The transparent spacer row is added only for a valid range with positive,
                    // finite leftover height; otherwise the bars share the full height.
                    if (interval.BarMin < interval.BarMax && onlyValue > 0 && !double.IsInfinity(onlyValue) && !double.IsNaN(onlyValue))
                    {
                        // Star sizing makes rows proportional: in the example, the spacer takes
                        // half the height and the bars take 30% and 20%.
                        g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(onlyValue, GridUnitType.Star) });

                        Rectangle rect = new Rectangle();
                        rect.Fill = System.Windows.Media.Brushes.Transparent;
                        g.Children.Add(rect);
                        Grid.SetRow(rect, rowindex);

                        rowindex++;
                    }

                    // Bars fill the rows below the spacer in list order, so the last bar in
                    // BarData ends up at the bottom.
                    foreach (var bar in interval.BarData)
                    {
                        double barValue = bar.Value - interval.BarMin;
                        // Bars at or below BarMin, or with NaN or infinite values, get no row, and
                        // rowindex is not advanced, so rectangles stay matched to their
                        // RowDefinitions.
                        if (barValue > 0 && !double.IsInfinity(barValue) && !double.IsNaN(barValue))
                        {
                            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(barValue, GridUnitType.Star) });

                            Rectangle rect = new Rectangle();

                            //cache
                            if (!backgroundCache.ContainsKey(bar.Color))
                            {
                                backgroundCache.Add(bar.Color, new SolidColorBrush(bar.Color));
                            }
                            rect.Fill = backgroundCache[bar.Color];

                            g.Children.Add(rect);
                            Grid.SetRow(rect, rowindex);
                            rowindex++;
                        }
                    }

                    g.Margin = new Thickness(4,0,4,0);
                    return g;
                }


                // Fallback when BarData is null or empty: a caption box colored by the interval
                // itself.
                Border bdr = new Border();

                #region Color
                Color color = interval.Color;
                // A fully transparent interval color is replaced with gray, so the box and its
                // derived brushes stay visible.
                if (color.A == 0)
                {
                    color = System.Windows.Media.Colors.Gray;
                }
                #region caching
                if (!backgroundCache.ContainsKey(color))
                {
                    backgroundCache.Add(color, new SolidColorBrush(color));
                }
                if (!foregroundCache.ContainsKey(color))
                {
                    // The caption brush uses the color returned by ColorContrastConverter for this
                    // background; .Value assumes the converter returns a Color.
                    foregroundCache.Add(color, new SolidColorBrush(((Color?)conv.Convert(color, null, null, null)).Value));
                }
                if (!borderCache.ContainsKey(color))
                {
                    // The border keeps the background's RGB at alpha 192 and is drawn only on the
                    // right edge.
                    borderCache.Add(color, new SolidColorBrush(new Color() { A = 192, B = color.B, R = color.R, G = color.G }));
                }
                #endregion
                bdr.Background = backgroundCache[color];
                bdr.BorderBrush = borderCache[color];
                bdr.BorderThickness = new Thickness(0,0,1,0);
                #endregion


                // The caption is left-aligned, vertically centered, and trimmed with an ellipsis
                // when it does not fit.
                TextBlock tb = new TextBlock() { Margin = new Thickness(5,0,0,0), Text = interval.Caption, Foreground = foregroundCache[color], HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = System.Windows.VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
                bdr.Child = tb;

                return bdr;
            }
            else
                return null;
        }

        /// <summary>
        /// Conversion is one-way; converting back always yields null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Builds a vertical gradient from the color at the top to an opaque version darkened to
        /// 85% per channel at the bottom, so an R of 200 becomes 170.
        /// </summary>
        private LinearGradientBrush GetGradient(Color color)
        {
            return new LinearGradientBrush()
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = {
                    new GradientStop() {
                        Color = color,
                        Offset = 0
                    },
                    new GradientStop() {
                        Color = new Color()
                            {
                                R = (byte) (color.R * .85),
                                G = (byte) (color.G * .85),
                                B = (byte) (color.B * .85),
                                A = 255
                            },
                        Offset = 1
                        }
                }
            };
        }
    }
}
