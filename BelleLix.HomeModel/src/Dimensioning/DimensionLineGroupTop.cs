using System;
using System.Collections.Generic;
using System.Linq;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Top dimension lines of a DimensionContainer, mirroring the bottom group: one line for
    /// apertures and one for axes (the top has no overall line).
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineGroupTop")]
    public class DimensionLineGroupTop : DimensionLineGroup
    {
        public DimensionLineGroupTop(DimensionContainer ds)
            : base(ds)
        {
            List<WallJunction> wjs = DimensionContainer.WallJunctions;
            List<Wall> walls = DimensionContainer.Walls;

            foreach (Wall wall in walls)
            {
                Walls.Add(wall);
            }

            // Kept: horizontal walls with no other wall above them that hold a wall fixture.
            foreach (Wall wall in walls)
            {
                if (Math.Abs(wall.WallVector.Y) > Double.Epsilon)
                {
                    Walls.Remove(wall);
                }

                foreach (Wall wall2 in walls)
                {
                    if (wall != wall2 && PartiallyCover(wall2, wall))
                    {
                        Walls.Remove(wall);
                        break;
                    }
                }

                if (!wall.GetSurfacesChildrenObjects().Any(ho => ho is WallFixture))
                {
                    Walls.Remove(wall);
                }
            }

            foreach (WallJunction wj in wjs)
            {
                WallJunctions.Add(wj);
            }

            // Junctions lying above some wall are not on the top edge.
            foreach (WallJunction wj in wjs)
            {
                foreach (Wall wall in walls)
                {
                    if (PartiallyCover(wall, wj))
                    {
                        WallJunctions.Remove(wj);
                        break;
                    }
                }
            }

            WallJunctions.Sort((lhs, rhs) => lhs.WorldLocation.X.CompareTo(rhs.WorldLocation.X));

            Populate();
        }

        /// <summary>
        /// Whether wall lies above wall2.
        /// </summary>
        private bool PartiallyCover(Wall wall, Wall wall2)
        {
            LineSeg lsFirst = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
            LineSeg lsSecond = new LineSeg(wall2.Start.WorldLocation.ToPoint(), wall2.End.WorldLocation.ToPoint());
            return lsFirst.IsTopOf(lsSecond);
        }

        private bool PartiallyCover(Wall wall, WallJunction wj)
        {
            LineSeg lsFirst = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
            return lsFirst.IsTopOf(wj.WorldLocation.ToPoint());
        }

        /// <summary>
        /// The group sits Padding above the container bound; the aperture line is added only when
        /// walls remain.
        /// </summary>
        public override void Populate()
        {
            Position = DimensionContainer.Bound.Location.Y + DimensionContainer.Bound.Size.Height + Padding;

            if (Walls.Count > 0)
            {
                AddChild(new ApertureDimensionLineTop(this));
            }

            AddChild(new AxisDimensionLineTop(this));
        }

        /// <summary>
        /// Without an overall line the width is a fixed 2, as on the right.
        /// </summary>
        public override double Width
        {
            get { return 2; }
        }
    }
}
