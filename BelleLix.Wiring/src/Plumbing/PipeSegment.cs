/*
 * A plumbing segment that keeps its pipes in two two-level maps, one cold and one hot, keyed first
 * by a pipe's start object and then by its end object. AddPipe picks the map from the pipe's type
 * and creates the inner map the first time a start is seen.
 */
using System;
using System.Collections.Generic;
using BelleLix.HomeModel;
using BelleLix.Utilities;

namespace BelleLix.Wiring.Plumbing
{
    public class PipeSegment : HomeObject
    {
        public Dictionary<HomeObject, Dictionary<HomeObject, WaterPipe>> ColdPipeList { get; set; }

        public Dictionary<HomeObject, Dictionary<HomeObject, WaterPipe>> HotPipeList { get; set; }

        public double pipeAreaId;
        public PipeSegment()
        {
            ColdPipeList = new Dictionary<HomeObject, Dictionary<HomeObject, WaterPipe>>();
            HotPipeList = new Dictionary<HomeObject, Dictionary<HomeObject, WaterPipe>>();
        }

        public void AddPipe(WaterPipe pipe,HomeObject start,HomeObject end)
        {
            if (pipe.pipeType.Equals(PipeType.Cold))
            {
                if (!ColdPipeList.ContainsKey(start))
                {
                    ColdPipeList.Add(start,new Dictionary<HomeObject,WaterPipe>());
                }
                // A second pipe with the same start and end throws ArgumentException. Pipes are
                // filed by start, so a lookup by end needs a scan.
                ColdPipeList[start].Add(end,pipe);
            }
            else
            {
                if (!HotPipeList.ContainsKey(start))
                {
                    HotPipeList.Add(start,new Dictionary<HomeObject,WaterPipe>());
                }
                HotPipeList[start].Add(end,pipe);
            }
        }
    }
}
