/*
 * Draws a Man as a rectangle at its 2D bounds, filled with the CameraImageBrush resource. The
 * rectangle goes into the handled base presenter's Body after the base has set up its own content.
 * Nothing is added when the man has no camera.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.Utilities;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    /// <summary>
    /// 人物的演出器
    /// </summary>
    [HomeObject(typeof (Man))]
    public class ManPresenter : HandledHomeObjectPresenter
    {
        private Man _man;

        private DrawingGroup _drawingGroup = new DrawingGroup();
        private GeometryDrawing _geometryDrawing = new GeometryDrawing();
 
        /// <summary>
        /// 建構式
        /// </summary>
        public ManPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            // A direct cast: any other object type throws here, so _man is null only for a null
            // object.
            this._man = (Man)homeObject;
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();

            if (this._man == null || this._man.Camera == null)
            {
                return;
            }

            Rect man2D = _man.Bounds2D;

            RectangleGeometry rg = new RectangleGeometry();
            rg.Rect = man2D;
    
            Pen pen = new Pen(Brushes.Transparent, 0.05);

            _geometryDrawing.Pen = pen;
            _geometryDrawing.Brush = PresenterResourceDictionary.Instance["CameraImageBrush"] as ImageBrush;
            _geometryDrawing.Geometry = rg;

            _drawingGroup.Children.Add(_geometryDrawing);
            // The flip about the origin negates Y. Example: bounds spanning Y 0.2 to 0.6 are drawn
            // from -0.6 to -0.2.
            _drawingGroup.Transform = new ScaleTransform(1, -1);
            Body.Children.Add(_drawingGroup);
        }
    }
}
