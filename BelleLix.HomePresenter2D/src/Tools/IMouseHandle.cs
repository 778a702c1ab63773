using System.Windows.Input;

namespace BelleLix.HomePresenter2D.Tools
{
    /// <summary>
    /// A handle drawn in the plan that takes the mouse before the objects under it.
    /// </summary>
    public interface IMouseHandle
    {
        System.Windows.Media.Drawing Group { get; }

        void MouseDown(MouseButtonEventArgs e);

        void MouseMove(MouseEventArgs e);

        void MouseUp(MouseButtonEventArgs e);

        void MouseEnter();

        void MouseLeave();
    }
}
