using System;
using System.Collections.Generic;
using System.Linq;
using BelleLix.Utilities.Serialization;
using BelleLix.MathEx;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// The dimension child collection of container.
    /// some dimensions line might be empty use little space in the view.
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineGroupLeft")]
    public class DimensionLineGroupLeft : DimensionLineGroup
    {
        /// <summary>
        /// The overall dimension line  at the whole left side of the floor wall.
        /// </summary>
        private OverallDimensionLineLeft _overallLine;

        /// <summary>
        /// The aperture dimension line about other children objects by parents.
        /// </summary>
        private ApertureDimensionLineLeft _apertureLine;

        /// <summary>
        /// Always created by Populate, so it is never null after construction.
        /// </summary>
        private AxisDimensionLineLeft _axisLine;

        public DimensionLineGroupLeft(DimensionContainer ds)
            : base(ds)
        {
            #region Sort out the relevant Walls and WallJunctions

            // wallset, windowwset (MarkSet)
            List<WallJunction> wjs = DimensionContainer.WallJunctions;
            List<Wall> walls = DimensionContainer.Walls;

            // Add all walls
            foreach (Wall w in walls)
            {
                this.Walls.Add(w);
            }

            // Discard overlapped walls or walls with no ground object
            foreach (Wall w in walls)
            {
                // Only walls running along Y are kept; any non-zero X component removes the wall.
                if (Math.Abs(w.WallVector.X) > double.Epsilon)
                {
                    this.Walls.Remove(w);
                }

                foreach (Wall w2 in walls)
                {
                    // A wall with another wall to its left is dropped, leaving the leftmost walls.
                    if (w != w2 && PartiallyCover(w2, w))
                    {
                        this.Walls.Remove(w);
                        break;
                    }
                }

                // Walls whose surfaces hold no wall fixture have nothing to dimension.
                var subs = from ho in w.GetSurfacesChildrenObjects() where ho is WallFixture select ho;
                if (subs.Count() == 0)
                {
                    this.Walls.Remove(w);
                }
            }

            // Add all wallJunctions
            foreach (WallJunction mark in wjs)
            {
                this.WallJunctions.Add(mark);
            }

            // Discard the wall junction being the endpoint of the left wall
            foreach (WallJunction mark in wjs)
            {
                // Junctions lying to the left of any wall are dropped, leaving those on the left
                // edge.
                foreach (Wall w in walls)
                {
                    if (PartiallyCover(w, mark))
                    {
                        this.WallJunctions.Remove(mark);
                        break;
                    }
                }
            }

            //Handle the ordering of WallJunctions collection on the Y coordinates of the positions
            this.WallJunctions.Sort(delegate(WallJunction lhs, WallJunction rhs)
            { return lhs.WorldLocation.Y.CompareTo(rhs.WorldLocation.Y); });
            #endregion

            // Must run after filtering and sorting, because the child lines read Walls and
            // WallJunctions.
            Populate();
        }

        /// <summary>
        /// Indicates the interrelationship  of the two walls' partially coverage
        /// </summary>
        /// <param name="wall">The wall used to determine the partially coverage relationship</param>
        /// <param name="wall2">The left wall of the  parameter  wall</param> 
        private bool PartiallyCover(Wall wall, Wall wall2)
        {
            LineSeg lineSeg1 = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
            LineSeg lineSeg2 = new LineSeg(wall2.Start.WorldLocation.ToPoint(), wall2.End.WorldLocation.ToPoint());
            return lineSeg1.IsLeftOf(lineSeg2);
        }

        /// <summary>
        /// Indicates the interrelationship  of the wall and wall junction's partially coverage
        /// </summary>
        /// <param name="wall">The wall used to determine the partially coverage relationship</param>
        /// <param name="wj">The left wall junction of the  parameter  wall</param> 
        private bool PartiallyCover(Wall wall, WallJunction wj)
        {
            LineSeg lineSeg1 = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
            return lineSeg1.IsLeftOf(wj.WorldLocation.ToPoint());
        }

        /// <summary>
        /// the overall dimension line
        /// </summary>
        public OverallDimensionLineLeft OverallLine
        {
            get { return _overallLine; }
        }

        /// <summary>
        /// the aperture line
        /// </summary>
        public ApertureDimensionLineLeft ApertureLine
        {
            get { return _apertureLine; }
        }

        public AxisDimensionLineLeft AxisLine
        {
            get { return _axisLine; }
        }

        /// <summary>
        /// Populate all childen.
        /// </summary>
        public override void Populate()
        {
            // The group sits one Padding to the left of the container bounds.
            Position = DimensionContainer.Bound.Location.X - Padding;
            //apertureline dimension line
            if (this.Walls.Count > 0)
            {
                // With no kept walls, ApertureLine stays null.
                _apertureLine = new ApertureDimensionLineLeft(this);
                AddChild(_apertureLine);
            }

            //axisline dimension line
            _axisLine = new AxisDimensionLineLeft(this);
            AddChild(_axisLine);

            //overall dimension line
            if (this.WallJunctions.Count > 2)
            {
                // The overall line is added only when more than two junctions remain, so
                // OverallLine may be null.
                _overallLine = new OverallDimensionLineLeft(this);
                AddChild(_overallLine);
            }
        }

        public override double Width
        {
            get
            {
				// Contains is called with a null OverallLine when no overall line was made, and
				// then returns false.
				if (Children.Contains(OverallLine))
				    return 2.5;
				return 2;
            }
        }
    }
}
