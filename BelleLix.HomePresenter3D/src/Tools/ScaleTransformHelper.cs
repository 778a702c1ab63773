/*
 * Grows an Image's scale and opacity together by the same amount, starting from fixed base values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelleLix.HomePresenter3D.Tools
{
    static class ScaleTransformHelper
    {
        private const double InitScale = 0.5;
        private const double InitOpacity = 0.4;

        /// <summary>
        /// RenderTransform must already be a ScaleTransform, or the cast throws. For example,
        /// growth 0.3 gives scale 0.8 on both axes and opacity 0.7.
        /// </summary>
        public static void SetScaleAndOpacity(this Image image, double growth)
        {
            ((ScaleTransform)image.RenderTransform).ScaleX = InitScale + growth;
            ((ScaleTransform)image.RenderTransform).ScaleY = InitScale + growth;
            image.Opacity = InitOpacity + growth;
        }

    }
}
