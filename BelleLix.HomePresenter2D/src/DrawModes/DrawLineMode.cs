/*
 * Draws line annotations by dragging. Unlike the ellipse and rectangle modes, releasing the button
 * does not finish a line. The line stays in the container, and its add transaction is recorded
 * only when the next left press starts another line. A right click removes the unfinished line and
 * leaves the mode, and losing the mouse discards it too.
 */
using System.Windows;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.Utilities.Transactions;

namespace BelleLix.HomePresenter2D.DrawModes {
	#region Class: DrawLineMode
	internal class DrawLineMode:DrawModeBase {
		/// <summary>
		/// The most recent line, which has no add transaction yet.
		/// </summary>
		private HomeLine _line;
		private AnnotationContainer _container { get { return HomeViewport.World.AnnotationContainer; } }
		private HomeViewport _homeViewport;
		public DrawLineMode(HomeViewport hv):base(hv) {
			_homeViewport = hv;
		}
		public override void MouseDown(MouseButtonEventArgs e) {
			if(e.ChangedButton == MouseButton.Left) {
				var mouseLocation = MouseProvider.MouseLocation;
				//図形領域をアクティブにしてマウスドラッグ開始
				if (_line != null) {
					TransactionManager.Add(_line.GetAddTransaction(_container));
				}

				_line = new HomeLine();
				_line.StartPoint = mouseLocation;
				_line.EndPoint = mouseLocation;
				_container.AddChild(_line);

				MouseProvider.CaptureMouse();
			} else if(e.ChangedButton == MouseButton.Right) {
				// 右クリックで線描画取り消し
				if (_line != null) {
					// It is removed rather than committed, so the line in progress never gets an
					// add transaction.
					_line.Remove();
					_line = null;
				}

				_homeViewport.RevertToPointMode();
				Abort();
			}
		}
		public override void MouseMove(MouseEventArgs e) {
			if (MouseProvider.IsMouseCaptured) {
				AutoGlideViewport(e, HomeViewport);
			}
			base.MouseMove(e);
			if(!MouseProvider.IsMouseCaptured) {return;}

			var mouseLocation = MouseProvider.MouseLocation;
			var mousePoint = new Point(mouseLocation.X,mouseLocation.Y);

			// After a right click or MouseLost the field is null, so later captured moves change
			// nothing.
			if (_line == null) {return;}
			_line.EndPoint = mousePoint;
		}
		public override void MouseLost(MouseEventArgs e) {
			// Clears the viewport drag and drops the uncommitted line, so only lines already
			// committed by a later press survive.
			HomeViewport.ObjectDragging = null;

			if (_line != null) {
				_line.Remove();
				_line = null;
			}
		}
		public override void MouseUp(MouseButtonEventArgs e) {
			base.MouseUp(e);
		}
		public override Cursor DefaultCursor {
			get { return PresenterResourceDictionary.Instance.DrawLineCursor; }
		}
	}
	#endregion
}
