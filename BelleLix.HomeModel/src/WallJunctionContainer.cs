/*
 * Keeps the home's WallJunction objects as its children and provides lookup, creation, validation
 * and cleanup over them. Lookups snap to an existing junction within Wall.MinimalWallLength of a
 * point, and GetOrCreateWallJunction creates a junction there when none is close enough. Removing
 * a junction first removes each wall ending at it. MergeWallJunctions welds junctions that share a
 * location, and RefreshWallJunctions repeats each junction's own refresh until a full pass reports
 * no change. The loops cast every child to WallJunction.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Linq;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// The container of the WallJunctions of the home(must be corner of Wall).
    /// </summary>
    [Serializable()]
    [HomeObjectContainer(2)/*2 is the sequence number in RenderingPriorityGroup*/]
    public class WallJunctionContainer : HomeObject
    {
        #region Convenience Functions

        [Conditional("DEBUG")]
        public void DumpWallJunctions()
        {
        }

        /// <summary>
        /// Performs no nearness check; GetOrCreateWallJunction is the way to reuse a junction
        /// already close to the point.
        /// </summary>
        public WallJunction CreateWallJunction(Point3D location)
        {
            WallJunction wj = new WallJunction(location);
            this.AddChild(wj);
            return wj;
        }


        /// <summary>
        /// Example: if 0.05 is within Wall.MinimalWallLength, asking for (0.05, 0, 0) while a
        /// junction sits at the origin returns that junction instead of adding a second one.
        /// </summary>
        public WallJunction GetOrCreateWallJunction(Point3D location)
        {
            WallJunction wj = this.FindNearestWallJunction(location);
            if (wj == null)
            {
                wj = this.CreateWallJunction(location);
            }
            return wj;
        }

        #endregion

        #region Convenience Functions(override)

        public override void RemoveChild(HomeObject child)
        {
            // The child must be a WallJunction, or this cast throws.
            WallJunction wj = (WallJunction)child;

            /* It will trigger the WallEndRemoveChild and firstly remove the wj. */
            /* We need to watch out the MergeWallJunction doesn't remove the wj first! */
            List<Wall> ws = new List<Wall>();
            // The walls are copied into a separate list before any removal, so removing a wall
            // doesn't change wj.WallEnds while it is being enumerated.
            foreach (Wall w in wj.WallEnds)
            {
                ws.Add(w);
            }
            foreach (Wall w in ws)
            {
                w.Remove();
            }
            base.RemoveChild(child);
        }

        #endregion

        #region WallJunctionLocationChanged Event

        [field:NonSerialized()]
        public event EventHandler WallJunctionLocationChanged;

        #endregion

        public override bool CanInteractiveRemove
        {
            get
            {
                return false;
            }
        }

        #region Check Logic

        /// <summary>
        /// Compares every pair of children and returns false as soon as two locations coincide
        /// within the EqualsZero tolerance. An empty container or one with a single child passes.
        /// </summary>
        public bool CheckWallJunctions()
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                HomeObject wj1 = this.Children[i];
                for (int j = i + 1; j < this.Children.Count; j++)
                {
                    HomeObject wj2 = this.Children[j];
                    if ((wj1.LocalLocation - wj2.LocalLocation).Length.EqualsZero())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The junction argument isn't passed on; handlers receive this container as sender and
        /// null event args.
        /// </summary>
        public void NotifyWallJunctionLocationChanged(WallJunction wj)
        {
            if (this.WallJunctionLocationChanged != null)
            {
                this.WallJunctionLocationChanged(this, null);
            }
        }
        #endregion

        /// <summary>
        /// Only junctions within Wall.MinimalWallLength qualify, and on equal distances the first
        /// one found is kept. Junctions named in filterOuts are skipped. Distances use
        /// LocalLocation, so position must be in this container's local coordinates. Returns null
        /// when no junction qualifies.
        /// </summary>
        public WallJunction FindNearestWallJunction(Point3D position, params WallJunction[] filterOuts)
        {
            WallJunction nearest = null;
            double distance = double.PositiveInfinity;
            foreach (WallJunction wj in this.Children)
            {
                if (!filterOuts.Contains(wj))
                {
                    double d = (wj.LocalLocation - position).Length;
                    if (d <= Wall.MinimalWallLength && d < distance)
                    {
                        distance = d;
                        nearest = wj;
                    }
                }
            }
            return nearest;
        }

        #region Optimization

        /// <summary>
        /// merge null-length wall-ends' junctions, called by RefreshWallJunctions.
        /// </summary>
        public void MergeWallJunctions()
        {
            // Works on a separate list, so the bookkeeping below doesn't touch Children while
            // welding runs.
            List<WallJunction> wallJunctions = new List<WallJunction>();
            foreach (WallJunction wj in this.Children)
            {
                wallJunctions.Add(wj);
            }

            // Each pass takes the first remaining junction, welds into it every other junction at
            // the same spot and drops those from the list, leaving one survivor per location. The
            // array copy lets wallJunctions shrink inside the foreach. Example: A and B at (0,0)
            // and C at (1,0): A welds B, then C is left alone and the loop ends.
            while (wallJunctions.Count > 1)
            {
                WallJunction wj1 = wallJunctions[0];
                wallJunctions.RemoveAt(0);

                WallJunction[] wjs = new WallJunction[wallJunctions.Count];
                wallJunctions.CopyTo(wjs);
                foreach (WallJunction wj2 in wjs)
                {
                    if ((wj2.LocalLocation - wj1.LocalLocation).Length.EqualsZero())
                    {
                        wj1.TargetWeld(wj2);
                        wallJunctions.Remove(wj2);
                    }
                }
            }
        }

        /// <summary>
        /// refresh multiple wall junctions which are too close.
        /// </summary>
        public void RefreshWallJunctions()
        {
            /* refresh wall ends' junctions */
            Boolean changed = false;

            // The break restarts the scan from the first child after every reported change,
            // instead of continuing the current enumeration. The loop ends only when a full pass
            // returns false for every junction.
            do
            {
                changed = false;
                foreach (WallJunction wj in this.Children)
                {
                    if (wj.RefreshWallJunction())
                    {
                        changed = true;
                        break;
                    }
                }
            } while (changed);

        }

        #endregion
        
        public WallJunctionContainer()
        {
            
        }

        private static Type[] _parentsAllowed = new Type[]
 				{
 				typeof(World),
 				};
    }
}
