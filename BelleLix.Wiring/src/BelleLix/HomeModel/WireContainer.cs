using System;
using System.Collections.Generic;

using BelleLix.Utilities;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// A container used to represent the wiring fixtures object
    /// that belong to high voltage wiring.
    /// </summary>
    [Serializable]
    [HomeObjectContainer(HomeObjectBasicType.High_Voltage)]
    public class WireContainer : HomeObject
    {
        /// <summary>
        /// Removes children from the end backwards, so each removal leaves the lower indices
        /// unchanged, before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                Children.Remove(Children[i]);
            }
            
            base.Cleanup();
        }
    }
}
