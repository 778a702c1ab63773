/*
 * Ellipse view model that adds nothing to its annotation base. It keeps the ellipse and clears
 * IsDirty after the base constructor runs, so a newly opened popup starts out unchanged.
 */
using System.Windows;
using System.Windows.Resources;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class HomeEllipseViewModel : HomeAnnotationViewModel
    {
        readonly HomeEllipse _homeEllipse;


        public HomeEllipseViewModel(object dataContext, HomeEllipse homeEllipse ,
                                   Window           view) : base(dataContext, homeEllipse,  view)
        {
            _homeEllipse = homeEllipse;

            IsDirty = false;    // Binding の値変更により

        }

    }
}
