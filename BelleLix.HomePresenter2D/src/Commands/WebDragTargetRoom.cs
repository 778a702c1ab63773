/*
 * Turns a dropped web drag payload into walls in the world. Execute pulls a JSON list of [x, y]
 * pairs from the command and shifts every point so that the first one lands on the drop location.
 * It then builds one wall when there are exactly two points, or a closed loop of walls otherwise,
 * and records a history step. The junctions and the translated points stay in fields, so
 * UpdateRoomLocation can move the junctions later; it needs Execute to have run first.
 */
using System.Collections.Generic;
using System.Linq;

using System.Windows;

using BelleLix.HomeModel;

using BelleLix.Utilities.Parsers;
using Newtonsoft.Json;

namespace BelleLix.HomePresenter2D.Commands
{
    public class WebDragTargetRoom : WebDragTarget
    {
        /// <summary>
        /// After Execute this holds the translated points, because GenerateRoom and GenerateWall
        /// overwrite the parsed list in place.
        /// </summary>
        private List<Point> _points;
        private List<WallJunction> _wallJunctions;
        private List<Wall> _walls;

        List<Point> _newPoints;
        private WallContainer _wallContainer;

        public WebDragTargetRoom(World world)
            : base(world)
        {

        }

        /// <summary>
        /// Example: the payload [[0,0],[2,0],[2,3]] dropped at (5,5) gives the offset (5,5) and
        /// junctions at (5,5), (7,5) and (7,8), joined by three walls. An empty list is not treated
        /// as a wall, and GenerateRoom then fails when it reads points[0].
        /// </summary>
        public override void Execute(string commandString, Point location)
        {
            string handleString = StringParser.GetHandleString(commandString);
            _points = Parse(handleString);

            bool isWall = _points.Count == 2;
            if (isWall)
            {
                Wall wall = GenerateWall(_points, location);
                AddWallTransaction(wall);
            }
            else
            {
                GenerateRoom(_points, location);
                AddTransaction();
            }
        }

        /// <summary>
        /// Each inner array must hold at least two numbers, and only the first two are read, as X
        /// and Y.
        /// </summary>
        private List<Point> Parse(string handleString)
        {
            List<double[]> doubles = JsonConvert.DeserializeObject<List<double[]>>(handleString);
            var points =
                doubles.Select(p => new Point(p[0],p[1]));

            return points.ToList();
        }

        /// <summary>
        /// A container set here replaces World.WallContainer for GenerateRoom and AddTransaction.
        /// When none is set, reads fall back to the world's container.
        /// </summary>
        public WallContainer WallContainer
        {
            get
            {
                return _wallContainer ?? World.WallContainer;
            }
            set
            {
                _wallContainer = value;
            }
        }

        public WallJunctionContainer WallJunctionContainer
        {
            get { return World.WallJunctionContainer; }
        }

        /// <summary>
        /// Creates one junction per point and a wall between each consecutive pair. A closing wall
        /// then runs from the last junction back to the first, so n points give n walls.
        /// </summary>
        private void GenerateRoom(List<Point> points, Point location)
        {
            this._wallJunctions = new List<WallJunction>();
            this._walls = new List<Wall>();

            Vector translateVector = GetTranslateVector(points[0], location);

            for (int index = 0; index < points.Count; ++index)
            {
                Point newPoint = points[index] + translateVector;
                points[index] = newPoint;

                WallJunction wj = WallJunctionContainer.CreateWallJunction(newPoint.ToPoint3D());
                this._wallJunctions.Add(wj);
            }

            for (int index = 0; index < this._wallJunctions.Count - 1; ++index)
            {
                Wall wall = this.WallContainer.CreateWall(this._wallJunctions[index], this._wallJunctions[index + 1]);
                this._walls.Add(wall);
            }

            Wall lastWall = this.WallContainer.CreateWall(this._wallJunctions[this._wallJunctions.Count - 1], this._wallJunctions[0]);
            this._walls.Add(lastWall);
        }

        /// <summary>
        /// Runs after GenerateRoom. SplitWalls and UpdateRooms act on the world's whole containers,
        /// not just on the new walls, before the history is recorded.
        /// </summary>
        private void AddTransaction()
        {
            WallContainer.SplitWalls();
            World.RoomContainer.UpdateRooms();
            HomeDesign.Instance.TransactionHistory.Record();
        }

        private Vector GetTranslateVector(Point original, Point newPoint)
        {
            return newPoint - original;
        }

        /// <summary>
        /// Offsets each stored point by the vector and moves the junction at the same index there.
        /// _points is not updated, so each call measures from the drop position: calling with (1,0)
        /// and then (2,0) leaves the junction dropped at (5,5) at (7,5).
        /// </summary>
        public void UpdateRoomLocation(Vector vector)
        {
            _newPoints = new List<Point>();
            for (int i = 0; i < _points.Count; i++)
            {
                Point newPoint = _points[i] + vector;
                _newPoints.Add(newPoint);
            }

            for (int i = 0; i < _wallJunctions.Count; i++)
            {
                _wallJunctions[i].LocalLocation = _newPoints[i].ToPoint3D();
            }
        }

        /// <summary>
        /// Applies the same translation as GenerateRoom but creates through World's containers
        /// directly, so a WallContainer set on this command is not used here. Only the first two
        /// junctions form the wall.
        /// </summary>
        public Wall GenerateWall(List<Point> points, Point location)
        {
            this._wallJunctions = new List<WallJunction>();
            this._walls = new List<Wall>();

            Vector translateVector = GetTranslateVector(points[0], location);

            for (int index = 0; index < points.Count; ++index)
            {
                Point newPoint = points[index] + translateVector;
                points[index] = newPoint;
                WallJunction wj = World.WallJunctionContainer.CreateWallJunction(newPoint.ToPoint3D());
                this._wallJunctions.Add(wj);
            }

            Wall wall = World.WallContainer.CreateWall(_wallJunctions[0], _wallJunctions[1]);
            this._walls.Add(wall);


            return wall;
        }

        /// <summary>
        /// Unlike AddTransaction, this makes no SplitWalls call. The wall is marked non-momentary
        /// before the history step is recorded.
        /// </summary>
        private void AddWallTransaction(Wall wall)
        {

            World.RoomContainer.UpdateRooms();
            wall.IsMomentary = false;
            HomeDesign.Instance.TransactionHistory.Record();
        }
    }
}
