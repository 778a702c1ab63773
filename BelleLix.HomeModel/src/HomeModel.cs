/*
 * Holds a foundation's outline, thickness and margin. Before writing, the outline is copied into a
 * plain array. After writing, the array is dropped. After reading, a new point collection is
 * rebuilt from the array. IColorable declares a settable color.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;


namespace BelleLix.HomeModel
{
    public interface IColorable
    {
        System.Windows.Media.Color Color { get; set; }
    }

    [Serializable()]
    class Foundation : HomeObject
    {
        /// <summary>
        /// Carries the outline through serialization and holds data only between the hooks.
        /// </summary>
        private Point3D[] _shapeToSerialize;
        [NonSerialized]
        private Point3DCollection _shape;
        public Point3DCollection Shape { get { return _shape; } set { _shape = value; } }

        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            _shapeToSerialize = new Point3D[Shape.Count];
            Shape.CopyTo(_shapeToSerialize, 0);
        }

        /// <summary>
        /// This method is called after serialization
        /// thus return the serialization object to null, 
        /// to save memory
        /// </summary>
        [OnSerialized()]
        private void OnSerialized(StreamingContext context)
        {
            _shapeToSerialize = null;
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the outline from the array because the collection field itself is never
            // written.
            Shape = new Point3DCollection(_shapeToSerialize);
        }

        public double Thickness { get; set; }
        public double Margin { get; set; }
    }
}
