/*
 * Draws a wall junction as a small circle at its origin, which shows only while highlighted, and
 * an optional double-headed arrow turned toward the junction's extension wall. Static frozen
 * brushes and pens give the highlighted and plain looks. Each presenter's arrow is a clone of one
 * shared prototype that is built on first use. The "ExtensionWall" hint adds, removes or turns the
 * arrow. Any other hint rebuilds the circle geometry, and state changes swap the circle's brush
 * and pen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomePresenter2D.Tools.HomeObject(typeof(WallJunction))]
    public class WallJunctionPresenter : HomeObjectPresenter
    {
        #region Init

        readonly WallJunction _wj;
        /// <summary>
        /// Records whether _arrowGroup is currently in ContentUnderChildren, so adding and removing
        /// stay paired.
        /// </summary>
        private bool _arrowAdded;

        /// <summary>
        /// Holds the content drawing and then the snap circle, so the circle draws on top.
        /// </summary>
        DrawingGroup _draw = new DrawingGroup();
        DrawingGroup _arrowGroup = new DrawingGroup();
        GeometryDrawing _arrow = new GeometryDrawing();
        #region resources

        static readonly Brush _highLightBrush;
        static readonly Brush _nonHighLightBrush;

        static readonly Pen _highLightPen;
        static readonly Pen _nonHighLightPen;


        static WallJunctionPresenter()
        {

            _highLightBrush = Brushes.White;
            _highLightBrush.Freeze();
            _highLightPen = new Pen(Brushes.Red, 0.02);
            _highLightPen.Freeze();

            // Alpha is 0, so in the plain state the circle has neither visible fill nor a visible
            // outline.
            _nonHighLightBrush= new SolidColorBrush(Color.FromArgb(0,0,0,0));
            _nonHighLightBrush.Freeze();
            _nonHighLightPen = new Pen(Brushes.Transparent, 0.02);
            _nonHighLightPen.Freeze();
        }

        /// <summary>
        /// The prototype is two closed triangles. Their tips are at x = ±0.25 and their bases at x
        /// = ±0.1, spanning y ±0.1, so the arrow points both ways along local x. It has a red fill
        /// and a black outline.
        /// </summary>
        private static GeometryDrawing _arrowPrototype = null;
        static GeometryDrawing ArrowPrototype
        {
            get
            {
                if (_arrowPrototype == null)
                {
                    _arrowPrototype = new GeometryDrawing();
                    PathGeometry pg = new PathGeometry();
                    PathFigure pf = new PathFigure();
                    pf.IsClosed = true;
                    pf.StartPoint = new Point(-0.25, 0);
                    LineSegment ls = new LineSegment();
                    ls.Point = new Point(-0.1, +0.1);
                    pf.Segments.Add(ls);
                    ls = new LineSegment();
                    ls.Point = new Point(-0.1, -0.1);
                    pf.Segments.Add(ls);
                    pg.Figures.Add(pf);
                    pf = new PathFigure();
                    pf.IsClosed = true;
                    pf.StartPoint = new Point(+0.25, 0);
                    ls = new LineSegment();
                    ls.Point = new Point(+0.1, +0.1);
                    pf.Segments.Add(ls);
                    ls = new LineSegment();
                    ls.Point = new Point(+0.1, -0.1);
                    pf.Segments.Add(ls);
                    pg.Figures.Add(pf);
                    _arrowPrototype.Geometry = pg;
                    _arrowPrototype.Pen = new Pen(Brushes.Black, 0.01);
                    _arrowPrototype.Brush = Brushes.Red;
                }
                return _arrowPrototype;
            }
        }
        
        GeometryDrawing _drawContent = new GeometryDrawing();
        GeometryDrawing _drawSnap = new GeometryDrawing();

        /// <summary>
        /// Rotates about the local origin. UpdateContentCore changes only the Angle, so the same
        /// arrow group turns in place.
        /// </summary>
        private System.Windows.Media.RotateTransform _arrowTxfm = new System.Windows.Media.RotateTransform();

        #endregion 

        public WallJunctionPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _wj = (WallJunction) homeObject;

            // Each presenter gets its own clone, so one arrow group per junction can be added and
            // removed independently.
            _arrow = GenerateArrow();
            _arrowGroup.Children.Add(_arrow);
            _arrowGroup.Transform = _arrowTxfm;
        }

        protected override void InitialUpdateContentCore()
        {
            // InitialUpdateContent has cleared ContentUnderChildren just before this, so _draw
            // goes in once.
            ContentUnderChildren.Children.Add(_draw);

            _draw.Children.Add(_drawContent);
            _draw.Children.Add(_drawSnap);

            _drawContent.Brush = Brushes.Red;
            _drawContent.Pen = new Pen(Brushes.Cyan, 0.02);
        }

        protected override void UpdateContentCore(string hint)
        {
            switch (hint)
            {
                // The arrow is added only on a change of the "ExtensionWall" hint, and _arrowAdded
                // prevents adding it twice. The angle is set on each such change, so a new extension
                // wall turns the arrow.
                case "ExtensionWall":
                    // WallJunction arrow correct check and update
                    if (_wj.ExtensionWall == null)
                    {
                        if (_arrowAdded == true)
                        {
                            ContentUnderChildren.Children.Remove(_arrowGroup);
                            _arrowAdded = false;
                        }
                    }
                    else
                    {
                        if (_arrowAdded == false)
                        {
                            ContentUnderChildren.Children.Add(_arrowGroup);
                            _arrowAdded = true;
                        }
                        Wall w = _wj.ExtensionWall;
                        Vector3D vec = w.WallVector;
                        // Atan2 gives the wall vector's plan direction. For example, (0,1) gives
                        // π/2, which is 90°, and (-1,0) gives 180°.
                        _arrowTxfm.Angle = MathUtil.RadiansToDegrees(Math.Atan2(vec.Y, vec.X));
                    }
                    break;

                default:

                    // This runs for the empty hint from Initialize and for every property other
                    // than "ExtensionWall", including "WrongMarker". The circle has radius 0.08 at
                    // the local origin, which the layer transform places at the junction's world
                    // location.
                    _drawSnap.Geometry = GenerateEllipseGeom(new Point(0, 0), 0.08);
                    break;
            }
            
        }

        protected override void UpdateHomeObjectState()
        {
            try
            {
                // This tests the HighLight bit alone, so other state flags do not affect how the
                // circle looks.
                if ((HomeObject.HomeObjectState & HomeObjectState.HighLight) != 0)
                {
                    _drawSnap.Brush = _highLightBrush;
                    _drawSnap.Pen = _highLightPen;
                }
                else
                {
                    _drawSnap.Brush = _nonHighLightBrush;
                    _drawSnap.Pen = _nonHighLightPen;
                }
            }
            catch(Exception ex) 
            {
            }
        }

        #region Helpers

        Geometry GenerateEllipseGeom(Point location, double radius)
        {
            return new EllipseGeometry(location, radius, radius);
        }

        private GeometryDrawing GenerateArrow()
        {
            // Clone copies the prototype's geometry, pen and brush into a new drawing, so no two
            // presenters share an arrow drawing.
            return ArrowPrototype.Clone();
        }
        #endregion
        #endregion
    }
}
