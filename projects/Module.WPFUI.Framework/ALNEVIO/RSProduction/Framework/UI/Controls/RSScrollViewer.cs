/*
 * A ScrollViewer that reports larger scrollbar thickness in touch mode. IsTouch compares the
 * application's preferred UI type with a model item fetched by a fixed id. VerticalScrollBarWidth
 * and HorizontalScrollBarHeight return TouchScrollBarWidth (default 45) in that case and the
 * system metrics otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    [TemplatePart(Name = "PART_RSScrollViewer", Type = typeof(ContentPresenter))]
    public class RSScrollViewer : ScrollViewer
    {
        public RSScrollViewer()
        {
            // Only the first instance overrides the default style key, so the style keyed by
            // RSScrollViewer applies; overriding metadata again for this type would throw.
            if (!_defaultStyleSet)
            {
                DefaultStyleKeyProperty
                .OverrideMetadata(typeof(RSScrollViewer), new FrameworkPropertyMetadata(typeof(RSScrollViewer)));

                _defaultStyleSet = true;
            }
        }
        #region Statics

        private static bool _defaultStyleSet = false;

        #endregion

        #region DependencyProterty

        public static readonly DependencyProperty TouchScrollBarWidthProperty =
        DependencyProperty.Register("TouchScrollBarWidth", typeof(double), typeof(RSScrollViewer), new PropertyMetadata(45.0));

        static readonly public DependencyProperty ScrollBarBackgroundProperty =
        DependencyProperty.Register("ScrollBarBackground", typeof(SolidColorBrush), typeof(RSScrollViewer), new PropertyMetadata(Brushes.Transparent));

        #endregion

        #region Properties

        private bool IsTouch
        {
            get
            {
                Framework.UI.Model.IEnvironment env = Framework.UI.Model.Environment.Current;
                // The check is made on every access rather than cached.
                return env.ApplicationState.PreferedUIType == env.Model.GetItem(new System.Guid("afd97eed-1ea0-4048-bad2-a3e0cc6557dc"));
            }
        }

        /// <summary>
        /// Computed on each read with no change notification, so a change of UI type appears only
        /// when the value is read again.
        /// </summary>
        public double VerticalScrollBarWidth
        {
            get
            {
                if (IsTouch)
                    return TouchScrollBarWidth;
                else
                    return SystemParameters.VerticalScrollBarWidth;
            }
        }

        public double HorizontalScrollBarHeight
        {
            get
            {
                if (IsTouch)
                    return TouchScrollBarWidth;
                else
                    return SystemParameters.HorizontalScrollBarHeight;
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
