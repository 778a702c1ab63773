/*
 * Keeps wires in a list and also in a two-level map keyed by the home objects at each wire's ends.
 * The map stores each wire both ways, so either end finds it, and Clear resets both.
 */
using System;
using System.Collections.Generic;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring
{
    /// <summary>
    /// Хранит набор электропроводки - список проводов с возможностью быстрого нахождения
    /// провода между двумя любыми объктами электропроводки.
    /// </summary>
    [Serializable]
    public sealed class WireSet
    {
        /// <summary>
        /// Symmetric: whenever A maps to B, B maps to A with the same wire.
        /// </summary>
        private Dictionary<HomeObject, Dictionary<HomeObject, Wire>> _wireMap = new Dictionary<HomeObject, Dictionary<HomeObject, Wire>>();
        private List<Wire> _wires = new List<Wire>();

        public List<Wire> Wires
        {
            get { return _wires; }
        }

        public void Clear()
        {
            _wireMap = new Dictionary<HomeObject, Dictionary<HomeObject, Wire>>();
            _wires.Clear();
        }

        public void AddWire(Wire wire)
        {
            // A wire with an empty path is dropped entirely, so neither the list nor the map sees
            // it.
            if (wire.Path.Count == 0)
                return;

            // добавляем в список проводов
            _wires.Add(wire);
            // устанавливаем привязку проводов к объекту Home.HomeObject            

            try
            {
                // The ends are the tags of the first segment's start node and the last segment's
                // end node.
                HomeObject start_object = ((WiringNode)(wire.Path[0].StartNode)).Tag;
                HomeObject end_object   = ((WiringNode)(wire.Path[wire.Path.Count-1].EndNode)).Tag;

                if (!_wireMap.ContainsKey(start_object))
                    _wireMap.Add(start_object, new Dictionary<HomeObject, Wire>());

                if (!_wireMap.ContainsKey(end_object))
                    _wireMap.Add(end_object, new Dictionary<HomeObject, Wire>());

                // добавляем новый провод в карту
                if (!_wireMap[start_object].ContainsKey(end_object))
                {
                    _wireMap[start_object].Add(end_object, wire);
                    _wireMap[end_object].Add(start_object, wire);
                }
            }
            catch
            {
            }
        }
    }
}
