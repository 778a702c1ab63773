/*
 * A WPF window that keeps the given home object, binds to the supplied data context and marks that
 * object as the context's current tracked object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// Interaction logic for WallJunctionPopup.xaml
    /// </summary>
    public partial class WallJunctionPopup : Window, IHomeObjectExtension
    {
        private readonly HomeObject _object;
        public WallJunctionPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();

            _object = homeObject;

            this.DataContext = dataContext;

            // The data context must implement IHomeObjectTracker, or this cast gives null and the
            // next line throws.
            IHomeObjectTracker tracker = dataContext as IHomeObjectTracker;
            tracker.CurrentHomeObject = _object;
        }

        /// <summary>
        /// Returns the object set at construction, which never changes afterwards.
        /// </summary>
        public  HomeObject  HomeObject
        {
            get { return _object; }
        }
    }
}
