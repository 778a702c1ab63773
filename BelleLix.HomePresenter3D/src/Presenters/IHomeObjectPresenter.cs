/*
 * Defines what a 3D presenter of a home object exposes: its visual content, highlight, visibility
 * and lock flags, a name, its parent presenter, and its placement through local and world
 * coordinate systems.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Presenters
{
    public interface IHomeObjectPresenter
    {
        ModelVisual3D Content { get; set; }

        bool Highlight { get; set; }

        IHomeObjectPresenter Parent { get; }

        string Name { get; set; }

        CoordinateSystem LocalCoordinateSystem { get; set; }

        Point3D LocalLocation { get; set; }

        /// <summary>
        /// Read-only, unlike the local coordinate system and location above.
        /// </summary>
        CoordinateSystem WorldCoordinateSystem { get; }


        bool Visible { get; set; }
        
        bool Locked { get; set; }
    }
}
