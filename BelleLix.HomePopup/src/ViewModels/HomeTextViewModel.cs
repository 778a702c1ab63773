/*
 * Edits a HomeText in a popup. The constructor copies the text's values into dependency
 * properties, and each later change goes through OnPropertyChanged, which records the property's
 * name. On OK the base applies its own fields first; then only the recorded properties are written
 * back, so an untouched field never overwrites the model. The font choice is a fixed set of
 * resource names, headed by the text's own font when that font is not among them.
 */
using System.Collections.Generic;
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.LocalResources;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// Edits a text annotation: its text, font, size, weight and style (and, through the base, its
    /// line width and colour), written back on OK only where changed.
    /// </summary>
    public class HomeTextViewModel : HomeAnnotationViewModel
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(HomeTextViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FontFamilyNameProperty =
            DependencyProperty.Register("FontFamilyName", typeof(string), typeof(HomeTextViewModel), new UIPropertyMetadata(null));

        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(HomeTextViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(HomeTextViewModel), new UIPropertyMetadata(FontWeights.Normal));

        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(HomeTextViewModel), new UIPropertyMetadata(FontStyles.Normal));

        private readonly HomeText _homeText;
        private readonly List<string> _fontFamilyList = new List<string>();
        /// <summary>
        /// Names of the properties changed since the constructor finished. Base properties other
        /// than ErrorMessage are recorded here too, but OnOK looks up only the five of this class.
        /// </summary>
        private readonly HashSet<string> _dirty = new HashSet<string>();

        public HomeTextViewModel(object dataContext, HomeText homeText, Window view)
            : base(dataContext, homeText, view)
        {
            _homeText = homeText;
            _fontFamilyList.AddRange(new[]
            {
                PopupResources.Blackbody, PopupResources.MicrosoftYaBlack, PopupResources.YoungCircle,
                PopupResources.Italics, PopupResources.ItalicsTwo, PopupResources.TimesNewRoman
            });
            // A font that is not listed is put first so that the choice can still show it. When
            // the font is already listed, the list keeps its six entries.
            if (!_fontFamilyList.Contains(_homeText.FontFamilyName))
                _fontFamilyList.Insert(0, _homeText.FontFamilyName);

            Text = _homeText.Text;
            FontFamilyName = _homeText.FontFamilyName;
            FontSize = _homeText.FontSize;
            FontWeight = _homeText.FontWeight;
            FontStyle = _homeText.FontStyle;
            // Copying the model's values above went through OnPropertyChanged and recorded the
            // properties as changed. Clearing them here makes a freshly opened popup count as
            // unedited, so OK with no edits writes nothing back.
            _dirty.Clear();
            IsDirty = false;
        }

        public List<string> FontFamilyList { get { return _fontFamilyList; } }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string FontFamilyName
        {
            get { return (string)GetValue(FontFamilyNameProperty); }
            set { SetValue(FontFamilyNameProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The base marks any change dirty; a range rule's message is no edit.
            bool wasDirty = IsDirty;
            base.OnPropertyChanged(e);
            if (e.Property == ErrorMessageProperty)
                IsDirty = wasDirty;
            else
                _dirty.Add(e.Property.Name);
        }

        protected override void OnOK()
        {
            // The base runs first, so its fields are applied before the text fields below.
            base.OnOK();
            // Example: after only the size is changed from 12 to 14, _dirty holds just "FontSize",
            // so only FontSize is assigned. A value changed and then set back stays recorded and
            // is written again unchanged.
            if (_dirty.Contains("Text"))
                _homeText.Text = Text;
            if (_dirty.Contains("FontFamilyName"))
                _homeText.FontFamilyName = FontFamilyName;
            if (_dirty.Contains("FontSize"))
                _homeText.FontSize = FontSize;
            if (_dirty.Contains("FontWeight"))
                _homeText.FontWeight = FontWeight;
            if (_dirty.Contains("FontStyle"))
                _homeText.FontStyle = FontStyle;
        }
    }
}
