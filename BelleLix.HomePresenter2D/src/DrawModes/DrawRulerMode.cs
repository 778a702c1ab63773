/*
 * Measures a distance with a temporary line. A press starts a new line in the world's annotation
 * container, with both ends at the mouse location, and captures the mouse. Moving the mouse drags
 * the end point. Releasing the button returns the viewport to point mode, shows the length,
 * removes the line and releases the mouse. Losing the mouse also removes any line still in
 * progress.
 */
using BelleLix.HomeModel;


using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities.Transactions;
using BelleLix.HomeModel.Texts;
using BelleLix.HomeModel.Framework;
using System.Collections.Generic;

namespace BelleLix.HomePresenter2D.DrawModes
{
    public class DrawRulerMode : DrawModeBase
    {
        HomeLine _homeRuler;
        HomeViewport _homeViewport;

        /// <summary>
        /// Read through HomeViewport on each use, so it follows whichever world is current.
        /// </summary>
        private AnnotationContainer _container
        {
            get { return HomeViewport.World.AnnotationContainer; }
        }
        public DrawRulerMode(HomeViewport hv)
            : base(hv)
        {
            _homeViewport = hv;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            base.MouseDown(e);

            var pos = MouseProvider.MouseLocation;
            // A line left from an earlier press is first recorded as an add-child transaction, and
            // then the field is replaced.
            if (_homeRuler != null)
            {
                TransactionManager.Add(_homeRuler.GetAddChildTransaction(_container));
            }

            _homeRuler = new HomeLine();
            _homeRuler.StartPoint = pos;
            _homeRuler.EndPoint = pos;

            _container.AddChild(_homeRuler);
            MouseProvider.CaptureMouse();
        }

        public override void MouseMove(MouseEventArgs e)
        {
            base.MouseMove(e);

            if (!MouseProvider.IsMouseCaptured)
                return;

            Point pos = MouseProvider.MouseLocation;

            if (_homeRuler == null)
                return;

            _homeRuler.EndPoint = pos;
        }

        public override void MouseLost(MouseEventArgs e)
        {
            base.MouseLost(e);
            HomeViewport.ObjectDragging = null;

            if (_homeRuler != null)
            {
                // Discards the half-drawn line so a lost capture leaves nothing in the container.
                _homeRuler.Remove();
                _homeRuler = null;
            }
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            base.MouseUp(e);

            // This also skips a release when no press in this mode started a line.
            if (!MouseProvider.IsMouseCaptured || _homeRuler == null || HomeViewport == null)
            {
                return;
            }
            _homeViewport.RevertToPointMode();
            // For a start of (1, 2) and an end of (4, 6), this gives 3 and 4, a length of 5, shown
            // as 5.00.
            double x = _homeRuler.EndPoint.X - _homeRuler.StartPoint.X;
            double y = _homeRuler.EndPoint.Y - _homeRuler.StartPoint.Y;
            double length = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
            // MessageBox.Show blocks until it is closed, so the line stays in the container while
            // the result is shown.
            MessageBox.Show($"两物体相距{length.ToString("0.00")}米"); _container.RemoveChild(_homeRuler); _homeRuler.Cleanup();
            MouseProvider.ReleaseMouse();
        }
    }
}
