/*
 * Lists the 2D editor's drawing and view modes with fixed integer values, plus four motion
 * directions.
 */
namespace BelleLix.HomePresenter2D
{
    public enum DrawMode
    {
        None = 0,
        Point = 1,
        DrawWall = 2,
        DrawRoom = 3,
        DrawText = 4,
        DrawLine = 5,
        DrawEllipse = 6,
        DrawRectangle = 7,
        DrawRuler = 8,
        Pan = 9,
        Rotate = 10,
        Zoom = 11,
    }

    public enum MotionDirection
    {
        Up,
        Right,
        Down,
        Left
    }
}
