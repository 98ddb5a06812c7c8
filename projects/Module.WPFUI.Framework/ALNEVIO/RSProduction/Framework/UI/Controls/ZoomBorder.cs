/*
 * Pans and zooms the single child of a Border. When a new non-null child is assigned, it installs
 * a ScaleTransform followed by a TranslateTransform as the child's RenderTransform and then drives
 * those two transforms. The mouse wheel zooms around the pointer, a left-button drag pans while
 * the child holds mouse capture, and a right-button press restores StartScale and StartPosition.
 * The press and move handlers share the origin and start fields, and the wheel and move handlers
 * publish CurrentScale and CurrentPosition through INotifyPropertyChanged for bindings. The wheel,
 * drag and reset code assume the child's RenderTransform is still the group created by Initialize.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public class ZoomBorder : Border, INotifyPropertyChanged
    {
        /// <summary>
        /// The element whose transforms are driven; it is null until Initialize receives an
        /// element, and the handlers do nothing while it is null.
        /// </summary>
        private UIElement child = null;
        /// <summary>
        /// The translate offset at the moment the left button went down; the move handler adds the
        /// pointer's displacement to it.
        /// </summary>
        private Point origin;
        /// <summary>
        /// The pointer position at the button press, taken in this border's coordinates so it does
        /// not shift as the child moves.
        /// </summary>
        private Point start;

        /// <summary>
        /// Changing this or StartScale calls Reset, so new start values take effect at once.
        /// </summary>
        public static readonly DependencyProperty StartPositionProperty = DependencyProperty.Register
            ("StartPosition", typeof(Point), typeof(ZoomBorder),
            new PropertyMetadata(new Point(0, 0),
                        new PropertyChangedCallback(StartPositionOrScaleChanged)));

        public static readonly DependencyProperty StartScaleProperty = DependencyProperty.Register
            ("StartScale", typeof(double), typeof(ZoomBorder),
            new PropertyMetadata(1.0,
                        new PropertyChangedCallback(StartPositionOrScaleChanged)));

        /// <summary>
        /// The fraction of the current scale that each wheel event adds or removes, so zoom steps
        /// are multiplicative.
        /// </summary>
        public static readonly DependencyProperty ZoomSpeedProperty = DependencyProperty.Register
            ("ZoomSpeed", typeof(double), typeof(ZoomBorder),
            new PropertyMetadata(0.2));

        /// <summary>
        /// This lower bound is applied only when zooming out; no upper bound is enforced.
        /// </summary>
        public static readonly DependencyProperty MinimumScaleProperty = DependencyProperty.Register
            ("MinimumScale", typeof(double), typeof(ZoomBorder),
            new PropertyMetadata(0.4));

        private TranslateTransform GetTranslateTransform(UIElement element)
        {
            // The casts fail if the child's RenderTransform was replaced, and First throws if the
            // group has no TranslateTransform.
            return (TranslateTransform)((TransformGroup)element.RenderTransform)
                .Children.First(tr => tr is TranslateTransform);
        }

        private ScaleTransform GetScaleTransform(UIElement element)
        {
            return (ScaleTransform)((TransformGroup)element.RenderTransform)
                .Children.First(tr => tr is ScaleTransform);
        }

        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                // Transforms are installed only for a new non-null child, before base.Child
                // attaches it; assigning the same element again keeps its current zoom and pan.
                if (value != null && value != this.Child)
                    this.Initialize(value);
                base.Child = value;
            }
        }

        public void Initialize(UIElement element)
        {
            this.child = element;
            if (child != null)
            {
                // Scale comes before translate in the group, so the translation is applied in the
                // border's units and is not multiplied by the scale; the wheel math relies on this
                // order.
                TransformGroup group = new TransformGroup();
                ScaleTransform st = new ScaleTransform();
                group.Children.Add(st);
                TranslateTransform tt = new TranslateTransform();
                group.Children.Add(tt);
                child.RenderTransform = group;
                // Scaling around the top-left corner makes a child point's position in the border
                // equal to relative * scale + translate.
                child.RenderTransformOrigin = new Point(0.0, 0.0);
                this.MouseWheel += child_MouseWheel;
                this.MouseLeftButtonDown += child_MouseLeftButtonDown;
                this.MouseLeftButtonUp += child_MouseLeftButtonUp;
                this.MouseMove += child_MouseMove;
                // The preview (tunnelling) event reaches the border before the child sees the
                // right-button press.
                this.PreviewMouseRightButtonDown += new MouseButtonEventHandler(child_PreviewMouseRightButtonDown);
                Reset();
            }
        }

        void ZoomBorder_Unloaded(object sender, RoutedEventArgs e)
        {
            this.MouseWheel -= child_MouseWheel;
            this.MouseLeftButtonDown -= child_MouseLeftButtonDown;
            this.MouseLeftButtonUp -= child_MouseLeftButtonUp;
            this.MouseMove -= child_MouseMove;
            this.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(child_PreviewMouseRightButtonDown);
            this.Unloaded -= ZoomBorder_Unloaded;
        }

        public void Reset()
        {
            if (child != null)
            {
                // reset zoom
                var st = GetScaleTransform(child);
                st.ScaleX = StartScale;

                st.ScaleY = StartScale;

                // reset pan
                var tt = GetTranslateTransform(child);

                tt.X = StartPosition.X;
                tt.Y = StartPosition.Y;
            }
        }

        #region Public Properties

        public Point StartPosition
        {
            get { return (Point)GetValue(StartPositionProperty); }
            set { SetValue(StartPositionProperty, value); }
        }

        public double StartScale
        {
            get { return (double)GetValue(StartScaleProperty); }
            set { SetValue(StartScaleProperty, value); }
        }

        private Point _currentPosition;
        /// <summary>
        /// The current position of the zoom border, to allow you to store/restore it between page navigations (or whatever else you want to do with it)
        /// </summary>
        public Point CurrentPosition
        {
            get { return _currentPosition; }
            private set
            {
                // Raises PropertyChanged only when the value actually differs; the setter is
                // private, so only the wheel and move handlers change it.
                if (value != _currentPosition)
                {
                    _currentPosition = value;
                    NotifyPropertyChanged("CurrentPosition");
                }
            }
        }

        /// <summary>
        /// When start position or scale changes, do a reset
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void StartPositionOrScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zoomBorder = d as ZoomBorder;
            if (zoomBorder != null)
            {
                zoomBorder.Reset();
            }
        }

        public double ZoomSpeed
        {
            get { return (double)GetValue(ZoomSpeedProperty); }
            set { SetValue(ZoomSpeedProperty, value); }
        }

        public double MinimumScale
        {
            get { return (double)GetValue(MinimumScaleProperty); }
            set { SetValue(MinimumScaleProperty, value); }
        }

        /// <summary>
        /// The scale (zoom) at the current time.
        /// </summary>
        private double _currentScale = 1.0;

        /// <summary>
        /// The current scale (zoom) of the zoom border, to allow you to store/restore it between page navigations (or whatever else you want to do with it)
        /// </summary>
        public double CurrentScale
        {
            get { return _currentScale; }
            private set
            {
                if (value != _currentScale)
                {
                    _currentScale = value;
                    NotifyPropertyChanged("CurrentScale");
                }
            }
        }

        #endregion

        /// <summary>
        /// Fires whenever either CurrentPosition or CurrentScale changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Take the new current and scale and send notifications to any listeners doing bindings
        /// </summary>
        /// <param name="propertyName"></param>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void child_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (child != null)
            {
                var st = GetScaleTransform(child);
                var tt = GetTranslateTransform(child);

                double zoom = e.Delta > 0 ? ZoomSpeed : -ZoomSpeed;
                // Example: with ZoomSpeed 0.2 and ScaleX 1.0, wheel up gives 1.2 and wheel down
                // gives 0.8; from 1.2 the next step up gives 1.44.
                double tmpZoom = st.ScaleX + zoom * st.ScaleX;
                if (e.Delta <= 0)
                {
                    // Example: with MinimumScale 0.4, a step down from 0.45 would give 0.36, so
                    // the scale stops at 0.4.
                    if (tmpZoom < MinimumScale)
                    {
                        tmpZoom = MinimumScale;
                    }
                }
                // The pointer position in the child's untransformed coordinates.
                Point relative = e.GetPosition(child);
                double abosuluteX;
                double abosuluteY;

                abosuluteX = relative.X * st.ScaleX + tt.X;
                abosuluteY = relative.Y * st.ScaleY + tt.Y;

                // Example: relative (100,50), scale 1.0 and translate (0,0) give absolute
                // (100,50); at scale 1.2 the translate becomes (-20,-10), so (100,50) stays under
                // the pointer.
                st.ScaleX = tmpZoom;
                st.ScaleY = tmpZoom;
                // Keep the point under the mouse in place while zooming
                tt.X = abosuluteX - relative.X * st.ScaleX;
                tt.Y = abosuluteY - relative.Y * st.ScaleY;

                CurrentPosition = new Point(tt.X, tt.Y);
                CurrentScale = tmpZoom;
            }
        }


        private void child_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                var tt = GetTranslateTransform(child);
                start = e.GetPosition(this);
                origin = new Point(tt.X, tt.Y);
                this.Cursor = Cursors.Hand;
                // Capture keeps move events arriving while the pointer is outside the child, and
                // MouseMove pans only while capture is held.
                child.CaptureMouse();
            }
        }

        private void child_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (child != null)
            {
                // Releasing capture ends the pan, because the move handler checks IsMouseCaptured.
                child.ReleaseMouseCapture();
                this.Cursor = Cursors.Arrow;
            }
        }

        void child_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Reset();
        }

        private void child_MouseMove(object sender, MouseEventArgs e)
        {
            if (child != null)
            {
                if (child.IsMouseCaptured)
                {
                    var tt = GetTranslateTransform(child);
                    // Example: a press at (10,10) with translate (5,0) and the pointer now at
                    // (30,15) give v of (-20,-5), so the translate becomes (25,5) and follows the
                    // pointer.
                    Vector v = start - e.GetPosition(this);
                    tt.X = origin.X - v.X;
                    tt.Y = origin.Y - v.Y;
                    CurrentPosition = new Point(tt.X, tt.Y);
                }
            }
        }
    }
}
