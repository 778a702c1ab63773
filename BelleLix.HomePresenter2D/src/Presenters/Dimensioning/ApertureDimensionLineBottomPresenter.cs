/*
 * Draws the horizontal dimension rulers for a bottom aperture dimension line group. For each wall
 * in the group it draws a blue line across the wall's x-extent, at the group's Position as y. It
 * then walks a cursor from the left end through the wall's fixtures in x order. At each fixture it
 * adds slashes, ticks and labels for the gap before the fixture and for the fixture's width. A
 * final label covers the gap from the last fixture to the right end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelleLix.HomeModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(ApertureDimensionLineBottom))]
    public class ApertureDimensionLineBottomPresenter : DimensionLineHorizPresenter
    {
        #region Init

        private readonly ApertureDimensionLineBottom _dim;

        public ApertureDimensionLineBottomPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _dim = (ApertureDimensionLineBottom)homeObject;
        }

        #endregion Init

        #region Update

        /// <summary>
        /// DrawingGroup is cleared first, so each update draws the rulers once.
        /// </summary>
        protected override void UpdateContentCore(string hint)
        {
            // Without this clear, each content update would stack another full set of rulers on
            // the old ones.
            DrawingGroup.Children.Clear();
            DimensionLineGroup dlg = _dim.LineGroup;
            // Y stays at the group's Position for every wall; X is the cursor that is moved along
            // each ruler.
            Point dimLoc = new Point(0, dlg.Position);

            DimensionContainer container = dlg.DimensionContainer;
            Rect bounds = container.Bound;

            foreach (Wall w in dlg.Walls)
            {
                // Only WallFixture children of the wall's surfaces are measured; any other surface
                // child is ignored.
                IEnumerable<HomeObject> wfcol = w.GetSurfacesChildrenObjects().Where(
                            ho => ho is WallFixture);
                // Drawing the x ruler
                double x0 = Math.Min(w.Start.WorldLocation.X, w.End.WorldLocation.X);
                double x1 = Math.Max(w.Start.WorldLocation.X, w.End.WorldLocation.X);

                GeometryDrawing gd = new GeometryDrawing();
                LineGeometry lg = new LineGeometry();
                // The line runs 0.1 past each end of the wall, so the end slashes sit inside it.
                lg.StartPoint = new Point(x0 - 0.1, dimLoc.Y);
                lg.EndPoint = new Point(x1 + 0.1, dimLoc.Y);

                gd.Geometry = lg;
                gd.Pen = new Pen(Brushes.Blue, 0.01);
                DrawingGroup.Children.Add(gd);

                // The cursor only moves right, so fixtures must be in ascending x order. A gap
                // that comes out negative or under 0.1 gets no label, because AddDimensionText
                // filters it out.
                wfcol = wfcol.OrderBy(wf => wf.WorldLocation.X);

                // Trace: a wall from x0 = 0 to x1 = 5 with one fixture at X 1, Bounds.X 0 and
                // SizeX 0.9. This gives label 1 at 0, a tick at 1, label 0.9 at 1, a tick at 1.9,
                // then label 3.1 at 1.9 and a slash at 5.
                dimLoc.X = x0;
                foreach (HomeObject wf in wfcol)
                {
                    AddSlash(dimLoc);

                    Rect3D wfBounds = wf.Bounds;
                    // The fixture's left edge is its world X plus the x offset of its bounds.
                    double xPos = wf.WorldLocation.X + wfBounds.X;
                    double dim1 = xPos - dimLoc.X;
                    AddDimensionText(dim1, dimLoc);

                    dimLoc.X = xPos;
                    AddTick(dimLoc);

                    AddSlash(dimLoc);

                    double dim = wfBounds.SizeX;
                    AddDimensionText(dim, dimLoc);

                    dimLoc.X += dim;
                    AddTick(dimLoc);

                }
                AddSlash(dimLoc);

                {
                    // the last one
                    double xPos = x1;
                    double dim = xPos - dimLoc.X;
                    AddDimensionText(dim, dimLoc);

                    dimLoc.X = xPos;
                    AddSlash(dimLoc);
                }
            }
        }

        #endregion Update
    }
}
