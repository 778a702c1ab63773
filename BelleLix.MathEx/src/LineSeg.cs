/*
 * Holds a 2D segment and compares it with another segment or a point along horizontal lines
 * (left/right) or vertical lines (bottom/top). Segment tests look only at the y (or x) range both
 * segments share and evaluate each segment's line there. Point tests need the point inside the
 * segment's range, bounds included. A shared range narrower than doubleEx.Epsilon, or a point
 * outside the range, gives false.
 */
using System;
using System.Windows;

namespace BelleLix.MathEx
{
	public class LineSeg
	{
		#region properties

	    public Point Start
		{
			set;get;
		}

		public Point End
	    {
			set;get;
		}

		#endregion

		#region constructor

	    public LineSeg(Point start, Point end)
		{
			Start = start;
			End = end;
		}

		#endregion

		#region operations
	    public bool IsLeftOf(LineSeg ls)
	    {
            // The band both segments cover in y; this (0,0)-(0,4) and ls (1,1)-(1,3) give band
            // 1..3, x values 0 and 1 at both ends, so the result is true.
            var ymax = Math.Min(Math.Max(Start.Y, End.Y), Math.Max(ls.Start.Y, ls.End.Y));
            var ymin = Math.Max(Math.Min(Start.Y, End.Y), Math.Min(ls.Start.Y, ls.End.Y));
			//no visible conditions.
			if(ymax - ymin < doubleEx.Epsilon) return false;

            var x11 = GetHorizontalProjection(ymax);
            var x12 = GetHorizontalProjection(ymin);
            var x21 = ls.GetHorizontalProjection(ymax);
            var x22 = ls.GetHorizontalProjection(ymin);
            
            // True if this is left at either end of the band, so two crossing segments are each
            // both left and right of the other.
            if ((x12 < x22) || (x11 < x21)) return true;

            return false;
        }

	    public bool IsLeftOf(Point pt)
	    {
            // Asks whether the segment passes left of the point at the point's height.
            if (pt.Y > Math.Max(Start.Y, End.Y)) return false;
            if (pt.Y < Math.Min(Start.Y, End.Y)) return false;
            var x = GetHorizontalProjection (pt.Y);
            
            if (x < pt.X)  return true;

            return false;
        }

	    public bool IsRightOf(LineSeg ls)
	    {
            var ymax = Math.Min(Math.Max(Start.Y, End.Y), Math.Max(ls.Start.Y, ls.End.Y));
            var ymin = Math.Max(Math.Min(Start.Y, End.Y), Math.Min(ls.Start.Y, ls.End.Y));

			//no visible conditions.
			if(ymax - ymin < doubleEx.Epsilon) return false;

            var x11 = GetHorizontalProjection(ymax);
            var x12 = GetHorizontalProjection(ymin);
            var x21 = ls.GetHorizontalProjection(ymax);
            var x22 = ls.GetHorizontalProjection(ymin);

			// Mirror of IsLeftOf: true if this is right at either end of the band.
			if((x12 > x22) || (x11 > x21)) return true;

			return false;
	    }

	    public bool IsRightOf(Point pt)
	    {
            if (pt.Y > Math.Max(Start.Y, End.Y)) return false;
            if (pt.Y < Math.Min(Start.Y, End.Y)) return false;
            var x = GetHorizontalProjection (pt.Y);

            if (x > pt.X) return true;

            return false;
		}

	    private double GetHorizontalProjection(double y)
	    {
            // Solves the segment's line for x at height y; (0,0)-(2,2) at y = 1 gives 1. A
            // horizontal segment divides zero by zero, giving NaN, so every left/right test on it
            // returns false.
            return (y - Start.Y) * (End.X - Start.X) / (End.Y - Start.Y) + Start.X;
        }

        public bool IsBottomOf(LineSeg ls)
        {
            // Same band test as IsLeftOf with the axes swapped, over the shared x range.
            var xmax = Math.Min(Math.Max(Start.X, End.X), Math.Max(ls.Start.X, ls.End.X));
            var xmin = Math.Max(Math.Min(Start.X, End.X), Math.Min(ls.Start.X, ls.End.X));
			//no visible conditions.
			if(xmax - xmin < doubleEx.Epsilon) return false;

            var y11 = GetVerticalProjection(xmax);
            var y12 = GetVerticalProjection(xmin);
            var y21 = ls.GetVerticalProjection(xmax);
            var y22 = ls.GetVerticalProjection(xmin);
            
            // True if this has the smaller y at either end of the shared x range.
            if ((y12 < y22) || (y11 < y21)) return true;

            return false;
        }

	    public bool IsBottomOf(Point pt)
	    {
            if (pt.X > Math.Max(Start.X, End.X)) return false;
            if (pt.X < Math.Min(Start.X, End.X)) return false;
            var y = GetVerticalProjection (pt.X);
            
            if (y < pt.Y)  return true;

            return false;
        }

	    public bool IsTopOf(LineSeg ls)
	    {
            var xmax = Math.Min(Math.Max(Start.X, End.X), Math.Max(ls.Start.X, ls.End.X));
            var xmin = Math.Max(Math.Min(Start.X, End.X), Math.Min(ls.Start.X, ls.End.X));

			//no visible conditions.
			if(xmax - xmin < doubleEx.Epsilon) return false;

            var y11 = GetVerticalProjection(xmax);
            var y12 = GetVerticalProjection(xmin);
            var y21 = ls.GetVerticalProjection(xmax);
            var y22 = ls.GetVerticalProjection(xmin);

			if((y12 > y22) || (y11 > y21)) return true;

			return false;
	    }

	    public bool IsTopOf(Point pt)
	    {
            if (pt.X > Math.Max(Start.X, End.X)) return false;
            if (pt.X < Math.Min(Start.X, End.X)) return false;
            var y = GetVerticalProjection (pt.X);

            if (y > pt.Y) return true;

            return false;
		}

	    private double GetVerticalProjection(double x)
	    {
            // Solves for y at x; a vertical segment divides by zero, so every bottom/top test on
            // it returns false.
            return (x - Start.X) * (End.Y - Start.Y) / (End.X - Start.X) + Start.Y;
        }
		#endregion
	}
}
