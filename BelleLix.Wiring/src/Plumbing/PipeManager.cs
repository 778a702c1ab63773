/*
 * Keeps per-room plumbing state: one pipe segment per room, cold and hot water circuits keyed by
 * room, a heater tee, a closestool tee, and per-room lists of sink and mop pool tees.
 * CreateWaterCircuit builds circuits, and AddWaterPipeCircuit files each one into the cold or hot
 * dictionary by its pipe type. RemovePipeCircuit finds a hot circuit's room by matching segment
 * ids. findPipeSegment looks up a segment id shared by two circuits, and MovePipeTee adds a tee
 * branch to the cold pipe maps of the stored segments. The properties hand out the dictionaries
 * themselves, so callers can change them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelleLix.HomeModel;

namespace BelleLix.Wiring.Plumbing
{
    public class PipeManager
    {
        /// <summary>
        /// Each room maps to a single segment, and MovePipeTee walks the cold pipe maps of these
        /// segments.
        /// </summary>
        private Dictionary<Room, PipeSegment> _pipeSegmentList = new Dictionary<Room, PipeSegment>();

        private Dictionary<Room, WaterPipeCircuit> _coldWaterPipeCircuit = new Dictionary<Room, WaterPipeCircuit>();

        private Dictionary<Room, WaterPipeCircuit> _hotWaterPipeCircuit = new Dictionary<Room, WaterPipeCircuit>();

        private PipeTee _hotHeater = new PipeTee();

        private PipeTee _closestool = new PipeTee();

        private Dictionary<Room, List<PipeTee>> _sinks = new Dictionary<Room, List<PipeTee>>();

        private Dictionary<Room, List<PipeTee>> _mopPool= new Dictionary<Room, List<PipeTee>>();

        #region Encapsulation Property
        public Dictionary<Room, PipeSegment> PipeSegmentList
        {
            get
            {
                return _pipeSegmentList;
            }
        }

        public Dictionary<Room, WaterPipeCircuit> ColdWaterPipeCircuit
        {
            get
            {
                return _coldWaterPipeCircuit;
            }
        }

        public Dictionary<Room, WaterPipeCircuit> HotWaterPipeCircuit
        {
            get
            {
                return _hotWaterPipeCircuit;
            }
        }

        public PipeTee HotHeater
        {
            get
            {
                return _hotHeater;
            }
        }

        public PipeTee Closestool
        {
            get
            {
                return _closestool;
            }
        }

        public Dictionary<Room, List<PipeTee>> Sinks
        {
            get
            {
                return _sinks;
            }
        }

        public Dictionary<Room, List<PipeTee>> MopPool
        {
            get
            {
                return _mopPool;
            }
        }
        #endregion

        public WaterPipeCircuit CreateWaterCircuit(PipeType type, bool isHot)
        {
            // The circuit's PipeType comes from type, and the isHot flag is set independently from
            // the second argument.
            return new WaterPipeCircuit(type) { isHot = isHot };
        }

        /// <summary>
        /// A null circuit is ignored. Dictionary.Add throws ArgumentException if the room already
        /// has a circuit in the chosen dictionary.
        /// </summary>
        public void AddWaterPipeCircuit(Room room, WaterPipeCircuit waterPipeCircuit)
        {
            if (waterPipeCircuit == null)
            {
                return;
            }
            PipeType type = waterPipeCircuit.PipeType;
            // Any type other than Cold, which leaves only Hot, goes to the hot dictionary.
            if (type.Equals(PipeType.Cold))
            {
                _coldWaterPipeCircuit.Add(room, waterPipeCircuit);
            }
            else
            {
                _hotWaterPipeCircuit.Add(room, waterPipeCircuit);
            }
        } // add waterpipeCircuit to the list

        /// <summary>
        /// Only a Hot circuit can remove anything; for a Cold circuit the method returns without
        /// change.
        /// </summary>
        public void RemovePipeCircuit(WaterPipeCircuit circuit)
        {
            if (circuit == null)
            {
                return;
            }
            PipeType type = circuit.PipeType;
            Dictionary<int, List<PipeSegment>> dic = circuit.PipeSegmentList;
            if (type.Equals(PipeType.Hot))
            {
                Room Key = null;
                // The first room in key order whose circuit holds every id of the given circuit
                // wins. Example: given ids {1,2}, a room with {1,2,3} matches and a room with {1}
                // does not. An empty given circuit never matches because of the Count check.
                foreach (Room room in _hotWaterPipeCircuit.Keys)
                {
                    Dictionary<int, List<PipeSegment>> hotDic =_hotWaterPipeCircuit[room].PipeSegmentList;
                    // The room whose circuit holds every segment id of the given circuit is removed.
                    if (dic.Count > 0 && dic.Keys.All(hotDic.ContainsKey))
                    {
                        Key = room;
                        break;
                    }
                }
                // No matching room leaves both dictionaries unchanged.
                if (Key == null)
                {
                    return;
                }

                switch (circuit.PipeType)
                {
                    case PipeType.Cold: 
                        _coldWaterPipeCircuit.Remove(Key);
                        break;
                    case PipeType.Hot: 
                        _hotWaterPipeCircuit.Remove(Key);
                        break;
                }
            }
        }

        /// <summary>
        /// Walks the keys of the smaller dictionary, or of circuit1's when the sizes tie, and stops
        /// at the first id present in both. The result therefore holds at most one list, always
        /// taken from circuit1, and is empty when no id is shared. Example: dic1 {1,2,3} and dic2
        /// {2,5} add dic1[2].
        /// </summary>
        public Collection<List<PipeSegment>> findPipeSegment(WaterPipeCircuit circuit1, WaterPipeCircuit circuit2)
        {
            Collection<List<PipeSegment>> list = new Collection<List<PipeSegment>>() ;
            Dictionary<int, List<PipeSegment>> dic1 = circuit1.PipeSegmentList;
            Dictionary<int, List<PipeSegment>> dic2 = circuit2.PipeSegmentList;
            if (dic1.Count > dic2.Count)
            {
                foreach(int i in dic2.Keys)
                {
                    if (dic1.ContainsKey(i))
                    {
                        list.Add(dic1[i]);
                        break;
                    }
                }
            }
            else
            {
                foreach (int i in dic1.Keys)
                {
                    if (dic2.ContainsKey(i))
                    {
                        list.Add(dic1[i]);
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// pipe.Path must hold at least one node, and its first and last entries are the pipe's
        /// ends. For each stored segment whose cold map has both ends as start keys, a new cold
        /// pipe from start to tee is added, keyed by tee, to the first inner map that holds pipe.
        /// The original pipe stays where it is.
        /// </summary>
        public void MovePipeTee(PipeTee tee,WaterPipe pipe)
        {
            HomeObject start = pipe.Path[0];
            HomeObject end = pipe.Path[(pipe.Path.Count) - 1];

            // Every matching segment gets its own new pipe; the break only ends the search inside
            // one segment.
            foreach (PipeSegment segment in PipeSegmentList.Values)
            {
                Dictionary<HomeObject, Dictionary<HomeObject, WaterPipe>> dic = segment.ColdPipeList;
                if (dic.ContainsKey(start) && dic.ContainsKey(end))
                {
                    foreach (Dictionary<HomeObject, WaterPipe> pipeDic in dic.Values)
                    {
                        if (pipeDic.ContainsValue(pipe))
                        {
                            WaterPipe newPipe = new WaterPipe(PipeType.Cold);
                            newPipe.Path.Add(start);
                            newPipe.Path.Add(tee);
                            // If that inner map already has an entry for tee, Dictionary.Add
                            // throws.
                            pipeDic.Add(tee,newPipe);
                            break;
                        }
                    }
                }
            }
        }

    }
}
