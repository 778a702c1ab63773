using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Markup;

namespace BelleLix.ViewModels.Products
{
    #region ViewportModel
    /// <summary>
    /// Represents a product model viewport.
    /// </summary>
    public partial class ViewportModel : Window
    {
        Model _model;

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public Model Model
        {
            get { return _model; }
            set
            {
                // Assigning Model also replaces DataContext. The constructor sets a new Model
                // after InitializeComponent, so bindings have a context from the start.
                _model = value;
                this.DataContext = _model;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewportModel"/> class.
        /// </summary>
        public ViewportModel()
        {
            InitializeComponent();
            this.Model = new Model();
        }
    }
    #endregion
}
