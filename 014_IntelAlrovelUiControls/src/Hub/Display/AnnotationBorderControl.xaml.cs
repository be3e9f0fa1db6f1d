/*
 * Draws freehand annotations on two stacked grids: a live preview on StrokeOverlay while the mouse
 * is dragged, and finished strokes as Path elements in StrokeHolder. Mouse down, move and up add
 * raw pixel positions to _pointsCaptured. CreateStroke turns those positions into fractions of the
 * overlay size, and DrawStrokes multiplies them back by StrokeHolder's size to build a rounded
 * polyline. Strokes passed to DrawAnnotation take the same drawing path. When fading is on, paths
 * fade out and OnFadeOutFinished removes the transparent ones. A timer hides the cursor after five
 * seconds without mouse movement over the overlay.
 */
using Intel.Alrovel.Common.Display;
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DispatcherFrame = System.Windows.Threading.DispatcherFrame;
using Timer = System.Timers.Timer;
using Intel.Alrovel.Theme.Extensions;

namespace Intel.Alrovel.UiControls.Hub.Display
{
    public partial class AnnotationBorderControl
    {
        /// <summary>
        /// Raised after a stroke drawn with the mouse has been committed to StrokeHolder.
        /// </summary>
        public event EventHandler localAnnotationDrew;


        public EventHandler StopPresentation;
        public PhysicalDisplay CurrentDisplay { get; set; }

        [DllImport("user32.dll")]
        internal static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        public bool ActivateAnnotation { get; set; }

        public EventHandler<bool> ParticipantAnnotationsChanged;
        public EventHandler<bool> ScreenControlChanged;
        public EventHandler<bool> SoundChanged;
        public EventHandler TakeOver;
      

        /// <summary>
        /// True between a mouse down and mouse up while annotating; MouseMove adds points only
        /// while this is set.
        /// </summary>
        private bool _isCapturing;

        /// <summary>
        /// Brush for newly built paths. It starts as red and is replaced by ChangeSelectedColor.
        /// </summary>
        private SolidColorBrush _selectedColor;

        // indicates whether a stroke should completely fade away
        private bool _fadeAnnotation;

        private Timer _cursorDisablingTimer;

        AnnotationWindowOption _annotationWindowOptionMask;
        public AnnotationWindowOption AnnotationOptionMask
        {
            get => _annotationWindowOptionMask;
            set => _annotationWindowOptionMask = value;
        }


        /// <summary>
        /// Positions of the current stroke in overlay pixels. Every access locks this collection.
        /// </summary>
        private PointCollection _pointsCaptured = new PointCollection();


        public AnnotationBorderControl()
        {
            InitializeComponent();
            // The handlers are attached to the overlay grid, so they receive input only while it
            // is hit-testable.
            StrokeOverlay.MouseMove += AnnotationsBorderWindow_MouseMove;
            StrokeOverlay.MouseDown += AnnotationsBorderWindow_MouseDown;
            StrokeOverlay.MouseUp += AnnotationsBorderWindow_MouseUp;
            StrokeOverlay.MouseEnter += AnnotationsBorderWindow_MouseEnter;
            StrokeOverlay.MouseLeave += AnnotationsBorderWindow_MouseLeave;

            _selectedColor = Brushes.Red;

            _cursorDisablingTimer = new Timer();
            _cursorDisablingTimer.Elapsed += CursorDisablingTimer_Elapsed;
            // 5000 ms idle time before the cursor is hidden. The timer does not run until the
            // mouse enters the overlay.
            _cursorDisablingTimer.Interval = 5000;
        }

       

        public void StartAnnotation()
        {
            // BeginInvoke lets callers on any thread show the overlay.
            Dispatcher.BeginInvoke((Action) (() =>
            {
                StrokeOverlay.Visibility = Visibility.Visible;
            }));
        }
        public void HideAnnotation()
        {
            Dispatcher.BeginInvoke((Action)(() =>
         {
             // Hidden keeps the overlay's layout space, which Collapsed would not.
             StrokeOverlay.Visibility = Visibility.Hidden;
         }));
        }



        public void DrawAnnotation(Stroke stroke)
        {
            Dispatcher.BeginInvoke((Action) (() =>
            {
                // The stroke's own color is applied only while it is drawn, and then the previous
                // brush is restored. This leaves the local pen color unchanged.
                SolidColorBrush previousColor = _selectedColor;
                ChangeSelectedColor((int)stroke.ArgbColor);
                DrawStrokes(stroke, StrokeHolder);
                _selectedColor = previousColor;
                if (_fadeAnnotation)
                {
                    foreach (Path p in StrokeHolder.Children)
                    {
                        // Every path in StrokeHolder gets a fade, including the earlier ones, with
                        // OnFadeOutFinished as the callback that removes them.
                        p.FadeOut(OnFadeOutFinished, 5, true);
                    }
                }
            }));
        }

        public void ActivateAnnotationPaintSurface()
        {
            // Alpha 1 out of 255 makes the background practically invisible. Because the brush is
            // non-null, WPF hit-tests the overlay, so it receives mouse input.
            StrokeOverlay.Background = new SolidColorBrush(Color.FromArgb(Byte.Parse("1"), Byte.Parse("0"), Byte.Parse("0"), Byte.Parse("0")));
        }

        public void PostionWindow(double Width, double Height)
        {
            Dispatcher.BeginInvoke((Action)(() =>
           {
               // Existing paths are rescaled from the old size to the new one. For example, going
               // from 800 to 1600 wide gives prctW = 2, so x = 300 becomes 600.
               if (StrokeHolder.Children.Count > 0)
               {
                   double prctW = Width / StrokeOverlay.Width;
                   double prctH = Height / StrokeOverlay.Height;

                   foreach (Path child in StrokeHolder.Children)
                   {
                       ResizePath(child, prctW, prctH);
                   }
               }

            
               // The new sizes are set only after the ratios are taken, because the ratios read
               // the old StrokeOverlay size. Both grids get the same size, which CreateStroke and
               // DrawStrokes depend on.
               StrokeOverlay.Width = StrokeHolder.Width = Width;
               StrokeOverlay.Height = StrokeHolder.Height = Height;
           }));
        }

        private void ResizePath(Path path, double percentageWidth, double percentagHeight)
        {
            try
            {
                // Expects the PathGeometry of LineSegments that DrawStrokes builds. Any other
                // shape throws here or in the cast below; the exception is written to the console
                // and scaling stops.
                PathGeometry pathGeometry = (PathGeometry)path.Data;
                foreach (var pathChild in pathGeometry.Figures)
                {
                    pathChild.StartPoint = new Point(pathChild.StartPoint.X * percentageWidth, pathChild.StartPoint.Y * percentagHeight);

                    foreach (var nestedPath in pathChild.Segments)
                    {
                        ((LineSegment)nestedPath).Point = new Point(((LineSegment)nestedPath).Point.X * percentageWidth, ((LineSegment)nestedPath).Point.Y * percentagHeight);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void ChangeSelectedColor(int color)
        {
            // X6 pads to at least six hex digits. For example, 0xFF0000 becomes "#FF0000", which
            // is opaque red. A negative int such as unchecked((int)0x80FF0000) prints all eight
            // digits, "80FF0000", which the converter reads as ARGB with alpha 0x80.
            Object colorObject = ColorConverter.ConvertFromString("#" + color.ToString("X6"));
            if (colorObject != null)
            {
                Color selectedColorFromWpf = (Color)colorObject;
                _selectedColor = new SolidColorBrush(selectedColorFromWpf);
            }
        }
        public void AnnotationToggleChanged(bool state)
        {
            ActivateAnnotation = state;
            // True gives the overlay the same near-transparent, hit-testable background as
            // ActivateAnnotationPaintSurface. A null background lets clicks pass through the
            // overlay.
            if (state)
            {
                StrokeOverlay.Background = new SolidColorBrush(Color.FromArgb(Byte.Parse("1"), Byte.Parse("0"), Byte.Parse("0"), Byte.Parse("0")));
            }
            else
            {
                StrokeOverlay.Background = null;
            }
        }

        public void SetFadeAnnotation(bool isActive)
        {
            _fadeAnnotation = isActive;
            // Turning fading on also fades strokes that are already drawn.
            if (_fadeAnnotation)
            {
                foreach (Path p in StrokeHolder.Children)
                {
                    p.FadeOut(OnFadeOutFinished, 5, true);
                }
            }

            lock(_pointsCaptured)
            {
                // Captured points are discarded. A drag in progress keeps _isCapturing set, so it
                // continues from an empty list.
                _pointsCaptured.Clear();
            }
        }

        #region Private functions

        private void CursorDisablingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the cursor change
                // is marshalled to the UI thread.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    Cursor = Cursors.None;
                }));
            }
            catch (Exception)
            {
                
            }
           
        }

        // This event method will check if the Hotkey commands can occur.
        private void CanHotKeyCommandsOccurInvoked(object sender, CanExecuteRoutedEventArgs e)
        {
            // Sets CanExecute without any condition, so bound commands are always enabled.
            e.CanExecute = true;
        }

        private void AnnotationsBorderWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ActivateAnnotation)
            {
                // Capturing the mouse keeps MouseMove and MouseUp arriving at the overlay even
                // when the pointer leaves it mid-stroke.
                Mouse.Capture(StrokeOverlay);
                _isCapturing = true;
                lock (_pointsCaptured)
                {
                   // The first position is added twice so the stroke has the two points
                   // DrawStrokes requires. A single click then shows a round dot at once.
                   _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
                    _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
                }
                
                Stroke stroke = CreateStroke();

                // The preview grid only ever holds the one path for the current stroke, redrawn
                // from all captured points.
                StrokeOverlay.Children.Clear();
                DrawStrokes(stroke, StrokeOverlay);
            }
        }

        private void AnnotationsBorderWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cursor == Cursors.None)
            {
                Cursor = Cursors.Arrow;
            }

            // Leaving the overlay restores the cursor and stops the hide countdown until the mouse
            // enters again.
            _cursorDisablingTimer.Stop();
        }
        private void AnnotationsBorderWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            _cursorDisablingTimer.Start();
        }

        private void AnnotationsBorderWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (Cursor == Cursors.None)
            {
                Cursor = Cursors.Arrow;
            }

            // Stopping and then starting the timer restarts the 5 s countdown, so the cursor hides
            // only after 5 s without movement.
            _cursorDisablingTimer.Stop();
            _cursorDisablingTimer.Start();

            Dispatcher.BeginInvoke((Action)(() =>
            {
                if (ActivateAnnotation && _isCapturing)
                {
                    lock (_pointsCaptured)
                    {
                        _pointsCaptured.Add(e.GetPosition(StrokeOverlay));
                    }

                    Stroke stroke = CreateStroke();

                    StrokeOverlay.Children.Clear();
                    DrawStrokes(stroke, StrokeOverlay);
                }
            }));
           
        }

        /// <summary>
        /// Commits the stroke: the preview is cleared and the complete point list is redrawn into
        /// StrokeHolder with the current brush. Listeners are then notified, fading is applied if
        /// it is on, and the points are cleared for the next stroke.
        /// </summary>
        private void AnnotationsBorderWindow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ActivateAnnotation)
            {
                _isCapturing = false;
                Mouse.Capture(null);
                StrokeOverlay.Children.Clear();
                Stroke stroke = CreateStroke();
                DrawStrokes(stroke, StrokeHolder);
                localAnnotationDrew?.Invoke(this, EventArgs.Empty);
                if (_fadeAnnotation)
                {
                    foreach (Path p in StrokeHolder.Children)
                    {
                        p.FadeOut(OnFadeOutFinished, 5, true);
                    }
                }
                lock(_pointsCaptured)
                {
                    _pointsCaptured.Clear();
                }
            }
        }

        private void OnFadeOutFinished(object sender, EventArgs e)
        {
            lock (StrokeHolder)
            {
                // Elements are collected first and removed afterwards, so the children collection
                // is not changed while it is being enumerated.
                Collection<UIElement> toRemove = new Collection<UIElement>();

                foreach (UIElement anUiElement in StrokeHolder.Children)
                {
                    // Below 0.01 opacity a path counts as fully faded.
                    if (anUiElement.Opacity < 0.01)
                    {
                        toRemove.Add(anUiElement);
                    }
                }

                foreach (UIElement aUiElement in toRemove)
                {
                    StrokeHolder.Children.Remove(aUiElement);
                }

                toRemove.Clear();
            }
        }

        private void DrawStrokes(Stroke stroke, Grid target)
        {
            try
            {
                // With fewer than two points nothing is drawn.
                if (stroke.Points.Count > 1)
                {
                    Path polyLine = new Path();
                    PathFigure path = new PathFigure();
                    // Points are fractions of the surface. For example, (0.5, 0.25) on a 1920x1080
                    // StrokeHolder becomes (960, 270).
                    path.StartPoint = new Point(stroke.Points[0].X * StrokeHolder.ActualWidth, stroke.Points[0].Y * StrokeHolder.ActualHeight);

                    for (int i = 1; i < stroke.Points.Count; i++)
                    {
                        LineSegment segment = new LineSegment(
                            new Point(stroke.Points[i].X * StrokeHolder.ActualWidth, stroke.Points[i].Y * StrokeHolder.ActualHeight),
                            true);
                        path.Segments.Add(segment);
                    }

                    PathGeometry pathGeometry = new PathGeometry();
                    pathGeometry.Figures = new PathFigureCollection();
                    pathGeometry.Figures.Add(path);

                    polyLine.Data = pathGeometry;

                    polyLine.Stroke = _selectedColor;
                    polyLine.StrokeThickness = 10;
                    // Round joins and caps give the two identical points of a fresh click a
                    // visible round dot 10 units wide.
                    polyLine.StrokeLineJoin = PenLineJoin.Round;
                    polyLine.StrokeEndLineCap = PenLineCap.Round;
                    polyLine.StrokeStartLineCap = PenLineCap.Round;

                    target.Children.Add(polyLine);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private Stroke CreateStroke()
        {
            Stroke stroke = new Stroke();
            stroke.Points = new Collection<Point>();

            double width = StrokeOverlay.ActualWidth;
            double height = StrokeOverlay.ActualHeight;

            lock (_pointsCaptured)
            {
                foreach (Point referencePointToConvert in _pointsCaptured)
                {
                    // Each position is divided by the overlay's size and clamped to the range 0 to
                    // 1. For example, on an 800x600 overlay, (1000, -20) becomes (1.25, -0.033)
                    // and is clamped to (1, 0).
                    Point convertedPoint = new Point(referencePointToConvert.X/width, referencePointToConvert.Y/height);
                    convertedPoint.X = convertedPoint.X > 1 ? 1 : convertedPoint.X;
                    convertedPoint.X = convertedPoint.X < 0 ? 0 : convertedPoint.X;
                    convertedPoint.Y = convertedPoint.Y > 1 ? 1 : convertedPoint.Y;
                    convertedPoint.Y = convertedPoint.Y < 0 ? 0 : convertedPoint.Y;
                    stroke.Points.Add(convertedPoint);
                }
            }

            return stroke;
        }

        private void ClearAnnotations_OnClick(object sender, RoutedEventArgs e)
        {
            StrokeOverlay.Children.Clear();
            // Locks StrokeHolder, the same object OnFadeOutFinished locks. The preview, the
            // committed strokes and the pending points are all cleared.
            lock (StrokeHolder)
            {
                StrokeHolder.Children.Clear();
            }
            lock (_pointsCaptured)
            {
                _pointsCaptured.Clear();
            }
        }
        #endregion

    }
}
