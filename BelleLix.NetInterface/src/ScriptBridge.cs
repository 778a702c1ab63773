using System;
using System.Runtime.InteropServices;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// The object a browser page reaches as window.external: the page calls
    /// window.external.DragData(data) and the bridge hands the data to its action
    /// </summary>
    [ComVisible(true)]
    public class ScriptBridge
    {
        private readonly Action<object> _action;

        public ScriptBridge(Action<object> action)
        {
            _action = action;
        }

        /// <summary>
        /// Called by page script with the drag data, e.g. "RoomPoly([[0,0],[3.88,0],[3.88,5.86]])" (metres) or "Product(201)"
        /// </summary>
        /// <param name="data">The data</param>
        public void DragData(object data)
        {
            _action(data);
        }
    }
}
