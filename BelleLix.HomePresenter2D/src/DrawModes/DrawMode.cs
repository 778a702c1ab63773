/*
 * Lists the editing modes a 2D home viewport can be switched between, from plain pointing to
 * drawing tools.
 */
namespace BelleLix.HomePresenter2D.DrawModes
{
    public enum DrawMode
    {
        None,
        Point,
        Copy,
        DrawWall,
        DrawRoom,
        DrawText,
        DrawLine,
        DrawEllipse,
        DrawRectangle,
        DrawRuler,
        Pan,
        Rotate,
        Zoom
    }
}
