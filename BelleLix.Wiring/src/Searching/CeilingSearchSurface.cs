/*
 * Adds no behaviour of its own and passes the ceiling, price and connection mode unchanged to the
 * SearchSurface constructor.
 */
using BelleLix.HomeModel;

namespace BelleLix.Wiring.Searching
{
    public class CeilingSearchSurface:SearchSurface
    {
        public CeilingSearchSurface(Ceiling ceiling,Price price,ConnectionMode mode):base(ceiling,price,mode)
        {
        }
    }
}
