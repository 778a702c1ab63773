/*
 * Represents an infinite 2D line as Ax + By + C = 0 with (A, B) scaled to unit length, so
 * distance, foot and intersection formulas use the coefficients directly.
 */
using System;
using System.Windows;

namespace BelleLix.MathEx
{
	public struct Line
	{
		public double A;
		public double B;
		public double C;

		public Line(double a, double b, double c)
		{
			if(doubleEx.EqualsZero(a) && doubleEx.EqualsZero(b))
				throw new ArgumentException("Arguments does not construct a line."); 

			A = a;
			B = b;
			C = c;
			// Dividing all three keeps the same line; (3, 4, 10) becomes (0.6, 0.8, 2).
			double length = Math.Sqrt(A * A + B * B);
			A /= length;
			B /= length;
			C /= length;
		}

		public Line(Point point1, Point point2)
		{
			if(point1.LogicallyEquals(point2))
				throw new System.ArgumentException("The given two points are too close.");

			// (A, B) is the direction (dx, dy) turned a quarter turn and C makes point1 satisfy
			// the equation; (0,0) to (2,0) gives (0, -2, 0), then (0, -1, 0).
			A = point2.Y - point1.Y;
			B = point1.X - point2.X;
			C = (point2.X - point1.X) * point1.Y - (point2.Y - point1.Y) * point1.X;
			double length = Math.Sqrt(A * A + B * B);
			A /= length;
			B /= length;
			C /= length;
		}

		bool Contains(Point point)
		{
			double value = A * point.X + B * point.Y + C;
			return doubleEx.EqualsZero(value);
		}

		public Point GetFootofPerpendicular(Point point)
		{
			// Subtracts the signed distance times (A, B) from the point, rewritten using A² + B² =
			// 1.
			return new Point( B * B * point.X - A * B * point.Y - A * C,
							 -A * B * point.X + A * A * point.Y - B * C);
		}

		public double GetDistance(Point point)
		{
			double distance = Math.Abs(A * point.X + B * point.Y + C);
			return distance;
		}

		public bool EpsilonEquals( object ob)
		{
			// Lines built in opposite directions have negated coefficients and compare unequal
			// here.
			if ( ob is Line ){
				Line value = (Line)ob;
				return doubleEx.LogicallyEquals(A, value.A) && 
					doubleEx.LogicallyEquals(B, value.B) && 
					doubleEx.LogicallyEquals(C, value.C);          
			}
			return false;
		}

		public static Point Intersection(Line line1, Line line2)
		{
			// Equals is the exact field-by-field struct comparison; identical lines give (NaN,
			// NaN) and parallel lines infinity in both coordinates.
			if(line1.Equals(line2))
				return new Point(double.NaN, double.NaN);
			
			double determinant = (line1.A * line2.B - line1.B * line2.A) ;
			if(doubleEx.EqualsZero(determinant))
				return new Point(double.PositiveInfinity, double.PositiveInfinity);

			double x =     (line2.B * line1.C - line2.C * line1.B) / -determinant;
			double y = 	   (line2.A * line1.C - line2.C * line1.A) /  determinant;

			var  intersection = new Point(x, y);
			return intersection;
		}

		public override string ToString()
		  {
		    return string.Format("{0}x + {1}y + {2} = 0", A, B, C);
		  }
	}
}
