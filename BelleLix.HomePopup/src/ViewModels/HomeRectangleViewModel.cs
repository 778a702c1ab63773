/*
 * View model for a home rectangle popup; it hands the rectangle to HomeAnnotationViewModel, keeps
 * it, and clears IsDirty after the base constructor runs.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class HomeRectangleViewModel : HomeAnnotationViewModel
    {
        private readonly HomeRectangle _homeRectangle;
        public HomeRectangleViewModel(object dataContext, HomeRectangle homeRectangle, Window view)
            : base(dataContext, homeRectangle, view)
        {
            _homeRectangle = homeRectangle;
            IsDirty = false;
        }
    }
}
