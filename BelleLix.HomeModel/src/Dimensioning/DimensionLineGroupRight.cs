using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
	/// <summary>
	/// The dimension child collection of container.
	/// some dimensions line might be empty use little space in the view.
	/// </summary>
	[Serializable, DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineGroupRight")]
	public class DimensionLineGroupRight : DimensionLineGroup
	{
		/// <summary>
		/// The aperture dimension line about other children objects by parents.
		/// </summary>
		private ApertureDimensionLineRight _apertureLine;

		/// <summary>
		/// Always created by Populate, so after construction it is never null, unlike the aperture
		/// line.
		/// </summary>
		private AxisDimensionLineRight _axisLine;

		public DimensionLineGroupRight(DimensionContainer ds)
			: base(ds)
		{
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
				// Any wall with a non-zero X component is dropped, so only walls running along Y
				// are kept for this side.
				if (Math.Abs(w.WallVector.X) > double.Epsilon)
				{
					this.Walls.Remove(w);
				}

				foreach (Wall w2 in walls)
				{
					// A wall is dropped once any other wall lies to its right, so only the
					// rightmost walls remain.
					if (w != w2 && PartiallyCover(w2, w))
					{
						this.Walls.Remove(w);
						break;
					}
				}

				// Walls carrying no wall fixture on their surfaces give nothing to dimension, so
				// they are dropped too.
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

			// Discard the wall junction being the endpoint of the right wall
			foreach (WallJunction mark in wjs)
			{
				// A junction lying to the right of any wall is dropped, leaving only the junctions
				// on the right edge.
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
			// Populate runs only after Walls and WallJunctions are filtered and sorted, since the
			// child lines read them.
			Populate();
		}

		/// <summary>
		/// Indicates the interrelationship  of the two walls' partially coverage
		/// </summary>
		/// <param name="wall">The wall used to determine the partially coverage relationship</param>
		/// <param name="wall2">The right wall of the  parameter  wall</param> 
		private bool PartiallyCover(Wall wall, Wall wall2)
		{
			// Only the X and Y of the world locations are used, so walls are compared in plan
			// view.
			LineSeg lineSeg1 = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
			LineSeg lineSeg2 = new LineSeg(wall2.Start.WorldLocation.ToPoint(), wall2.End.WorldLocation.ToPoint());
			return lineSeg1.IsRightOf(lineSeg2);
		}

		/// <summary>
		/// Indicates the interrelationship  of the wall and wall junction's partially coverage
		/// </summary>
		/// <param name="wall">The wall used to determine the partially coverage relationship</param>
		/// <param name="wj">The right wall junction of the  parameter  wall</param> 
		private bool PartiallyCover(Wall wall, WallJunction wj)
		{
			LineSeg lineSeg1 = new LineSeg(wall.Start.WorldLocation.ToPoint(), wall.End.WorldLocation.ToPoint());
			return lineSeg1.IsRightOf(wj.WorldLocation.ToPoint());
		}

		/// <summary>
		/// the aperture line
		/// </summary>
		public ApertureDimensionLineRight ApertureLine
		{
			get { return _apertureLine; }
		}

		public AxisDimensionLineRight AxisLine
		{
			get { return _axisLine; }
		}

		/// <summary>
		/// Populate all childen.
		/// </summary>
		public override void Populate()
		{
			// The group sits one Padding beyond the right edge of the container bounds.
			Position = DimensionContainer.Bound.Location.X + DimensionContainer.Bound.Size.Width + Padding;

			//apertureline dimension line
			if (this.Walls.Count > 0)
			{
				// Without kept walls no aperture line is made, so ApertureLine stays null.
				_apertureLine = new ApertureDimensionLineRight(this);
				AddChild(_apertureLine);
			}

			//axisline dimension line
			_axisLine = new AxisDimensionLineRight(this);
			AddChild(_axisLine);
		}

		/// <summary>
		/// The right group never has an overall line, so its width is a fixed 2.
		/// </summary>
		public override double Width
		{
			get { return 2; }
		}
	}
}
