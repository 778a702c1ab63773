using System.Windows.Media.Media3D;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// A struct that corresponds to one or multiple wall surface children in a single world location and orientation.
    /// </summary>
    public struct WallSurfaceChildrenInfo
    {
        /// <summary>
        /// A home object of a surface children.
        /// </summary>
        public HomeObject HomeObject;
        
        /// <summary>
        /// Children world location.
        /// </summary>
        public Point3D WorldLocation;
        
        /// <summary>
        /// Children local Z axis in world space.
        /// </summary>
        public Vector3D ZAxis;
    }
}
