/*
 * Presents a HomeObject in a WPF 2D visual tree. Each presenter's Visual holds three layers,
 * bottom to top: content under children, the child presenters' visuals, and content over children.
 * The constructor registers the presenter in two static maps and subscribes to the model's
 * property and child-collection events. Initialize must then be called to create child presenters,
 * build the layered visuals, and run transform and content updates. Model changes flow back
 * through Object_PropertyChanged, and subclasses hook in through UpdateTransformCore,
 * InitialUpdateContentCore, UpdateContentCore and UpdateHomeObjectState. Child presenters are
 * found through the static map keyed by viewport and model object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;
using System.Diagnostics;
using System.Linq;

namespace BelleLix.HomePresenter2D.Presenters
{
    /// <summary>
    /// The attribute names HomeObject as the model type this presenter class is tagged for.
    /// </summary>
    [HomeObject(typeof(HomeObject))]
    public class HomeObjectPresenter
    {
        #region Init

        private readonly HomeObject _homeObject;
        private readonly HomeViewport _hv;

        public HomeObject HomeObject
        {
            get { return _homeObject; }
        }

        public HomeViewport HomeViewport
        {
            get { return _hv; }
        }

        public override string ToString()
        {
            return string.Format("{0}: Name:{1} Local:{2}",
                                GetType(), Name, LocalCoordinateSystem) ;
        }


        /// <summary>
        /// Calls to a Conditional("DEBUG") method are compiled only when DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void DumpPresenter()
        {
            foreach (HomeObject item in _homeObject.Children)
            {
                HomeObjectPresenter ho = GetHomePresenter(item);
            }
        }

        [Conditional("DEBUG")]
        public void DumpModel()
        {
        }

        #endregion

        #region construction

        /// <summary>
        /// Initialize draws this group into its visual before InitialUpdateContent fills it, so the
        /// layer relies on later changes to this same group reaching the visual. Assigning a new
        /// group after Initialize would leave the visual drawing the old one.
        /// </summary>
        public DrawingGroup ContentUnderChildren { get; set; }

        /// <summary>
        /// Holds only the Visuals of child presenters, added by AddChild and InsertChild. It sits
        /// between the two content layers, so children draw over ContentUnderChildren and under
        /// ContentOverChildren.
        /// </summary>
        private readonly DrawingVisual _childrenVisual = new DrawingVisual();

        private DrawingVisual _contentUnderChildrenVisual;

        public  DrawingVisual ContentUnderChildrenVisual
        {
            get { return _contentUnderChildrenVisual; }
        }

        public DrawingGroup ContentOverChildren { get; set; }

        private DrawingVisual _contentOverChildrenVisual;

        public DrawingVisual ContentOverChildrenVisual
        {
            get { return _contentOverChildrenVisual; }
        }

        public DrawingGroup Group { get; set; }

        private DrawingVisual _visual = new DrawingVisual();

        public DrawingVisual Visual
        {
            get { return _visual; }
        }

        /// <summary>
        /// Starts as Size.Empty. It is only replaced when InitialUpdateTransform finds an object
        /// whose local y axis has no extent in the plan.
        /// </summary>
        private Size _size = Size.Empty;

        private Transform _initialTransform;

        public HomeObjectPresenter(HomeObject homeObject, HomeViewport hv)
        {
            ContentUnderChildren = new DrawingGroup();
            ContentOverChildren = new DrawingGroup();
            Group = new DrawingGroup();

            _hv = hv;
            _homeObject = homeObject;

            // Registering here, before Initialize, lets a parent's GetChildPresenter find this
            // presenter as soon as it is constructed.
            SetHomePresenterMap(_homeObject);

            _homeObject.PropertyChanged += Object_PropertyChanged;
            _homeObject.Children.CollectionChanged += Children_CollectionChanged;
        }

        // make it an virtual method?
        // well, if someone want to bind the contents of HomeObjectPresenter through 
        // IBindingList interface then the construction process would jump schedule
        // so I desided to call this method manually in to construction process.
        public void Initialize()
        {
            // Child presenters are created before this presenter's own layer visuals. AddChild
            // only adds their Visuals to _childrenVisual, which is placed in the tree just below.
            foreach (HomeObject child in _homeObject.Children)
            {
                AddChild(child);
            }

            _contentUnderChildrenVisual = CreateDrawingVisual(ContentUnderChildren);
            _contentOverChildrenVisual = CreateDrawingVisual(ContentOverChildren);

            // The order of these adds sets the drawing order: under-content, then children, then
            // over-content.
            Visual.Children.Add(ContentUnderChildrenVisual);
            Visual.Children.Add(_childrenVisual);
            Visual.Children.Add(ContentOverChildrenVisual);

            // Used to get presenter from dependency object
            SetObjectPresenter(ContentUnderChildrenVisual, this);
            // Only the two content layers carry this attached value. The root Visual and
            // _childrenVisual do not.
            SetObjectPresenter(ContentOverChildrenVisual, this);

            // Transforms are set before content is built. InitialUpdateContent runs before
            // UpdateContentRecursive, so the subclass drawing groups are in place before the first
            // content update fills them.
            UpdateTransformRecursive();
            InitialUpdateContent();
            UpdateContentRecursive();
        }

        public Size Size
        {
            get { return _size; }
            set 
            {
                _size = value;
            }
        }

        /// <summary>
        /// Builds a 2D affine matrix from the plan projections of the object's unit axes after
        /// TransformToWorld, with the origin at the world location's x and y. For example, a 90°
        /// turn about z gives x_l = (0,1) and y_l = (-1,0), so M11=0, M12=1, M21=-1, M22=0.
        /// </summary>
        protected void InitialUpdateTransform()
        {
            // Home object ignore the z portion of local transform
            // so set z component to 0 in here
            Vector3D localX = _homeObject.TransformToWorld(new Vector3D(1, 0, 0));
            Vector3D localY = _homeObject.TransformToWorld(new Vector3D(0, 1, 0));
            Vector3D localZ = _homeObject.TransformToWorld(new Vector3D(0, 0, 1));

            // Flat coordinatesystem, presenter2d its parallel plane with xy in 3d
            // so should cancel the z component
            Vector x_l = localX.ToVector();
            Vector y_l = localY.ToVector();
            Vector z_l = localZ.ToVector();

            // When local y points straight up, its plan projection is near zero. Local z then
            // stands in as the y axis and x is flipped, so the matrix is not degenerate, and Size
            // becomes a 0.01-high size.
            if (Math.Abs(y_l.Length) < 0.01) // some objects are thin along y
            {
                _size = new Size();
                _size.Height = 0.01;
                x_l = -x_l;
                y_l = z_l;
            }

            // build transform matrix
            Matrix localTfm = new Matrix();
            {
                localTfm.M11 = x_l.X; localTfm.M12 = x_l.Y;
                localTfm.M21 = y_l.X; localTfm.M22 = y_l.Y;
                localTfm.OffsetX = WorldLocation.X;
                localTfm.OffsetY = WorldLocation.Y;
            }

            // Both content layers share one transform. _childrenVisual has no transform of its
            // own, so each child places itself with its own world-based matrix, not relative to
            // this parent.
            _initialTransform = new MatrixTransform(localTfm);
            ContentUnderChildren.Transform = _initialTransform;
            ContentOverChildren.Transform = _initialTransform;
        }

        public void UpdateTransformRecursive()
        {
            // The parent's transform is updated first, then the hook, then the children
            // (pre-order). Children that have no presenter in this viewport, such as materials,
            // are skipped.
            InitialUpdateTransform();
            UpdateTransformCore();


            foreach (HomeObject child in _homeObject.Children)
            {
                HomeObjectPresenter hop = GetChildPresenter(child);
                if (hop != null)
                {
                    hop.UpdateTransformRecursive();
                }
            }
        }

        protected virtual void UpdateTransformCore()
        {
        }

        public void InitialUpdateContent()
        {
            // Only the under-children layer is cleared. Content that a subclass adds to
            // ContentOverChildren in InitialUpdateContentCore would pile up on repeated calls.
            ContentUnderChildren.Children.Clear();
            InitialUpdateContentCore();
            UpdateHomeObjectState();
        }

        protected virtual void InitialUpdateContentCore()
        {
        }

        public void UpdateContentRecursive()
        {
            UpdateContentRecursive("");
        }

        public void UpdateContentRecursive(string hint)
        {
            // Children are updated before the parent (post-order), the reverse of the transform
            // pass. Each child gets the same hint.
            foreach (HomeObject child in _homeObject.Children)
            {
                HomeObjectPresenter hop = GetChildPresenter(child);
                if (hop != null)
                {
                    hop.UpdateContentRecursive(hint);
                }
            }

            UpdateContentCore(hint);
        }

        protected virtual void UpdateContentCore(string hint)
        {
        }


        public void AddChild(HomeObject child)
        {

            // Materials get no presenter and no visual.
            if (child is HomeMaterial)
                return;

            // The result is not stored here. The new presenter's constructor puts it in the maps,
            // and that is how GetChildPresenter finds it later.
            HomeObjectPresenter op = HomePresenterFactory.CreatePresenter(child, this.HomeViewport);

            if (op != null)
            {
                _childrenVisual.Children.Add(op.Visual);
            }
        }

        public void InsertChild(HomeObject child)
        {
            // Reuses an existing presenter for this viewport if there is one. Unlike AddChild,
            // this path does not skip HomeMaterial.
            HomeObjectPresenter op = GetChildPresenter(child);

            // child not found
            if(op == null)
            {
                op = HomePresenterFactory.CreatePresenter(child, this.HomeViewport);
            }

            if (op != null)
            {
                // Index 0 is the bottom of the children layer, so the inserted child draws beneath
                // its siblings.
                _childrenVisual.Children.Insert(0, op.Visual);
            }
        }

        public void RemoveChild(HomeObject child)
        {
            HomeObjectPresenter op = GetChildPresenter(child);

            if (op == null)
                return;

            // Only the visual is removed; both map entries stay. A later InsertChild of the same
            // object therefore reuses this presenter.
            _childrenVisual.Children.Remove(op.Visual);
        }

        #endregion

        #region Properties from HomeObject

        public HomeObjectState HomeObjectState
        {
            get
            {
                return _homeObject.HomeObjectState;
            }
            set
            {
                _homeObject.HomeObjectState = value;
            }
        }

        /// <summary>
        /// Keyed by model object alone. When a second viewport makes a presenter for the same
        /// object, it overwrites the first, so GetHomePresenter returns the most recently
        /// constructed one. This code only adds or overwrites entries.
        /// </summary>
        private static Dictionary<HomeObject, HomeObjectPresenter> _hoMap = new Dictionary<HomeObject, HomeObjectPresenter>();

        /// <summary>
        /// The same map per viewport, so a presenter finds its children's presenters in its own
        /// viewport.
        /// </summary>
        private static Dictionary<Tuple<HomeViewport, HomeObject>, HomeObjectPresenter> _hvMap = new Dictionary<Tuple<HomeViewport, HomeObject>, HomeObjectPresenter>();

        #endregion

        #region Binding APIs

        static HomeObjectPresenter()
        {
            PropertyMetadata metadata = new PropertyMetadata(null);

            // Registers an attached property named "ObjectPresenter2D" with owner type
            // DrawingVisual, of type object, with a default of null.
            ObjectPresenterProperty = DependencyProperty.RegisterAttached(
                        "ObjectPresenter2D",
                        typeof(object),
                        typeof(DrawingVisual),
                        metadata);
        }

        public static readonly DependencyProperty ObjectPresenterProperty;

        public static object GetObjectPresenter(DependencyObject target)
        {
            return target.GetValue(ObjectPresenterProperty);
        }

        public static void SetObjectPresenter(DependencyObject target, object value)
        {
            target.SetValue(ObjectPresenterProperty, value);
        }

        #endregion

        #region private bindings

        public virtual void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each added item gets a presenter and a visual at the end of the children
                    // layer.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        AddChild((HomeObject)(e.NewItems[i]));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed items are processed from last to first.
                    for (int i = e.OldItems.Count - 1; i >= 0; i--)
                    {
                        RemoveChild((HomeObject)(e.OldItems[i]));
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Old and new items are paired by index, so this assumes both lists have the
                    // same count.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        RemoveChild((HomeObject)(e.OldItems[i]));
                        AddChild((HomeObject)(e.NewItems[i]));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Reset only clears the child visuals; the presenters stay in the maps.
                    _childrenVisual.Children.Clear();
                    break;
                // Moves are ignored, so the order of child visuals does not follow the model's
                // order after a move.
                case NotifyCollectionChangedAction.Move: break;
                default: 
                    break;
            }
        }

        public virtual void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                // A state change only restyles this presenter; no transform or content is rebuilt.
                case "HomeObjectState":
                    this.UpdateHomeObjectState();
                    break;
                case "WrongMarker":
                    // Only this presenter's own UpdateContentCore runs, with the "WrongMarker"
                    // hint; children and transforms are not touched.
                    this.UpdateContentCore("WrongMarker");
                    break;

                default:

                    // Any other property rebuilds transforms and content for the whole subtree,
                    // with the property name as the hint. For example, "ExtensionWall" reaches
                    // WallJunctionPresenter's arrow case this way.
                    this.UpdateTransformRecursive();
                    this.UpdateContentRecursive(e.PropertyName);
                    break;
            }


        }

        protected virtual void UpdateHomeObjectState()
        {

        }

        #endregion

        #region HomeObject delegation
        #region mutable

        public string Name
        {
            get { return _homeObject.Name; }
            set { _homeObject.Name = value; }
        }

        public CoordinateSystem LocalCoordinateSystem
        {
            get { return _homeObject.LocalCoordinateSystem; }
            set { _homeObject.LocalCoordinateSystem = value; }
        }

        public Point3D LocalLocation
        {
            get { return _homeObject.LocalLocation; }
            set { _homeObject.LocalLocation = value; }
        }

        public Quaternion LocalRotation
        {
            get { return _homeObject.LocalRotation; }
            set { _homeObject.LocalRotation = value; }
        }

        #endregion

        #region immutable

        public CoordinateSystem WorldCoordinateSystem
        {
            get { return _homeObject.WorldCoordinateSystem; }
        }

        public Point3D WorldLocation
        {
            get { return _homeObject.WorldLocation; }
        }

        public Quaternion WorldRotation
        {
            get { return _homeObject.WorldRotation; }}

        #endregion

        #region both mutable and immutable

        public bool Visible
        {
            get { return _homeObject.Visible; }
            set { _homeObject.Visible = value; }
        }

        public bool Locked
        {
            get { return _homeObject.Locked; }
            set { _homeObject.Locked = value; }
        }

        #endregion

        public virtual void MouseEnter()
        {
            // Sets the HighLight flag through the model property. If the model raises a
            // "HomeObjectState" change, Object_PropertyChanged routes it to UpdateHomeObjectState.
            _homeObject.HomeObjectState |= HomeObjectState.HighLight;
        }

        public virtual void MouseLeave()
        {
            // Clears only the HighLight bit and leaves any other state flags as they are.
            _homeObject.HomeObjectState &= ~HomeObjectState.HighLight;
        }

        #region Helpers

        protected void AddText(DrawingGroup drawGroup, string text, double x, double y, double angle)
        {
            // The default text is blue, size 0.2, and not centered, so its vertical placement is
            // not shifted by the text height.
            AddText(drawGroup, Brushes.Blue, Brushes.Blue, text, 0.2, x, y, angle, false);
        }

        protected void AddText(DrawingGroup drawGroup, Brush pen, Brush brush, string text, 
                                double fontSize, double x, double y, double angle, bool centered)
        {
            Typeface typeface = new Typeface(
                 new FontFamily("微软雅黑"),
                FontStyles.Normal,
                FontWeights.Normal,
                FontStretches.Normal);

            // The FormattedText brush is never drawn, because only the outline geometry built
            // below is used and filled with the given brush.
            FormattedText formattedText = new FormattedText(
                text, 
                System.Globalization.CultureInfo.CurrentCulture, 
                FlowDirection.LeftToRight, 
                typeface, 
                fontSize,
                Brushes.Transparent);

                        Geometry textGeom = formattedText.BuildGeometry(new Point(0, 0));

            GeometryDrawing gd = new GeometryDrawing();
            gd.Geometry = textGeom;
            gd.Brush = brush;

            DrawingGroup dg = new DrawingGroup();
            dg.Children.Add(gd);

            Rect bounds = textGeom.Bounds;
            dg.Transform = GetTextTransform(x,y,angle,bounds, centered);

            drawGroup.Children.Add(dg);
        }

        private TransformGroup GetTextTransform(double x, double y, double angle, 
                                                Rect geometryRect, bool centered)
        {
            Point center = geometryRect.GetCenter();

            TransformGroup tg = new TransformGroup();
            // The text is flipped about its own center so it reads upright when y increases
            // upward.
            tg.Children.Add(new ScaleTransform(1, -1, center.X, center.Y));

            // Example: for bounds 1 wide centered at (0.5, -0.1), the text shifts by -0.5 in x. It
            // also shifts by +0.1 in y only when centered, which puts its middle on (x, y) after
            // rotation.
            if (centered)
            {
                tg.Children.Add(new TranslateTransform(-center.X, -center.Y));
            }
            else
            {
                tg.Children.Add(new TranslateTransform(-center.X, 0));
            }
            
            // The rotation is in degrees about the origin. Since this happens before the final
            // translate, the text turns about its own anchor point.
            tg.Children.Add(new RotateTransform(angle));
            tg.Children.Add(new TranslateTransform(x, y));

            return tg;
        }

        #endregion

        #region Misc

        private void SetHomePresenterMap(HomeObject homeObject)
        {
            _hoMap[homeObject] = this;
            _hvMap[Tuple.Create(_hv, homeObject)] = this;
        }

        protected HomeObjectPresenter GetChildPresenter(HomeObject child)
        {
            HomeObjectPresenter op;
            // Tuple keys compare by component values, so a new tuple with the same viewport and
            // object finds the entry.
            return _hvMap.TryGetValue(Tuple.Create(_hv, child), out op) ? op : null;
        }

        public static HomeObjectPresenter GetHomePresenter(HomeObject homeObject)
        {
            // Returns null for objects that no presenter has been constructed for.
            if (!_hoMap.ContainsKey(homeObject))
                return null;

            return _hoMap[homeObject];
        }

        protected static DrawingVisual CreateDrawingVisual(System.Windows.Media.Drawing drawing)
        {
            DrawingVisual visual = new DrawingVisual();
            // The drawing is rendered into the new visual once here.
            DrawingContext ctx = visual.RenderOpen();
            ctx.DrawDrawing(drawing);
            ctx.Close();

            return visual;
        }
  
        #endregion
        #endregion
    }
}
