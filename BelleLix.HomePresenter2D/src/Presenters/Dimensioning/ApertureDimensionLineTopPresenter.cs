/*
 * For each wall of the group, draws a blue base line at the group's Y position. It then steps an X
 * cursor from the wall's left end across its fixtures in X order, labelling each gap, each fixture
 * width and the final remainder. Only X coordinates are used, so every wall is measured as a
 * horizontal span whatever its direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    /// <summary>
    /// Draws a horizontal ruler over each wall of the top line group, split at every wall fixture:
    /// the gap before it, its width, then the remainder up to the wall end. The top counterpart of
    /// ApertureDimensionLineBottomPresenter; its ticks point down to the walls.
    /// </summary>
    [HomeObject(typeof(ApertureDimensionLineTop))]
    public class ApertureDimensionLineTopPresenter : DimensionLineTopPresenter
    {
        private readonly ApertureDimensionLineTop _dim;

        public ApertureDimensionLineTopPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _dim = (ApertureDimensionLineTop)homeObject;
        }

        protected override void UpdateContentCore(string hint)
        {
            // Everything is rebuilt on each update, so the old rulers are dropped first.
            DrawingGroup.Children.Clear();
            DimensionLineGroup dlg = _dim.LineGroup;
            Point dimLoc = new Point(0, dlg.Position);

            foreach (Wall w in dlg.Walls)
            {
                IEnumerable<HomeObject> wfcol = w.GetSurfacesChildrenObjects().Where(ho => ho is WallFixture);
                // Min and max make the span run left to right even when the wall runs from its
                // start on the right.
                double x0 = Math.Min(w.Start.WorldLocation.X, w.End.WorldLocation.X);
                double x1 = Math.Max(w.Start.WorldLocation.X, w.End.WorldLocation.X);

                GeometryDrawing gd = new GeometryDrawing();
                // The base line overhangs each wall end by 0.1.
                gd.Geometry = new LineGeometry(new Point(x0 - 0.1, dimLoc.Y), new Point(x1 + 0.1, dimLoc.Y));
                gd.Pen = new Pen(Brushes.Blue, 0.01);
                DrawingGroup.Children.Add(gd);

                dimLoc.X = x0;
                foreach (HomeObject wf in wfcol.OrderBy(wf => wf.WorldLocation.X))
                {
                    Rect3D wfBounds = wf.Bounds;
                    // The fixture's left edge is its world X plus its bounds' X offset. For
                    // example, on a wall from 0 to 5, a fixture at X 2 with bounds X -0.45 and
                    // width 0.9 gives the labels 1.55 and 0.9, and then 2.55 for the remainder.
                    double xPos = wf.WorldLocation.X + wfBounds.X;
                    // Each span starts with a slash and its label at the cursor, and each fixture
                    // edge gets a tick.
                    AddSlash(dimLoc);
                    AddDimensionText(xPos - dimLoc.X, dimLoc);
                    dimLoc.X = xPos;
                    AddTick(dimLoc);

                    AddSlash(dimLoc);
                    AddDimensionText(wfBounds.SizeX, dimLoc);
                    dimLoc.X += wfBounds.SizeX;
                    AddTick(dimLoc);
                }
                AddSlash(dimLoc);
                AddDimensionText(x1 - dimLoc.X, dimLoc);
                dimLoc.X = x1;
                AddSlash(dimLoc);
            }
        }
    }
}
