/*
 * Holds the route prices for one kind of line: on the ceiling, on a wall surface, in a corner, on
 * the floor and through a wall. Two shared preset sets are provided. GetPrices throws for the
 * Count value, returns the Plumbing preset for plumbing and returns the Wiring preset for every
 * other type. SearchHelper copies these prices into its own properties.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;

namespace BelleLix.Wiring.Searching
{
    internal class PriceOfElectricType
    {
        public Price PriceOnCeiling { get; private set; }
        public Price PriceOnSurface { get; private set; }
        public Price PriceOnCorner { get; private set; }
        public Price PriceOnFloor { get; private set; }
        public Price PriceCrossingWall { get; private set; }

        /// <summary>
        /// Differs from Wiring only in a higher ceiling price and an infinite floor price, which
        /// makes any floor route infinitely costly for plumbing.
        /// </summary>
        public static readonly PriceOfElectricType Plumbing = new PriceOfElectricType 
        {
            PriceOnCeiling = Price.Create(0, 100),
            PriceOnSurface = Price.Create(0, 10),
            PriceOnCorner = Price.Create(0, 8),
            PriceCrossingWall = Price.Create(100, 10),
            PriceOnFloor = Price.PositiveInfinity
        };
        public static readonly PriceOfElectricType Wiring = new PriceOfElectricType
        {
            PriceOnCeiling = Price.Create(0, 50),
            PriceOnSurface = Price.Create(0, 10),
            PriceOnCorner = Price.Create(0, 8),
            PriceCrossingWall = Price.Create(100, 10),
            PriceOnFloor = Price.Create(0, 4)
        };

        public static PriceOfElectricType GetPrices(ElectricType type)
        {
            // Count is not a real type, so it is rejected before the preset is chosen.
            if (type ==  ElectricType.Count)
            {
                throw new ArgumentException("Electric.Count is not and valid type of electricity.");
            }
            else if(type == ElectricType.Plumbing)
            {
                return Plumbing;
            }
            return Wiring;
        }
    }
}
