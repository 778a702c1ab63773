/*
 * Copies a product's length and height into dependency properties for the popup to edit.
 * OnPropertyChanged notes which of the two the user changed, and OnOK assigns only those back to
 * the product. The constructor loads the values first and then clears every flag, because its own
 * assignments pass through the same change handler.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// Edits the size of a wall fixture (door, window, balcony): its length along the wall and its
    /// height, written back on OK only where changed.
    /// </summary>
    public class ScalableViewModel : ViewModelBase
    {
        public static readonly DependencyProperty ActualLengthProperty =
            DependencyProperty.Register("ActualLength", typeof(double), typeof(ScalableViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty ActualHeightProperty =
            DependencyProperty.Register("ActualHeight", typeof(double), typeof(ScalableViewModel), new UIPropertyMetadata(0.0));

        private readonly HomeProduct _product;

        public ScalableViewModel(object dataContext, HomeProduct product, Window view)
            : base(dataContext, view)
        {
            _product = product;
            ActualLength = _product.ActualLength;
            ActualHeight = _product.ActualHeight;
            // Loading the values above may have raised OnPropertyChanged and set the flags and
            // IsDirty; clearing them here means an untouched popup writes nothing back.
            ActualLengthIsDirty = false;
            ActualHeightIsDirty = false;
            IsDirty = false;
        }

        public double ActualLength
        {
            get { return (double)GetValue(ActualLengthProperty); }
            set { SetValue(ActualLengthProperty, value); }
        }

        public double ActualHeight
        {
            get { return (double)GetValue(ActualHeightProperty); }
            set { SetValue(ActualHeightProperty, value); }
        }

        protected bool ActualLengthIsDirty { get; set; }
        protected bool ActualHeightIsDirty { get; set; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only the two names registered here set a flag and IsDirty; any other property
            // returns early and leaves the dirty state as it was.
            switch (e.Property.Name)
            {
                case "ActualLength":
                    ActualLengthIsDirty = true;
                    break;
                case "ActualHeight":
                    ActualHeightIsDirty = true;
                    break;
                default:
                    return;
            }
            IsDirty = true;
        }

        protected override void OnOK()
        {
            base.OnOK();
            // A flag stays set even if the value is typed back to its original. For example,
            // changing only the length from 0.9 to 1.0 assigns just _product.ActualLength and
            // leaves the product's height untouched.
            if (ActualLengthIsDirty)
                _product.ActualLength = ActualLength;
            if (ActualHeightIsDirty)
                _product.ActualHeight = ActualHeight;
        }
    }
}
