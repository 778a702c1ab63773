using System.Collections.Generic;
using BelleLix.HomeModel;
using BelleLix.IdGenerator;

namespace BelleLix.Wiring.Plumbing
{
    /// <summary>
    /// The parameterless constructor leaves PipeSegmentList null. Only the typed constructor
    /// creates it.
    /// </summary>
    public class WaterPipeCircuit : HomeObject
    {

        public Dictionary<int, List<PipeSegment>> PipeSegmentList { get; set; }

        public PipeType P_Type { get; set; }

        public double PipeLength { get; private set; }

        public double DiameterOfPipeOutwater;

        public double pressureOfWater;
        public WaterPipeCircuit()
        {
            
        }
        public WaterPipeCircuit(PipeType type)
        {
            PipeSegmentList = new Dictionary<int, List<PipeSegment>>();
            P_Type = type;
            PipeLength = 0.0;
        }

        /// <summary>
        /// Stored separately from P_Type, so the two values can disagree.
        /// </summary>
        public bool isHot
        {
            get;
            set;
        }
    } 
}
