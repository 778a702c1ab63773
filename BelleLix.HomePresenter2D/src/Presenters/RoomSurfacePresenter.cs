/*
 * Presents a room surface as a closed polygon along its contour, filled with a copy of its
 * material's image brush or with its solid color, and shows its area as text drawn over child
 * presenters. UpdateContentCore routes by hint: the material, texture-angle and color hints change
 * only the fill, and any other hint rebuilds the polygon and the area text. When children are
 * added, materials are skipped and other children are inserted or appended by their index.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(RoomSurface))]
    public class RoomSurfacePresenter: HomeObjectPresenter
    {
        const double AreaTextFontSize = 0.30;       // 坪數文字的大小

        private readonly RoomSurface _roomSurf;
        private GeometryDrawing _surfDraw = new GeometryDrawing();
        private DrawingGroup _surfGroup = new DrawingGroup();
        private DrawingGroup _textGroup = new DrawingGroup();

        /// <summary>
        /// Image brush currently filling the surface, kept so texture hints can adjust it; null
        /// while a solid color or no usable material fills it.
        /// </summary>
        private ImageBrush _ib;
        public RoomSurfacePresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
        {
            _roomSurf = (RoomSurface)homeObject;
        }

        public override void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first added item is handled, and the method returns before the base
            // handler; other actions go to the base handler.
            if(e.Action==NotifyCollectionChangedAction.Add)
            {
                var newChild = (HomeObject)e.NewItems[0];
                if(newChild is HomeMaterial) return;
                // An addition at index 0 goes to InsertChild, and later indexes go to AddChild.
                if(e.NewStartingIndex==0)
                {
                    InsertChild(newChild);
                    return;
                }   
                AddChild(newChild);
                return;
            }

            base.Children_CollectionChanged(sender,e);
        }

        protected override void InitialUpdateContentCore()
        {
            // The surface fill goes under child presenters and the area text over them.
            ContentUnderChildren.Children.Add(_surfGroup);
            ContentOverChildren.Children.Add(_textGroup);
           
            // No geometry is set here; the fill's geometry is set only on UpdateContentCore's
            // contour path.
            if(_roomSurf.Material != null)
            { 
                // A material with no usable image brush leaves the fill null.
                _ib = GetRoomSurfaceMaterialBrush();
                _surfDraw.Brush =_ib;
            }
            else
            {               
                _surfDraw.Brush = new SolidColorBrush(_roomSurf.Color);
            }
        }

        private ImageBrush GetRoomSurfaceMaterialBrush()
        {
            if (_roomSurf.Material == null)
            {
                return null;
            }
            Drawing standard;
            // TryGetValue leaves standard null when the key is missing, so a missing model returns
            // null instead of throwing.
            _roomSurf.Material.Product.ProductModel.Models2D.TryGetValue("standard", out standard);
            var drawing = standard as GeometryDrawing;
            if (drawing == null)
            {
                return null;
            }
            // A copy of the product model's brush, so the texture settings below change this room
            // only and a frozen brush can still be changed.
            var ib = drawing.Brush as ImageBrush;

            return ib == null ? null : ib.Clone();
        }

        protected override void UpdateContentCore(string hint)
        {
            if (hint == "Material")
            {
                _ib = GetRoomSurfaceMaterialBrush();
                _surfDraw.Brush = _ib;
                return;
            }

            if (hint == "TextureAngle")
            {
                if (_ib == null)
                { 
                    return; 
                }

                // The brush is translated by the texture offset, then rotated about the origin by
                // the angle. A later Material hint replaces _ib with a fresh copy that has no
                // transform.
                _ib.TileMode = TileMode.Tile;
                _ib.ViewportUnits = BrushMappingMode.Absolute;
                var tg = new TransformGroup();
                tg.Children.Add(new TranslateTransform(_roomSurf.TextureOffset.X, _roomSurf.TextureOffset.Y));
                tg.Children.Add(new RotateTransform(_roomSurf.TextureAngle));
                _ib.Transform = tg;
                return;
            }

            if (hint == "Color")
            {
                _surfDraw.Brush = new SolidColorBrush(_roomSurf.Color);
                _ib = null;       // 不讓他再隨著 TextureAngle 更動
                return;
            }

            // Any other hint rebuilds the contour and the text; a surface under 0.1 in area shows
            // neither fill nor text.
            _textGroup.Children.Clear();
            if (_roomSurf.Area < 0.1)
            {
                _surfGroup.Children.Clear();
                return;
            }
            // The Contains check keeps the fill from being added twice once an earlier small-area
            // clear has removed it.
            if (!_surfGroup.Children.Contains(_surfDraw))
            {
                _surfGroup.Children.Add(_surfDraw);
            }

            _surfDraw.Geometry = GetRoomSurfaceGeometry();
            // The area is shown with two decimals at the surface's center point: an area of 12.3
            // reads "12.30 m²".
            AddText(_textGroup, Brushes.White, Brushes.Blue, string.Format("{0:0.00} m²", _roomSurf.Area), AreaTextFontSize, _roomSurf.CenterPoint.X, _roomSurf.CenterPoint.Y, 0, true);
        }

        private System.Windows.Media.Geometry GetRoomSurfaceGeometry()
        {
            var points = _roomSurf.Contour;

            // Create a PathGeometry to contain the figure.
            var pathGeometry = new PathGeometry();
            // Create a PathFigure to contain the straight line.
            var myPathFigure = new PathFigure();
            // The contour needs at least one point. Four points give a start point and three
            // segments, and IsClosed draws the fourth edge back to the start.
            var point = points.ElementAt(0).ToPoint();
            myPathFigure.StartPoint = point;
            myPathFigure.IsClosed = true;// 增加關閉的封套
            var cnt = points.Count();
            // Create a LineSegment.
            for (var i = 1; i < cnt; i++)
            {
                var lineSegment = new LineSegment();
                lineSegment.Point = points.ElementAt(i).ToPoint();
                myPathFigure.Segments.Add(lineSegment);
            }

            // Add the PathFigure to the PathGeometry.
            pathGeometry.Figures.Add(myPathFigure);
            return pathGeometry;
        }
    }
}
