using System;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx {
    [Serializable]
    public struct CoordinateSystem {
        public Point3D Location {get;set;}
        public Quaternion Rotation {get;set;}

        public override string ToString() {
            var str = string.Format("Location:{0} Rotation:({1}/{2})", Location, Rotation.Axis, Rotation.Angle);
            return str;
        }

        // local coordinate system => world coordinate system
        public Point3D Transform(Point3D point) {
            // Rotation comes before the offset. Reversing the order would rotate Location as well.
            var transformed = point.Rotate(Rotation);
            transformed.Offset(Location.X, Location.Y, Location.Z);
            return transformed;
        }
        // local coordinate system => world coordinate system
        public Vector3D Transform(Vector3D vec) {
            // Directions have no position, so only the rotation applies and Location is ignored.
            return vec.Rotate(Rotation);
        }

        // unTransform is the inverse operation of Transform
        // world coordinate system => local coordinate system
        public Point3D Untransform(Point3D point) {
            // This undoes Transform in reverse order: remove the offset first, then apply the
            // inverse rotation.
            point.Offset(-Location.X, -Location.Y, -Location.Z);
            return point.InverseRotate(Rotation);
        }
        // unTransform is the inverse operation of Transform
        // world coordinate system => local coordinate system
        public Vector3D Untransform(Vector3D vec) {
            return vec.InverseRotate(Rotation);
        }

        /// <summary>
        /// Composes frames with rhs expressed inside lhs, so (lhs * rhs).Transform(p) equals
        /// lhs.Transform(rhs.Transform(p)).
        /// </summary>
        public static CoordinateSystem operator *(CoordinateSystem lhs, CoordinateSystem rhs) {
            return new CoordinateSystem {
                Rotation = lhs.Rotation * rhs.Rotation, 
                Location = lhs.Transform(rhs.Location)
            };
        }
    }
}
