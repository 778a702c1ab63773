/*
 * Holds a background image as a drawing. SetData stores the path, opacity and scale and then
 * rebuilds the drawing: the vertically mirrored bitmap, sized at ScaleValue pixels per world unit
 * and centred on the origin. Setting the properties directly does not rebuild it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelleLix.HomePresenter2D.Tools
{
    public class BackgroundLayer
    {
        private DrawingGroup _drawing = new DrawingGroup();
        public Drawing Drawing { get { return _drawing; } }

        public string ImagePath { get; set; }

        public double ScaleValue { get; set; }

        public Point Center { get; set; }

        public double Opacity { get; set; }

        public void SetData(string imagePath, double opacity, double scaleRatio)
        {
            ImagePath = imagePath;
            Opacity = opacity;
            ScaleValue = scaleRatio;
            UpdateDrawing();
        }

        private void UpdateDrawing()
        {
            _drawing.Children.Clear();
            // A null path, or a scale at or below zero, leaves the drawing empty.
            if (ImagePath == null)
            {
                return;
            }
            // The Uri constructor needs an absolute path or URI; a relative string makes it throw.
            Uri uri = new Uri(ImagePath);
            BitmapImage bmp = new BitmapImage(uri);

            // Mirrors the bitmap vertically before it is sized and placed.
            ScaleTransform st = new ScaleTransform(1, -1);
            TransformedBitmap tb = new TransformedBitmap(bmp, st);

            if (ScaleValue <= 0)
            {
                return;
            }
            // For example, a 1000-pixel-wide bitmap at ScaleValue 100 spans 10 world units, from -5
            // to 5.
            double realWidth = tb.PixelWidth / ScaleValue;
            double realHeight = tb.PixelHeight / ScaleValue;

            Rect rect = new Rect(-realWidth / 2, -realHeight / 2, realWidth, realHeight);
            _drawing.Children.Add(CreateImageDrawing(tb, Opacity, rect));
        }

        private static Drawing CreateImageDrawing(BitmapSource bitmap, double opacity, Rect rect)
        {
            ImageBrush b = new ImageBrush(bitmap);
            b.Opacity = opacity;

            GeometryDrawing gd = new GeometryDrawing();
            var g = new RectangleGeometry(rect);
            // Freezing makes the geometry and the drawing read-only, so a data change rebuilds the
            // drawing instead of editing it.
            g.Freeze();
            gd.Geometry = g;
            gd.Brush = b;
            gd.Freeze();
            return gd;
        }
    }
}
