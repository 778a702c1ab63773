using System.Collections.Generic;

using BelleLix.Wiring;
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.Plumbing
{
    /// <summary>
    /// Pipe segments are grouped by segment id.
    /// </summary>
    public class WaterPipeCircuit
    {
        private Dictionary<int, List<PipeSegment>> _pipeSegmentList = new Dictionary<int, List<PipeSegment>>();
        public Dictionary<int, List<PipeSegment>> PipeSegmentList { get { return this._pipeSegmentList; } }

        public bool isHot;

        private PipeType _type;

        public PipeType P_Type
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
        }

        public PipeSegment CreatePipeSegment()
        {
            PipeSegment pipeSegment = new PipeSegment();
            return pipeSegment;
        }

        /// <summary>
        /// Adds only when the id is already a key; segments with a new id are dropped.
        /// </summary>
        public void AddPipeSegment(PipeSegment pipeSegment)
        {
            foreach (int id in _pipeSegmentList.Keys)
            {
                if (id == pipeSegment.Id)
                {
                    _pipeSegmentList[id].Add(pipeSegment);
                    break;
                }
            }
        }

        /// <summary>
        /// The id entry is removed only when it holds one segment or none; larger groups are left
        /// as they are.
        /// </summary>
        public void RemovePipeSegment(PipeSegment pipeSegment)
        {
            foreach (int id in this._pipeSegmentList.Keys)
            {
                if(pipeSegment.Id==id)
                {
                    if(this._pipeSegmentList[id].Count>1)
                       return;
                    this._pipeSegmentList.Remove(id);
                    break;
                }
            }
        }
    }
}
