/*
 * Lets the user drag out a rectangle annotation. A left press adds a new rectangle whose start and
 * end are at the cursor to the world's annotation container and captures the mouse. Captured moves
 * set its end point. On release the shape is kept with an add transaction only if its bounds are
 * wider and taller than 0.05. Otherwise it is removed, and the mode returns to point mode either
 * way.
 */
using System.Windows;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.Utilities.Transactions;

namespace BelleLix.HomePresenter2D.DrawModes {
	#region Class: DrawRectangleMode
	internal class DrawRectangleMode:DrawModeBase {
		/// <summary>
		/// Set on each left press. Set to null when a rectangle is discarded as too small or by
		/// Abort.
		/// </summary>
		private HomeRectangle _homeRectangle;
		private AnnotationContainer _container { get { return HomeViewport.World.AnnotationContainer; } }
		private HomeViewport _homeViewport;
		internal DrawRectangleMode(HomeViewport hv):base(hv) {
			_homeViewport = hv;
		}
		public override void MouseDown(MouseButtonEventArgs e) {
			if(e.ChangedButton == MouseButton.Left) {
				var mouseLocation = MouseProvider.MouseLocation;
				//図形領域をアクティブにしてマウスドラッグ開始
				_homeRectangle = new HomeRectangle();
				_homeRectangle.StartPoint = mouseLocation;
				_homeRectangle.EndPoint = mouseLocation;
				_container.AddChild(_homeRectangle);
				MouseProvider.CaptureMouse();
			}
		}
		public override void MouseUp(MouseButtonEventArgs e) {
			// Without capture or a rectangle, the release was not part of a drag started here, so
			// the base class handles it.
			if (MouseProvider.IsMouseCaptured && _homeRectangle != null && _homeViewport != null) {
				var bounds = _homeRectangle.Bounds2D;
				// Both sides must exceed 0.05. A flat drag such as width 2 and height 0 is dropped
				// just like a plain click.
				if(bounds.Width > 0.05 && _homeRectangle.Bounds2D.Height > 0.05) {
					var trans = _homeRectangle.GetAddTransaction(_container);
					TransactionManager.Add(trans);
				} else {
					_container.RemoveChild(_homeRectangle);
					_homeRectangle = null;
				}
				_homeViewport.RevertToPointMode();
				// Released after the mode change so the capture outlives the switch to point mode.
				MouseProvider.ReleaseMouse();
			} else {
				base.MouseUp(e);
			}
		}
		public override void MouseMove(MouseEventArgs e) {
			base.MouseMove(e);
			if (MouseProvider.IsMouseCaptured) {
				AutoGlideViewport(e, HomeViewport);
			}
			// Runs after the base handler and the viewport glide, so those still happen when no
			// rectangle is being dragged.
			if (_homeRectangle == null || !MouseProvider.IsMouseCaptured) {
				return;
			}

			var mousePoint = MouseProvider.MouseLocation;
			var newPoint = new Point(mousePoint.X, mousePoint.Y);

			_homeRectangle.EndPoint = newPoint;
		}
		protected override void Abort() {
			base.Abort();
			// Removes the rectangle from the container without any transaction, since it was never
			// committed.
			_container.RemoveChild(_homeRectangle);
			_homeRectangle = null;
		}
		public override Cursor DefaultCursor {
			get { return PresenterResourceDictionary.Instance.DrawRectangleCursor; }
		}
	}
	#endregion
}
