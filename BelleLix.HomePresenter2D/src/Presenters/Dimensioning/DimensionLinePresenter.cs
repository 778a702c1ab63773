/*
 * Abstract base for dimension-line presenters. At initial update it places its own DrawingGroup in
 * the layer under the children. It leaves slash, tick and text drawing to subclasses, which draw
 * through a shared filter that drops short distances.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    public abstract class DimensionLinePresenter : HomeObjectPresenter
    {
        #region Init

        public DimensionLinePresenter(HomeObject homeObject,
            HomeViewport hv)
            : base(homeObject, hv)
        {
        }

        #endregion Init

        #region Events

        protected override void InitialUpdateContentCore()
        {
            // InitialUpdateContent clears ContentUnderChildren before this runs, so the group is
            // in that layer only once.
            ContentUnderChildren.Children.Add(DrawingGroup);
        }

        #endregion

        #region Drawing Helpers

        /// <summary>
        /// Subclasses put all their ruler drawings here. Clearing it clears the rulers without
        /// touching the rest of the layer.
        /// </summary>
        protected DrawingGroup DrawingGroup = new DrawingGroup();

        protected abstract void AddSlash(Point loc);

        protected abstract void AddTick(Point loc);

        protected void AddDimensionText(double dist, Point loc)
        {
            // Distances under 0.1, including zero and negative ones, get no label.
            // AddDimensionTextCore therefore only sees values of 0.1 or more.
            if (dist < 0.1) return;

            AddDimensionTextCore(dist, loc);
        }

        protected abstract void AddDimensionTextCore(double dist, Point loc);

        #endregion Drawing Helpers
    }
}
