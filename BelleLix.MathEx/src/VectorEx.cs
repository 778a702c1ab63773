/*
 * Extension helpers that rotate a 2D Vector by a quaternion or by degrees, undo the quaternion
 * rotation, and lift a Vector to Vector3D with zero Z.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
	public static class VectorEx
	{
		public static Vector Rotate(this Vector vector, Quaternion quaternion)
		{
 			// https://en.wikipedia.org/wiki/Quaternions_and_spatial_rotation: Using quaternions as rotations
            var qc = quaternion; qc.Conjugate();
            // The vector is placed at z = 0 and the rotated Z is dropped, so a tilt out of the XY
            // plane shortens the result.
            var pq = new Quaternion(vector.X, vector.Y, 0, 0);
            var rq = quaternion * pq * qc;
 
            return new Vector(rq.X, rq.Y);           
		}

		public static Vector InverseRotate(this Vector vector, Quaternion quaternion)
		{
			quaternion.Invert();
			return vector.Rotate(quaternion);
		}

		public static Vector Rotate(this Vector vector, double degree)
		{
			// Turns from +X toward +Y; (1, 0) by 90 gives about (0, 1), with a tiny rounding
			// residue in X.
			double angle = (degree * Math.PI) / 180;
			double sin = Math.Sin(angle);
			double cos = Math.Cos(angle);
			return new Vector(cos * vector.X - sin * vector.Y,
							  sin * vector.X + cos * vector.Y);
		}


		public static Vector3D ToVector3D(this Vector vector)
		{
			return new Vector3D(vector.X, vector.Y, 0);
		}
	}
}
