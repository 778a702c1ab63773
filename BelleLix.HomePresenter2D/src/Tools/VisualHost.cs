/*
 * Hosts one DrawingVisual inside a WPF element tree. Assigning Visual swaps it in as the element's
 * only visual child, and the two overrides report that child so WPF can render and hit-test it.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Tools
{
    public class VisualHost : FrameworkElement
    {
        private DrawingVisual _visual;
        public DrawingVisual Visual
        {
            get
            {
                return _visual;
            }
            set
            {
                // The old visual is detached before the new one is attached, so at most one is
                // ever a child.
                if (_visual != null)
                {
                    this.RemoveVisualChild(_visual);
                }
                _visual = value;
                if (_visual != null)
                {
                    this.AddVisualChild(_visual);
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (_visual == null)
                {
                    return 0;
                }
                return 1;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index > 1 || _visual == null)
            {
                throw new ArgumentOutOfRangeException();
            }
            return _visual;
        }
    }
}
