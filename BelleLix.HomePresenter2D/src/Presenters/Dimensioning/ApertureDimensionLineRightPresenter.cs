/*
 * Builds the right-side aperture dimension drawing from scratch on every update. Each wall of the
 * line group gets a blue guide line at the group's X position. A running Y cursor then steps from
 * the wall's lower Y through the gap before each fixture and the fixture's own width, and ends
 * with the remaining gap to the wall's upper Y.
 */
using System.Linq;

using System.Windows;
using System.Windows.Media;

using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(ApertureDimensionLineRight))]
    public class ApertureDimensionLineRightPresenter : DimensionLineRightPresenter
    {
        private readonly ApertureDimensionLineRight _dim;

        public ApertureDimensionLineRightPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            this._dim = (ApertureDimensionLineRight)homeObject;
        }

        protected override void UpdateContentCore(string hint)
        {
            DrawingGroup.Children.Clear();
            var dLineGroup = _dim.LineGroup;
            // X stays fixed at the group position, while Y is reassigned per wall below.
            Point start = new Point(dLineGroup.Position, 0);
            var dContainer = dLineGroup.DimensionContainer;
            var bounds = dContainer.Bound;

            var relatedWalls = dLineGroup.Walls;
            foreach (var wall in relatedWalls)
            {
                var relatedFixtures =
                    wall
                        .GetSurfacesChildrenObjects()
                        .Where(ho => ho is WallFixture);

                // Min and max of the endpoint Y values keep the chain ordered even when the wall
                // runs from higher to lower Y.
                double wallStart =
                    System.Math.Min(
                        wall.Start.WorldLocation.Y,
                        wall.End.WorldLocation.Y);

                double wallEnd =
                    System.Math.Max(
                        wall.Start.WorldLocation.Y,
                        wall.End.WorldLocation.Y);

                GeometryDrawing gd = new GeometryDrawing();
                LineGeometry lg = new LineGeometry();
                // The line extends 0.1 beyond each end of the wall.
                lg.StartPoint =
                    new Point(start.X, wallStart - 0.1);
                lg.EndPoint =
                    new Point(start.X, wallEnd + 0.1);
                gd.Geometry = lg;
                gd.Pen = new Pen(Brushes.Blue, 0.01);
                DrawingGroup.Children.Add(gd);

                // Fixtures are visited from smallest to largest Y so that each gap is measured
                // forward from the cursor.
                var orderedFixtures =
                    relatedFixtures.OrderBy(wf => wf.WorldLocation.Y);

                start.Y = wallStart;

                foreach (var fixture in orderedFixtures)
                {
                    AddSlash(start);

                    var objBounds = fixture.Bounds;
                    // The fixture starts at its location plus Bounds.X. Example: a location of 3
                    // and Bounds.X of -0.4 put the start at 2.6; with the cursor at 1, the gap
                    // text reads 1.6 and the cursor moves to 2.6, then on by Size.X.
                    double fixtureStart = fixture.WorldLocation.Y + objBounds.X;
                    double distance = fixtureStart - start.Y;

                    AddDimensionText(distance, start);

                    start.Y = fixtureStart;
                    AddTick(start);

                    AddSlash(start);
                    distance = objBounds.Size.X;
                    AddDimensionText(distance, start);

                    start.Y = start.Y + distance;
                    AddTick(start);

                }

                // The final segment closes the chain at the wall's upper Y; with no fixtures it
                // spans the whole wall.
                AddSlash(start);
                double endDistance = wallEnd - start.Y;
                AddDimensionText(endDistance, start);
                start.Y = wallEnd;
                AddSlash(start);
            }
        }
    }
}
