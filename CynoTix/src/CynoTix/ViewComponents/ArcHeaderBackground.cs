/*
 * Draws a header shape as a gradient-filled path running down the left edge, across an arc and
 * back along the top, with two stacked icon frames placed near the arc. paintArc rebuilds the
 * geometry and the frame positions from a width and height. It runs once in the constructor and
 * again on every OnSizeAllocated, so the shape follows the allocated size. The property setters
 * write straight into the XAML-defined FrmIconOuter, FrmIconInner and ArcPath, so they rely on
 * InitializeComponent having run.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Rectangle = Xamarin.Forms.Rectangle;
using Xamarin.Forms.Xaml;

namespace CynoTix.ViewComponents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArcHeaderBackground : ContentView
    {
        private Color _color1;
        private Color _color2;
        /// <summary>
        /// Starts true, so setting HasIcon to true before any false leaves both frames with their
        /// XAML visibility.
        /// </summary>
        private bool _hasIcon = true;



        public bool HasIcon
        {
            get { return _hasIcon; }
            set
            {
                if (value != _hasIcon)
                {
                    _hasIcon = value;

                    FrmIconOuter.IsVisible = _hasIcon;
                    FrmIconInner.IsVisible = _hasIcon;
                }
            }
        }

        public Color Color1
        {
            get { return _color1; }
            set
            {
                // Only a changed color is written. ArcPath.Fill must be a LinearGradientBrush
                // whose stop 0 takes Color1 and stop 1 takes Color2.
                if (value != _color1)
                {
                    _color1 = value;
                    ((LinearGradientBrush)ArcPath.Fill).GradientStops[0].Color = _color1;
                }
            }
        }

        public Color Color2
        {
            get { return _color2; }
            set
            {
                if (value != _color2)
                {
                    _color2 = value;
                    ((LinearGradientBrush)ArcPath.Fill).GradientStops[1].Color = _color2;
                }
            }
        }

        public ArcHeaderBackground()
        {

            InitializeComponent();
            // Draws with the size the view has before layout; OnSizeAllocated redraws once the
            // real size is known.
            paintArc(this.Width, this.Height);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            paintArc(width, height);

        }



        private void paintArc(double width, double height)
        {
            try
            {
                // For height 200, leftTopPoint is 90, where the side lines meet the arc, and
                // relativeCenter is 80, the inner frame's Y.
                double leftTopPoint = ((height / 2.0) - 10);
                double relativeCenter = ((height / 2.0) - 20);

                //Frames Layout Settings
                Frame frameIconFirtLayer = FrmIconInner;
                Frame frameIconSecondLayer = FrmIconOuter;



                AbsoluteLayout.SetLayoutBounds(frameIconFirtLayer, new Rectangle(0.5, relativeCenter, 65, 65));
                // The outer frame is 10 larger and 5 higher, so for height 200 it spans Y 75–150
                // around the inner frame's 80–145.
                AbsoluteLayout.SetLayoutBounds(frameIconSecondLayer, new Rectangle(0.5, relativeCenter - 5, 75, 75));

                // Path Setting
                var pathGeometry = new PathGeometry();
                var pathFigureCollection = new PathFigureCollection();
                // Closed figure: (0,0) down to (0,leftTopPoint), arc to (width,leftTopPoint), up
                // to (width,0), then back to the start.
                var pathFigure = new PathFigure { StartPoint = new Point(0, 0), IsClosed = true, IsFilled = true };
                var lineSegment = new LineSegment { Point = new Point(0, leftTopPoint) };
                var arcSegment = new ArcSegment
                {
                    Size = new Size(width, height),
                    RotationAngle = 0,
                    IsLargeArc = false,
                    SweepDirection = SweepDirection.CounterClockwise,
                    Point = new Point(width, leftTopPoint)
                };
                var lineSegment2 = new LineSegment { Point = new Point(width, 0) };
                var lineSegment3 = new LineSegment { Point = new Point(0, 0) };
                var pathSegmentCollection = new PathSegmentCollection();

                pathSegmentCollection.Add(lineSegment);
                pathSegmentCollection.Add(arcSegment);
                pathSegmentCollection.Add(lineSegment2);
                pathSegmentCollection.Add(lineSegment3);

                pathFigure.Segments = pathSegmentCollection;



                pathFigureCollection.Add(pathFigure);

                pathGeometry.Figures = pathFigureCollection;

                ArcPath.Data = pathGeometry;

            }
            catch (Exception ex)
            {
                // Errors go to Globals.ManageException, and ArcPath keeps whatever Data it had
                // before.
                Globals.ManageException(ex, "");
                return;
            }
        }
    }
}
