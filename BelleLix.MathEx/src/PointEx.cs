/*
 * Extension helpers for 2D Point: lifting to Point3D with a given or zero Z, building a Line,
 * comparing within doubleEx.Epsilon, and scaling.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
	public static class PointEx
	{
		public static Point3D ToPoint3D(this Point point, double z) {
            return new Point3D(point.X, point.Y, z);
        }

		public static Point3D ToPoint3D(this Point point){
			return point.ToPoint3D(0);
		}

		public static Line GetLine(this Point startpoint, Vector vector){
			// A vector shorter than doubleEx.Epsilon makes the Line constructor throw
			// ArgumentException.
			return new Line(startpoint, startpoint + vector);
		}

		public static bool LogicallyEquals(this Point point, Point another){
			return (point - another).Length.EqualsZero();
		}

		public static Point Scale(this Point pnt, double scale) {
			return new Point(pnt.X * scale, pnt.Y * scale);
		}
	}
}
