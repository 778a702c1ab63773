/*
 * Edits a window's elevation. The constructor copies the model's Elevation into a dependency
 * property, changes to that property set the dirty flags, and OnOK writes the value back to the
 * model.
 */
using System.Windows;
using DevComponents.WpfRibbon;
using BelleLix.HomeModel;
using BelleLix.Utilities;

namespace BelleLix.HomePopup.ViewModels
{
    public class HomeWinViewModel : ScalableViewModel , IRule
    {
        readonly HomeWin _homeWin;
        protected bool ElevationIsDirty { get; set; }


// ------ ElevationProperty ------ :
        static readonly DependencyProperty ElevationProperty =
                    DependencyProperty.Register("Elevation", typeof(double), typeof(HomeWinViewModel), new UIPropertyMetadata(0.0));

        public double Elevation
        {
            get { return (double)GetValue(ElevationProperty); }
            set { SetValue(ElevationProperty, value); }
        }


// ------ コンストラクタ ------ :
        public HomeWinViewModel(object dataContext, HomeWin homeWin, Window view) : base(dataContext, homeWin, view)
        {
            _homeWin = homeWin;
            // This assignment raises OnPropertyChanged and sets both flags, so the next two lines
            // clear them again.
            Elevation = _homeWin.Elevation;
            ElevationIsDirty = false;
            IsDirty = false;    // Binding の値変更によりプロパティが変化するのを抑制

            NumberRangeRule.IRule = this;
        }


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case "Elevation":
                    ElevationIsDirty = true;
                break;
                default:
                // Any other property returns early and leaves IsDirty unchanged.
                return;
            }
            IsDirty = true;
        }


        /// <summary>
        /// The model is updated only when Elevation was changed after construction. The base OK
        /// handling runs first.
        /// </summary>
        protected override void OnOK()
        {
            base.OnOK();
            if (ElevationIsDirty)
            {
                _homeWin.Elevation = Elevation;
            }
        }

    }
}
