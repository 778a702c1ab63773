/*
 * Draws world-level overlays above child content: a background image layer, a grid layer and a
 * snap marker. They are added in that order, so the snap marker draws on top. Each overlay has its
 * own group, which UpdateContentCore clears and refills for the hints "SnapPoint", "GridVisible"
 * and "BackgroundVisible". The public setters and snap methods call UpdateContentCore directly, so
 * each change is applied at once. The grid is visible by default and the background is hidden.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(World))]
    public class WorldPresenter : HomeObjectPresenter
    {
        DrawingGroup _snapGroup = new DrawingGroup();
        /// <summary>
        /// _adjusted and _point keep the last snap request. _transform moves the marker to that
        /// point without rebuilding its geometry.
        /// </summary>
        bool _adjusted;
        Point _point;
        Drawing _gridSnap;
        TranslateTransform _transform = new TranslateTransform();

        DrawingGroup _gridGroup = new DrawingGroup();
        GridLayer _gridLayer = new GridLayer();
        bool _gridVisible = true;
    
        DrawingGroup _backgroundGroup = new DrawingGroup();
        BackgroundLayer _backgroundLayer = new BackgroundLayer();
        bool _backgroundVisible = false;

        public WorldPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            // The marker is a 0.4 square centred on the origin. A snap at (3, 5) therefore draws
            // it from (2.8, 4.8) to (3.2, 5.2).
            var rg = new RectangleGeometry(new Rect(-0.2, -0.2, 0.4, 0.4));
            _gridSnap = new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Purple, 0.04), rg);
        }

        protected override void InitialUpdateContentCore()
        {
            ContentOverChildren.Children.Add(_backgroundGroup);

            ContentOverChildren.Children.Add(_gridGroup);
            ContentOverChildren.Children.Add(_snapGroup);
            _snapGroup.Transform = _transform;

            // The background is not added here because it starts hidden. Setting BackgroundVisible
            // later adds it through UpdateContentCore.
            if(GridVisible)
            {
                _gridGroup.Children.Add(_gridLayer.Drawing);
            }
        }

        protected override void UpdateContentCore(string hint)
        {
            switch(hint)
            {
            case "SnapPoint":
                _snapGroup.Children.Clear();
                // When no snap is adjusted, the marker is removed and the transform keeps its last
                // offset.
                if(_adjusted)
                {
                    _transform.X = _point.X;
                    _transform.Y = _point.Y;
                    _snapGroup.Children.Add(_gridSnap);
                }
                break;
            case "GridVisible":
                _gridGroup.Children.Clear();
                if(GridVisible)
                {
                    _gridGroup.Children.Add(_gridLayer.Drawing);
                }
                break;
            case "BackgroundVisible":
                _backgroundGroup.Children.Clear();
                if(BackgroundVisible)
                {
                    _backgroundGroup.Children.Add(_backgroundLayer.Drawing);
                }
                break;
            }
        }

        public void SetGridSnap(bool adjusted, Point point)
        {
            _adjusted = adjusted;
            _point = point;
            UpdateContentCore("SnapPoint");
        }

        public void ResetGridSnap()
        {
            // The group is rebuilt only when a marker is showing, so repeated resets do nothing.
            if(_adjusted)
            {
                _adjusted = false;
                UpdateContentCore("SnapPoint");
            }
        }

        public bool GridVisible
        {
            get
            {
                return _gridVisible;
            }
            set
            {
                _gridVisible = value;
                UpdateContentCore("GridVisible");
            }
        }

        public double GridSpace
        {
            set
            {
                // This only forwards the spacing to the layer and triggers no content update here.
                _gridLayer.GridSpace = value;
            }
        }

        public bool BackgroundVisible
        {
            get
            {
                return _backgroundVisible;
            }
            set
            {
                _backgroundVisible = value;
                UpdateContentCore("BackgroundVisible");
            }
        }

        public void SetBackground(string imagePath, double opacity, double scaleRatio)
        {
            // This only sets the layer's data. Whether it shows is controlled separately by
            // BackgroundVisible.
            _backgroundLayer.SetData(imagePath, opacity, scaleRatio);
        }
    }
}
