/*
 * Builds the bottom group of dimension lines for a DimensionContainer. The constructor copies the
 * container's walls and junctions, drops walls that do not run along the X axis, are covered by
 * another wall or hold no WallFixture, drops junctions lying on a wall, and sorts the rest by X.
 * Populate then adds the aperture, axis and overall lines according to what survived, and Width
 * reads that outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineGroupBottom")]
    public class DimensionLineGroupBottom : DimensionLineGroup
    {
        private OverallDimensionLineBottom _overallLine;

        public OverallDimensionLineBottom OverallLine
        {
            get { return _overallLine; }
        }

        private ApertureDimensionLineBottom _apertureLine;

        public ApertureDimensionLineBottom ApertureLine
        {
            get { return _apertureLine; }
        }

        private AxisDimensionLineBottom _axisLine;

        public AxisDimensionLineBottom AxisLine
        {
            get { return _axisLine; }
        }

        public DimensionLineGroupBottom(DimensionContainer ds)
            : base(ds)
        {
            // The filters below read these container lists, not the group's own. So a wall already
            // dropped for one reason still counts when covering another, and removing from Walls
            // does not touch the list being looped over.
            List<WallJunction> wjs = DimensionContainer.WallJunctions;
            List<Wall> walls = DimensionContainer.Walls;

            //实始化wallGroups
            foreach (Wall wall in walls)
            {
                Walls.Add(wall);
            }

            //筛除一批要去掉的墙体，把重合的，短的之类的去掉
            foreach (Wall wall in walls)
            {
                //“端线”不显示
                if (Math.Abs(wall.WallVector.Y) > Double.Epsilon)
                {
                    Walls.Remove(wall);//否需要计算尺寸的
                }

                //被其它的墙包含了的也去掉
                foreach (Wall wall2 in walls)
                {
                    // The arguments are swapped relative to the helper's parameter order: wall2's
                    // segment is tested with IsBottomOf against this wall's. The first hit drops
                    // the wall.
                    if (wall != wall2
                     && PartiallyCover(wall2, wall))
                    {
                        Walls.Remove(wall);
                        break;
                    }
                }

                //判断墙两边有没有产品
                var productChildren = wall.GetSurfacesChildrenObjects();
                var positionableChildren = from ho in productChildren
                                           where ho is WallFixture
                                           select ho;

                // A wall with no WallFixture among its surface children has nothing to dimension
                // and is dropped.
                if (positionableChildren.Count() == 0)
                {
                    Walls.Remove(wall);
                }
            }

            //初始化WallJunctions
            foreach (WallJunction wj in wjs)
            {
                WallJunctions.Add(wj);
            }

            //筛除接点
            //把同一直线的两个墙中间的节点去掉
            foreach (WallJunction wj in wjs)
            {
                foreach (Wall wall in walls)
                {
                    // Junctions are tested against every container wall, including walls filtered
                    // out above.
                    if (PartiallyCover(wall, wj))
                    {
                        WallJunctions.Remove(wj);
                        break;
                    }
                }
            }

            // Sorted by ascending world X, e.g. junctions at 300, 0 and 150 come out as 0, 150,
            // 300.
            WallJunctions.Sort(delegate(WallJunction lhs, WallJunction rhs)
            {
                return lhs.WorldLocation.X.CompareTo(rhs.WorldLocation.X);
            });

            Populate();
        }

        /// <summary>
        /// wall2能否覆盖wall
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="wall2"></param>
        /// <returns></returns>
        private bool PartiallyCover(Wall wall, Wall wall2)
        {
            //针对x轴的情况，y方不用考虑
            LineSeg lsFirst = new LineSeg(wall.Start.WorldLocation.ToPoint(),
                wall.End.WorldLocation.ToPoint());
            LineSeg lsSecond = new LineSeg(wall2.Start.WorldLocation.ToPoint(),
                wall2.End.WorldLocation.ToPoint());

            return lsFirst.IsBottomOf(lsSecond);
        }

        /// <summary>
        /// 同一直线上的两个墙间的节点
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="wj"></param>
        /// <returns></returns>
        private bool PartiallyCover(Wall wall, WallJunction wj)
        {
            LineSeg lsFirst = new LineSeg(wall.Start.WorldLocation.ToPoint(),
                wall.End.WorldLocation.ToPoint());

            return lsFirst.IsBottomOf(wj.WorldLocation.ToPoint());
        }

        public override void Populate()
        {
            //与Side的保持50厘米间距
            Position = DimensionContainer.Bound.Location.Y - Padding;

            //如果没有Wall，不需要尺寸
            if (Walls.Count > 0)
            {
                // There is no aperture line unless a wall remains. The axis line is always added.
                _apertureLine = new ApertureDimensionLineBottom(this);
                AddChild(_apertureLine);
            }

            _axisLine = new AxisDimensionLineBottom(this);
            AddChild(_axisLine);

            // An overall line needs at least three junctions. With two or fewer, none is added and
            // OverallLine stays null.
            if (WallJunctions.Count > 2)
            {
                _overallLine = new OverallDimensionLineBottom(this);
                AddChild(_overallLine);
            }
        }


        public override double Width
        {
            get
            {
                // This is false while no overall line was created, giving 2. With the overall line
                // present the group is 2.5 wide.
                if (Children.Contains(OverallLine))
                {
                    return 2.5;
                }
                else
                {
                    return 2;
                }
            }
        }
    }
}
