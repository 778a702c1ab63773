using System;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using BelleLix.MathEx;
using BelleLix.Utilities;
using System.ComponentModel;
using STGTolerance = BelleLix.MathEx.Tolerance;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Flags, so an object can be Hovering and Active at once (value 3).
    /// </summary>
    [Flags]
    public enum HomeObjectState
    {
        Hovering = 1,
        Active = 2,
    }

    public interface IHomeObject : INotifyPropertyChanged
    {
        string Name
        {
            get;
            set;
        }

        string Type
        {
            get;
        }


        CoordinateSystem LocalCoordinateSystem
        {
            get;
            set;
        }

        CoordinateSystem WorldCoordinateSystem
        {
            get;
        }

        /// <summary>
        /// Snap vectors used when the object is aligned to a wall and along Z.
        /// </summary>
        Vector3D WallSnapVector
        {
            get;
            set;
        }

        Vector3D ZSnapVector
        {
            get;
            set;
        }

        int FloorNo
        {
            get;
            set;
        }

        bool Locked
        {
            get; set;
        }

        bool Visible
        {
            get; set;
        }


        /// <summary>
        /// False when the user may not delete the object interactively.
        /// </summary>
        bool CanInteractiveRemove
        {
            get;
        }

        event RemoveEventHandler Removing;
    }

    public interface IMaterial
    {
        HomeMaterial Material
        {
            get;
            set;
        }

        Color Color
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Mesh is a measured quantity of the object.
    /// </summary>
    public interface IMeasurable
    {
        double Mesh
        {
            get;
        }
    }
}
