/*
 * Lets the user drag out an ellipse annotation. A left press creates one in the world's annotation
 * container with both points at the cursor and captures the mouse. Moves set its end point.
 * Release records an add transaction, or discards the shape if either side of its bounds is 0.05
 * or less, and then returns to point mode. Abort removes an ellipse still being drawn.
 */
using System.Windows;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.Utilities.Transactions;

namespace BelleLix.HomePresenter2D.DrawModes {
	#region Class: DrawEllipseMode
	internal class DrawEllipseMode:DrawModeBase {
		/// <summary>
		/// Null before the first press and after a too-small ellipse is discarded. It is not
		/// cleared after a successful add.
		/// </summary>
		private HomeEllipse _homeEllipse;
		private AnnotationContainer _container { get { return HomeViewport.World.AnnotationContainer; } }
		private HomeViewport _homeViewport;
		internal DrawEllipseMode(HomeViewport hv):base(hv) {
			_homeViewport = hv;
		}
		public override void MouseDown(MouseButtonEventArgs e) {
			if(e.ChangedButton == MouseButton.Left) {
				var mouseLocation = MouseProvider.MouseLocation;
				//図形領域をアクティブにしてマウスドラッグ開始
				_homeEllipse = new HomeEllipse();
				_homeEllipse.StartPoint = mouseLocation;
				_homeEllipse.EndPoint = mouseLocation;
				_container.AddChild(_homeEllipse);
				MouseProvider.CaptureMouse();
			}
		}
		public override void MouseUp(MouseButtonEventArgs e) {
			// Capture together with a live ellipse marks a drag begun in MouseDown. Any other
			// release goes to the base handling.
			if (MouseProvider.IsMouseCaptured && _homeEllipse != null && _homeViewport != null) {
				var bounds = _homeEllipse.Bounds2D;
				// A click without dragging leaves width and height at 0, so it fails this test and
				// the empty shape is removed rather than added to undo history.
				if(bounds.Width > 0.05 && _homeEllipse.Bounds2D.Height > 0.05) {
					var trans = _homeEllipse.GetAddTransaction(_container);
					TransactionManager.Add(trans);
				} else {
					_container.RemoveChild(_homeEllipse);
					_homeEllipse = null;
				}
				_homeViewport.RevertToPointMode();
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
			// Moves without capture still reach the base handler and can glide the viewport, but
			// they leave the shape alone.
			if (_homeEllipse == null || !MouseProvider.IsMouseCaptured) {
				return;
			}

			var mousePoint = MouseProvider.MouseLocation;
			var newPoint = new Point(mousePoint.X, mousePoint.Y);

			_homeEllipse.EndPoint = newPoint;
		}
		protected override void Abort() {
			base.Abort();
			// Runs after base.Abort so the unfinished ellipse leaves the container and the next
			// press starts fresh.
			_container.RemoveChild(_homeEllipse);
			_homeEllipse = null;
		}
		public override Cursor DefaultCursor {
			get { return PresenterResourceDictionary.Instance.DrawEllipseCursor; }
		}
	}
	#endregion
}
