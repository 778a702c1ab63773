using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// A corner where walls start or end. Its walls are listed in WallEnds; WallSequence orders
    /// them around the junction, which is how a wall surface finds the next one of its room.
    /// </summary>
    [Serializable]
    public class WallJunction : HomeObject
    {
        /// <summary>
        /// AdjustLocation makes a wall horizontal or vertical when it is within this angle of it.
        /// </summary>
        private const double SnapAngle = 5;

        private readonly List<Wall> _wallEnds = new List<Wall>();
        [NonSerialized]
        private List<Wall> _wallSequence;
        /// <summary>
        /// Not serialized, like the ExtendSide of the wall that sets it.
        /// </summary>
        [NonSerialized]
        private Wall _extensionWall;

        public WallJunction(Point3D location)
        {
            LocalLocation = location;
        }

        /// <summary>
        /// While set, RefreshWallJunction does nothing (WallContainer.SplitWalls rebuilds the walls
        /// first and refreshes all junctions once afterwards).
        /// </summary>
        public static bool SuppressWallJunctionRefreshing { get; set; }

        /// <summary>
        /// While set, WallSequence keeps its last order: junctions moved together do not change it.
        /// </summary>
        public static bool SuppressUpdateWallSequence { get; set; }

        /// <summary>
        /// The walls that start or end here; Wall keeps it up to date.
        /// </summary>
        public List<Wall> WallEnds
        {
            get { return _wallEnds; }
        }

        /// <summary>
        /// The walls of WallEnds in counter-clockwise order of the direction they leave the
        /// junction in, starting from +X.
        /// </summary>
        public List<Wall> WallSequence
        {
            get
            {
                if (_wallSequence == null || !SuppressUpdateWallSequence)
                {
                    _wallSequence = WallEnds.OrderBy(w => MathUtil.AdjustAngleTo0_2PI(w.GetAngleByJunction(this))).ToList();
                }
                return _wallSequence;
            }
        }

        /// <summary>
        /// The wall whose length changes move this junction; it raises "ExtensionWall".
        /// </summary>
        public Wall ExtensionWall
        {
            get { return _extensionWall; }
            set
            {
                _extensionWall = value;
                NotifyPropertyChanged("ExtensionWall");
            }
        }

        /// <summary>
        /// The wall after the given one in WallSequence (counter-clockwise), wrapping around. A wall
        /// that is not (or no longer) here is its own neighbour, so the surfaces of a removed wall
        /// no longer chain into a room (RoomContainer.UpdateRooms drops such rooms).
        /// </summary>
        public Wall GetNextWall(Wall wall)
        {
            List<Wall> sequence = WallSequence;
            int index = sequence.IndexOf(wall);
            return index < 0 ? wall : sequence[(index + 1) % sequence.Count];
        }

        /// <summary>
        /// The wall before the given one in WallSequence (clockwise), wrapping around; a lone wall,
        /// or one not here, is its own neighbour.
        /// </summary>
        public Wall GetPreviousWall(Wall wall)
        {
            List<Wall> sequence = WallSequence;
            int index = sequence.IndexOf(wall);
            return index < 0 ? wall : sequence[(index + sequence.Count - 1) % sequence.Count];
        }

        /// <summary>
        /// Welds target into this junction: its walls are moved here, a wall between the two (or
        /// one that would double a wall already here) is removed, and target leaves its container.
        /// </summary>
        public void TargetWeld(WallJunction target)
        {
            if (target == this)
            {
                return;
            }
            foreach (Wall wall in target.WallEnds.ToList())
            {
                WallJunction other = wall.GetTheOtherJunction(target);
                if (other == this || WallEnds.Any(w => w.GetTheOtherJunction(this) == other))
                {
                    wall.Remove();
                }
                else
                {
                    wall.ReplaceEnd(target, this);
                }
            }
            target.Remove();
        }

        /// <summary>
        /// Welds into this junction the nearest other one that is too close to it (see
        /// WallJunctionContainer.FindNearestWallJunction); true when it did.
        /// </summary>
        public bool RefreshWallJunction()
        {
            WallJunctionContainer container = Parent as WallJunctionContainer;
            if (SuppressWallJunctionRefreshing || container == null)
            {
                return false;
            }
            WallJunction nearest = container.FindNearestWallJunction(LocalLocation, this);
            if (nearest == null)
            {
                return false;
            }
            TargetWeld(nearest);
            return true;
        }

        /// <summary>
        /// Angle snap of a dragged junction: each wall here that runs within SnapAngle of horizontal
        /// or vertical is made exactly so.
        /// </summary>
        public void AdjustLocation()
        {
            Point3D location = LocalLocation;
            double tolerance = Math.Tan(MathUtil.DegreesToRadians(SnapAngle));
            foreach (Wall wall in WallEnds)
            {
                Point3D other = wall.GetTheOtherJunction(this).LocalLocation;
                double dx = Math.Abs(location.X - other.X);
                double dy = Math.Abs(location.Y - other.Y);
                if (dy <= dx * tolerance)
                {
                    location.Y = other.Y;
                }
                else if (dx <= dy * tolerance)
                {
                    location.X = other.X;
                }
            }
            LocalLocation = location;
        }

        /// <summary>
        /// Angle snap of the free end of a wall being drawn: the wall is made horizontal or
        /// vertical, whichever is nearer.
        /// </summary>
        public void AdjustLocationStrictly()
        {
            if (WallEnds.Count == 0)
            {
                return;
            }
            Point3D other = WallEnds[0].GetTheOtherJunction(this).LocalLocation;
            Point location = MathUtil.AdjustOrtho(other.ToPoint(), LocalLocation.ToPoint());
            LocalLocation = new Point3D(location.X, location.Y, LocalLocation.Z);
        }

        /// <summary>
        /// The junction's point in the world, as an empty rectangle.
        /// </summary>
        public override Rect Bounds2D
        {
            get { return new Rect(WorldLocation.ToPoint(), new Size()); }
        }

        /// <summary>
        /// A junction is dragged to move the ends of its walls.
        /// </summary>
        public override bool CanDrag
        {
            get { return true; }
        }

        private static Type[] _parentsAllowed = { typeof(WallJunctionContainer) };
    }
}
