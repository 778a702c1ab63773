#region

using System.Windows;
using System.Windows.Controls;

using BelleLix.HomePresenter2D.Presenters;

#endregion

namespace BelleLix.HomePresenter2D.Tools
{
    /// <summary>
    /// Interaction logic for Trackport2D.xaml
    /// </summary>
    public partial class Trackport2D
    {
        private Trackball2D _trackball = new Trackball2D();

        public Trackport2D()
        {
            this.InitializeComponent();
            // Pan and zoom reach the plan through the trackball's transform on the host.
            this.Host.RenderTransform = this._trackball.Transform;
        }

        /// <summary>
        /// The viewer's size is read only once loaded, as ActualWidth and ActualHeight are not
        /// measured before layout.
        /// </summary>
        private void Trackport2D_Loaded(object sender, RoutedEventArgs e)
        {
            // Mouse input comes from the transparent border over the plan so the whole area
            // receives it.
            this._trackball.EventSource = this.captureBorder;
            this._trackball.ContentSize = new Size(this.captureBorder.ActualWidth, this.captureBorder.ActualHeight);
        }

        public FrameworkElement GetCaptureBorder()
        {
            return this.captureBorder;
        }

        public VisualHost GetRoot()
        {
            return this.Host;
        }

        public Trackball2D GetTrackBall()
        {
            return this._trackball;
        }

        public void LoadModel(HomeDesignPresenter dp)
        {
            this.Host.Visual = dp.Visual;
        }
    }
}
