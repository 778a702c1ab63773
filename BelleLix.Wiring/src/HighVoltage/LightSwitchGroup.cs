using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring.HighVoltage
{
    public class LightSwitchGroup
    {
        /// <summary>
        /// Generates a new instance of LightSwicthGrop.
        /// </summary>
        public LightSwitchGroup()
        {
            Lights = new ObservableCollection<LightFixture>();
            Switches = new ObservableCollection<FjSwitch>();
            Lights.CollectionChanged += Lights_CollectionChanged;
            Switches.CollectionChanged += Switches_CollectionChanged;
        }

        /// <summary>
        /// Handles the item changed event on Switches collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Switches_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // On Reset the collection is already empty when this runs, so the switches hooked
            // so far are kept in their own list to be unhooked.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (FjSwitch sw in e.NewItems)
                    {
                        sw.PropertyChanged += LightSwitchGroup_PropertyChanged;
                        _hookedSwitches.Add(sw);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (FjSwitch sw in e.OldItems)
                    {
                        sw.PropertyChanged -= LightSwitchGroup_PropertyChanged;
                        _hookedSwitches.Remove(sw);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (FjSwitch sw in _hookedSwitches)
                    {
                        sw.PropertyChanged -= LightSwitchGroup_PropertyChanged;
                    }
                    _hookedSwitches.Clear();
                    break;
            }

            // Recomputed after every change so IsClosed always matches the current set of
            // switches.
            UpdateIsOn();
        }

        /// <summary>
        /// Handles the PropertyChanged Event on items contained by Switches collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LightSwitchGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOn")
            {
                UpdateIsOn();
            }
        }

        /// <summary>
        /// Update the IsClosed state from the Switches collection.
        /// </summary>
        private void UpdateIsOn()
        {
            // XOR over all switches, so flipping any single switch toggles the group, like
            // multi-way switching. For example, two switches on give false and one on gives true.
            // No switches gives false.
            bool isClosed = false;
            
            foreach (FjSwitch sw in Switches)
            {
                isClosed ^= sw.IsOn;
            }

            IsClosed = isClosed;
        }

        /// <summary>
        /// Handles the item changed event of the Lights collection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Lights_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New lights take the group's current state straight away.
            UpdateLights();
        }

        /// <summary>
        /// Update the Lights collection.
        /// </summary>
        private void UpdateLights()
        {
            foreach (LightFixture light in Lights)
            {
                light.IsOn = IsClosed;
            }
        }

        /// <summary>
        /// A collection of the Lights in the group.
        /// </summary>
        public ObservableCollection<LightFixture> Lights { get; set; }

        /// <summary>
        /// A collection of the Switches in the group.
        /// </summary>
        public ObservableCollection<FjSwitch> Switches { get; set; }

        /// <summary>
        /// Get or set if the switch group is closed.
        /// </summary>
        public bool IsClosed
        {
            get { return _isClosed; }

            // Every assignment pushes the state to all the lights, even when the value has not
            // changed.
            set
            {
                _isClosed = value;
                UpdateLights();
            }
        }

        private bool _isClosed = false;

        private List<FjSwitch> _hookedSwitches = new List<FjSwitch>();

        /// <summary>
        /// Returns the wires of the current LightSwitchGroup.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Wire> MakeWiring()
        {
            List<Wire> wires = new List<Wire>();

            if (Lights.Count == 0 || Switches.Count == 0)
            {
                return wires;
            }

            // Get all the wiringfixtures that stay in some relationShip
            HashSet<WiringFixture> existFixtures = new HashSet<WiringFixture>();

            // All the wire fixtures in the group
            HashSet<WiringFixture> outletGroup = new HashSet<WiringFixture>();

            // Add all the wire fixtures in the group to the exist fixtures
            //      lights
            foreach (LightFixture lf in Lights)
            {
                existFixtures.Add(lf);
                outletGroup.Add(lf);
            }
            //      switches
            foreach (FjSwitch sw in Switches)
            {
                outletGroup.Add(sw);
            }

            // Get wires
            SearchHelper helper = new SearchHelper(ElectricType.Switch);
            IEnumerable<Path<Edge>> paths
                = helper.MSTSearch(existFixtures, outletGroup.ToArray());
            
            
            // Genrate wires
            
            foreach (Path<Edge> p in paths)
            {
                Wire w = new Wire(ElectricType.Switch);
                w.Path = p;
                wires.Add(w);
            }
            return wires;
        }
    }
}
