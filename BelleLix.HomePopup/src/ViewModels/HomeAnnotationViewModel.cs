/*
 * Abstract view model shared by annotation popups, editing an annotation's line width and color.
 * The constructor copies both values from the model, giving the width as a whole multiple of
 * HomeAnnotation.DefaultWidth, and then clears every dirty flag. Each later property change sets
 * its own flag together with IsDirty, which enables OK, and OnOK writes back only the flagged
 * values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public abstract class HomeAnnotationViewModel : ViewModelBase
    {
        private static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register
            (
                "LineWidth",
                typeof(int),
                typeof(HomeAnnotationViewModel),
                new UIPropertyMetadata(0)
            );

        private static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register
            (
                "Color",
                typeof(System.Windows.Media.Color),
                typeof(HomeAnnotationViewModel),
                new UIPropertyMetadata(System.Windows.Media.Colors.Transparent)
            );

        private readonly HomeAnnotation _homeAnnotation;
        private readonly List<int> _lineWidthList = new List<int>();

        public HomeAnnotationViewModel(object dataContext, HomeAnnotation homeAnnotation, Window view) : base(dataContext, view)
        {
            _homeAnnotation = homeAnnotation;

            // The widths offered for selection are 1, followed by 2, 4, 6, 8 and 10.
            _lineWidthList.Add(1);
            for (int i = 2; i <= 10; i += 2)
            {
                _lineWidthList.Add(i);
            }

            // Example: a model width of 4.4 times DefaultWidth gives 4, and one of 4.6 times gives
            // 5.
            LineWidth = (int)Math.Round(_homeAnnotation.LineWidth / HomeAnnotation.DefaultWidth);
            Color = _homeAnnotation.Color;
            // The two assignments above run OnPropertyChanged and set these flags, so they are
            // cleared here to keep OK disabled until the user changes something.
            LineWidthIsDirty = false;
            ColorIsDirty = false;
            IsDirty = false;
        }

        public List<int> LineWidthList { get { return _lineWidthList; } }

        public int LineWidth
        {
            get { return (int)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        protected bool LineWidthIsDirty { get; set; }

        protected bool ColorIsDirty { get; set; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            switch (e.Property.Name)
            {
                case "LineWidth":
                    LineWidthIsDirty = true;
                    break;
                case "Color":
                    ColorIsDirty = true;
                    break;
                default:
                    break;
            }
            // A change to any other property also marks the view model dirty.
            IsDirty = true;
        }

        protected override void OnOK()
        {
            base.OnOK();

            if (LineWidthIsDirty)
            {
                // Multiplying by DefaultWidth turns the selected step, say 4, back into a model
                // width of four DefaultWidths.
                _homeAnnotation.LineWidth = LineWidth * HomeAnnotation.DefaultWidth;
            }
            if (ColorIsDirty)
            {
                _homeAnnotation.Color = Color;
            }
        }
    }
}
