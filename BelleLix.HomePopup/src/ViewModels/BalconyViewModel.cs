/*
 * View model for a balcony popup; it hands the balcony to ScalableViewModel, keeps it, and clears
 * IsDirty after that constructor runs.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class BalconyViewModel : ScalableViewModel
    {
        private readonly Balcony _balcony;
        public BalconyViewModel(object dataContext, Balcony balcony, Window view)
            : base(dataContext, balcony, view)
        {
            _balcony = balcony;
            IsDirty = false;
        }
    }
}
