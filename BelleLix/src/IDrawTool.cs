/*
 * Contract for a drawing tool that handles mouse down, move and up on a DrawingCanvas and sets
 * that canvas's cursor.
 */
#region

using System.Windows.Input;
using DevComponents.WpfRibbon;
#endregion

namespace BelleLix
{
    public interface IDrawTool
    {
        void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);

        void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e);

        void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);

        void SetCursor(DrawingCanvas drawingCanvas);
    }
}
