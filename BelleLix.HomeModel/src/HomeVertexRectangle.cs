/*
 * A draggable object standing for one 2D point, with a color and a line width. Only changes to
 * Point raise a property-change notification; Color and LineWidth are plain properties.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using BelleLix.Utilities;

namespace BelleLix.HomeModel
{
    [Serializable]
    public class HomeVertexRectangle : HomeObject
    {
        public Color Color
        {
            get;
            set;
        }

        public double LineWidth
        {
            get;
            set;
        }

        private Point _point;
        public Point Point
        {
            get
            {
                return _point;
            }
            set
            {
                _point = value;
                NotifyPropertyChanged("Point");
            }
        }

        public HomeVertexRectangle(Point point)
        {
            Point = point;
        }

        /// <summary>
        /// Overrides HomeObject's default of false, so the vertex can be dragged.
        /// </summary>
        public override bool CanDrag
        {
            get
            {
                return true;
            }
        }
    }
}
