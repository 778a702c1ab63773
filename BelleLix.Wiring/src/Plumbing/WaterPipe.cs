/*
 * A water pipe described by an ordered path of home objects, together with a pipe type, a diameter
 * and a segment id. Length adds up the straight-line world distances between the origins of
 * consecutive objects in the path.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;

namespace BelleLix.Wiring.Plumbing
{
    public class WaterPipe : HomeObject
    {

        public int pipeSegmentId;

        public double diameter;

        public Collection<HomeObject> Path;

        public PipeType pipeType;

        /// <summary>
        /// Leaves Path null, so a Path must be assigned before Length is read.
        /// </summary>
        public WaterPipe()
        {
            
        }
        public WaterPipe(PipeType type)
        {
            pipeType = type;
            Path = new Collection<HomeObject>();
        }
        public double Length
        {
            get
            {
                // A path with fewer than two points has zero length. Example: origins at (0,0,0),
                // (3,4,0) and (3,4,2) give 5 + 2 = 7.
                if (Path.Count < 2)
                {
                    return 0;
                }

                double length = 0;
                HomeObject before = Path[0];
                Point3D inWorldBefore = before.TransformToWorld(new Point3D());
                for (int i = 1; i < Path.Count; i++)
                {
                    HomeObject after = Path[i];
                    Point3D inWorldAfter = after.TransformToWorld(new Point3D());
                    length += (inWorldAfter - inWorldBefore).Length;

                    before = after;
                    inWorldBefore = inWorldAfter;
                }

                return length;
            }
        }
    }
}
