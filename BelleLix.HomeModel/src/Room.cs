/*
 * Models a room as a closed loop of wall surfaces. It derives the room's outline polygon and area
 * from the walls' junctions, and keeps a floor and a ceiling child in step with that outline. The
 * constructor walks the NextSurface chain from one surface until it reaches that surface again,
 * marking each surface with this room and appending wall end points. Update repeats the same point
 * building over the stored Surfaces list when walls move. Area comes from PolygonHelper over the
 * contour, and then the floor and ceiling contours are rebuilt from it. The room listens to the
 * world's wall container so the ceiling follows the wall height: it hooks when World changes and
 * unhooks in Remove and Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    [Serializable ()]
    public class Room : HomeObject
    {
        /// <summary>
        /// InteractiveRemove treats a neighbor room whose Area is below this value as negligible,
        /// so the wall shared with it is removed along with this room.
        /// </summary>
        public const double MinimalArea = 0.1;
        /// <summary>
        /// Outline points in world coordinates, one per corner, filled by AddPointsIntoShape; the
        /// closing point that repeats the first one is dropped after each build.
        /// </summary>
        private Collection<Point3D> _contour;
        /// <summary>
        /// Bounding surfaces in walk order; Update rebuilds the contour in this order, and
        /// ValidateRoomSurfaces checks that it matches the NextSurface chain.
        /// </summary>
        public List<WallSurface> Surfaces = new List<WallSurface>();
        /// <summary>
        /// Created in BuildRoomSurfaces, so it stays null until the constructor has finished.
        /// </summary>
        private RoomSurface _floor;
        private Ceiling _ceiling;
        // The wall container this room listens to for WallHeight; not serialized, as its event is not.
        [NonSerialized]
        private WallContainer _wallContainer;
        /// <summary>
        /// Update refills this collection in place and then raises "Contour" itself, because it
        /// never goes through this setter.
        /// </summary>
        public Collection<Point3D> Contour
        {
            get
            {
                return _contour;
            }
            set
            {
                _contour = value;
                NotifyPropertyChanged("Contour");
            }
        }
        public RoomSurface Floor
        {
            get
            {
                return _floor;
            }
        }
        public Ceiling Ceiling
        {
            get
            {
                return _ceiling;
            }
        }
        /// <summary>
        /// When a room is removed, we have to clear the reference from its boundary surfaces and
        /// stop listening to the wall container.
        /// </summary>
        public override void Remove()
        {
            foreach (WallSurface ws in Surfaces)
            {
                ws.Room = null;
            }
            // Unhooking before base.Remove means the wall container stops calling
            // WallContainer_PropertyChanged on a room that is gone.
            UnhookWallContainer();
            base.Remove();
        }

        /// <summary>
        /// When a room is removed, we have to clear the reference from its boundary surfaces and
        /// stop listening to the wall container.
        /// </summary>
        public override void Cleanup()
        {
            foreach (WallSurface ws in Surfaces)
            {
                ws.Room = null;
            }
            // Unlike Remove, Cleanup also empties Surfaces, so the room no longer holds its wall
            // surfaces.
            Surfaces.Clear();
            UnhookWallContainer();
            base.Cleanup();
        }

        /// <summary>
        /// Must run after Contour and Area are set, because UpdateRoomSurfaces copies both; it
        /// reads World.WallContainer, so World must be non-null here.
        /// </summary>
        private void BuildRoomSurfaces()
        {
            _floor = new Floor(this);
            _ceiling = new Ceiling(this);
            _ceiling.LocalLocation = new Point3D(0, 0, this.World.WallContainer.WallHeight);
            this.AddChild(_floor);
            this.AddChild(_ceiling);
            UpdateRoomSurfaces();
        }

        /// <summary>
        /// The floor takes the contour as it is. The ceiling gets the points in reverse order with
        /// Y negated and Z set to 0; its height comes from LocalLocation instead. For example,
        /// (0,0),(4,0),(4,3) becomes (4,-3),(4,0),(0,0). Mirroring Y flips the turning sense and
        /// reversing the order flips it back, so the ceiling keeps the floor's winding within its
        /// mirrored frame.
        /// </summary>
        private void UpdateRoomSurfaces()
        {
            _floor.Area = Area;
            _floor.Contour = Contour;
            _floor.Update();
            _ceiling.Contour.Clear();
            for (int i = Contour.Count - 1; i >= 0; --i)
            {
                _ceiling.Contour.Add(new Point3D(Contour[i].X, -Contour[i].Y, 0));
            }
            _ceiling.Area = Area;
            _ceiling.Update();
        }

        /// <summary>
        /// Returns true only when Surfaces[0], Surfaces[1], ... follow each other through
        /// NextSurface, each one names this room, and the last links back to Surfaces[0]. For
        /// A,B,C: A.Next is B, B.Next is C, C.Room is this, and C.Next is A. An empty list throws
        /// when Surfaces[0] is read.
        /// </summary>
        public bool ValidateRoomSurfaces()
        {
            var ws = Surfaces[0];
            for (int i = 1; i < Surfaces.Count; ++i)
            {
                if (ws.NextSurface == Surfaces[i] && ws.Room == this)
                {
                    ws = ws.NextSurface;
                }
                else
                {
                    return false;
                }
            }

            // The loop checks Room only on surfaces it steps away from, so the last surface in the
            // chain is checked here.
            if (ws.Room != this)
            {
                return false;
            }

            if (ws.NextSurface != Surfaces[0])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The area of the room.
        /// </summary>
        public double Area
        {
            get;
            private set;
        }

        public override CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, CoordinateSystem coord)
        {
            // The floor and ceiling keep their own coordinate system and ignore the proposed
            // coord; every other child goes through the base rule.
            if (child == _floor || child == _ceiling)
            {
                return child.LocalCoordinateSystem;
            }
            return base.AdjustChildCoordinateSystem(child, coord);
        }

        protected override void HomeObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "World":
                    HookWallContainer();
                    break;
            }
        }

        /// <summary>
        /// Unhooking first keeps a repeated World change from subscribing twice. The container is
        /// stored so that unhooking reaches the same instance later. A synthetic WallHeight event
        /// then puts the ceiling at the current height right away.
        /// </summary>
        private void HookWallContainer()
        {
            UnhookWallContainer();
            if (this.World == null)
            {
                return;
            }
            _wallContainer = this.World.WallContainer;
            this.World.WallContainer.PropertyChanged += WallContainer_PropertyChanged;
            WallContainer_PropertyChanged(this.World.WallContainer, new PropertyChangedEventArgs("WallHeight"));
        }

        private void UnhookWallContainer()
        {
            if (_wallContainer != null)
            {
                _wallContainer.PropertyChanged -= WallContainer_PropertyChanged;
                _wallContainer = null;
            }
        }

        void WallContainer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WallHeight":
                    // The World hook can run before BuildRoomSurfaces has made the ceiling; in
                    // that case BuildRoomSurfaces sets the height itself.
                    if (Ceiling == null)
                    {
                        return;
                    }
                    WallContainer wc = (WallContainer)sender;
                    Ceiling.LocalLocation = new Point3D(0, 0, wc.WallHeight);
                    break;
            }
        }

        /// <summary>
        /// Create an enclosed room.
        /// startSurface specifies the start of the sequence of surfaces to be put into the routine.
        /// </summary>
        /// <param name="startSurface"></param>
        public Room(WallSurface startSurface)
        {
            Contour = new Collection<Point3D>();
            // BuildRoomSurfaces reads the wall height through World, so World is set before the
            // walk.
            World = startSurface.World;
            WallSurface current = startSurface;
            do
            {
                AddSurface(current);
                WallSurface nextSurface = current.NextSurface;
                current = nextSurface;
            } while (current != startSurface);

            // Remove the last point which has a pair in begining
            if (Contour.Count > 0)
            {
                // For a rectangle of four walls, the walk yields p0,p1,p2,p3,p0, because each wall
                // after the first adds only its end point; dropping the repeated p0 leaves four
                // corners.
                Contour.RemoveAt(Contour.Count - 1);
            }

            // The area comes before the floor and ceiling are built, because both copy Area.
            CalculateArea();
            BuildRoomSurfaces();
        }

        private void CalculateArea()
        {
            PolygonHelper ph = new PolygonHelper(Contour);
            Area = ph.Area;
            CalculateInsideSurfaceArea();
        }

        public bool IsPointInside(Point3D point)
        {
            PolygonHelper ph = new PolygonHelper(Contour);
            return ph.IsPointInside(point);
        }

        /// <summary>
        /// Wall.Surface(0) lies at +halfThickness, on the left of Start→End. If the surface is the
        /// left face as seen from Start, points go start→end; otherwise they go end→start. This
        /// keeps the room, which the surface faces, on the left of every edge, so the contour runs
        /// counterclockwise with Y up. The surface's Parent must be a Wall.
        /// </summary>
        public void AddSurface(WallSurface surface)
        {
            surface.Room = this;
            Wall wall = (Wall)surface.Parent;
            WallJunction start = wall.Start;
            WallJunction end = wall.End;
            Side side = wall.GetSideOfSurface(start, surface);
            if (side == Side.Left)
            {
                AddPointsIntoShape(start.WorldLocation, end.WorldLocation);
            }
            else
            {
                AddPointsIntoShape(end.WorldLocation, start.WorldLocation);
            }

            Surfaces.Add(surface);
        }

        /// <summary>
        /// Only the first call of a build adds the from point. Later calls add just the to point,
        /// because consecutive walls share the junction between them.
        /// </summary>
        private void AddPointsIntoShape(Point3D from, Point3D to)
        {
            if (Contour.Count == 0)
            {
                Contour.Add(from);
            }
            Contour.Add(to);
        }

        /// <summary>
        /// Rebuilds from the stored Surfaces list, not by walking NextSurface, so it depends on the
        /// list order; it also re-marks every surface with this room. While the static
        /// SuppressRoomUpdate is true, every room skips this.
        /// </summary>
        public void Update()
        {
            if (SuppressRoomUpdate)
            {
                return;
            }
            if (Contour == null || Surfaces == null)
            {
                return;
            }
            Contour.Clear();
            for (int i = 0; i < Surfaces.Count; ++i)
            {
                WallSurface surface = Surfaces[i];
                Wall wall = (Wall)surface.Parent;
                WallJunction start = wall.Start;
                WallJunction end = wall.End;
                surface.Room = this;
                Side side = wall.GetSideOfSurface(start, surface);
                if (side == Side.Left)
                {
                    AddPointsIntoShape(start.WorldLocation, end.WorldLocation);
                }
                else
                {
                    AddPointsIntoShape(end.WorldLocation, start.WorldLocation);
                }
            }

            // Remove the last point which has a pair in begining
            if (Contour.Count > 0)
            {
                Contour.RemoveAt(Contour.Count - 1);
            }

            CalculateArea();
            UpdateRoomSurfaces();
            NotifyPropertyChanged("Contour");
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled only into DEBUG
        /// builds. It moves the first corner 2 units toward -X.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void TestShape()
        {
            Contour[0] = new Point3D(Contour[0].X - 2, Contour[0].Y, Contour[0].Z);
            NotifyPropertyChanged("Contour");
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void DumpRoom()
        {
            foreach (Point3D p in Contour)
            {
            }
        }

        /// <summary>
        /// When a room is removed interactively, we also want to remove the surrounding walls.
        /// There may be many walls which form small rooms whose areas are small.
        /// We want to remove these walls as long as the area of their surrounding room is small.
        /// </summary>
        public override void InteractiveRemove()
        {
            List<Wall> surroundingWalls = new List<Wall>();
            foreach (WallSurface ws in Surfaces)
            {
                Wall wall = ws.Wall;
                WallSurface oppSurface = wall.GetOppositeSurface(ws);
                Room neighborRoom = oppSurface.Room;
                if ((neighborRoom == null) || (neighborRoom.Area < MinimalArea))
                {
                    surroundingWalls.Add(wall);
                }
            }

            foreach (Wall wall in surroundingWalls)
            {
                wall.Remove();
            }

            RoomContainer roomContainer = (RoomContainer)Parent;
            roomContainer.UpdateRooms();
        }

        // calculate the free area that the user can layout floor&wall tiles
        public double CalculateInsideSurfaceArea()
        {
            double total = 0, wallProductsArea = 0, surfaceProductsArea = 0;
            foreach (WallSurface ws in Surfaces)
            {
                HomeObject wall = ws.Parent;
                if (wall != null)
                {
                    foreach (HomeObject o in wall.Children)
                    {
                        if (o is HomeProduct)
                        {
                            var product = (HomeProduct)o;
                            wallProductsArea += product.Bounds2D.Width * product.Bounds2D.Height;
                        }
                    }
                }
            }
            foreach (WallSurface ws in Surfaces)
            {
                foreach (HomeObject o in ws.Children)
                {
                    if (o is HomeProduct)
                    {
                        if (o is HomeMaterial)
                        {
                            total += ws.Size.Width * ws.Size.Height;
                        }
                        else
                        {
                            var product = (HomeProduct)o;
                            surfaceProductsArea += product.Bounds2D.Width * product.Bounds2D.Height;
                        }
                    }
                }
            }
            return total - wallProductsArea - surfaceProductsArea;
        }

        /// <summary>
        /// Returns null when Contour is null; otherwise the text ends with a trailing comma after
        /// the last point.
        /// </summary>
        public override string ToString()
        {
            if (Contour == null)
            {
                return null;
            }
            var sb = new System.Text.StringBuilder();
            sb.Append("a Room at ");
            foreach (var p in Contour)
            {
                sb.Append(string.Format("({0}),", p.ToString()));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Static, so it applies to every Room instance at once.
        /// </summary>
        public static bool SuppressRoomUpdate { get; set; }

        /// <summary>
        /// Holds RoomContainer, the type InteractiveRemove casts Parent to.
        /// </summary>
        private static Type[] _parentsAllowed = { typeof(RoomContainer) };
    }
}
