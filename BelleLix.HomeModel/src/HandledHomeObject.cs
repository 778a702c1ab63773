using System;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// An object the 2D view shows with handles to move and turn it (products and the man).
    /// </summary>
    [Serializable]
    public abstract class HandledHomeObject : HomeObject
    {
    }
}
