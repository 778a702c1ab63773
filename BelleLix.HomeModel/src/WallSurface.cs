/*
 * Models one face of a wall as a child of its Wall, holding the face's size, its colour or
 * material (never both), texture settings, its room, and the start and end offsets where it meets
 * neighbouring faces. A colour or material change is pushed to coplanar neighbours found through
 * NextSurface and PreviousSurface, and _sender stops it from bouncing back to the surface that
 * pushed it. RefreshSurfaceStart and RefreshSurfaceEnd intersect this face's plan line with a
 * neighbour's and write offsets on both faces. The surface follows its parent wall's WallHeight
 * and forwards additions, removals and moves of its WallFixture children to
 * Wall.OnWallFixtureChanged.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using Con = System.Collections.Specialized;
using BelleLix.Utilities;
using BelleLix.Utilities.Serialization;
using BelleLix.MathEx;
using System.Windows.Media;
using BelleLix.Utilities.Surrogates;


namespace BelleLix.HomeModel
{
    [Serializable]
    public class WallSurface : HomeObject, IMaterial
    {
        /// <summary>
        /// Greatest distance along local X between a computed corner point and this surface's edge
        /// that SetSurfaceStart and SetSurfaceEnd keep as an offset; a corner farther away gives 0.
        /// </summary>
        const double SurfaceEndThreshold = 1.0;

        private static Type[] _parentsAllowed = new Type[] { typeof(Wall) };
        private Room _room;
        /// <summary>
        /// The material of wall surface
        /// </summary>
        private HomeMaterial _material;
        /// <summary>
        /// The surface currently pushing a colour or material into this one;
        /// PropagateMaterialChangedIfCoPlanar skips it so the change does not bounce back, and the
        /// Material setter clears it when done.
        /// </summary>
        private WallSurface _sender;
        // The wall whose WallHeight this surface follows; not serialized, as its event is not.
        [NonSerialized]
        private Wall _heightWall;
        private double _textureAngle;
        private Point _textureOffset;
        private Size _size;
        private ColorSurrogate _color;

        /// <summary>
        /// Offsets along local X of where this face meets its neighbours at its start and at its
        /// far end; 0 when there is no usable corner.
        /// </summary>
        private double _surfaceStart;
        private double _surfaceEnd;

        public WallSurface()
            : this(null)
        { }

        /// <summary>
        /// Each time the parent changes, the handler moves from the former wall to the new one so
        /// the surface height follows WallHeight.
        /// </summary>
        protected override void HomeObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only parent changes matter; the former wall is unsubscribed first so a surface moved
            // to another wall stops following the old wall's height.
            if (e.PropertyName == "Parent")
            {
                if (_heightWall != null)
                {
                    _heightWall.PropertyChanged -= wall_PropertyChanged;
                    _heightWall = null;
                }
                // Parent must be a Wall or null, as any other type makes this cast throw; a
                // detached surface returns with _heightWall left null.
                Wall wall = (Wall)Parent;
                if (wall == null) return;
                wall.PropertyChanged += new PropertyChangedEventHandler(wall_PropertyChanged);
                _heightWall = wall;
            }
        }

        private void wall_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the height is replaced: Width stays, and the Size setter raises a change only
            // if the new size differs.
            if (e.PropertyName == "WallHeight")
            {
                Wall wall = (Wall)sender;
                this.Size = new Size(Size.Width, wall.WallHeight);
            }
        }


        /// <summary>
        /// Re-attaches the fixture handler to each WallFixture child after deserialization, as
        /// Children_CollectionChanged does on Add, so fixture moves keep reaching the wall.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            foreach (HomeObject ho in Children)
            {
                WallFixture child = ho as WallFixture;
                if (child != null)
                {
                    child.PropertyChanged
                        += new PropertyChangedEventHandler(wallFixture_PropertyChanged);
                }
            }
        }
        
        /// <summary>
        /// Is the surface on interior or not.
        /// </summary>
        public bool IsInterior
        {
            // A room whose area is at or below Room.MinimalArea counts as exterior, the same as no
            // room at all.
            get { return this.Room != null && this.Room.Area > Room.MinimalArea; }
        }

        private double _textureScale = 1.0;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The parent wall.</param>
        public WallSurface(Wall parent)
        {
            // Set while Parent is still null, so the Material = null inside the Color setter finds
            // no wall and pushes nothing to neighbours.
            Color = Colors.White;
            this.Parent = parent;
            //In each surface we add a skirting. 
            AddChild(new Skirting(this));
        }

        /// <summary>
        /// The parent wall accessor
        /// </summary>
        public Wall Wall
        {
            get
            {
                return (Wall)Parent;
            }
            set
            {
                Parent = value;
            }
        }

        /// <summary>
        /// The parent room
        /// </summary>
        public Room Room
        {
            get { return _room; }
            set
            {
                // Assigning the same room again raises no notification.
                if (_room == value) return;
                _room = value;
                NotifyPropertyChanged("Room");
            }
        }

        /// <summary>
        /// Surface texture accessor.
        /// </summary>
        /// 
        public HomeMaterial Material
        {
            get
            {
                return _material;
            }
            set
            {
                // Only a different reference swaps the child: the old material is removed before
                // the new one is inserted. InsertChild is used because this class's AddChild would
                // send a HomeMaterial back into this setter.
                if (Material != value)
                {
                    if (_material != null)
                    {
                        RemoveChild(_material);
                    }

                    _material = value;

                    if (_material != null)
                    {
                        InsertChild(_material);
                    }

                    NotifyPropertyChanged("Material");
                }
                // Propagation sits outside the change check, so even re-assigning the current
                // material pushes it to coplanar neighbours again.
                if (this.Wall != null)
                {
                    //propagate the material to coplanar neighbour surface
                    this.PropagateMaterialChangedIfCoPlanar(this.PreviousSurface);
                    this.PropagateMaterialChangedIfCoPlanar(this.NextSurface);
                }

                // Cleared after both neighbours are done so a later change here can again reach
                // the surface that last pushed into this one.
                _sender = null;
            }
        }

        /// <summary>
        /// PropagateMaterialChangedIfCoPlanar
        /// </summary>
        /// <param name="target"></param>
        private void PropagateMaterialChangedIfCoPlanar(WallSurface target)
        {
            // A missing neighbour and the surface that sent the current change are skipped, which
            // stops a change from going straight back from B to the A that sent it.
            if (target != null && target != this._sender)
            {
                // Coplanarity is judged only from the world direction of each surface's local Z
                // axis: equal directions within EqualsZero tolerance pass, and positions are not
                // compared.
                Vector3D v1 = this.TransformToWorld(new Vector3D(0, 0, 1)); //this's normal.
                Vector3D v2 = target.TransformToWorld(new Vector3D(0, 0, 1));   //another's normal.

                if ((v1 - v2).Length.EqualsZero())  //target is coplanar with this.
                {
                    this.PropagateMaterialChanged(target);
                }
            }
        }

        private void PropagateMaterialChanged(WallSurface target)
        {
            // Marking this surface as the target's sender makes the target's own propagation skip
            // this surface.
            target._sender = this;
            // No material means only a colour, and the target's Color setter also clears any
            // material it had; otherwise the target gets a clone, since the setter inserts the
            // material as the target's own child.
            if (this.Material == null)
            {
                target.Color = this.Color;
            }
            else
            {
                target.Material = (HomeMaterial)Material.Clone();
            }
            // A colour the target already has runs no Material set there, so nothing else clears it.
            target._sender = null;
        }

        /// <summary>
        /// Texture scale.
        /// </summary>
        public double TextureScale
        {
            get { return _textureScale; }
            // Unlike Size and Room, these texture setters notify on every assignment, even of an
            // equal value.
            set
            {
                _textureScale = value;
                NotifyPropertyChanged("TextureScale");
            }
        }

        /// <summary>
        /// Texture angle.
        /// </summary>
        public double TextureAngle
        {
            get { return _textureAngle; }
            set
            {
                _textureAngle = value;
                NotifyPropertyChanged("TextureAngle");
            }
        }

        /// <summary>
        /// Tetxure offset.
        /// </summary>
        public Point TextureOffset
        {
            get { return _textureOffset; }
            set
            {
                _textureOffset = value;
                NotifyPropertyChanged("TextureOffset");
            }
        }

        /// <summary>
        /// Override from HomeObject.
        /// To permit only adding all possible materials.
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public override bool AddChild(HomeObject child)
        {
            // Routing a HomeMaterial through Material keeps _material in step with the children
            // and removes any earlier material; other children, such as the constructor's
            // Skirting, go to the base.
            if (child is HomeMaterial)
            {
                this.Material = (HomeMaterial)child;
                return true;
            }
            return base.AddChild(child);
        }

        /// <summary>
        /// Size of wall surface.
        /// width = wall depth.
        /// hegit = wall height.
        /// </summary>
        public Size Size
        {
            get { return this._size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    NotifyPropertyChanged("Size");
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0} Size:{1} Color:{2}", base.ToString(), this.Size, this.Color);
        }

        public override MathEx.CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, MathEx.CoordinateSystem coord)
        {
            // Only X is taken from the proposed location; Y, Z and the proposed orientation are
            // dropped. X is restrained so half the child's width plus 0.2 stays inside the
            // surface: width 4 and child width 1 give thre 0.7, so a proposed X of 3.8 becomes
            // 3.3.
            Point3D loc = child.LocalLocation;

            loc.X = coord.Location.X;
            double thre = child.Bounds.Size.X / 2 + 0.2;
            loc.X = MathUtil.RestrainRange(loc.X, thre, this.Size.Width - thre); //restrain

            child.LocalLocation = loc;

            return child.LocalCoordinateSystem;
        }

        /// <summary>
        ///Color of wall surface.
        ///(primarily for debug.)
        /// </summary>
        public Color Color
        {
            get { return _color; }
            set
            {
                // With a material present even the same colour goes through and clears it, while
                // the same colour with no material does nothing. _color is stored before Material
                // = null because that setter's propagation copies this.Color to coplanar
                // neighbours.
                if (value != _color || this.Material != null)
                {
                    _color = value;
                    this.Material = null;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Can interactive remove.
        /// </summary>
        public override bool CanInteractiveRemove
        {
            get { return false; }
        }

        public bool IsOnTheCap { get; set; }

        public override bool IsHitTestVisible
        {
            // Surfaces flagged as on the cap are never hit-tested.
            get { return !this.IsOnTheCap; }
        }

        /// <summary>
        /// The next surface in the wall, which use it's start point to cope with.
        /// </summary>
        /// <returns></returns>
        public WallSurface NextSurface
        {
            get
            {
                // A detached surface has no neighbours.
                if (this.Wall == null)
                {
                    return null;
                }
                // The side is taken relative to the wall's Start: a left surface continues at the
                // End junction, and a right one or any other side at the Start junction, each time
                // into the previous wall's left surface there.
                Side surfaceSide = this.Wall.GetSideOfSurface(this.Wall.Start, this);
                WallSurface ns = null;

                switch (surfaceSide)
                {
                    case Side.Left:
                        //next's start is this's end point.
                        ns = this.Wall.End.GetPreviousWall(Wall).GetSurfaceBySide(this.Wall.End, Side.Left);
                        break;
                    default:
                    case Side.Right:
                        //next's start is this's start point.
                        ns = this.Wall.Start.GetPreviousWall(Wall).GetSurfaceBySide(this.Wall.Start, Side.Left);
                        break;
                }
                return ns;
            }
        }

        /// <summary>
        /// The previous surface in the wall, which use it's end point to cope with.
        /// </summary>
        /// <returns></returns>
        public WallSurface PreviousSurface
        {
            get
            {
                // Unlike NextSurface this reads Wall without a null check, so it needs a parent
                // wall. Left and any other side look at the Start junction and Right at the End,
                // each time into the next wall's right surface.
                Side surfaceSide = this.Wall.GetSideOfSurface(this.Wall.Start, this);
                WallSurface ps = null;
                switch (surfaceSide)
                {
                    default:
                    case Side.Left:
                        //previous' end is this's start point.
                        ps = this.Wall.Start.GetNextWall(Wall).GetSurfaceBySide(this.Wall.Start, Side.Right);
                        break;
                    case Side.Right:
                        //previous' start is this's end point.
                        ps = this.Wall.End.GetNextWall(Wall).GetSurfaceBySide(this.Wall.End, Side.Right);
                        break;
                }
                return ps;
            }
        }

        public void RefreshSurface()
        {
            // Each half also writes the neighbour's opposite offset, so refreshing one surface
            // updates its neighbours' matching ends too.
            this.RefreshSurfaceStart();
            this.RefreshSurfaceEnd();
        }

        public void RefreshSurfaceStart()
        {
            // Reset first so every early return below leaves 0 rather than an old offset:
            // zero-width surfaces, missing neighbours, neighbours on the same wall and zero-width
            // neighbours all stop here.
            this.SurfaceStart = 0;
            if (this.Size.Width.EqualsZero())
            {
                return;
            }

            WallSurface ns = this.NextSurface;
            if (ns == null)
            {
                return;
            }

            //1)On the Same Wall
            if (this.Parent == ns.Parent)
            {
                return;
            }

            //2)Empty Wall Side
            if (ns.Size.Width.EqualsZero())
            {
                return;
            }

            // The corner is where the infinite plan lines of the two bottom edges cross; the same
            // world point is converted into each surface's local frame, giving this surface's
            // start and the neighbour's end.
            Point3D inter = Line.Intersection(this.AbsoluteLine, ns.AbsoluteLine).ToPoint3D();

            this.SetSurfaceStart(this.TransformToLocal(inter));
            ns.SetSurfaceEnd(ns.TransformToLocal(inter));
        }

        public void RefreshSurfaceEnd()
        {
            // Mirror of RefreshSurfaceStart using the previous surface: it sets this surface's end
            // and that neighbour's start.
            this.SurfaceEnd = 0;
            if (this.Size.Width.EqualsZero())
            {
                return;
            }

            WallSurface ps = this.PreviousSurface;
            if (ps == null)
            {
                return;
            }

            //1)On the Same Wall.
            if (this.Parent == ps.Parent)
            {
                return;
            }

            //2)Empty Wall Side
            if (ps.Size.Width.EqualsZero())
            {
                return;
            }

            Point3D inter = Line.Intersection(this.AbsoluteLine, ps.AbsoluteLine).ToPoint3D();

            this.SetSurfaceEnd(this.TransformToLocal(inter));
            ps.SetSurfaceStart(ps.TransformToLocal(inter));
        }

        public WallSurface OppositeSurface
        {
            get
            {
                return this.Wall.GetOppositeSurface(this);
            }
        }

        public Line AbsoluteLine
        {
            get
            {
                // Bottom edge in plan: the local origin and (Width, 0, 0), mapped to world and
                // reduced to 2D points.
                Point start = this.TransformToWorld(new Point3D(0, 0, 0)).ToPoint();
                Point end = this.TransformToWorld(new Point3D(this.Size.Width, 0, 0)).ToPoint();

                return new Line(start, end);
            }
        }


        public double SurfaceStart
        {
            get
            {
                return this._surfaceStart;
            }
            set
            {
                // No equality check, so every assignment notifies.
                this._surfaceStart = value;
                this.NotifyPropertyChanged("SurfaceStart");
            }
        }

        public void SetSurfaceStart(Point3D pnt)
        {
            // Example: a local X of -0.12 lies within 1.0 of the origin and becomes SurfaceStart
            // -0.12, while an X of 1.5 gives 0.
            if (Math.Abs(pnt.X) < SurfaceEndThreshold)
            {
                this.SurfaceStart = pnt.X;
            }
            else
            {
                this.SurfaceStart = 0;
            }
        }

        public double SurfaceEnd
        {
            get
            {
                return this._surfaceEnd;
            }
            set
            {
                this._surfaceEnd = value;
                this.NotifyPropertyChanged("SurfaceEnd");
            }
        }

        public void SetSurfaceEnd(Point3D pnt)
        {
            // Measured from the far end: with Width 4, X 4.12 gives 0.12, X 3.9 gives -0.1, and X
            // 2.5 lies 1.5 away and gives 0.
            if (Math.Abs(pnt.X - this.Size.Width) < SurfaceEndThreshold)
            {
                this.SurfaceEnd = pnt.X - this.Size.Width;
            }
            else
            {
                this.SurfaceEnd = 0;
            }
        }

        protected override void Children_CollectionChanged(object sender, Con::NotifyCollectionChangedEventArgs e)
        {
            // Base handling runs before the fixture subscriptions below.
            base.Children_CollectionChanged(sender, e);

            bool doNotify = false;

            // Only the first item of NewItems or OldItems is examined. Adding or removing a
            // WallFixture changes the subscription and notifies, other child kinds such as
            // Skirting or a material notify nothing, and any other action notifies without
            // touching subscriptions.
            switch (e.Action)
            {
                case Con.NotifyCollectionChangedAction.Add:
                    if (e.NewItems[0] is WallFixture)
                    {
                        doNotify = true;
                        WallFixture fixture = (WallFixture)e.NewItems[0];
                        fixture.PropertyChanged += new PropertyChangedEventHandler(wallFixture_PropertyChanged);
                    }
                    break;
                case Con.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems[0] is WallFixture)
                    {
                        doNotify = true;
                        WallFixture fixture = (WallFixture)e.OldItems[0];
                        // A fresh delegate still unsubscribes, since delegates compare equal by
                        // target and method.
                        fixture.PropertyChanged -= new PropertyChangedEventHandler(wallFixture_PropertyChanged);
                    }
                    break;
                default:
                    doNotify = true;
                    break;
            }

            if (doNotify)
            {
                this.NotifyWallFixtureChanged();
            }
        }

        private void NotifyWallFixtureChanged()
        {
            // A surface without a wall drops the notification.
            if (this.Wall != null)
            {
                this.Wall.OnWallFixtureChanged();
            }
        }

        private void wallFixture_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only placement and size changes of a fixture reach the wall; other property changes
            // are ignored.
            switch (e.PropertyName)
            {
                case "CoordinateSystem":
                case "ActualBounds":
                case "Elevation":
                    this.NotifyWallFixtureChanged();
                    break;
            }
        }
    }
}
