/*
 * Shows a room surface as a 3D polygon painted with either a solid colour or a tiled image brush
 * taken from the "standard" 2D model of the surface's material product. InitialUpdateContentCore
 * picks the first brush, and UpdateContentCore then reacts to a change hint: "Material",
 * "TextureAngle" and "Color" swap or transform the brush, and any other hint rebuilds the polygon
 * from the surface contour. The _brush and _polygon fields are shared by both paths, so each brush
 * change is followed by assigning a new DiffuseMaterial built from _brush to the polygon.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.MathEx;
using BelleLix.HomeModel;
using System.Windows;
using System.Collections.ObjectModel;

namespace BelleLix.HomePresenter3D.Presenters
{
    [HomeObject(typeof(RoomSurface))]
    public class RoomSurfacePresenter : HomeObjectPresenter
    {
        readonly RoomSurface _roomSurf;

        private Brush _brush;

        /// <summary>
        /// Created once and kept for the presenter's life; later updates replace its material and
        /// points rather than the polygon itself.
        /// </summary>
        private Polygon _polygon = new Polygon();

        public RoomSurfacePresenter(HomeObject homeObject)
            : base(homeObject)
        {
            // The direct cast throws InvalidCastException if the object is not a RoomSurface.
            _roomSurf = (RoomSurface)homeObject;
        }

        protected override void InitialUpdateContentCore()
        {
            // The colour brush is set first so it stays in place when there is no material or the
            // material yields no image brush.
            _brush = new SolidColorBrush(_roomSurf.Color);

            if (_roomSurf.Material != null)
            {
                ImageBrush brush = GetRoomSurfaceMaterialBrush();
                if (brush != null)
                    _brush = brush;
            }

            _polygon.Material = new DiffuseMaterial(_brush);
        }

        private ImageBrush GetRoomSurfaceMaterialBrush()
        {
            if (_roomSurf.Material == null)
                return null;

            // Material must be a HomeProduct, since this direct cast throws otherwise; any other
            // drawing type in the "standard" slot gives null.
            var geometryDrawing = ((HomeProduct)_roomSurf.Material).Product.ProductModel.Models2D["standard"] as GeometryDrawing;
            if (geometryDrawing == null)
                return null;

            var brush = geometryDrawing.Brush as ImageBrush;
            if (brush == null)
                return null;

            // The product's brush is shared by every surface using it, so this surface tiles and
            // turns its own copy. Tiling with absolute viewport units repeats the image at a fixed
            // size in surface coordinates, instead of stretching one copy across the whole polygon.
            brush = brush.Clone();
            brush.TileMode = TileMode.Tile;
            brush.ViewportUnits = BrushMappingMode.Absolute;
            return brush;
        }

        protected override void UpdateContentCore(string hint)
        {
            switch (hint)
            {
                case "Material":
                    {
                        // With no material, or none with an image brush, the surface goes back
                        // to its colour, as in InitialUpdateContentCore.
                        var brush = GetRoomSurfaceMaterialBrush();
                        _brush = brush != null ? (Brush)brush : new SolidColorBrush(_roomSurf.Color);
                        _polygon.Material = new DiffuseMaterial(_brush);

                        if (_roomSurf.Material != null)
                            _roomSurf.Material.MeshPropertyChanged();
                        break;
                    }
                case "TextureAngle":
                    {
                        // The offset is applied before the rotation, so the shifted texture turns
                        // about the origin: with offset (10, 0) and angle 90, the brush point (0,
                        // 0) moves to (10, 0) and then to (0, 10).
                        var transfgroup = new TransformGroup();
                        transfgroup.Children.Add(new TranslateTransform(_roomSurf.TextureOffset.X, _roomSurf.TextureOffset.Y));
                        transfgroup.Children.Add(new RotateTransform(_roomSurf.TextureAngle));
                        _brush.Transform = transfgroup;
                        break;
                    }
                case "Color":
                    {
                        _brush = new SolidColorBrush(_roomSurf.Color);
                        _polygon.Material = new DiffuseMaterial(_brush);
                        break;
                    }
                default:
                    {
                        // Old geometry is removed first, so a surface whose area is at most
                        // epsilon ends up with no content.
                        Content.Children.Clear();
                        Content.Content = null;

                        if (_roomSurf.Area > doubleEx.Epsilon)
                        {
                            // The contour is copied into a new collection rather than edited in
                            // place, so the polygon is given a fresh point list.
                            var points = new ObservableCollection<Point3D>();
                            for (int i = 0; i < _roomSurf.Contour.Count(); i++)
                            {
                                var point = _roomSurf.Contour.ElementAt(i);
                                points.Add(point);
                            }

                            _polygon.Points = points;
                            Content.Content = _polygon.Content;

                            // The material is told about the change only after the new points are
                            // in place.
                            if (_roomSurf.Material != null)
                                _roomSurf.Material.MeshPropertyChanged();
                        }

                        break;
                    }
            }
           
        }
    }
}
