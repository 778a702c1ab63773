/*
 * View model for a home line popup; it hands the line to HomeAnnotationViewModel, keeps it, and
 * clears IsDirty once that constructor finishes.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class HomeLineViewModel : HomeAnnotationViewModel
    {
        private readonly HomeLine _homeLine;
        public HomeLineViewModel(object dataContext, HomeLine homeLine, Window view)
            : base(dataContext, homeLine, view)
        {
            _homeLine = homeLine;
            IsDirty = false;
        }
    }
}
