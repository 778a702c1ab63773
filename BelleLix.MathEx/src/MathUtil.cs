/*
 * Static geometry helpers over WPF Point and Vector3D types: the angle of a vector in the XY plane
 * and the signed turn between two such angles, angle range and unit conversion, a dead-zone and a
 * clamp, snapping to a horizontal or vertical line, midpoints, a two-equation linear solve and a
 * triangle area. The members are independent, except that the two-argument angle calls the
 * one-argument one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
    public static class MathUtil
    {
        public static double GetVector3DAngle(Vector3D vec)
        {
            // Z is ignored; the result lies in -PI..PI, and a vector with zero X and Y gives 0.
            return Math.Atan2(vec.Y, vec.X);
        }

        public static double GetVector3DAngle(Vector3D from, Vector3D to)
        {
            double thetaFrom = GetVector3DAngle(from);
            double thetaTo = GetVector3DAngle(to);
            // The raw difference can span -2PI..2PI, so it is wrapped into (-PI, PI]; from 170° to
            // -170° gives -340°, which becomes +20°.
            double thetaDiff = thetaTo - thetaFrom;
            if (thetaDiff > Math.PI)
            {
                thetaDiff -= 2 * Math.PI;
            }
            else if (thetaDiff <= -Math.PI)
            {
                thetaDiff += 2 * Math.PI;
            }
            return thetaDiff;
        }

        /// <summary>
        /// Adjust angle from -PI~PI to 0~2PI
        /// </summary>
        /// <param name="theta">Original angle</param>
        /// <returns>Adjusted angle</returns>
        public static double AdjustAngleTo0_2PI(double theta)
        {
            if (theta >= 0)
            {
                return theta;
            }
            // Only negative inputs are shifted, so -PI/2 becomes 3PI/2, and an input in -PI..PI
            // lands in 0..2PI.
            return theta + 2 * Math.PI;
        }

        public static double Bound(double val, double threshold)
        {
            if (threshold < 0)
            {
                throw new ArgumentOutOfRangeException("threshold",
                    "argument shouldn't be less than 0.0");
            }

            // Works as a dead zone that shrinks the magnitude by threshold: with threshold 2, an
            // input of 5 gives 3, -5 gives -3, and 1 gives 0.
            if (val > threshold)
            {
                return val - threshold;
            }
            else if (val < -threshold)
            {
                return val + threshold;
            }
            else
            {
                return 0;
            }
        }

        public static double RadiansToDegrees(double radian)
        {
            double degree = radian * 180 / Math.PI;
            return degree;
        }

        public static double DegreesToRadians(double degree)
        {
            return degree * Math.PI / 180;
        }

        /// <summary>
        /// Unit axes, as properties so that the planar members stay usable without PresentationCore.
        /// </summary>
        public static Vector3D XAxis
        {
            get { return new Vector3D(1, 0, 0); }
        }

        public static Vector3D ZAxis
        {
            get { return new Vector3D(0, 0, 1); }
        }

        public static Point AdjustOrtho(Point refPoint, Point destPoint)
        {
            var diff = destPoint - refPoint;

            // Keeps the larger component and zeroes the other, with ties keeping X; a difference
            // of (3,-4) becomes (0,-4).
            if (Math.Abs(diff.X) >= Math.Abs(diff.Y))
            {
                diff.Y = 0;
            }
            else
            {
                diff.X = 0;
            }

            var adjustedDestPoint = refPoint + diff;

            return adjustedDestPoint;
        }

        public static Vector3D Perpendicular(Vector3D v)
        {
            // Crossing with -Z gives (-Y, X, 0), a counterclockwise quarter turn in the XY plane;
            // (1,0,0) becomes (0,1,0). A vector along Z yields a zero length, and Normalize then
            // produces NaN components.
            Vector3D perp = Vector3D.CrossProduct(v, new Vector3D(0, 0, -1));
            perp.Normalize();
            return perp;
        }

        public static double RestrainRange(double d, double min, double max)
        {
            // When min exceeds max, inputs below min return min.
            if (d < min)
            {
                d = min;
            }
            else if (d > max)
            {
                d = max;
            }
            return d;
        }

        public static Point3D MidPoint(Point3D point1, Point3D point2)
        {
            Vector3D diff = point2 - point1;
            return point1 + diff / 2;
        }

        public static Point MidPoint(Point point1, Point point2)
        {
            Vector diff = point2 - point1;
            return point1 + diff / 2;
        }

        /// <summary>
        /// Solve equation group with respect to x and y.
        /// Both array coeff1 and coeff2 has 3 elements, 
        /// representing 'a', 'b' and 'c' in 'ax + by = c'.
        /// 
        /// </summary>
        /// <param name="coeff1">coefficient of the 1st equation, having 3 elements</param>
        /// <param name="coeff2">coefficient of the 2nd equation, having 3 elements</param>
        /// <param name="result">result, 2 elements are expected and x for index 0, y for index 1</param>
        public static void SolveEquationGroup(double[] coeff1, double[] coeff2, 
            double[] result)
        {
            // Cramer's rule: for x+y=3 and x-y=1 the denominator is -2, and the numerators -4 and
            // -2 give x=2, y=1. Parallel lines make the denominator 0, which yields infinities or
            // NaN. The caller must supply a result array with at least two elements.
            double denominator = coeff1[0] * coeff2[1] - coeff1[1] * coeff2[0];
            double numeratorWithCoeff2 = coeff1[2] * coeff2[1] - coeff1[1] * coeff2[2];
            double numeratorWithCoeff1 = coeff1[0] * coeff2[2] - coeff1[2] * coeff2[0];
            result[0] = numeratorWithCoeff2 / denominator;
            result[1] = numeratorWithCoeff1 / denominator;
        }

        public static double TriangleArea(Point3D pnt0, Point3D pnt1, Point3D pnt2)
        {
            var v1 = pnt1 - pnt0;
            var v2 = pnt2 - pnt0;
            // The cross product's length is the parallelogram area, so half of it is the triangle;
            // collinear points give 0.
            return Vector3D.CrossProduct(v1, v2).Length / 2;
        }
    }
}
