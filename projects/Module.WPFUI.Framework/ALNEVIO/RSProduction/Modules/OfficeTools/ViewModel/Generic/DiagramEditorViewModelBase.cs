/*
 * Holds the editable display settings of a diagram canvas as bindable properties for derived
 * editor view models: background and grid brushes, cell size, grid visibility, snapping and zoom.
 * The constructor builds the two brushes from ARGB hex strings through GetColorFromHexa and sets
 * the zoom to 1. Each setter stores its value and raises NotifyPropertyChanged so bound views
 * refresh. Most setters raise it only when the value actually changes, while SnapValue accepts
 * text and ZoomLevel rounds before comparing.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using System;

using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Generic
{
    public class DiagramEditorViewModelBase : ViewModelBase
    {
        private System.Windows.Media.SolidColorBrush gridColor;
        private System.Windows.Media.SolidColorBrush backgroundColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        private System.Windows.Size cellSize = new Size(20, 20);
        private bool isGridVisible = true;
        private bool isSnapEnabled = true;
        private int snapValue = 10;

        private double zoomLevel;

        public DiagramEditorViewModelBase(IUnityContainer container)
            : base(container)
        {
            this.gridColor = new System.Windows.Media.SolidColorBrush(this.GetColorFromHexa("#FFD6D4D4"));
            this.backgroundColor = new System.Windows.Media.SolidColorBrush(this.GetColorFromHexa("#FFFFFFFF"));
            this.zoomLevel = 1;
        }

        /// <summary>
        /// Expects the form #AARRGGBB, where characters 1–2 are alpha, 3–4 red, 5–6 green and 7–8
        /// blue, each parsed as a base-16 byte; for example "#80FF0000" gives alpha 128, red 255,
        /// green 0 and blue 0. A shorter string makes Substring throw, and non-hex digits make
        /// Convert.ToByte throw.
        /// </summary>
        private System.Windows.Media.Color GetColorFromHexa(string hexaColor)
        {
            return System.Windows.Media.Color.FromArgb(Convert.ToByte(hexaColor.Substring(1, 2), 16), Convert.ToByte(hexaColor.Substring(3, 2), 16), Convert.ToByte(hexaColor.Substring(5, 2), 16), Convert.ToByte(hexaColor.Substring(7, 2), 16));
        }

        public System.Windows.Media.SolidColorBrush BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                // Brushes are compared by reference, so assigning a new brush with the same color
                // still raises the notification.
                if (this.backgroundColor != value)
                {
                    this.backgroundColor = value;
                    this.NotifyPropertyChanged(() => this.BackgroundColor);
                }
            }
        }

        public System.Windows.Size CellSize
        {
            get { return this.cellSize; }
            set
            {
                if (this.cellSize != value)
                {
                    this.cellSize = value;

                    this.NotifyPropertyChanged(() => this.CellSize);
                }
            }
        }

        public System.Windows.Media.SolidColorBrush GridColor
        {
            get { return gridColor; }
            set
            {
                if (this.gridColor != value)
                {
                    this.gridColor = value;
                    this.NotifyPropertyChanged(() => this.GridColor);
                }
            }
        }

        public bool IsGridVisible
        {
            get { return this.isGridVisible; }
            set
            {
                if (this.isGridVisible != value)
                {
                    this.isGridVisible = value;
                    this.NotifyPropertyChanged(() => this.IsGridVisible);
                }
            }
        }

        public bool IsSnapEnabled
        {
            get { return this.isSnapEnabled; }
            set
            {
                if (this.isSnapEnabled != value)
                {
                    this.isSnapEnabled = value;
                    this.NotifyPropertyChanged(() => this.IsSnapEnabled);
                }
            }
        }

        /// <summary>
        /// Exposed as text for binding. Input that Int32.TryParse rejects, such as "abc", is
        /// ignored and the old value is kept, while any number, including the current one or a
        /// negative one, is stored and notified.
        /// </summary>
        public string SnapValue
        {
            get { return Convert.ToString(this.snapValue); }
            set
            {
                int val;

                if (Int32.TryParse(value, out val))
                {
                    this.snapValue = val;
                    this.NotifyPropertyChanged(() => this.SnapValue);
                }
            }
        }

        public double ZoomLevel
        {
            get
            {
                return this.zoomLevel;
            }
            set
            {
                // Rounded to two decimals before comparing, so setting 1.004 while the level is 1
                // yields 1.00 and raises no notification.
                var roundValue = Math.Round(value, 2);
                if ((this.zoomLevel != roundValue))
                {
                    this.zoomLevel = roundValue;

                    this.NotifyPropertyChanged(() => this.ZoomLevel);
                }
            }
        }
    }
}
