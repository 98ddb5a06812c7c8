/*
 * A ScrollBar whose button sizes switch to a settable larger value in touch mode. IsTouch compares
 * the application's preferred UI type with a model item fetched by a fixed id. The two button-size
 * properties return TouchScrollBarWidth (default 45) in that case and the system metrics
 * otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    [TemplatePart(Name = "PART_RSScrollBar", Type = typeof(ContentPresenter))]
    public class RSScrollBar : ScrollBar
    {
        public RSScrollBar()
        {
            // The static flag means only the first instance overrides the default style key, so
            // the style keyed by RSScrollBar applies. Overriding metadata a second time for the
            // same type would throw.
            if (!_defaultStyleSet)
            {
                DefaultStyleKeyProperty
                .OverrideMetadata(typeof(RSScrollBar), new FrameworkPropertyMetadata(typeof(RSScrollBar)));

                _defaultStyleSet = true;
            }
        }

        #region Statics

        private static bool _defaultStyleSet = false;

        #endregion

        #region DependencyProterty

        public static readonly DependencyProperty TouchScrollBarWidthProperty =
        DependencyProperty.Register("TouchScrollBarWidth", typeof(double), typeof(RSScrollBar), new PropertyMetadata(45.0));

        static readonly public DependencyProperty ScrollBarBackgroundProperty =
        DependencyProperty.Register("ScrollBarBackground", typeof(SolidColorBrush), typeof(RSScrollBar), new PropertyMetadata(Brushes.Transparent));

        #endregion

        #region Properties

        private bool IsTouch
        {
            get
            {
                Framework.UI.Model.IEnvironment env = Framework.UI.Model.Environment.Current;
                // Reads the shared environment on every access, so the result follows the current
                // UI type.
                return env.ApplicationState.PreferedUIType == env.Model.GetItem(new System.Guid("afd97eed-1ea0-4048-bad2-a3e0cc6557dc"));
            }
        }

        /// <summary>
        /// Computed on each read and raises no change notification, so a later switch of UI type
        /// shows only when the value is read again.
        /// </summary>
        public double VerticalScrollBarButtonHeight
        {
            get
            {
                if (IsTouch)
                    return TouchScrollBarWidth;
                else
                    return SystemParameters.VerticalScrollBarButtonHeight;
            }
        }

        public double HorizontalScrollBarButtonWidth
        {
            get
            {
                if (IsTouch)
                    return TouchScrollBarWidth;
                else
                    return SystemParameters.HorizontalScrollBarButtonWidth;
            }
        }

        public double TouchScrollBarWidth
        {
            get { return (double)GetValue(TouchScrollBarWidthProperty); }
            set { SetValue(TouchScrollBarWidthProperty, value); }
        }


        public SolidColorBrush ScrollBarBackground
        {
            get { return (SolidColorBrush)GetValue(ScrollBarBackgroundProperty); }
            set { SetValue(ScrollBarBackgroundProperty, value); }
        }


        #endregion
    }
}
