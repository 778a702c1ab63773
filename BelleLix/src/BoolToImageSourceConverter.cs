/*
 * Turns a boolean binding value into an ImageSource taken from application resources. The
 * converter parameter gives the base resource key, and true selects the resource with ".New"
 * appended. Only the forward direction is supported.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace BelleLix
{
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    class BoolToImageSourceConverter : IValueConverter
    {       
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            bool val = (bool)value;
            string param = parameter.ToString();

            ImageSource resultImage=null;
            if(val)
            {
                // For a parameter of "Save", true looks up "Save.New". The resource must exist as
                // an Image, because its Source is read directly.
                Image image = Application.Current.FindResource(param+".New") as Image;
                resultImage = image.Source;
            }
            else
            {
                Image image = Application.Current.FindResource(param) as Image;
                resultImage = image.Source;
            }

            return resultImage;
          
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Code should never come here.");
        }

        #endregion
    }
}
