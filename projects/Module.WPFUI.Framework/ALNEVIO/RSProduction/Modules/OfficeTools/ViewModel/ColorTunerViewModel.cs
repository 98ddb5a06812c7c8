/*
 * Lets a view edit the colors of the application-wide Telerik Material theme at run time and
 * restore a fixed set of colors. Each of the nineteen colors is kept twice: in a private field
 * that bindings read through a property, and in the static MaterialPalette.Palette object that the
 * Telerik controls draw with. Every property setter writes both copies and then raises a change
 * notice, so the two stay equal as long as changes pass through this class. The Reset command
 * writes both copies directly and therefore raises the notices itself, one per property.
 */
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class ColorTunerViewModel : ViewModelBase
    {
        /// <summary>
        /// Dependencies handed in by the constructor and held for the lifetime of the view model.
        /// </summary>
        private IUnityContainer container = null;
        private IWindowController windowController = null;
        private IEnvironment environment = null;

        /// <summary>
        /// Built once in the constructor with no can-execute check, so it is always enabled; the
        /// auto-setter raises no change notice, so replacing it after the view has bound would not
        /// reach the view.
        /// </summary>
        public RelayCommand Reset { get; set; }

        /// <summary>
        /// Each backing field starts as a copy of the palette's current color, taken when the
        /// instance is created, since field initializers run before the constructor body. A change
        /// made to the palette later by other code is not seen here until Reset or the matching
        /// setter rewrites the field.
        /// </summary>
        private Color accentNormalColor = Telerik.Windows.Controls.MaterialPalette.Palette.AccentNormalColor;
        private Color accentHoverColor = Telerik.Windows.Controls.MaterialPalette.Palette.AccentHoverColor;
        private Color accentPressedColor = Telerik.Windows.Controls.MaterialPalette.Palette.AccentPressedColor;
        private Color dividerColor = Telerik.Windows.Controls.MaterialPalette.Palette.DividerColor;
        private Color iconColor = Telerik.Windows.Controls.MaterialPalette.Palette.IconColor;
        private Color mainColor = Telerik.Windows.Controls.MaterialPalette.Palette.MainColor;
        private Color markerColor = Telerik.Windows.Controls.MaterialPalette.Palette.MarkerColor;
        private Color validationColor = Telerik.Windows.Controls.MaterialPalette.Palette.ValidationColor;
        private Color complementaryColor = Telerik.Windows.Controls.MaterialPalette.Palette.ComplementaryColor;
        private Color alternativeColor = Telerik.Windows.Controls.MaterialPalette.Palette.AlternativeColor;
        private Color markerInvertedColor = Telerik.Windows.Controls.MaterialPalette.Palette.MarkerInvertedColor;
        private Color primaryColor = Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryColor;
        private Color primaryNormalColor = Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryNormalColor;
        private Color primaryFocusColor = Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryFocusColor;
        private Color primaryHoverColor = Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryHoverColor;
        private Color primaryPressedColor = Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryPressedColor;
        private Color rippleColor = Telerik.Windows.Controls.MaterialPalette.Palette.RippleColor;
        private Color readOnlyBackgroundColor = Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBackgroundColor;
        private Color readOnlyBorderColor = Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBorderColor;

        /// <summary>
        /// The container is also passed to the base class; the other two dependencies are only
        /// stored.
        /// </summary>
        public ColorTunerViewModel(IUnityContainer container, IWindowController windowController, IEnvironment environment) : base(container)
        {
            this.container = container;
            this.windowController = windowController;
            this.environment = environment;

            // Reset bypasses the property setters, so each line below must update both the palette
            // and the field, and the notices that follow must name every property it touched.
            Reset = new RelayCommand(() =>
            {
                // The chained assignment runs right to left: the parsed color goes into the field
                // first and the same value then into the palette. ConvertFromString returns
                // object, hence the cast; the strings use the #AARRGGBB form, so the first pair
                // sets opacity.
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentNormalColor = accentNormalColor = (Color)ColorConverter.ConvertFromString("#FFCAC6C6");
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentHoverColor = accentHoverColor = (Color)ColorConverter.ConvertFromString("#81E85F43");
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentPressedColor = accentPressedColor = (Color)ColorConverter.ConvertFromString("#FFE85F43");
                Telerik.Windows.Controls.MaterialPalette.Palette.DividerColor = dividerColor = (Color)ColorConverter.ConvertFromString("#15000000");
                Telerik.Windows.Controls.MaterialPalette.Palette.IconColor = iconColor = (Color)ColorConverter.ConvertFromString("#FF1E1E1E");
                Telerik.Windows.Controls.MaterialPalette.Palette.MainColor = mainColor = (Color)ColorConverter.ConvertFromString("#FFFAFAFA");
                Telerik.Windows.Controls.MaterialPalette.Palette.MarkerColor = markerColor = (Color)ColorConverter.ConvertFromString("#FF111111");
                Telerik.Windows.Controls.MaterialPalette.Palette.ValidationColor = validationColor = (Color)ColorConverter.ConvertFromString("#FFD50000");
                Telerik.Windows.Controls.MaterialPalette.Palette.ComplementaryColor = complementaryColor = (Color)ColorConverter.ConvertFromString("#FFE0E0E0");
                Telerik.Windows.Controls.MaterialPalette.Palette.AlternativeColor = alternativeColor = (Color)ColorConverter.ConvertFromString("#FFF5F5F5");
                Telerik.Windows.Controls.MaterialPalette.Palette.MarkerInvertedColor = markerInvertedColor = (Color)ColorConverter.ConvertFromString("#FF1E1E1E");
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryColor = primaryColor = (Color)ColorConverter.ConvertFromString("#FFFAFAFA");
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryNormalColor = primaryNormalColor = (Color)ColorConverter.ConvertFromString("#FFCDCDCD");
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryFocusColor = primaryFocusColor = (Color)ColorConverter.ConvertFromString("#66E85F43");
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryHoverColor = primaryHoverColor = (Color)ColorConverter.ConvertFromString("#25ACACAC");
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryPressedColor = primaryPressedColor = (Color)ColorConverter.ConvertFromString("#FFACACAC");
                Telerik.Windows.Controls.MaterialPalette.Palette.RippleColor = rippleColor = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
                // A leading 00 pair gives zero alpha, so this color is fully transparent whatever
                // its RGB part.
                Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBackgroundColor = readOnlyBackgroundColor = (Color)ColorConverter.ConvertFromString("#00FFFFFF");
                Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBorderColor = readOnlyBorderColor = (Color)ColorConverter.ConvertFromString("#FFABABAB");

                // Needed because the fields were written directly; without these the bound editors
                // would keep showing the colors from before the reset. Each string must match its
                // property name exactly, or the view will not refresh that value.
                NotifyPropertyChanged("AccentNormalColor");
                NotifyPropertyChanged("AccentHoverColor");
                NotifyPropertyChanged("AccentPressedColor");
                NotifyPropertyChanged("DividerColor");
                NotifyPropertyChanged("IconColor");
                NotifyPropertyChanged("MainColor");
                NotifyPropertyChanged("MarkerColor");
                NotifyPropertyChanged("ValidationColor");
                NotifyPropertyChanged("ComplementaryColor");
                NotifyPropertyChanged("AlternativeColor");
                NotifyPropertyChanged("MarkerInvertedColor");
                NotifyPropertyChanged("PrimaryColor");
                NotifyPropertyChanged("PrimaryNormalColor");
                NotifyPropertyChanged("PrimaryFocusColor");
                NotifyPropertyChanged("PrimaryHoverColor");
                NotifyPropertyChanged("PrimaryPressedColor");
                NotifyPropertyChanged("RippleColor");
                NotifyPropertyChanged("ReadOnlyBackgroundColor");
                NotifyPropertyChanged("ReadOnlyBorderColor");
            });
        }

        /// <summary>
        /// Each color property follows the same pattern: the getter returns the field, and the
        /// setter stores the value, pushes it to the shared palette and then notifies.
        /// </summary>
        public Color AccentNormalColor
        {
            get
            {
                return accentNormalColor;
            }
            // No equality check, so assigning the current value still rewrites the palette and
            // raises a notice.
            set
            {
                // The field is written before the notice, so a handler that reads the property
                // during the notice sees the new color.
                accentNormalColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentNormalColor = value;
                NotifyPropertyChanged("AccentNormalColor");
            }
        }

        /// <summary>
        /// Same pattern; the palette copy changes for every control that reads it, not only this
        /// view.
        /// </summary>
        public Color AccentHoverColor
        {
            get
            {
                return accentHoverColor;
            }
            set
            {
                accentHoverColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentHoverColor = value;
                NotifyPropertyChanged("AccentHoverColor");
            }
        }

        /// <summary>
        /// Same pattern as AccentNormalColor; the notice name must stay equal to the property name.
        /// </summary>
        public Color AccentPressedColor
        {
            get
            {
                return accentPressedColor;
            }
            set
            {
                accentPressedColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.AccentPressedColor = value;
                NotifyPropertyChanged("AccentPressedColor");
            }
        }

        /// <summary>
        /// Same pattern; the value is whatever the binding supplies, with no range or alpha check.
        /// </summary>
        public Color DividerColor
        {
            get
            {
                return dividerColor;
            }
            set
            {
                dividerColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.DividerColor = value;
                NotifyPropertyChanged("DividerColor");
            }
        }

        /// <summary>
        /// Same pattern; Reset writes the same literal here as it does for MarkerInvertedColor.
        /// </summary>
        public Color IconColor
        {
            get
            {
                return iconColor;
            }
            set
            {
                iconColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.IconColor = value;
                NotifyPropertyChanged("IconColor");
            }
        }

        /// <summary>
        /// Same pattern; Reset writes the same literal here as it does for PrimaryColor.
        /// </summary>
        public Color MainColor
        {
            get
            {
                return mainColor;
            }
            set
            {
                mainColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.MainColor = value;
                NotifyPropertyChanged("MainColor");
            }
        }

        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color MarkerColor
        {
            get
            {
                return markerColor;
            }
            set
            {
                markerColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.MarkerColor = value;
                NotifyPropertyChanged("MarkerColor");
            }
        }

        /// <summary>
        /// Same pattern; the setter writes the color without any validation of its own.
        /// </summary>
        public Color ValidationColor
        {
            get
            {
                return validationColor;
            }
            set
            {
                validationColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.ValidationColor = value;
                NotifyPropertyChanged("ValidationColor");
            }
        }

        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color ComplementaryColor
        {
            get
            {
                return complementaryColor;
            }
            set
            {
                complementaryColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.ComplementaryColor = value;
                NotifyPropertyChanged("ComplementaryColor");
            }
        }

        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color AlternativeColor
        {
            get
            {
                return alternativeColor;
            }
            set
            {
                alternativeColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.AlternativeColor = value;
                NotifyPropertyChanged("AlternativeColor");
            }
        }

        /// <summary>
        /// Same pattern; shares its reset value with IconColor, but the two can be changed apart
        /// afterwards.
        /// </summary>
        public Color MarkerInvertedColor
        {
            get
            {
                return markerInvertedColor;
            }
            set
            {
                markerInvertedColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.MarkerInvertedColor = value;
                NotifyPropertyChanged("MarkerInvertedColor");
            }
        }

        /// <summary>
        /// Same pattern; shares its reset value with MainColor, but each setter touches only its
        /// own palette entry.
        /// </summary>
        public Color PrimaryColor
        {
            get
            {
                return primaryColor;
            }
            set
            {
                primaryColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryColor = value;
                NotifyPropertyChanged("PrimaryColor");
            }
        }

        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color PrimaryNormalColor
        {
            get
            {
                return primaryNormalColor;
            }
            set
            {
                primaryNormalColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryNormalColor = value;
                NotifyPropertyChanged("PrimaryNormalColor");
            }
        }

        /// <summary>
        /// Same pattern; its reset value is partly transparent, as its alpha pair is below FF.
        /// </summary>
        public Color PrimaryFocusColor
        {
            get
            {
                return primaryFocusColor;
            }
            set
            {
                primaryFocusColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryFocusColor = value;
                NotifyPropertyChanged("PrimaryFocusColor");
            }
        }

        /// <summary>
        /// Same pattern; its reset value is also partly transparent.
        /// </summary>
        public Color PrimaryHoverColor
        {
            get
            {
                return primaryHoverColor;
            }
            set
            {
                primaryHoverColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryHoverColor = value;
                NotifyPropertyChanged("PrimaryHoverColor");
            }
        }
        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color PrimaryPressedColor
        {
            get
            {
                return primaryPressedColor;
            }
            set
            {
                primaryPressedColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.PrimaryPressedColor = value;
                NotifyPropertyChanged("PrimaryPressedColor");
            }
        }

        /// <summary>
        /// Same pattern as the properties above.
        /// </summary>
        public Color RippleColor
        {
            get
            {
                return rippleColor;
            }
            set
            {
                rippleColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.RippleColor = value;
                NotifyPropertyChanged("RippleColor");
            }
        }

        /// <summary>
        /// Same pattern; after Reset this holds the fully transparent color.
        /// </summary>
        public Color ReadOnlyBackgroundColor
        {
            get
            {
                return readOnlyBackgroundColor;
            }
            set
            {
                readOnlyBackgroundColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBackgroundColor = value;
                NotifyPropertyChanged("ReadOnlyBackgroundColor");
            }
        }

        /// <summary>
        /// Same pattern; Reset leaves this as the last color written and the last property
        /// notified.
        /// </summary>
        public Color ReadOnlyBorderColor
        {
            get
            {
                return readOnlyBorderColor;
            }
            set
            {
                // As in every setter, the field, the palette and the notice are updated in that
                // order, so no binding refreshes before both copies hold the new color.
                readOnlyBorderColor = value;
                Telerik.Windows.Controls.MaterialPalette.Palette.ReadOnlyBorderColor = value;
                NotifyPropertyChanged("ReadOnlyBorderColor");
            }
        }
    }
}
