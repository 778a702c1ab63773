/*
 * Moves a copied object that the viewport holds in ObjectDragging as the mouse moves, and commits
 * it when the button is released. MouseMove puts the object at the hit-tested mouse location.
 * Walls are shifted whole and then snapped at whichever end the grid takes, annotations get local
 * coordinates in their parent, and other objects are re-parented under what is hovered. MouseUp
 * records an add transaction, clears the drag and reverts the draw mode. Abort removes the object
 * from its parent instead.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;
using BelleLix.Utilities.Transactions;
using BelleLix.HomePresenter2D.Presenters;

namespace BelleLix.HomePresenter2D.DrawModes {
	internal class CopyObjectMode:DrawModeBase {
		/// <summary>
		/// Read from the viewport on each access, so setting ObjectDragging to null there ends the
		/// copy for this mode as well.
		/// </summary>
		private HomeObject _movingObject { get { return HomeViewport.ObjectDragging; } }

		public CopyObjectMode(HomeViewport hv)
			: base(hv) {
		}

		public override void MouseMove(MouseEventArgs e) {
			AutoGlideViewport(e, HomeViewport);
			MouseProvider.HitTest();
			if(_movingObject == null) {
				return;
			}

			_movingObject.WorldLocation = MouseProvider.MouseLocation.ToPoint3D();
			if(_movingObject is Wall) {
				var wall = (Wall)_movingObject;
				// The wall's own junction locations must follow the cursor, because setting
				// WorldLocation above does not move its Start and End.
				HandleCopyWall(wall, MouseProvider.MouseLocation.ToPoint3D());

				// Taken after the shift so the snapped end can be moved and the other end rebuilt
				// from it, keeping the wall's length and direction.
				var orgVector = wall.End.LocalLocation - wall.Start.LocalLocation;
				Point3D modified;
				var isHit = HomeViewport.AdjustToGrid(wall.Start.LocalLocation, out modified);
				var presenter = HomeViewport.World.GetExtension("Presenter2D") as WorldPresenter;
				if(isHit) {
					wall.Start.LocalLocation = modified;
					presenter.SetGridSnap(isHit, modified.ToPoint());
					wall.End.LocalLocation = modified + orgVector;
				} else {
					// The end's adjusted point is used even when isHit is false, and the start is
					// then derived from it.
					isHit = HomeViewport.AdjustToGrid(wall.End.LocalLocation, out modified);
					wall.End.LocalLocation = modified;
					presenter.SetGridSnap(isHit, modified.ToPoint());
					wall.Start.LocalLocation = modified - orgVector;
				}
			} else if(_movingObject is HomeAnnotation) {
				_movingObject.LocalLocation = _movingObject.Parent.TransformToLocal(_movingObject.WorldLocation);
				return;
			}

			// With nothing hovered, a non-wall object is parented to the temporary container,
			// which MouseUp treats as having no snap target.
			if(HomeViewport.ObjectHovering == null && !(_movingObject is Wall)) {
				HomeViewport.ObjectHovering = HomeViewport.World.TemporaryContainer;
			}

			if(!(_movingObject is Wall)) {
				_movingObject.SetNewPosition(_movingObject.WorldLocation, HomeViewport.ObjectHovering);
			}
		}

		/// <summary>
		/// Offsets both junctions by the same vector so the start lands on location. For example,
		/// start (1,0,0), end (3,0,0) and location (5,0,2) give vector (-4,0,-2), so the end
		/// becomes (7,0,2).
		/// </summary>
		private void HandleCopyWall(Wall wall, Point3D location) {
			var wj0 = wall.Start;
			var wj1 = wall.End;
			var initialP0 = wj0.LocalLocation;
			var initialP1 = wj1.LocalLocation;
			var vector = initialP0 - location;

			wj0.LocalLocation = location;
			wj1.LocalLocation = initialP1 - vector;
		}

		public override void MouseUp(MouseButtonEventArgs e) {
			if(_movingObject == null) {
				return;
			}

			// 吸着していないときに家具を配置させない
			if((HomeViewport.ObjectHovering == null || HomeViewport.ObjectHovering is TemporaryContainer) && _movingObject is HomeProduct) {
				return;
			}

			_movingObject.World.TemporaryContainer.Clear();
			HomeViewport.RevertDrawMode();

			// Built against the parent the object holds at release, which is the one
			// SetNewPosition gave it during the last move.
			var trans = _movingObject.GetAddTransaction(_movingObject.Parent);
			TransactionManager.Add(trans);

			var presenter = HomeViewport.World.GetExtension("Presenter2D") as WorldPresenter;
			presenter.ResetGridSnap();
			HomeViewport.ObjectDragging = null; //放棄
		}

		protected override void Abort() {
			base.Abort();
			_movingObject.Parent.RemoveChild(_movingObject);
			HomeViewport.ObjectDragging = null; //放棄
			HomeViewport.RevertDrawMode();
		}
	}
}
