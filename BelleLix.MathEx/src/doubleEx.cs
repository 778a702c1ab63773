/*
 * Compares floating-point values with a fixed absolute tolerance of 0.00001 and clamps values to a
 * range.
 */
using System;

namespace BelleLix.MathEx
{
	public static class doubleEx
	{
		public const double Epsilon = 0.00001;
		public static bool EqualsZero(this float number)
		{
			return Math.Abs(number) < Epsilon;
		}

		public static bool EqualsZero(this double number)
		{
			return Math.Abs(number) < Epsilon;
		}

		public static bool LogicallyEquals(this double number, double another)
			{
				// The exact check lets equal infinities match, since their difference is NaN.
				return number == another || (number - another).EqualsZero();
			}

		public static double LimitToRange(this double number, double min, double max)
		{
			// max is tested first, so when min exceeds max, larger values return max; NaN passes
			// through unchanged.
			if (number > max)
				return max;

			if (number < min)
				return min;

			return number;
		}
	}
}
