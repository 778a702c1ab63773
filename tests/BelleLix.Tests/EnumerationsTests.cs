/*
 * Checks how many points Enumerations.PointsOnCircumference yields: 360 with no count given,
 * exactly the count when one is given, and a single point for zero.
 */
using System.Linq;
using System.Windows;
using BelleLix.MathEx;
using Xunit;

namespace BelleLix.Tests
{
    public class EnumerationsTests
    {
        [Fact]
        public void OnePointPerStepWithoutRepeatingTheFirst()
        {
            Assert.Equal(360, Enumerations.PointsOnCircumference(new Point(1, 1), 2).Count());
            Assert.Equal(100, Enumerations.PointsOnCircumference(new Point(0, 0), 1, 100).Count());
            Assert.Single(Enumerations.PointsOnCircumference(new Point(0, 0), 1, 0));
        }
    }
}
