/*
 * Base presenter for objects that carry a mouse handle and a bounds rectangle. The constructor
 * creates a RotationHandle, gives it its own DrawingVisual and tags that visual with it.
 * InitialUpdateContentCore adds the handle visual, then places BodyGroup (the model drawing plus
 * the bounds rectangle) under the children. UpdateHomeObjectState then paints the bounds rectangle
 * by highlight state and shows the handle only while active. That method uses _boundsDraw, so it
 * depends on the initial update having run.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.ProductModel;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(HandledHomeObject))]
    public class HandledHomeObjectPresenter : HomeObjectPresenter
    {
        readonly HandledHomeObject _hobj;
        public HandledHomeObject HandledHomeObject { get { return _hobj; } }

        /// <summary>
        /// Subclasses may set this to null, and UpdateHomeObjectState then skips all handle logic.
        /// </summary>
        protected IMouseHandle MouseHandle;
        private DrawingVisual _mouseHandleVisual;
        protected DrawingGroup MouseHandleGroup = new DrawingGroup();

        /// <summary>
        /// Body holds the model drawing that subclasses fill. BodyGroup wraps Body and the bounds,
        /// so one transform on BodyGroup moves both.
        /// </summary>
        protected DrawingGroup Body = new DrawingGroup();
        protected DrawingGroup BodyGroup = new DrawingGroup();
        private GeometryDrawing _boundsDraw;
        private DrawingGroup _bounds = new DrawingGroup();

        private static Brush _hoveringBrush;
        private static Brush _nonHoveringBrush;
        private static Pen _hoveringPen;
        private static Pen _nonHoveringPen;

        /// <summary>
        /// These brushes and pens are shared by all instances. Highlight uses a half-transparent
        /// green fill (alpha 0x80) with a red 0.02 outline. Otherwise the fill is transparent and
        /// the null pen draws no outline.
        /// </summary>
        static HandledHomeObjectPresenter()
        {
            _hoveringBrush = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x80, 0x00));
            _nonHoveringBrush = Brushes.Transparent;
            _hoveringPen = new Pen(Brushes.Red, 0.02);
            _nonHoveringPen = null;
        }

        public HandledHomeObjectPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _hobj = (HandledHomeObject)homeObject;

            MouseHandle = new RotationHandle(_hobj, this.HomeViewport);
            _mouseHandleVisual = CreateDrawingVisual(MouseHandleGroup);
            MouseHandleBase.SetMouseHandle(_mouseHandleVisual, MouseHandle);
        }

        protected override void InitialUpdateContentCore()
        {
            Visual.Children.Add(_mouseHandleVisual);

            ContentUnderChildren.Children.Add(BodyGroup);
            BodyGroup.Children.Clear();
            // Body is added before _bounds, so the bounds rectangle draws over the model.
            BodyGroup.Children.Add(Body);
            BodyGroup.Children.Add(_bounds);

            _boundsDraw = new GeometryDrawing();

            RectangleGeometry g = new RectangleGeometry();
            // The rectangle takes Bounds2D once, at initial update, and nothing in this class
            // refreshes it.
            g.Rect = _hobj.Bounds2D;
            _boundsDraw.Geometry = g;
            _bounds.Children.Add(_boundsDraw);
        }
        protected override void UpdateHomeObjectState()
        {
            // This is a flag test, so HighLight is detected even when combined with other state
            // bits.
            if((HomeObjectState & HomeObjectState.HighLight) != 0)
            {
                _boundsDraw.Brush = _hoveringBrush;
                _boundsDraw.Pen = _hoveringPen;
            }
            else
            {
                _boundsDraw.Brush = _nonHoveringBrush;
                _boundsDraw.Pen = _nonHoveringPen;
            }

            if(MouseHandle != null)
            {
                HomeObject parent = _hobj.Parent;
                // When the parent is a WallSurface, the handle group is left unchanged, but the
                // highlight above still applies.
                if(parent is WallSurface)
                {
                    return;
                }

                // Removing before a conditional re-add keeps the handle group in MouseHandleGroup
                // at most once. It is present only while IsActive is set.
                MouseHandleGroup.Children.Remove(MouseHandle.Group);
                if((HomeObjectState & HomeObjectState.IsActive) != 0)
                {
                    MouseHandleGroup.Children.Add(MouseHandle.Group);
                }
            }
        }
    }
}
