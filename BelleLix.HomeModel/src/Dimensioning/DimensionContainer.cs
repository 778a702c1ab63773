/*
 * Collects every wall junction and wall in the world, computes their extent from junction
 * locations alone, and then hangs one dimension line group per side beneath this container. Each
 * group is constructed with this container after the bound is set, so it is given the finished
 * bound, junctions and walls. UpdateDimensions is the only method that fills this state. ClearAll
 * empties both lists and removes every child first, so repeated calls replace the groups instead
 * of piling them up. DimensionThickness turns the widths of the four groups into a Thickness.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelleLix.Utilities.Serialization;
using System.Windows.Media.Media3D;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Builds the four dimension line groups around the walls.
    /// </summary>
    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionContainer")]
    [HomeObjectContainer(5)/*5 is the sequence number in RenderingPriorityGroup*/]
    public class DimensionContainer : HomeObject
    {
        #region Private Fields

        /// <summary>
        /// Set only by CalculateBound. It holds the default Rect until the first UpdateDimensions
        /// and is not refreshed when junctions move afterwards.
        /// </summary>
        private Rect _bound;

        /// <summary>
        /// Both lists are cleared and refilled in place rather than replaced, so a list reference
        /// taken from WallJunctions or Walls sees the new contents after each update.
        /// </summary>
        private List<WallJunction> _wjs = new List<WallJunction>();
        private List<Wall> _walls = new List<Wall>();

        /// <summary>
        /// All four are null until the first UpdateDimensions, and new instances replace them on
        /// every call.
        /// </summary>
        private DimensionLineGroupLeft _dimLeft;
        private DimensionLineGroupRight _dimRight;
        private DimensionLineGroupTop _dimTop;
        private DimensionLineGroupBottom _dimBottom;

        #endregion

        #region Public Properties

        public Rect Bound
        {
            get { return _bound; }
        }

        #endregion

        #region Update Dimensions - Interface

        /// <summary>
        /// Rebuilds the junction and wall lists from the whole world, computes the bound, then adds
        /// the four groups; the bound must be computed before groups are created.
        /// </summary>
        public void UpdateDimensions()
        {
            // Without this, a second call would append the same junctions and walls again and add
            // a second set of groups.
            ClearAll();

            // Objects that are neither junctions nor walls are skipped; only the type decides
            // which list an object joins.
            foreach (HomeObject home in this.World.GetBFSIterator())
            {
                if (home is WallJunction)
                {
                    _wjs.Add((WallJunction)home);
                }
                else if (home is Wall)
                {
                    _walls.Add((Wall)home);
                }
            }

            this.CalculateBound();

            // The groups are added in the order left, right, top, bottom.
            _dimLeft = new DimensionLineGroupLeft(this);
            this.AddChild(_dimLeft);
            _dimRight = new DimensionLineGroupRight(this);
            this.AddChild(_dimRight);
            _dimTop = new DimensionLineGroupTop(this);
            this.AddChild(_dimTop);
            _dimBottom = new DimensionLineGroupBottom(this);
            this.AddChild(_dimBottom);

        }

        /// <summary>
        /// With no junctions the infinities stay in place, so the bound is not a finite rectangle.
        /// </summary>
        private void CalculateBound()
        {
            // Example: junctions at (0,0), (4,3) and (2,-1) give minX 0, maxX 4, minY -1, maxY 3,
            // so the bound starts at (0,-1) and is 4 by 4.
            Double minX = double.PositiveInfinity;
            Double maxX = double.NegativeInfinity;
            Double minY = double.PositiveInfinity;
            Double maxY = double.NegativeInfinity;

            foreach (WallJunction wj in _wjs)
            {
                // Only junction locations count, so wall thickness does not widen the bound.
                if (wj.WorldLocation.X < minX) minX = wj.WorldLocation.X;
                if (wj.WorldLocation.X > maxX) maxX = wj.WorldLocation.X;
                if (wj.WorldLocation.Y < minY) minY = wj.WorldLocation.Y;
                if (wj.WorldLocation.Y > maxY) maxY = wj.WorldLocation.Y;
            }

            this._bound = new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        public Thickness DimensionThickness
        {
            get
            {
                // Zero thickness before UpdateDimensions has added any groups.
                if (Children.Count == 0)
                {
                    return new Thickness();
                }
                double lw = _dimLeft.Width;
                double rw = _dimRight.Width;
                double tw = _dimTop.Width;
                double bw = _dimBottom.Width;
                // Thickness takes left, top, right, bottom, so the top width goes second and the
                // right width third.
                return new Thickness(lw, tw, rw, bw);
            }
        }


        public List<WallJunction> WallJunctions
        {
            get { return _wjs; }
        }

        public List<Wall> Walls
        {
            get { return _walls; }
        }

        public DimensionLineGroupLeft DimensionLeft
        {
            get
            {
                return _dimLeft;
            }
        }

        public DimensionLineGroupRight DimensionRight
        {
            get
            {
                return _dimRight;
            }
        }

        public DimensionLineGroupTop DimensionTop
        {
            get
            {
                return _dimTop;
            }
        }

        public DimensionLineGroupBottom DimensionBottom
        {
            get
            {
                return _dimBottom;
            }
        }

        #endregion

        #region Clean up
        private void ClearAll()
        {
            _wjs.Clear();
            _walls.Clear();
            // The loop removes the first child until none remain, and it ends only because
            // RemoveChild shrinks Children.
            while (Children.Count > 0)
            {
                RemoveChild(Children[0]);
            }
        }
        #endregion

        public DimensionContainer()
        {
            
        }

        /// <summary>
        /// World is the only allowed parent type listed.
        /// </summary>
        private static Type[] _parentsAllowed = new Type[]
 				{
 				typeof(World),
 				};
    }
}
