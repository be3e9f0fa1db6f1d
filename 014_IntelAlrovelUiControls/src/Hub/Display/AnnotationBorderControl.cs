using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Intel.Alrovel.Common.Display;
using Intel.Alrovel.Theme.Extensions;
using UserControl = System.Windows.Controls.UserControl;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    /// <summary>
    /// Interaction logic for AnnotationBorderControl.xaml
    /// </summary>
    public partial class AnnotationBorderControl : UserControl, IDisposable
    {
        /// <summary>
        /// Win32 MoveWindow, declared for moving a window by handle to a pixel position and size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        internal static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        public event EventHandler LocalAnnotationDrew;
        private bool _isCapturing;
        /// <summary>
        /// Raw pointer positions relative to StrokeOverlay for the stroke in progress. Mouse
        /// handlers, CreateStroke and SetFadeAnnotation lock it and clear it between strokes.
        /// </summary>
        private readonly PointCollection _pointsCaptured = new PointCollection();
        private SolidColorBrush _selectedColor;
        private bool _fadeAnnotation;
        private readonly Timer _cursorDisablingTimer;
        private AnnotationWindowOption _annotationWindowOptionMask;

        public EventHandler StopPresentation { get; set; }
        public EventHandler TakeOver { get; set; }

        /// <summary>
        /// The monitor this window displays annotations on.
        /// </summary>
        public PhysicalDisplay CurrentDisplay { get; set; }

        /// <summary>
        /// Whether or not this display is currently accepting (mouse) input by us to display and send to the host
        /// </summary>
        public bool ActivateAnnotation { get; set; }

        public AnnotationWindowOption AnnotationOptionMask
        {
            get
            {
                return _annotationWindowOptionMask;
            }
            set
            {
                _annotationWindowOptionMask = value;
            }
        }

        public AnnotationBorderControl()
        {
            InitializeComponent();

            StrokeOverlay.MouseMove += AnnotationsBorderWindow_MouseMove;
            StrokeOverlay.MouseDown += AnnotationsBorderWindow_MouseDown;
            StrokeOverlay.MouseUp += AnnotationsBorderWindow_MouseUp;
            StrokeOverlay.MouseEnter += AnnotationsBorderWindow_MouseEnter;
            StrokeOverlay.MouseLeave += AnnotationsBorderWindow_MouseLeave;

            _selectedColor = Brushes.Red;
            // Elapsed fires on a thread-pool thread, not the UI thread, so its handler has to
            // marshal through the Dispatcher.
            _cursorDisablingTimer = new System.Timers.Timer();
            _cursorDisablingTimer.Elapsed += CursorDisablingTimer_Elapsed;
            // Five seconds without mouse movement over the overlay hides the cursor. The timer
            // only runs after MouseEnter.
            _cursorDisablingTimer.Interval = 5000;
        }

        #region Public Methods

        /// <summary>
        /// Shows the overlay. Does not announce to respond to user input, see announce ActivateAnnotation on how to enable and disable input support.
        /// </summary>
        public void StartAnnotation()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StrokeOverlay.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// Hides the overlay.
        /// </summary>
        public void HideAnnotation()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StrokeOverlay.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Draws an annotation from a stroke.
        /// </summary>
        /// <param name="stroke"></param>
        public void DrawAnnotation(Stroke stroke)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The incoming stroke is drawn in its own color, and the local selection is put
                // back afterwards.
                var previousColor = _selectedColor;
                ChangeSelectedColor((int)stroke.ArgbColor);
                DrawStrokes(stroke, StrokeHolder);
                _selectedColor = previousColor;

                if (_fadeAnnotation)
                {
                    // fade out each stroke
                    foreach (Path stroke1 in StrokeHolder.Children)
                        stroke1.FadeOut(OnFadeOutFinished, 5, true);
                }
            }));
        }

        public void ActivateAnnotationPaintSurface()
        {
            // Alpha 1 looks transparent, but unlike a null background it is hit-tested, so the
            // overlay receives mouse events.
            StrokeOverlay.Background = new SolidColorBrush(Color.FromArgb(0x01,0x00,0x00,0x00));
        }

        /// <summary>
        /// Sets the selected annotation color
        /// </summary>
        /// <param name="color">Color as int</param>
        public void ChangeSelectedColor(int color)
        {
            // A zero alpha byte gives six digits, e.g. 0x00FF00 becomes "#00FF00", parsed as
            // opaque green. A nonzero alpha gives eight, e.g. 0xFF0000FF becomes "#FF0000FF",
            // parsed as ARGB opaque blue. Negative ints format as their two's-complement eight
            // digits.
            var converted = ColorConverter.ConvertFromString("#" + color.ToString("X6"));

            if (null != converted)
            {
                var convertedColor = (Color)converted;
                _selectedColor = new SolidColorBrush(convertedColor);
            }
        }

        /// <summary>
        /// Whether to respond to mouse events and display strokes and whether to send Stroke messages to the host or not.
        /// </summary>
        /// <param name="state"></param>
        public void AnnotationToggleChanged(bool state)
        {
            ActivateAnnotation = state;

            // this seems to be the only option to make a Window semi transparent
            // and see-though.
            if (state)
            {
                StrokeOverlay.Background = new SolidColorBrush(Color.FromArgb(0x01, 0x00, 0x00, 0x00));
            }
            else
            {
                // A null background is not hit-tested, so mouse input passes through to whatever
                // lies beneath.
                StrokeOverlay.Background = null;
            }
        }

        /// <summary>
        /// Triggers if draw annotations should be automatically faded out after 5 seconds. If false, annotations will not be cleared.
        /// </summary>
        /// <param name="isActive"></param>
        public void SetFadeAnnotation(bool isActive)
        {
            _fadeAnnotation = isActive;
            if (_fadeAnnotation)
            {
                // fade out each stroke
                foreach (Path stroke in StrokeHolder.Children)
                    stroke.FadeOut(OnFadeOutFinished, 5, true);
            }
            // Enabling or disabling fade discards the points of any stroke in progress.
            lock (_pointsCaptured)
                _pointsCaptured.Clear();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Timers event: Will make this clickable again after 5 seconds of no mouse movement.
        /// </summary>
        private void CursorDisablingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Despite the summary, this hides the cursor. Moving the mouse or leaving the
                // overlay brings the arrow back.
                Dispatcher.BeginInvoke(new Action(() => Cursor = Cursors.None));
            }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Event triggered when mouse down occurs.
        /// Draws a preview of the new annotation and captures the mouse to get further events like mouse up.
        /// </summary>
        private void AnnotationsBorderWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ActivateAnnotation) return;

            // Capture keeps MouseMove and MouseUp arriving here even if the pointer leaves the
            // overlay mid-stroke.
            Mouse.Capture(StrokeOverlay);

            _isCapturing = true;

            // since upon annotation down it might not move at all we need to add points twice
            lock (_pointsCaptured)
            {
                // DrawStrokes skips strokes of fewer than two points, so a click with no movement
                // still needs two points to show a dot.
                _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
                _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
            }

            var stroke = CreateStroke();

            // The overlay holds only the single preview path, redrawn in full from all captured
            // points.
            StrokeOverlay.Children.Clear();

            // draw the stroke - showing immediate feedback to the user
            DrawStrokes(stroke, StrokeOverlay);
        }

        /// <summary>
        /// Event triggered when mouse leaves area
        /// Used to enable clicking again if it was disabled (see CursorDisablingTimer event)
        /// </summary>
        private void AnnotationsBorderWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            // enable clicking if it was disabled
            if (Cursor == Cursors.None)
                Cursor = Cursors.Arrow; 
            
            // Stopped so the cursor is not hidden while the pointer is outside the overlay.
            _cursorDisablingTimer.Stop();
        }

        /// <summary>
        /// Event triggered when mouse enters area
        /// </summary>
        private void AnnotationsBorderWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            _cursorDisablingTimer.Start();
        }

        /// <summary>
        /// Event triggered when mouse is moved
        /// Updates current preview of the stroke if mouse down was triggered before and activateAnnotation is set to true
        /// </summary>
        private void AnnotationsBorderWindow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // enable clicking if it was disabled
            if (Cursor == Cursors.None)
                Cursor = Cursors.Arrow;
            // Stop then Start restarts the five-second countdown. Start alone on a running timer
            // would not reset it.
            _cursorDisablingTimer.Stop();
            _cursorDisablingTimer.Start();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // draw path only locally for better responsiveness
                if (ActivateAnnotation && _isCapturing)
                {
                    lock (_pointsCaptured)
                    {
                        _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
                    }
                    var stroke = CreateStroke();

                    StrokeOverlay.Children.Clear();
                    DrawStrokes(stroke, StrokeOverlay);
                }
            }));
        }

        /// <summary>
        /// Event triggered when mouse up occurs.
        /// Captures the path, converts it to a stroke and sends it to the host
        /// </summary>
        private void AnnotationsBorderWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!ActivateAnnotation) return;

            _isCapturing = false;
            Mouse.Capture(null);
            // The preview is removed before the final path is added to StrokeHolder, so the stroke
            // is never shown twice.
            StrokeOverlay.Children.Clear();

            var stroke = CreateStroke();

            DrawStrokes(stroke, StrokeHolder);

            LocalAnnotationDrew?.Invoke(this, EventArgs.Empty);

            if (_fadeAnnotation)
            {
                // fade out each stroke
                foreach (Path stroke1 in StrokeHolder.Children)
                    stroke1.FadeOut(OnFadeOutFinished, 5, true);
            }

            // Cleared only after CreateStroke has read the points, so the next MouseDown starts a
            // new stroke.
            lock (_pointsCaptured)
            {
                _pointsCaptured.Clear();
            }

            // don't broadcast the stroke from here, the master layer hears the mouse up on its overlay (which follows the same vector/size) and sends the stroke
        }

        /// <summary>
        /// Event triggered when a fade out animation finished for each stroke.
        /// Removes the stroke from control.
        /// </summary>
        private void OnFadeOutFinished(object sender, EventArgs e)
        {
            // Removes every nearly transparent child, not only the one whose fade just finished.
            lock (StrokeHolder)
            {
                // collect children to remove
                var toRemove = new Collection<UIElement>();
                foreach (UIElement child in StrokeHolder.Children)
                {
                    if (child.Opacity < 0.01)
                        toRemove.Add(child);
                }

                // Removal happens in a second pass because Children cannot change while it is
                // being enumerated.
                foreach (UIElement strokeToRemove in toRemove)
                {
                    StrokeHolder.Children.Remove(strokeToRemove);
                }

                toRemove.Clear();
            }
        }

        /// <summary>
        /// Draws a stroke to the screen
        /// </summary>
        /// <param name="stroke">High level data for the stroke.</param>
        /// <param name="target">Canvas to draw on.</param>
        private void DrawStrokes(Stroke stroke, Grid target)
        {
            try
            {
                // Zero or one point draws nothing.
                if (stroke.Points.Count <= 1) return;

                var visualStroke = new Path();
                // Points are fractions of the surface. On a 1920x1080 StrokeHolder, (0.5, 0.25)
                // maps to (960, 270).
                var pathFigure = new PathFigure {StartPoint = new Point(stroke.Points[0].X*StrokeHolder.ActualWidth, stroke.Points[0].Y*StrokeHolder.ActualHeight)};

                for (int i = 1; i < stroke.Points.Count; i++)
                {
                    var lineSegment = new LineSegment(new Point(stroke.Points[i].X*StrokeHolder.ActualWidth, stroke.Points[i].Y*StrokeHolder.ActualHeight), true);
                    pathFigure.Segments.Add(lineSegment);
                }

                var pathGeo = new PathGeometry();
                pathGeo.Figures = new PathFigureCollection();
                pathGeo.Figures.Add(pathFigure);

                visualStroke.Data = pathGeo;
                visualStroke.Stroke = _selectedColor;
                visualStroke.StrokeThickness = 10;
                visualStroke.StrokeLineJoin = PenLineJoin.Round;

                // Make sure the lines are rendered rounded
                visualStroke.StrokeEndLineCap = PenLineCap.Round;
                visualStroke.StrokeStartLineCap = PenLineCap.Round;

                target.Children.Add(visualStroke);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Creates a stroke based on the currently captured points
        /// Stroke positions are a value between 0-1, they represent a percentage position on the screen to make the stroke position resolution independent
        /// </summary>
        /// <returns>A Stroke</returns>
        private Stroke CreateStroke()
        {
            var stroke = new Stroke {Points = new Collection<Point>()};

            var actualWidth = StrokeOverlay.ActualWidth;
            var actualHeight = StrokeOverlay.ActualHeight;

            lock (_pointsCaptured)
            {
                foreach (Point pointInCollection in this._pointsCaptured)
                {
                    // On a 1920-wide overlay, x = 960 gives 0.5. Points dragged outside the
                    // overlay clamp to 0 or 1. With zero width, x/0 gives infinity, clamped to 1,
                    // or NaN for x = 0, which the comparisons leave unchanged.
                    var point = new Point(pointInCollection.X / actualWidth, pointInCollection.Y / actualHeight);
                    point.X = point.X > 1 ? 1 : point.X;
                    point.X = point.X < 0 ? 0 : point.X;

                    point.Y = point.Y > 1 ? 1 : point.Y;
                    point.Y = point.Y < 0 ? 0 : point.Y;

                    stroke.Points.Add(point);
                }
            }

            return stroke;
        }

        #endregion Private Methods

        public void Dispose()
        {
            // Only the timer is released. Event subscriptions stay in place.
            _cursorDisablingTimer?.Dispose();
        }
    }
}
