/*
 * Extension helpers for Point3D: dropping Z, rotating about the origin with a quaternion and
 * undoing it, comparing within doubleEx.Epsilon, and scaling.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
	public static class Point3DEx
	{
		public static Point ToPoint(this Point3D point)
		{
			return new Point(point.X, point.Y);
		}

		public static Point3D Rotate(this Point3D point, Quaternion quaternion) {
			//https://en.wikipedia.org/wiki/Quaternions_and_spatial_rotation: Using quaternions as rotations
            var qc = quaternion; qc.Conjugate();
            var pq = new Quaternion(point.X, point.Y, point.Z, 0);
            // q·p·q̄ rotates p for a unit quaternion; a non-unit q also scales by its squared
            // length.
            var rq = quaternion * pq * qc;

            return new Point3D(rq.X, rq.Y, rq.Z);
		}

        public static Point3D InverseRotate(this Point3D point, Quaternion quaternion)
		{
            // Quaternion is a struct, so Invert changes only this copy.
            quaternion.Invert();
			return point.Rotate(quaternion);
		}

		public static bool LogicallyEquals(this Point3D point, Point3D another)
		{
			return (point - another).Length.EqualsZero();
		}

		public static Point3D Scale(this Point3D pnt, double scale)
		{
			return new Point3D(pnt.X * scale, pnt.Y * scale, pnt.Z * scale);
		}
	}
}
