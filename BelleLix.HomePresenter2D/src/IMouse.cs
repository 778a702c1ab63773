using System;
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePresenter2D
{
    /// <summary>
    /// The mouse as the draw modes see it: capture, hit testing and the location in plan
    /// coordinates.
    /// </summary>
    public interface IMouse
    {
        void CaptureMouse();

        void ReleaseMouse();

        bool IsMouseCaptured { get; }

        void HitTest();

        /// <summary>
        /// The filter gets the object being dragged and the candidate; false skips the candidate.
        /// </summary>
        void HitTest(Func<HomeObject, HomeObject, bool> filter);

        Point MouseLocation { get; }
    }
}
