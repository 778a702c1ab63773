// Stand-in for the commercial ribbon controls, which are not served; written from their callers
// (BelleLix MainWindow, RibbonBarPanelAd and views; BelleLix.HomePopup). Built on WPF's own
// Window, TabControl, TabItem and ItemsControl.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevComponents.WpfRibbon
{
    public enum eRibbonVisualStyle
    {
        Office2007Blue,
        Office2007Black,
        Office2007Silver
    }

    /// <summary>
    /// The main window that holds a ribbon: a plain Window.
    /// </summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// A dialog window in the ribbon's look: a plain Window.
    /// </summary>
    public class AdvWindow : Window
    {
    }

    /// <summary>
    /// A tab control of RibbonTabs; the application menu is shown as its first tab.
    /// </summary>
    public class Ribbon : TabControl
    {
        private ApplicationMenu _applicationMenu;

        public ApplicationMenu ApplicationMenu
        {
            get { return _applicationMenu; }
            set
            {
                if (_applicationMenu != null)
                    Items.Remove(_applicationMenu);
                _applicationMenu = value;
                if (value != null)
                    Items.Insert(0, value);
            }
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Start on the first ribbon tab rather than on the application menu.
            if (_applicationMenu != null && SelectedIndex <= 0 && Items.Count > 1)
                SelectedIndex = 1;
        }

        public void ChangeColorScheme(eRibbonVisualStyle style)
        {
            Background = new SolidColorBrush(SchemeColor(style));
        }

        /// <summary>
        /// Colours the ribbon with a light tint of the given base colour.
        /// </summary>
        public void ChangeColorScheme(eRibbonVisualStyle style, Color baseColor)
        {
            Background = new SolidColorBrush(Color.FromRgb((byte)((baseColor.R + 510) / 3),
                (byte)((baseColor.G + 510) / 3), (byte)((baseColor.B + 510) / 3)));
        }

        internal static Color SchemeColor(eRibbonVisualStyle style)
        {
            switch (style)
            {
                case eRibbonVisualStyle.Office2007Black:
                    return Color.FromRgb(0xA8, 0xAC, 0xB3);
                case eRibbonVisualStyle.Office2007Silver:
                    return Color.FromRgb(0xE6, 0xE9, 0xEE);
                default:
                    return Color.FromRgb(0xD5, 0xE4, 0xF2);
            }
        }
    }

    /// <summary>
    /// The application menu: a tab whose content is the menu's content.
    /// </summary>
    public class ApplicationMenu : TabItem
    {
        public ApplicationMenu()
        {
            Header = "\u2261";
        }
    }

    /// <summary>
    /// A ribbon tab: its children (RibbonBars or panels) stand side by side.
    /// </summary>
    [ContentProperty("Children")]
    public class RibbonTab : TabItem
    {
        private readonly RibbonBarPanel _panel = new RibbonBarPanel();

        public RibbonTab()
        {
            Content = _panel;
        }

        public UIElementCollection Children
        {
            get { return _panel.Children; }
        }
    }

    /// <summary>
    /// A group of ribbon buttons side by side, with a separator line on its right.
    /// </summary>
    public class RibbonBar : ItemsControl
    {
        static RibbonBar()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonBar), new FrameworkPropertyMetadata(template));
        }

        public RibbonBar()
        {
            Margin = new Thickness(2);
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(0, 0, 1, 0);
        }

        /// <summary>
        /// Cleared by callers that size the bar themselves through Width.
        /// </summary>
        public bool IsAutoSizeEnabled { get; set; } = true;
    }

    /// <summary>
    /// Lays its children out left to right; each child is measured with the width left over.
    /// </summary>
    public class RibbonBarPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(System.Math.Max(0, availableSize.Width - width), availableSize.Height));
                width += child.DesiredSize.Width;
                height = System.Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(x, 0, child.DesiredSize.Width, finalSize.Height));
                x += child.DesiredSize.Width;
            }
            return finalSize;
        }
    }
}
