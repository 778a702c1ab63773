/*
 * Models a straight wall between two junctions. The wall sits at its start junction, turned toward
 * its end, and owns four WallSurface children: long faces at index 0 (left) and 2 (right) and end
 * caps at 1 and 3. When a junction raises CoordinateSystem, the wall moves and rotates itself and
 * lays out all four surfaces from its length, its thickness and the container's wall height.
 * Setting Length moves junctions according to ExtendSide. Split replaces the wall with two walls
 * that meet at a new junction and carries attached objects across. InteractiveRemove and Split
 * both finish by having the world's RoomContainer rebuild rooms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Wall is the objects which user usually interact with wall.
    /// Wall is composed of two WallJunctions and has four WallSurfaces as the bounding box.
    /// WallContainer is the parent of Wall, and could contain all the Walls in a World.
    /// </summary>
    [Serializable()]
    public class Wall : HomeObject
    {
        /// <summary>
        /// Which junction moves when Length is set; DoubleSide moves both about the middle. None
        /// makes the Length setter throw, so a wall must pick a side before its length is assigned.
        /// </summary>
        public enum ExtendSideType
        {
            None,
            Start,
            End,
            DoubleSide
        }

        /// <summary>
        /// Starting value of _thickness for every new wall.
        /// </summary>
        private const double DefaultThickness = 0.24;
        /// <summary>
        /// UpdateSurfaces adds children until there are this many; the indexes 0 to 3 used by
        /// Surface(i) depend on it.
        /// </summary>
        private const int SurfaceCount = 4;

        public static double DefaultHeight
        {
            get;
            set;
        }

        /// <summary>
        /// The min length of a wall.  It prevents the wall shorter than thickness when user drags a wall.  
        /// </summary>
        public const double MinimalWallLength = 0.24;
        
        /// <summary>
        /// Wall Composition
        /// </summary>
        private double _thickness = DefaultThickness;
        /// <summary>
        /// NonSerialized, so a deserialized wall holds the default value, which is None, the first
        /// member.
        /// </summary>
        [NonSerialized()]
        private ExtendSideType _extendSide = ExtendSideType.None;
        /// <summary>
        /// Only one wall is registered as the ExtensionWall of a junction through this property.
        /// Changing the side first clears the old junction's link, then sets the new one, so a wall
        /// stays linked on both ends only as DoubleSide.
        /// </summary>
        public ExtendSideType ExtendSide
        {
            get
            {
                return _extendSide;
            }
            set
            {
                // Assigning the current value does nothing and raises no notification. Going from
                // End to Start clears End.ExtensionWall and then sets Start.ExtensionWall to this
                // wall.
                if (value != _extendSide)
                {
                    switch (_extendSide)
                    {
                        case ExtendSideType.Start:
                            Start.ExtensionWall = null;
                            break;
                        case ExtendSideType.End:
                            End.ExtensionWall = null;
                            break;
                        case ExtendSideType.DoubleSide:
                            Start.ExtensionWall = null;
                            End.ExtensionWall = null;
                            break;
                    }
                    _extendSide = value;
                    switch (_extendSide)
                    {
                        case ExtendSideType.Start:
                            Start.ExtensionWall = this;
                            break;
                        case ExtendSideType.End:
                            End.ExtensionWall = this;
                            break;
                        case ExtendSideType.DoubleSide:
                            Start.ExtensionWall = this;
                            End.ExtensionWall = this;
                            break;
                    }
                    NotifyPropertyChanged("ExtendSide");
                }
            }
        }

        // If true, the neighbor rooms will adjust their ceiling and floor contours when the wall is splitted.
        private bool _bindNeighborRooms = true;

        private WallJunction _start;
        private WallJunction _end;

        // The container this wall listens to for WallHeight; not serialized, as its event is not.
        [NonSerialized]
        private WallContainer _wallContainer;

        public Wall(WallContainer parent, WallJunction start, WallJunction end)
        {
            // _start and _end are still null here, so this call returns at once and no surfaces
            // exist yet. BindEvents below finds no children, and the synthetic CoordinateSystem
            // call at the end creates the four surfaces and subscribes to faces 0 and 2.
            UpdateSurfaces();
            // breaks weak reference loop
            ParentRef = new WeakReference(parent);
            _start = start;
            _end = end;
            _start.WallEnds.Add(this);
            _end.WallEnds.Add(this);
            BindEvents();
            JunctionPropertyChanged(null, new PropertyChangedEventArgs("CoordinateSystem"));
        }

        /// <summary>
        /// Used by the constructor and after deserialization; it subscribes to the surfaces only
        /// when they already exist.
        /// </summary>
        private void BindEvents()
        {
            Start.PropertyChanged += JunctionPropertyChanged;
            End.PropertyChanged += JunctionPropertyChanged;
            if (Children.Count > 0)
            {
                Surface(0).PropertyChanged += WallSurface_PropertyChanged;
                Surface(2).PropertyChanged += WallSurface_PropertyChanged;
            }
        }

        /// <summary>
        /// A Parent change moves the WallHeight subscription from the old container to the new one,
        /// and only a WallContainer parent is listened to. A changed Start or End leads to a
        /// relayout, just as a moving junction does.
        /// </summary>
        protected override void HomeObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Parent":
                    if (_wallContainer != null)
                    {
                        _wallContainer.PropertyChanged -= wallContainer_PropertyChanged;
                        _wallContainer = null;
                    }
                    if (this.Parent != null)
                    {
                        WallContainer wallContainer = this.Parent as WallContainer;
                        if (wallContainer != null)
                        {
                            wallContainer.PropertyChanged += wallContainer_PropertyChanged;
                            _wallContainer = wallContainer;
                        }
                    }
                    break;
                case "Start":
                case "End":
                    JunctionPropertyChanged(null, new PropertyChangedEventArgs("CoordinateSystem"));
                    break;
            }
        }

        /// <summary>
        /// Index 0 gives Start; any other index, negative ones included, gives End.
        /// </summary>
        public WallJunction GetEnd(int index)
        {
            if (index == 0)
            {
                return Start;
            }
            else
            {
                return End;
            }
        }
        /// <summary>
        /// Uses the same index mapping and goes through the setters, so WallEnds and the event
        /// subscriptions move with the junction.
        /// </summary>
        public void SetEnd(int index, WallJunction wj)
        {
            if (index == 0)
            {
                Start = wj;
            }
            else
            {
                End = wj;
            }
        }
        /// <summary>
        /// Any oldValue other than Start replaces End, even if it is not End.
        /// </summary>
        public void ReplaceEnd(WallJunction oldValue, WallJunction newValue)
        {
            if (oldValue == Start)
            {
                Start = newValue;
            }
            else
            {
                End = newValue;
            }
        }

        /// <summary>
        /// Runs after deserialization to subscribe again to the junctions and the long faces;
        /// _wallContainer is set again only when a Parent change is reported.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            BindEvents();
        }

        /// <summary>
        /// Passes the container's WallHeight change on as this wall's own notification; it does not
        /// resize the surfaces itself.
        /// </summary>
        void wallContainer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WallHeight":
                    NotifyPropertyChanged("WallHeight");
                    break;
            }
        }

        /// <summary>
        /// Reads Surface(0) and Surface(2), so all four surfaces must exist by now.
        /// </summary>
        public override void Cleanup()
        {
            Start.PropertyChanged -= JunctionPropertyChanged;
            End.PropertyChanged -= JunctionPropertyChanged;
            Surface(0).PropertyChanged -= WallSurface_PropertyChanged;
            Surface(2).PropertyChanged -= WallSurface_PropertyChanged;
            if (_wallContainer != null)
            {
                _wallContainer.PropertyChanged -= wallContainer_PropertyChanged;
            }
            base.Cleanup();
        }

        /// <summary>
        /// Throws ArgumentException for a junction that is neither end of this wall.
        /// </summary>
        public WallJunction GetTheOtherJunction(WallJunction wj)
        {
            if (wj == Start)
            {
                return End;
            }
            else if (wj == End)
            {
                return Start;
            }
            else
            {
                throw new System.ArgumentException("Unknown WallJunction");
            }
        }

        /// <summary>
        /// Only a new value lays out the surfaces again and raises a notification.
        /// </summary>
        public double Thickness
        {
            get
            {
                return _thickness;
            }
            set
            {
                if (_thickness != value)
                {
                    _thickness = value;
                    UpdateSurfaces();
                    NotifyPropertyChanged("Thickness");
                }
            }
        }
        /// <summary>
        /// The height belongs to the parent container, so every wall under that container reads the
        /// same value. The getter returns 0 and the setter does nothing when the parent is not a
        /// WallContainer; the setter lays out only this wall's surfaces right away.
        /// </summary>
        public double WallHeight
        {
            get
            {
                WallContainer wallContainer = this.Parent as WallContainer;
                if (wallContainer == null)
                {
                    return 0;
                }
                return wallContainer.WallHeight;
            }
            set
            {
                WallContainer wallContainer = this.Parent as WallContainer;
                if (wallContainer == null)
                {
                    return;
                }
                wallContainer.WallHeight = value;
                UpdateSurfaces();
            }
        }

        /// <summary>
        /// Detaches from the old junction's WallEnds and its events before attaching to the new
        /// one. The value must be non-null because it is dereferenced. "Start" is one of the names
        /// HomeObject_PropertyChanged answers with a relayout.
        /// </summary>
        public WallJunction Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (_start != null)
                {
                    _start.PropertyChanged -= JunctionPropertyChanged;
                    _start.WallEnds.Remove(this);
                }
                _start = value;
                _start.WallEnds.Add(this);
                _start.PropertyChanged += JunctionPropertyChanged;
                NotifyPropertyChanged("Start");
            }
        }

        public WallJunction End
        {
            get
            {
                return _end;
            }
            set
            {
                if (_end != null)
                {
                    _end.PropertyChanged -= JunctionPropertyChanged;
                    _end.WallEnds.Remove(this);
                }
                _end = value;
                _end.WallEnds.Add(this);
                _end.PropertyChanged += JunctionPropertyChanged;
                NotifyPropertyChanged("End");
            }
        }

        /// <summary>
        /// Puts the wall at Start and turns it about Z by atan2 of the wall vector, in degrees. For
        /// example, start (0,0) and end (0,3) give atan2(3,0) = π/2, which is 90°.
        /// </summary>
        void JunctionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CoordinateSystem")
            {
                Vector3D wallvector = WallVector;
                LocalLocation = Start.WorldLocation;
                LocalRotation = new Quaternion(new Vector3D(0, 0, 1), Math.Atan2(wallvector.Y, wallvector.X) * 180 / Math.PI);

                UpdateSurfaces();
                NotifyPropertyChanged("WallVector");
            }
        }

        public override void InteractiveRemove()
        {
            // Clearing ExtendSide first removes this wall as ExtensionWall from its junctions
            // before the base removal and the room rebuild.
            ExtendSide = ExtendSideType.None;
            base.InteractiveRemove();
            World world = World;
            RoomContainer roomContainer = world.RoomContainer;
            roomContainer.UpdateRooms();
        }

        /// <summary>
        /// Just simply remove this object from references.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            _start.PropertyChanged -= JunctionPropertyChanged;
            _end.PropertyChanged -= JunctionPropertyChanged;
            _start.WallEnds.Remove(this);
            _end.WallEnds.Remove(this);
        }

        /// <summary>
        /// Returns early while either junction is null, which happens during the constructor. In
        /// the wall's frame, x runs from Start along the wall and +y is the left. Example: length 5
        /// and thickness 0.24 put face 0 at (5, 0.12, 0) and face 2 at (0, -0.12, 0), each 5 wide
        /// and WallHeight high, each turned 90° about X, with face 0 also turned 180° about Z.
        /// </summary>
        private void UpdateSurfaces()
        {
            if (Start == null || End == null)
            {
                return;
            }

            // Surfaces are created only once, and faces 0 and 2 are subscribed to only when they
            // are first added, so the subscriptions are not repeated.
            if (Children.Count < SurfaceCount)
            {
                while (Children.Count < SurfaceCount)
                {
                    Children.Add(new WallSurface(this));
                }
                Surface(0).PropertyChanged += WallSurface_PropertyChanged;
                Surface(2).PropertyChanged += WallSurface_PropertyChanged;
            }

            double length = WallVector.Length;

            Vector3D XAxis = new Vector3D(1, 0, 0);
            Vector3D ZAxis = new Vector3D(0, 0, 1);
            Quaternion XAxisRotate = new Quaternion(XAxis, 90);

            var thickness = Thickness;
            double halfThickness = thickness / 2;

            // Left Surface
            Surface(0).LocalCoordinateSystem = new CoordinateSystem
            {
                Location = new Point3D(length, halfThickness, 0),
                Rotation = new Quaternion(ZAxis, 180) * XAxisRotate
            };
            Surface(0).Size = new Size(length, WallHeight);
            Surface(0).IsOnTheCap = false;

            // Right Surface
            Surface(2).LocalCoordinateSystem = new CoordinateSystem
            {
                Location = new Point3D(0, -halfThickness, 0),
                Rotation = XAxisRotate
            };
            Surface(2).Size = new Size(length, WallHeight);
            Surface(2).IsOnTheCap = false;

            UpdateEndSurfaces();
        }

        /// <summary>
        /// Cap 1 sits at the end corner (length, -halfThickness) and cap 3 at the start corner (0,
        /// +halfThickness); each is Thickness wide. With length 5 and thickness 0.24 they are at
        /// (5, -0.12) and (0, 0.12).
        /// </summary>
        private void UpdateEndSurfaces()
        {
            double length = WallVector.Length;
            double halfThickness = Thickness / 2;

            Vector3D XAxis = new Vector3D(1, 0, 0);
            Vector3D ZAxis = new Vector3D(0, 0, 1);
            Quaternion XAxisRotate = new Quaternion(XAxis, 90);
            Surface(1).LocalCoordinateSystem = new CoordinateSystem
            {
                Location = new Point3D(length, -halfThickness, 0),
                Rotation = new Quaternion(ZAxis, 90) * XAxisRotate
            };
            Surface(1).Size = new Size(Thickness, WallHeight);
            Surface(1).IsOnTheCap = true;

            Surface(3).LocalCoordinateSystem = new CoordinateSystem
            {
                Location = new Point3D(0, halfThickness, 0),
                Rotation = new Quaternion(ZAxis, 270) * XAxisRotate
            };
            Surface(3).Size = new Size(Thickness, WallHeight);
            Surface(3).IsOnTheCap = true;
        }

        /// <summary>
        /// When a long face's SurfaceStart or SurfaceEnd changes, the caps are laid out again. The
        /// empty property name tells listeners that every property may have changed.
        /// </summary>
        void WallSurface_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SurfaceStart":
                case "SurfaceEnd":
                    UpdateEndSurfaces();
                    NotifyPropertyChanged("");
                    break;
            }
        }

        /// <summary>
        /// Throws when i is out of range or the child is not a WallSurface.
        /// </summary>
        public WallSurface Surface(int i)
        {
            return (WallSurface)Children[i];
        }

        /// <summary>
        /// return a vector from the Start to the End of the Wall.
        /// </summary>
        public Vector3D WallVector
        {
            get
            {
                return End.WorldLocation - Start.WorldLocation;
            }
        }

        /// <summary>
        /// Direction pointing away from wj.
        /// </summary>
        public Vector3D GetWallVectorByWallJunction(WallJunction wj)
        {
            if (wj == Start)
            {
                return WallVector;
            }
            return -WallVector;
        }

        /// <summary>
        /// When the length of a wall is updated, the location of its ends will be changed.
        /// </summary>
        public double Length
        {
            get
            {
                return WallVector.Length;
            }
            // Example: Start (0,0), End (3,4), value 10. The unit vector (0.6,0.8) times 10 is
            // (6,8). With End, End moves to (6,8). With DoubleSide, the middle (1.5,2) stays, and
            // Start becomes (-1.5,-2) and End (4.5,6).
            set
            {
                if (Length != value)
                {
                    Vector3D wallVector = WallVector;
                    wallVector.Normalize();
                    wallVector *= value;

                    if (!doubleEx.LogicallyEquals(wallVector.Length, value))
                    {
                        // This could happen when a wall has been deleted from the House.
                        // So just make sure the deleted wall not broken and ignore extended walls.
                        wallVector = new Vector3D(value, 0, 0);
                    }

                    // Moves only the junction(s) on ExtendSide. With ExtendSide None, any change in
                    // value throws.
                    switch (ExtendSide)
                    {
                        case ExtendSideType.Start:
                            Start.LocalLocation = End.LocalLocation - wallVector;
                            break;
                        case ExtendSideType.End:
                            End.LocalLocation = Start.LocalLocation + wallVector;
                            break;
                        case ExtendSideType.DoubleSide:
                            Point3D middle = Start.LocalLocation + (End.LocalLocation - Start.LocalLocation) / 2;
                            Start.LocalLocation = middle - wallVector / 2;
                            End.LocalLocation = middle + wallVector / 2;
                            break;
                        default:
                            throw new System.ArgumentException("wallEnd");
                    }
                }
            }
        }

        /// <summary>
        /// In wall-local terms, a point is inside when |y| is less than half the thickness and x
        /// lies more than 1e-05 inside both ends. With thickness 0.24, local y = 0.12 counts as
        /// outside.
        /// </summary>
        public bool IsPointInside(Point3D point)
        {
            Point3D localpoint = TransformToLocal(point);
            double absY = Math.Abs(localpoint.Y);
            if (absY >= Thickness / 2) return false;
            if (localpoint.X < 1e-05) return false;
            if (localpoint.X > Length - 1e-05) return false;
            return true;
        }

        /// <summary>
        /// Only X is taken from coord; the child's Y and Z stay. X goes to MathUtil.RestrainRange
        /// with bounds of half the child's width plus 0.2 from each end. For Length 4 and width 1
        /// the bounds are 0.7 and 3.3.
        /// </summary>
        public override CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, CoordinateSystem coord)
        {
            Point3D location = child.LocalLocation;
            location.X = coord.Location.X;
            double halfLength = child.Bounds.Size.X / 2 + 0.2;
            location.X = MathUtil.RestrainRange(location.X, halfLength, Length - halfLength);
            child.LocalLocation = location;
            UpdateSurfaces();
            return child.LocalCoordinateSystem;
        }

        /// <summary>
        /// Returns -1 when the surface is not a child of this wall.
        /// </summary>
        private int GetSurfaceID(WallSurface surface)
        {
            for (int i = 0; i < Children.Count; ++i)
                if (surface == Surface(i)) return i;
            return -1;
        }

        /// <summary>
        /// Radians from Math.Atan2, in the range -π to π, for the direction leaving the given
        /// junction; any junction other than Start counts as End. A vector (0,3) gives π/2 from
        /// Start and -π/2 from End.
        /// </summary>
        public double GetAngleByJunction(WallJunction startJunction)
        {
            Vector3D wallvector = this.WallVector;
            if (this.Start == startJunction)
            {
                return Math.Atan2(wallvector.Y, wallvector.X);
            }
            else
            {
                wallvector.Negate();
                return Math.Atan2(wallvector.Y, wallvector.X);
            }
        }

        /// <summary>
        /// Seen from Start, left is face 0 and right is face 2; seen from the other end the two
        /// swap. Returns null until all four surfaces exist.
        /// </summary>
        public WallSurface GetSurfaceBySide(WallJunction startjunction, Side side)
        {
            if (this.Children.Count < 4)
            {
                return null;
            }
            if (Start == startjunction)
            {
                if (side == Side.Right)
                {
                    return Surface(2);
                }
                else
                {
                    return Surface(0);
                }
            }
            else
            {
                if (side == Side.Left)
                {
                    return Surface(2);
                }
                else
                {
                    return Surface(0);
                }
            }
        }

        public WallSurface GetOppositeSurface(WallSurface surface)
        {
            // 2 - id maps 0 to 2 and 2 to 0; caps and surfaces that do not belong to this wall
            // throw.
            int id = GetSurfaceID(surface);
            if (id == 0 || id == 2)
            {
                return Surface(2 - id);
            }
            throw new System.Exception("No opposite surface.");
        }

        /// <summary>
        /// Throws for cap surfaces and for surfaces of other walls.
        /// </summary>
        public Side GetSideOfSurface(WallJunction startjunction, WallSurface surface)
        {
            if (GetSurfaceBySide(startjunction, Side.Left) == surface)
            {
                return Side.Left;
            }
            else if (GetSurfaceBySide(startjunction, Side.Right) == surface)
            {
                return Side.Right;
            }
            throw new System.ArgumentException("The surface is neither on the left nor on the right of the wall.");
        }

        public WallSurface GetNearestSurface(Point3D point)
        {
            // point: world
            if (Surface(0).TransformToLocal(point).Z > -(_thickness / 2))
            {
                return Surface(0);
            }
            else
            {
                return Surface(2);
            }
        }

        public override bool CanDrag
        {
            get
            {
                return true;
            }
        }

        public void Split(Point3D location)
        {
            // location: world;
            // when split a wall
            // 1. create a new wall junction such that wall length is multiple of 0.01
            // 2. store objects attached on wall surface with their location
            // 3. remove old wall
            // 4. create the two new walls
            // 5. distribute objects from backup information
            World world = World;
            WallJunctionContainer junctionContainer = world.WallJunctionContainer;
            WallContainer wallContainer = world.WallContainer;
            RoomContainer roomContainer = world.RoomContainer;
            double thickness = Thickness;
            Point3D localpoint = TransformToLocal(location);
            // Zeroing local Y puts the new junction on the centerline; local (2, 0.1, 0) becomes
            // (2, 0, 0).
            localpoint.Y = 0;
            Point3D worldSplitPoint = TransformToWorld(localpoint);
            WallJunction newJunction = junctionContainer.CreateWallJunction(worldSplitPoint);
            Wall newWall1 = wallContainer.CreateWall(Start, newJunction);
            // The second wall runs from the old End to the new junction, so its direction is
            // opposite to the old wall's.
            Wall newWall2 = wallContainer.CreateWall(End, newJunction);

            newWall1.Thickness = thickness;
            newWall2.Thickness = thickness;

            // When the static SuppressSurfacesChildrenBackup is true, attached objects are neither
            // detached nor reattached.
            bool backupWallSurfaceChildren = !SuppressSurfacesChildrenBackup;
            IEnumerable<WallSurfaceChildrenInfo> chInfos = null;
            if (backupWallSurfaceChildren)
            {
                // Materials and skirting are left out. GetSurfacesChildrenObjects runs once when
                // the query is built, so detaching in the loop below does not change what is
                // enumerated.
                IEnumerable<HomeObject> homeObjectCollection =
                    from HomeObject ho in this.GetSurfacesChildrenObjects()
                    where !(ho is HomeMaterial) && !(ho is Skirting)
                    select ho;
                // World positions and axes are recorded before detaching, so the objects can be
                // placed again after the old wall is gone.
                chInfos = ExtractWallSurfaceChildrenInfos(homeObjectCollection);
                foreach (HomeObject ho in homeObjectCollection)
                {
                    ho.Detach();
                }
            }

            // Remove must come after the new walls are created, or the shared junctions could lose
            // their last wall ends first. The junctions' extension link to this wall goes first.
            ExtendSide = ExtendSideType.None;
            Remove();

            if (backupWallSurfaceChildren)
            {
                // Each object is offered to both new walls; TryAttach turns it down on a wall
                // whose span does not contain it.
                foreach (WallSurfaceChildrenInfo chInfo in chInfos)
                {
                    newWall1.TryAttach(chInfo);
                    newWall2.TryAttach(chInfo);
                }
            }
            roomContainer.UpdateRooms();
        }

        /// <summary>
        /// Records each object with its world location and the world direction of its local Z axis
        /// at call time.
        /// </summary>
        public static IEnumerable<WallSurfaceChildrenInfo> ExtractWallSurfaceChildrenInfos(IEnumerable<HomeObject> hos)
        {
            var chInfos = new Collection<WallSurfaceChildrenInfo>();
            foreach (HomeObject ho in hos)
            {
                chInfos.Add(
                    new WallSurfaceChildrenInfo
                    {
                        HomeObject = ho,
                        WorldLocation = ho.WorldLocation,
                        ZAxis = ho.TransformToWorld(new Vector3D(0.0, 0.0, 1.0))
                    });
            }
            return chInfos;
        }

        public bool TryAttach(WallSurfaceChildrenInfo hoInfo)
        {
            // Positions at or beyond either end are rejected, and so are those more than half the
            // thickness plus 0.01 off the centerline.
            Point3D localPos = TransformToLocal(hoInfo.WorldLocation);
            if (localPos.X <= 0 || localPos.X >= Length)
            {
                return false;
            }

            if (Math.Abs(localPos.Y) > Thickness / 2 + 0.01)
            {
                return false;
            }

            // The face is chosen by the Z sign of WallVector × ZAxis. For a wall along +X and an
            // object Z axis of (0,1,0), the product is (0,0,1), which picks face 0.
            Vector3D crossProduct = Vector3D.CrossProduct(WallVector, hoInfo.ZAxis);
            WallSurface surface = (crossProduct.Z > 0) ? Surface(0) : Surface(2);
            surface.AddChild(hoInfo.HomeObject);

            // The object is added first and then placed in that face's frame, with Z flattened to
            // 0.
            Point3D pos = surface.TransformToLocal(hoInfo.WorldLocation);
            pos.Z = 0;
            hoInfo.HomeObject.LocalLocation = pos;
            return true;
        }

        /// <summary>
        /// Moves the given end along the current direction and keeps the other end fixed, whatever
        /// ExtendSide is. Start (0,0), End (3,4) and SetLength(End, 10) put End at (6,8).
        /// </summary>
        public void SetLength(WallJunction wallEnd, double length)
        {
            // This is mainly used by interactive operation so end adjust isn't required
            Vector3D direction = WallVector;
            direction.Normalize();
            direction *= length;
            if (Start == wallEnd)
            {
                Start.LocalLocation = End.LocalLocation - direction;
            }
            else if (End == wallEnd)
            {
                End.LocalLocation = Start.LocalLocation + direction;
            }
            else
            {
                throw new System.ArgumentException("The given wall end is neither the start nor the end of the wall", "wallEnd");
            }
        }

        /// <summary>
        /// Raises the event with null arguments and does nothing when no handler is attached.
        /// </summary>
        public void OnWallFixtureChanged()
        {
            if (WallFixtureChanged != null)
            {
                WallFixtureChanged(this, null);
            }
        }

        /// <summary>
        /// Handlers are not serialized, so a deserialized wall starts with none.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler WallFixtureChanged;

        /// <summary>
        /// Returns a new list with face 0's children first, then face 2's; cap children are not
        /// included.
        /// </summary>
        public IEnumerable<HomeObject> GetSurfacesChildrenObjects()
        {
            var homeObjects = new List<HomeObject>();
            foreach (HomeObject ho in this.Surface(0).Children)
            {
                homeObjects.Add(ho);
            }
            foreach (HomeObject ho in this.Surface(2).Children)
            {
                homeObjects.Add(ho);
            }
            return homeObjects;
        }

        public override string ToString()
        {
            return string.Format("a Wall at ({0}),({1})", Start.ToString(), End.ToString());
        }

        /// <summary>
        /// Raises a notification even when the value does not change.
        /// </summary>
        public bool BindNeighborRooms
        {
            get
            {
                return _bindNeighborRooms;
            }
            set
            {
                _bindNeighborRooms = value;
                NotifyPropertyChanged("BindNeighborRooms");
            }
        }

        /// <summary>
        /// Each wall becomes the line dy·x − dx·y = x0·dy − y0·dx through its start, using
        /// LocalLocation, and MathUtil.SolveEquationGroup solves the pair into xy. Walls
        /// (0,0)→(4,0) and (2,-1)→(2,3) give y = 0 and 4x = 8, so the result is (2,0,0).
        /// </summary>
        public Point3D CrossPoint(Wall wall)
        {
            double[] ab1 = new double[3];
            double[] ab2 = new double[3];
            double[] xy = new double[2];
            Vector3D v1 = WallVector;
            double x, y;
            x = v1.X;
            y = v1.Y;
            Point3D start1 = Start.LocalLocation;
            double x0 = start1.X, y0 = start1.Y;
            ab1[0] = y;
            ab1[1] = -x;
            ab1[2] = x0 * y - y0 * x;
            v1 = wall.WallVector;
            x = v1.X;
            y = v1.Y;
            Point3D start2 = wall.Start.LocalLocation;
            double x1 = start2.X, y1 = start2.Y;
            ab2[0] = y;
            ab2[1] = -x;
            ab2[2] = x1 * y - y1 * x;
            MathUtil.SolveEquationGroup(ab1, ab2, xy);
            return new Point3D(xy[0], xy[1], 0);
        }

        /// <summary>
        /// Holds WallContainer, the parent type that WallHeight and the Parent handler look for.
        /// </summary>
        private static Type[] _parentsAllowed = { typeof(WallContainer) };

        /// <summary>
        /// Static, so it applies to Split on every wall at once.
        /// </summary>
        public static bool SuppressSurfacesChildrenBackup { get; set; }
    }
}
