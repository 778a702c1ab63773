/*
 * Water pipe circuit, kept as a home object, that groups pipe segments by segment id.
 * AddPipeSegment creates the list for an id on first use, and RemovePipeSegment drops the id once
 * its list is empty. As long as segments go only through these two methods, no key holds an empty
 * list.
 */
using System.Collections.Generic;
using BelleLix.HomeModel;
using BelleLix.Wiring;
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.Plumbing
{
    public class WaterPipeCircuit : HomeObject
    {
        /// <summary>
        /// Several segments may share one id; each id maps to the list of those segments in the
        /// order they were added.
        /// </summary>
        private Dictionary<int, List<PipeSegment>> _pipeSegmentList = new Dictionary<int, List<PipeSegment>>();
        public Dictionary<int, List<PipeSegment>> PipeSegmentList { get { return this._pipeSegmentList; } }

        public bool isHot;

        /// <summary>
        /// The setter is private, and only the typed constructor assigns it, to 0.
        /// </summary>
        public double PipeLength { get; private set; }

        public double DiameterOfPipeOutwater;

        public double pressureOfWater;

        private PipeType _type;

        public PipeType PipeType
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
            }
            
        }

        public WaterPipeCircuit()
        { }

        public WaterPipeCircuit(PipeType type)
        {
            this._type = type;
            PipeLength = 0.0;
        }

        public PipeSegment CreatePipeSegment()
        {
            return new PipeSegment();
        }

        /// <summary>
        /// Adds the segment under its id, creating the entry for a new id.
        /// </summary>
        public void AddPipeSegment(PipeSegment pipeSegment)
        {
            if (!_pipeSegmentList.ContainsKey(pipeSegment.Id))
            {
                _pipeSegmentList.Add(pipeSegment.Id, new List<PipeSegment>());
            }
            _pipeSegmentList[pipeSegment.Id].Add(pipeSegment);
        }

        /// <summary>
        /// The segment is taken out of its id group; the id entry goes when its group is empty.
        /// </summary>
        public void RemovePipeSegment(PipeSegment pipeSegment)
        {
            // Finds the key equal to the segment's id; if the id is absent, nothing happens. The
            // break right after removing the key stops the changed key collection from being
            // enumerated again.
            foreach (int id in this._pipeSegmentList.Keys)
            {
                if(pipeSegment.Id==id)
                {
                    this._pipeSegmentList[id].Remove(pipeSegment);
                    // Other segments remain under this id, so the key stays.
                    if(this._pipeSegmentList[id].Count>0)
                       return;
                    this._pipeSegmentList.Remove(id);
                    break;
                }
            }
        }
    }
}
