using System.Windows;
using System.Windows.Controls;

using BelleLix.Utilities;


using BelleLix.NetInterface;




namespace BelleLix.ViewModels
{
    /// <summary>
    /// Backs the room-shape web palette. Browser must be set before a drag starts, because it is
    /// the drag source.
    /// </summary>
    public class RoomCreationViewModel :DependencyObject
    {
        #region Browser
        WrappedWebBrowser _browser;
        public WrappedWebBrowser Browser
        {
            get
            {
                return _browser;
            }
            set
            {
                _browser = value;
            }
        }
        #endregion

        #region DragRoom
        ScriptBridge _dragRoom;
        public ScriptBridge DragRoom
        {
            get
            {
                if (_dragRoom == null)
                {
                    // The page script calls this bridge with drag data. The bridge then starts a
                    // copy-only drag from the browser, and the call blocks until the drop ends.
                    // The drag runs on the UI thread, as the page may call from the browser's own.
                    _dragRoom = new ScriptBridge(dragData =>
                    {
                        Dispatcher.Invoke(new System.Action(() => DragDrop.DoDragDrop(_browser, dragData, DragDropEffects.Copy)));
                    });
                }
                return _dragRoom;
            }
        }
        #endregion
    }
}
