/*
 * Holds every wall of the model and keeps walls and junctions topologically consistent. Walls are
 * looked up by their two junctions in either direction, and removing a wall also unlinks it from
 * both junctions' WallEnds. SplitWalls is the main repair pass. It detaches objects hanging on
 * wall surfaces, merges duplicate junctions, splits walls at junctions lying on them and at wall
 * crossings, then reattaches the detached objects to whichever wall accepts them. While it runs,
 * the static Wall and WallJunction suppression flags are raised and then lowered again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    [Serializable]
    [HomeObjectContainer(HomeModelContainerType.WallContainer)]
    public class WallContainer : HomeObject
    {
        /// <summary>
        /// Default search radius for GetNearestWall, in the same length units as wall coordinates.
        /// </summary>
        public const double SnapDistance = 1;


        private static Type[] _parentsAllowed = new Type[] { typeof(World) };


        private double _wallHeight = 2.8;
        public double WallHeight
        {
            get { return _wallHeight; }
            set 
            { 
                _wallHeight = value;
                NotifyPropertyChanged("WallHeight");
            }
        }

        private double _wallThickness = 0.24;
        public double WallThickness
        {
            get { return _wallThickness; }
            set 
            { 
                _wallThickness = value;
            }
        }

        /// <summary>
        /// Returns the wall already joining the two junctions in either direction if there is one,
        /// otherwise builds a new Wall. Either way the result is passed to AddChild before it is
        /// returned.
        /// </summary>
        public Wall CreateWall(WallJunction start, WallJunction end)
        {
            Wall wall = GetWall(start, end);
            if (wall == null) {
                wall = new Wall(this, start, end);
            }

            AddChild(wall);
            return wall;
        }

        /// <summary>
        /// A wall matches if its Start and End equal the two junctions in either order, so (a,b)
        /// and (b,a) find the same wall; returns null when none matches.
        /// </summary>
        public Wall GetWall(WallJunction start, WallJunction end)
        {
            foreach (Wall wall in Children)
            {
                if (wall.Start == start && wall.End == end)
                {
                    return wall;
                }
                if (wall.Start == end && wall.End == start)
                {
                    return wall;
                }                
            }

            return null;
        }

        public override void RemoveChild(HomeObject child)
        {
            // Every child is cast to Wall, so a child of another type throws InvalidCastException
            // here before anything is unlinked.
            Wall wall = (Wall)child;
            WallJunction start = wall.Start;
            WallJunction end = wall.End;

            // Unlink the wall from both junctions before the base removal, so no junction keeps a
            // reference to a wall that is no longer in the container.
            start.WallEnds.Remove(wall);
            end.WallEnds.Remove(wall);

            base.RemoveChild(child);
        }


        public override CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, CoordinateSystem coord)
        {
            return base.AdjustChildCoordinateSystem(child, coord);
        }


        public override void Cleanup()
        {
            // Iterates backwards because each Remove shrinks Children; an exception from one wall
            // is swallowed so the remaining walls are still removed.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                try
                {
                    Children[i].Remove();
                }
                catch (Exception)
                {
                }
            }

            base.Cleanup();
        }

        public override bool CanInteractiveRemove
        {
            get { return false; }
        }


        public Wall GetNearestWall(Point3D targetPosition)
        {
            return GetNearestWall(targetPosition, SnapDistance);
        }


        /// <summary>
        /// Picks the wall whose local Y offset to the point is smallest and below maxDistance,
        /// counting only walls where the point's local X lies strictly between 0 and the wall's
        /// Length. Example: maxDistance 1 and a wall of Length 4 with the point at local (1.5, 0.3)
        /// gives candidate distance 0.3, so a later wall at 0.5 is rejected. Searches
        /// World.WallContainer rather than this instance's children.
        /// </summary>
        public Wall GetNearestWall(Point3D targetPosition, double maxDistance)
        {
            Wall nearestWall = null;
            double minDistance = maxDistance;

            foreach (Wall wall in World.WallContainer.Children)
            {
                Point3D targetLocation = wall.TransformToLocal(targetPosition);

                double yAbs = Math.Abs(targetLocation.Y);
                if (yAbs < minDistance)
                {
                    if (targetLocation.X < wall.Length && targetLocation.X > 0)
                    {
                        minDistance = yAbs;
                        nearestWall = wall;
                    }
                }
            }

            return nearestWall;
        }



        public void SplitWalls()
        {
            // Surface children other than materials and skirtings are detached while walls are
            // rebuilt and reattached afterwards from the recorded infos.
            IEnumerable<HomeObject> objectsToMove = GetWallSurfacesChildrenObjects().Where(ho => ho is HomeMaterial == false && ho is Skirting == false);
            IEnumerable<WallSurfaceChildrenInfo> infos =  Wall.ExtractWallSurfaceChildrenInfos(objectsToMove);

            foreach (HomeObject ho in objectsToMove)
            {
                ho.Detach();
            }
            // Stays raised until every info has been reattached below.
            Wall.SuppressSurfacesChildrenBackup = true;

            WallJunctionContainer wjunccont = World.WallJunctionContainer;

            wjunccont.MergeWallJunctions();

            // Junction refreshing is held off while walls are repeatedly created and removed, then
            // done once by RefreshWallJunctions after both passes.
            WallJunction.SuppressWallJunctionRefreshing = true;

            EmbedWallJunctions();
            SplitCrossedWalls();

            WallJunction.SuppressWallJunctionRefreshing = false;
            wjunccont.RefreshWallJunctions();

            // Each info goes to the first wall whose TryAttach accepts it; an info that no wall
            // accepts is left unattached.
            foreach (WallSurfaceChildrenInfo info in infos)
            {
                foreach (Wall wall in Children)
                {
                    if (wall.TryAttach(info))
                    {
                        break;
                    }

                }
            }
            Wall.SuppressSurfacesChildrenBackup = false;
        }

        /// <summary>
        /// Replaces any two walls whose crossing point lies inside both with four walls meeting at
        /// a new junction there, each keeping the thickness of the wall it came from. Enumeration
        /// restarts after every split because Children has changed, and the loop ends once a full
        /// pass finds no crossing.
        /// </summary>
        private void SplitCrossedWalls()
        {
            WallJunctionContainer wjunccont = World.WallJunctionContainer;

            bool modified;
            do
            {
                modified = false;

                foreach (Wall wall1 in Children)
                {
                    foreach (Wall wall2 in Children)
                    {
                        if (wall1 == wall2)
                        {
                            continue;
                        }

                        Point3D targetPosition = wall1.CrossPoint(wall2);

                        // A NaN or infinite crossing point results when the walls do not cross,
                        // for example when they are parallel.
                        if (double.IsNaN(targetPosition.X) || double.IsInfinity(targetPosition.X))
                        {
                            continue;
                        }

                        if (double.IsNaN(targetPosition.Y) || double.IsInfinity(targetPosition.Y))
                        {
                            continue;
                        }

                        if (wall1.IsPointInside(targetPosition) == false)
                        {
                            continue;
                        }

                        if (wall2.IsPointInside(targetPosition) == false)
                        {
                            continue;
                        }

                        WallJunction wj = wjunccont.CreateWallJunction(targetPosition);
                        double thickness1 = wall1.Thickness;
                        Wall newWall;
                        newWall = CreateWall(wall1.Start, wj);
                        newWall.Thickness = thickness1;
                        newWall = CreateWall(wj, wall1.End);
                        newWall.Thickness = thickness1;
                        double thickness2 = wall2.Thickness;
                        newWall = CreateWall(wall2.Start, wj);
                        newWall.Thickness = thickness2;
                        newWall = CreateWall(wj, wall2.End);
                        newWall.Thickness = thickness2;

                        wall1.Remove();
                        wall2.Remove();

                        modified = true;

                        break;
                    }

                    if (modified)
                    {
                        break;
                    }
                }
            } 
            while (modified);
        }


        /// <summary>
        /// Splits every wall that has a junction lying inside it into two walls meeting at that
        /// junction, reusing existing walls to that junction where GetWall finds them. As in
        /// SplitCrossedWalls, each change restarts the scan, and the loop stops once a full pass
        /// changes nothing.
        /// </summary>
        private void EmbedWallJunctions()
        {
            WallJunctionContainer wallJunctionContainer = World.WallJunctionContainer;

            bool modified;
            do
            {
                modified = false;

                foreach (WallJunction junc in wallJunctionContainer.Children)
                {
                    foreach (Wall wall in Children)
                    {
                        if (wall.IsPointInside(junc.LocalLocation))
                        {
                            // wall crossed
                            double thickness = wall.Thickness;
                            Wall wall1 = GetWall(wall.Start, junc);
                            if (wall1 == null)
                            {
                                wall1 = CreateWall(wall.Start, junc);
                                wall1.Thickness = thickness;
                            }
                            Wall wall2 = GetWall(wall.End, junc);
                            if (wall2 == null)
                            {
                                wall2 = CreateWall(wall.End, junc);
                                wall2.Thickness = thickness;
                            }

                            wall.Remove();
                            modified = true;

                            break;
                        }
                    }

                    if (modified)
                    {
                        break;
                    }
                }
            } 
            while (modified);
        }


        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to it are removed from non-DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        public void DumpWalls()
        {
        }


        /// <summary>
        /// Reports false as soon as any wall has a length equal to zero according to EqualsZero.
        /// </summary>
        public bool CheckWalls()
        {
            foreach (Wall wall in Children)
            {
                if (wall.Length.EqualsZero())
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Unions the surface children of all walls, so an object reported by two walls appears
        /// once. The result is a deferred LINQ query, evaluated when it is enumerated.
        /// </summary>
        public IEnumerable<HomeObject> GetWallSurfacesChildrenObjects()
        {
            IEnumerable<HomeObject> objects = new Collection<HomeObject>();
            foreach (Wall wall in Children)
            {
                IEnumerable<HomeObject> o = wall.GetSurfacesChildrenObjects();
                objects = objects.Union(o);
            }

            return objects;
        }
    }
}
