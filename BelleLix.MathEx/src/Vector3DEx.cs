/*
 * Extension helpers for Vector3D: rotating with a quaternion, undoing that rotation, and dropping
 * Z to get a 2D Vector.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
	public static class Vector3DEx
	{
		public static Vector3D Rotate(this Vector3D vec, Quaternion quaternion) {
			//https://en.wikipedia.org/wiki/Quaternions_and_spatial_rotation: Using quaternions as rotations
            var qc = quaternion; qc.Conjugate();
            var pq = new Quaternion(vec.X, vec.Y, vec.Z, 0);
            // q·v·q̄ rotates v for a unit quaternion; otherwise the result is also scaled by q's
            // squared length.
            var rq = quaternion * pq * qc;

            return new Vector3D(rq.X, rq.Y, rq.Z);
		}

        public static Vector3D InverseRotate(this Vector3D vec, Quaternion quaternion)
		{
            // The quaternion is a value copy, so inverting it leaves the caller's unchanged.
            quaternion.Invert();
			return vec.Rotate(quaternion);
		}

		public static Vector ToVector(this Vector3D vec)
		{
			return new Vector(vec.X, vec.Y);
		}
	}
}
