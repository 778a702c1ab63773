// Stand-in for the commercial docking controls, which are not served; written from their callers
// (BelleLix MainWindow, RoomCreationWindow). Built on WPF's own ItemsControl, DockPanel,
// TabControl and TabItem: panes dock to the sides of the site, dock windows show as tabs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace DevComponents.WpfDock
{
    public enum eDockVisualStyle
    {
        Office2007Blue,
        Office2007Black,
        Office2007Silver
    }

    public delegate void CancelSourceRoutedEventHandler(object sender, CancelSourceRoutedEventArgs e);

    public class CancelSourceRoutedEventArgs : RoutedEventArgs
    {
        public CancelSourceRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(System.Delegate genericHandler, object genericTarget)
        {
            ((CancelSourceRoutedEventHandler)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// The texts of the dock site's own menus.
    /// </summary>
    public class DockSiteSystemText
    {
        public string OptionsMenuAutoHideText { get; set; }
        public string OptionsMenuDockableText { get; set; }
        public string OptionsMenuFloatingText { get; set; }
        public string OptionsMenuHideText { get; set; }
        public string OptionsMenuTabbedDocumentText { get; set; }
        public string DockSelectorActiveFilesText { get; set; }
        public string DockSelectorActiveToolWindowsText { get; set; }
    }

    /// <summary>
    /// Lays its panes out as a DockPanel: each pane docks to the side DockSite.Dock gives it
    /// (Left by default), the last one fills the rest.
    /// </summary>
    public class DockSite : ItemsControl
    {
        public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached(
            "Dock", typeof(Dock), typeof(DockSite), new PropertyMetadata(Dock.Left, OnDockChanged));

        static DockSite()
        {
            var template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockPanel)));
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(DockSite), new FrameworkPropertyMetadata(template));
        }

        public static void SetDock(UIElement element, Dock value)
        {
            element.SetValue(DockProperty, value);
        }

        // A pane docked to a side gets a default size there; the last pane fills the rest.
        private static void OnDockChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dock = (Dock)e.NewValue;
            DockPanel.SetDock((UIElement)d, dock);
            var pane = d as FrameworkElement;
            if (pane == null)
                return;
            if ((dock == Dock.Left || dock == Dock.Right) && double.IsNaN(pane.Width))
                pane.Width = 300;
            else if ((dock == Dock.Top || dock == Dock.Bottom) && double.IsNaN(pane.Height))
                pane.Height = 200;
        }

        private readonly DockSiteSystemText _systemText = new DockSiteSystemText();

        public DockSiteSystemText SystemText
        {
            get { return _systemText; }
        }

        public void ChangeColorScheme(eDockVisualStyle style)
        {
            Color color;
            switch (style)
            {
                case eDockVisualStyle.Office2007Black:
                    color = Color.FromRgb(0xA8, 0xAC, 0xB3);
                    break;
                case eDockVisualStyle.Office2007Silver:
                    color = Color.FromRgb(0xE6, 0xE9, 0xEE);
                    break;
                default:
                    color = Color.FromRgb(0xD5, 0xE4, 0xF2);
                    break;
            }
            Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Colours the site with a light tint of the given base colour.
        /// </summary>
        public void ChangeColorScheme(eDockVisualStyle style, Color baseColor)
        {
            Background = new SolidColorBrush(Color.FromRgb((byte)((baseColor.R + 510) / 3),
                (byte)((baseColor.G + 510) / 3), (byte)((baseColor.B + 510) / 3)));
        }
    }

    /// <summary>
    /// A pane of the dock site holding a DockWindowGroup.
    /// </summary>
    public class SplitPanel : Grid
    {
    }

    /// <summary>
    /// Dock windows shown as tabs.
    /// </summary>
    public class DockWindowGroup : TabControl
    {
    }

    /// <summary>
    /// A dock window: a tab whose header shows a close button when CloseButtonVisibility is
    /// Visible. Selecting it raises Selector.Selected; closing raises Closing and then takes it
    /// out of its group.
    /// </summary>
    public class DockWindow : TabItem
    {
        public static readonly DependencyProperty CloseButtonVisibilityProperty = DependencyProperty.Register(
            "CloseButtonVisibility", typeof(Visibility), typeof(DockWindow), new PropertyMetadata(Visibility.Collapsed));

        public static readonly RoutedEvent ClosingEvent = EventManager.RegisterRoutedEvent(
            "Closing", RoutingStrategy.Direct, typeof(CancelSourceRoutedEventHandler), typeof(DockWindow));

        private static readonly RoutedCommand CloseCommand = new RoutedCommand("Close", typeof(DockWindow));
        private static readonly DataTemplate CloseableHeader;

        static DockWindow()
        {
            var close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(ContentControl.ContentProperty, "\u00D7");
            close.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            close.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
            close.SetValue(UIElement.FocusableProperty, false);
            close.SetValue(ButtonBase.CommandProperty, CloseCommand);
            close.SetBinding(UIElement.VisibilityProperty, new Binding("CloseButtonVisibility")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DockWindow), 1)
            });
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetBinding(ContentPresenter.ContentProperty, new Binding());
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(close);
            panel.AppendChild(header);
            CloseableHeader = new DataTemplate { VisualTree = panel };
            CloseableHeader.Seal();
            HeaderTemplateProperty.OverrideMetadata(typeof(DockWindow), new FrameworkPropertyMetadata(CloseableHeader));
            CommandManager.RegisterClassCommandBinding(typeof(DockWindow), new CommandBinding(CloseCommand,
                (s, e) => ((DockWindow)s).Close(), (s, e) => e.CanExecute = ((DockWindow)s).CanClose));
        }

        public bool CanClose { get; set; }

        public Visibility CloseButtonVisibility
        {
            get { return (Visibility)GetValue(CloseButtonVisibilityProperty); }
            set { SetValue(CloseButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// A window that handles its own closing (the room shapes) can be closed, as with CanClose.
        /// </summary>
        public event CancelSourceRoutedEventHandler Closing
        {
            add
            {
                AddHandler(ClosingEvent, value);
                CanClose = true;
                CloseButtonVisibility = Visibility.Visible;
            }
            remove { RemoveHandler(ClosingEvent, value); }
        }

        /// <summary>
        /// A window hidden on closing shows again when it is selected.
        /// </summary>
        protected override void OnSelected(RoutedEventArgs e)
        {
            Visibility = Visibility.Visible;
            base.OnSelected(e);
        }

        private void Close()
        {
            var args = new CancelSourceRoutedEventArgs(ClosingEvent, this);
            RaiseEvent(args);
            var group = Parent as DockWindowGroup;
            if (group == null)
                return;
            IsSelected = false;
            group.Items.Remove(this);
        }
    }
}
