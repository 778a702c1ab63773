/*
 * Builds a tooltip whose content is a fixed tree: a BalloonDecorator holding an outer Border, an
 * inner Border and a TextBlock. The ToolTip's own background and border are made transparent, so
 * only that tree shows. Each public property is a dependency property whose change callback copies
 * the new value onto one element of the tree. The tree is created once in the constructor and
 * afterwards only updated in place. The callbacks dereference the private fields that the
 * constructor fills.
 */
namespace BelleLix.Utilities
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class BalloonToolTip : ToolTip
    {
        /// <summary>
        /// These are the defaults for BalloonPointerLength and BalloonCornerRadius. The corner
        /// radius default is also reused in the constructor as the text margin and as the balloon's
        /// left margin.
        /// </summary>
        private const double _defaultBalloonPointerLength = 20;
        private const double _defaultBalloonCornerRadius = 10;

        /// <summary>
        /// Root of the content tree, set as the tooltip's Content. It receives the pointer length,
        /// corner radius and background from the property callbacks.
        /// </summary>
        private BalloonDecorator _balloon;
        /// <summary>
        /// The outer and inner borders nest around the text. Their backgrounds are driven by
        /// OuterBorderBackground and InnerBorderBackground.
        /// </summary>
        private Border _outerBd;
        private Border _innerBd;
        /// <summary>
        /// Shows Text, and also receives TextForeground and both text alignments.
        /// </summary>
        private TextBlock _textBlock;

        public BalloonToolTip()
        {
            // Blanks out the ToolTip's own background and border brush so the balloon tree
            // supplies the whole visible shape.
            Background = Brushes.Transparent;
            BorderBrush = Brushes.Transparent;

            // Change callbacks only run when a value changes, so initial values are copied here by
            // reading the getters. At this point those getters return the registered defaults, for
            // example a corner radius of 10.
            _outerBd = new Border();
            _outerBd.Background = OuterBorderBackground;
            _outerBd.CornerRadius = new CornerRadius(BalloonCornerRadius);

            _innerBd = new Border();
            _innerBd.Background = OuterBorderBackground;

            _textBlock = new TextBlock();
            _textBlock.HorizontalAlignment = HorizontalAlignment.Left;
            _textBlock.VerticalAlignment = TextVerticalAlignment;
            _textBlock.FontStyle = FontStyles.Italic;
            _textBlock.TextWrapping = TextWrapping.Wrap;
            // This uses the constant rather than the BalloonCornerRadius property. The text margin
            // therefore stays 10 on every side even if the radius is changed later.
            _textBlock.Margin = new Thickness(_defaultBalloonCornerRadius);
            _textBlock.Text = Text;

            _balloon = new BalloonDecorator();
            // Width is read only once, here. During construction it is the unset FrameworkElement
            // default (NaN, auto size), and later changes to the tooltip's Width are not passed on
            // to the decorator.
            _balloon.Width = Width;
            _balloon.HorizontalAlignment = HorizontalAlignment.Left;
            // Left margin only, of 10, matching the default corner radius.
            _balloon.Margin = new Thickness(_defaultBalloonCornerRadius, 0, 0, 0);

            // The tree is built from the inside out and assigned to Content last, giving ToolTip,
            // then BalloonDecorator, then outer Border, then inner Border, then TextBlock.
            _innerBd.Child = _textBlock;
            _outerBd.Child = _innerBd;
            _balloon.Child = _outerBd;
            Content = _balloon;
        }

        /// <summary>
        /// 分组外边框的颜色
        /// </summary>
        public Brush OuterBorderBackground
        {
            get { return (Brush)GetValue(OuterBorderBackgroundProperty); }
            set { SetValue(OuterBorderBackgroundProperty, value); }
        }

        /// <summary>
        /// 分组内边框的颜色
        /// </summary>
        public Brush InnerBorderBackground
        {
            get { return (Brush)GetValue(InnerBorderBackgroundProperty); }
            set { SetValue(InnerBorderBackgroundProperty, value); }
        }

        /// <summary>
        /// 分组差脚的颜色
        /// </summary>
        public Brush BalloonBackground
        {
            get { return (Brush)GetValue(BalloonBackgroundProperty); }
            set { SetValue(BalloonBackgroundProperty, value); }
        }

        /// <summary>
        /// 分组箭头的长度
        /// </summary>
        public double BalloonPointerLength
        {
            get { return (double)GetValue(BalloonPointerLengthProperty); }
            set { SetValue(BalloonPointerLengthProperty, value); }
        }

        /// <summary>
        /// 分组圆角的弧度
        /// </summary>
        public double BalloonCornerRadius
        {
            get { return (double)GetValue(BalloonCornerRadiusProperty); }
            set { SetValue(BalloonCornerRadiusProperty, value); }
        }

        /// <summary>
        /// 设置分组内的文本信息
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 设置文字的颜色
        /// </summary>
        public Brush TextForeground
        {
            get { return (Brush)GetValue(TextForegroundProperty); }
            set { SetValue(TextForegroundProperty, value); }
        }

        public HorizontalAlignment TextHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }

        public VerticalAlignment TextVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }

        #region 依赖属性
        // Using a DependencyProperty as the backing store for OuterBorderBackground.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty OuterBorderBackgroundProperty =
            DependencyProperty.Register("OuterBorderBackground", typeof(Brush), typeof(BalloonToolTip), new UIPropertyMetadata(Brushes.Transparent,
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    // Each callback casts the changed object to BalloonToolTip and copies
                    // e.NewValue onto one element the constructor built. A default such as
                    // Transparent never passes through a callback, because callbacks only run on a
                    // change.
                    BalloonToolTip tt = d as BalloonToolTip;
                    tt._outerBd.Background = e.NewValue as Brush;
                }));

        // Using a DependencyProperty as the backing store for InnerBorderBackground.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty InnerBorderBackgroundProperty =
            DependencyProperty.Register("InnerBorderBackground", typeof(Brush), typeof(BalloonToolTip), new UIPropertyMetadata(Brushes.Transparent,
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    BalloonToolTip tt = d as BalloonToolTip;
                    // The inner border's brush is applied here, and only when
                    // InnerBorderBackground changes.
                    tt._innerBd.Background = e.NewValue as Brush;
                }));

        // Using a DependencyProperty as the backing store for BalloonBackground.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty BalloonBackgroundProperty =
            DependencyProperty.Register("BalloonBackground", typeof(Brush), typeof(BalloonToolTip), new UIPropertyMetadata(Brushes.Transparent,
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    BalloonToolTip tt = d as BalloonToolTip;
                    // The balloon background goes to the decorator itself rather than to either
                    // border.
                    tt._balloon.Background = e.NewValue as Brush;
                }));

        // Using a DependencyProperty as the backing store for BalloonPointerLength.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty BalloonPointerLengthProperty =
            DependencyProperty.Register("BalloonPointerLength", typeof(double), typeof(BalloonToolTip), new UIPropertyMetadata(_defaultBalloonPointerLength,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // The unboxing cast matches because the property is registered as double. A
                     // change from 20 to 30, for example, is passed straight to the decorator's
                     // PointerLength.
                     tt._balloon.PointerLength = (double)e.NewValue;
                 }));

        // Using a DependencyProperty as the backing store for BalloonCornerRadius.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty BalloonCornerRadiusProperty =
            DependencyProperty.Register("BalloonCornerRadius", typeof(double), typeof(BalloonToolTip), new UIPropertyMetadata(_defaultBalloonCornerRadius,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // Corner radius changes go to the decorator. The outer border keeps the
                     // radius it was given in the constructor.
                     tt._balloon.CornerRadius = (double)e.NewValue;
                 }));

        // Using a DependencyProperty as the backing store for Text.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BalloonToolTip), new UIPropertyMetadata(string.Empty,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // The default is string.Empty, which the constructor already copied into the
                     // TextBlock. Later values arrive here through the as-cast.
                     tt._textBlock.Text = e.NewValue as string;
                 }));

        // Using a DependencyProperty as the backing store for TextForeground.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.Register("TextForeground", typeof(Brush), typeof(BalloonToolTip), new UIPropertyMetadata(Brushes.Black,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // TextForeground defaults to Black, but the constructor does not copy that
                     // default. The TextBlock keeps its own or inherited Foreground until this
                     // property changes.
                     tt._textBlock.Foreground = e.NewValue as Brush;
                 }));

        // Using a DependencyProperty as the backing store for TextHorizontalAlignment.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register("TextHorizontalAlignment", typeof(HorizontalAlignment), typeof(BalloonToolTip), new UIPropertyMetadata(HorizontalAlignment.Left,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // The constructor sets Left, which equals this property's default, so the two
                     // agree until the property is changed.
                     tt._textBlock.HorizontalAlignment = (HorizontalAlignment)e.NewValue;
                 }));

        // Using a DependencyProperty as the backing store for TextVerticalAlignment.  This enables animation, styling, binding, etc...
        private static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register("TextVerticalAlignment", typeof(VerticalAlignment), typeof(BalloonToolTip), new UIPropertyMetadata(VerticalAlignment.Center,
                 delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                 {
                     BalloonToolTip tt = d as BalloonToolTip;
                     // The default of Center was copied to the TextBlock in the constructor, and
                     // this callback keeps the two in step afterwards.
                     tt._textBlock.VerticalAlignment = (VerticalAlignment)e.NewValue;
                 }));
        #endregion
    }
}
