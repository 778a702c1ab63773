using System;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// An event handler invoked when some object or item is removed from collection.
    /// </summary>
    public delegate void RemoveEventHandler(object source, EventArgs e);
}
