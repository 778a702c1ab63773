using BelleLix.HomeModel;

namespace BelleLix.Wiring.Searching
{
    /// <summary>
    /// A enum that describing the relationship between a wiringNode and the center one.
    /// </summary>
    public enum RelationShip
    {
        /// <summary>
        /// Same object.
        /// </summary>
        Self,
        /// <summary>
        /// On the same WallSurface, but on the right.
        /// </summary>
        Right,
        /// <summary>
        /// On the same WallSurface, but on the left.
        /// </summary>
        Left,
        /// <summary>
        /// On the same WallSurface, but on the top.
        /// </summary>
        Top,
        /// <summary>
        /// On the same WallSurface, but on the bottom.
        /// </summary>
        Bottom
    }

}
