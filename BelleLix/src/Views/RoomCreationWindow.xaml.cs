/*
 * Docked window that shows a room shapes web page and lets page script start drags through the
 * view model's script bridge. On load it builds the page address from the RoomShape app setting,
 * the assembly's major and minor version and the lowercased UI culture. It then exposes DragRoom
 * to page script. The closing handler hides the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DevComponents.WpfRibbon;
using DevComponents.WpfDock;

using System.Windows.Media.Animation;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for RoomCreationWindow.xaml
    /// </summary>
    public partial class RoomCreationWindow : DockWindow
    {

        ViewModels.RoomCreationViewModel _model;
        public ViewModels.RoomCreationViewModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                base.DataContext = _model;
            }
        }

        public RoomCreationWindow()
        {
            InitializeComponent();

            Model = new ViewModels.RoomCreationViewModel();
            Model.Browser = RoomShapesWebBrowser;

            this.Loaded += new RoutedEventHandler(RoomShape_Loaded);
            this.Closing += new CancelSourceRoutedEventHandler(RoomShape_Closing);

        }

        void RoomShape_Closing(object sender, CancelSourceRoutedEventArgs e)
        {
            base.Visibility = Visibility.Hidden;
        }

        void RoomShape_Loaded(object sender, RoutedEventArgs e)
        {
            string uriValue = System.Configuration.ConfigurationManager.AppSettings["RoomShape"];
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            int major = version.Major;
            int minor = version.Minor;
            string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString().ToLower();

            // The setting is a format string in which {0} takes the major version, {1} the minor
            // version and {2} the culture. For example, version 2.1 under culture en-US fills them
            // as 2, 1 and en-us.
            string source = string.Format(uriValue, major, minor, culture);

            Uri uri = new Uri(source);
            RoomShapesWebBrowser.Source = uri;
            RoomShapesWebBrowser.ObjectForScripting = Model.DragRoom;
        }

    }
}
