/*
 * Gives each electric type a small numeric offset and sorts the types into high-voltage and
 * low-voltage groups. The static constructor fills the offset table once, for every integer value
 * from 0 up to Plumbing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelleLix.Wiring
{
    public static class ElectricTypeHelper
    {
        private const double OffsetCoefficient = 0.005;

        private static Dictionary<ElectricType, double> _offset = new Dictionary<ElectricType, double>();

        private static ElectricType[] HighVoltageGroup = { ElectricType.LightFixture, ElectricType.Switch, ElectricType.Outlet, ElectricType.AirConditioning };

        private static ElectricType[] LowVoltageGroup = { ElectricType.TV, ElectricType.Phone, ElectricType.Network };

        static ElectricTypeHelper()
        {
            // Each integer from 0 to (int)Plumbing gets an entry, even if no named member has that
            // value. Value i maps to 0.005 * (i + 1), so value 2 gives 0.015.
            for (int i = 0; i <= (int)ElectricType.Plumbing; i++)
            {
                _offset[(ElectricType)i] = OffsetCoefficient * (i + 1);
            }
        }

        public static double GetOffSet(ElectricType type)
        {
            // A type outside the filled range, such as a value past Plumbing, falls back to the
            // base 0.005.
            if (!_offset.ContainsKey(type))
            {
                return OffsetCoefficient;
            }
            return _offset[type];
        }

        /// <summary>
        /// Plumbing is in neither group, so both this test and IsLowVoltage return false for it.
        /// </summary>
        public static bool IsHighVoltage(this ElectricType type)
        {
            return HighVoltageGroup.Contains(type);
        }

        public static bool IsLowVoltage(this ElectricType type)
        {
            return LowVoltageGroup.Contains(type);
        }

    }
}
