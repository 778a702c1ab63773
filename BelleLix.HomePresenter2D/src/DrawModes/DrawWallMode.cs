/*
 * Draws a chain of walls by clicking. The first click places or reuses a start junction and makes
 * a temporary wall to a new end junction that follows the mouse. Each later click commits that
 * wall and starts the next one from its end. MouseMove places the dragged end by hovered walls or
 * junctions and the grid, or, outside free mode, keeps the wall's length and only turns it. The
 * created flags mark the junctions this mode made, so that each one gets a single add transaction.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePopup;
using BelleLix.HomePopup.ViewModels;
using BelleLix.MathEx;
using BelleLix.Utilities.Transactions;
using System.Windows.Media.Media3D;

namespace BelleLix.HomePresenter2D.DrawModes {
	internal class DrawWallMode:DrawModeBase {
		/// <summary>
		/// A click with the wall shorter than this ends drawing instead of committing it. A second
		/// click without moving gives length 0 and lands here too.
		/// </summary>
		private const double MinimalWallLength = 0.24;
		
		private HomeViewport _homeViewport;

		private World _world { get { return HomeViewport.HomeDesign.World; } }
		private WallContainer _wallContainer { get { return HomeViewport.HomeDesign.World.WallContainer; } }
		private WallJunctionContainer _wjContainer { get { return HomeViewport.HomeDesign.World.WallJunctionContainer; } }

		/// <summary>
		/// The fixed start of the wall being drawn. Null until the first click and after Cancel.
		/// </summary>
		private WallJunction _wj0;
		/// <summary>
		/// True while the junction exists only because this mode made it and has no add transaction
		/// yet.
		/// </summary>
		private bool _wj0Created = false;
		private WallJunction _wj1;
		private bool _wj1Created = false;
		private Wall _wall;

		private WallLengthMode _wallLengthMode;
		private WallLengthMode WallLengthMode {
			get { return _wallLengthMode; }
			set { _wallLengthMode = value; }
		}

		/// <summary>
		/// Set while the modal wall dialog is open, so a MouseLost arriving then does not cancel
		/// the chain.
		/// </summary>
		private bool _isDlgShowing = false;

		public DrawWallMode(HomeViewport hv)
			: base(hv) {
			_homeViewport = hv;
		}

		public override void MouseDown(MouseButtonEventArgs e) {
			var app = Application.Current;
			if (app != null) {
				_homeViewport.SizeHelperInfo = app.Resources["DrawWallModeMouseDown"] as string;
			}

			// A press while a popup is open only closes it.
			if(HomeViewport.Popup != null) {
				HomeViewport.Popup = null;
				return;
			}

			// A left click resets to free mode. Other buttons only close the popup when nothing is
			// captured, and any button except right is then ignored.
			if(e.ChangedButton ==MouseButton.Left) {
				WallLengthMode = WallLengthMode.FreeMode;
			} else {
				if(!MouseProvider.IsMouseCaptured) {
					HomeViewport.Popup = null;
					return;
				}
				if(e.ChangedButton != MouseButton.Right) {
					return;
				}
			}

			MouseProvider.HitTest((ho) => ho is WallJunction);

			if(MouseProvider.IsMouseCaptured == false) {
				MouseProvider.CaptureMouse();
			}

			if(_wj0 == null) {
				// 最初の動作
				Point3D startPoint;
				// The start is grid-adjusted before looking for an existing junction, so a reused
				// junction replaces the snapped point.
				HomeViewport.AdjustToGrid(MouseProvider.MouseLocation.ToPoint3D(), out startPoint);
				var nearestJunction = _wjContainer.FindNearestWallJunction(startPoint);
				if(nearestJunction == null) {
					_wj0 = _wjContainer.CreateWallJunction(startPoint);
					_wj0Created = true;
				} else {
					_wj0 = nearestJunction;
				}

				_wj1 = _wjContainer.CreateWallJunction(startPoint);
				_wj1Created = true;
				_wall = _wallContainer.CreateWall(_wj0, _wj1);
				// Undoでは消す。
				_wall.IsMomentary = true;

				HomeViewport.ObjectDragging = _wj1;

				return;
			}

			// 一番近い壁に接着するかを判断して更新
			if(_wall.Length < MinimalWallLength) {
				Abort();
				return;
			}

			// An existing junction near the dragged end. Reaching the start junction means the
			// wall would close on itself, so drawing ends.
			var next = _wj1.FindNearestWallJunction();
			if(next == _wj0) {
				// 交点が作られていて描き終えたい、
				Abort();
				return;
			}

			if(next != null) {
				// If a wall between the start and next already exists, the new one is dropped.
				// Otherwise next takes over _wj1. Either way next becomes the end and counts as
				// existing.
				var existing = _wallContainer.GetWall(_wj0, next);
				if(existing != null) {
					// 重複する壁を作っていたら削除
					_wall.Remove();
					_wall = null;
				} else {
					next.Swallow(_wj1);
				}
				
				_wj1 = next;
				_wj1Created = false;
				HomeViewport.ObjectDragging = _wj1;
			}

			if(_wall != null) {
				// The right-click dialog runs modally. OK keeps the wall and carries over the
				// chosen length mode and angle snap, and Cancel tears everything down. The return
				// skips the chain advance below, so the same wall keeps being drawn.
				if(e.ChangedButton == MouseButton.Right) {
					var wallDlg = new WallDrawingPopup(_wall);
					wallDlg.Owner = Application.Current.MainWindow;
					var vm = wallDlg.ViewModel;
					vm.IsAngleSnap = HomeViewport.IsAngleSnap;
					vm.WallLengthMode = WallLengthMode;
					_isDlgShowing = true;
					if(wallDlg.ShowDialog() == true) {
						WallLengthMode = vm.WallLengthMode;
						HomeViewport.IsAngleSnap = vm.IsAngleSnap;
						MouseProvider.CaptureMouse();
					} else {
						Cancel();
					}
					_isDlgShowing = false;
					return;
				} else {
					var junctionList = _wall.Start.WallEnds.Intersect(_wall.End.WallEnds);
					// More than one shared entry in the two junctions' WallEnds ends drawing with
					// this wall removed and uncommitted.
					if(junctionList.Count() > 1) {
						// 一度描画した線と交差した時、その線は削除して描画を終了する。
						_wall.Remove();
						_wall = null;
						Abort();
						return;
					} else {
						var group = new TransactionGroup();

						// Each flag is cleared once its transaction is added, so a junction
						// carried into the next wall is not added twice.
						if(_wj0Created) {
							var trans = _wjContainer.GetAddChildTransaction(_wj0);
							group.Add(trans);
							_wj0Created = false;
						}
						if(_wj1Created) {
							var trans = _wjContainer.GetAddChildTransaction(_wj1);
							group.Add(trans);
							_wj1Created = false;
						}

						var wallTran = _wall.GetAddTransaction(_wallContainer);
						group.Add(wallTran);

						// 壁を編集し終わった段階で新規壁と部屋の関連付けを行う
						var updateRooms = _world.RoomContainer.UpdateRooms();
						var tg = updateRooms as TransactionGroup;
						// The room update joins the undo group only when it produced
						// sub-transactions.
						if(tg.SubTransactions.Count > 0) {
							group.Add(updateRooms);
						}
						TransactionManager.Add(group);
						
						
						// Undoしたら消えるべきでもない
						_wall.IsMomentary = false;
					}
				}
			}


			// The end becomes the next start with its created flag, and a new momentary wall grows
			// from a fresh junction at the same point. This also runs when a duplicate wall was
			// dropped above.
			_wj0 = _wj1;
			_wj0Created = _wj1Created;
			_wj1 = _wjContainer.CreateWallJunction(_wj0.LocalLocation);
			_wj1Created = true;
			_wall = _wallContainer.CreateWall(_wj0, _wj1);
			// Undoでは消す。
			_wall.IsMomentary = true;
			HomeViewport.ObjectDragging = _wj1;
		}

		public override void MouseMove(MouseEventArgs e) {
			if(HomeViewport == null || HomeViewport.Popup != null) {
				return;
			}
			if(MouseProvider.IsMouseCaptured) {
				AutoGlideViewport(e, HomeViewport);
			}

			// マウスの動きによってマウス下の図形の更新.
			if(_wall == null) {
				// 位置をHitTestして、一番近くにあるのがWallかWallJunctionかで分岐
				MouseProvider.HitTest();

				if(HomeViewport.SnapToGrids) {
					Point3D hitPoint;
					var isHit = HomeViewport.AdjustToGrid(HomeViewport.MouseLocation.ToPoint3D(), out hitPoint);
					var presenter = HomeViewport.World.GetExtension("Presenter2D") as WorldPresenter;
					presenter.SetGridSnap(isHit, hitPoint.ToPoint());
				}

				return;
			}

			switch(WallLengthMode) {
				case WallLengthMode.FreeMode:
					MouseProvider.HitTest((ho) => (ho is Wall || ho is WallJunction));

					if(HomeViewport.ObjectHovering != null) {
						if(HomeViewport.ObjectHovering is Wall) {
							// Wallの場合、垂直方向の位置座標を無視する
							var wallLocation = HomeViewport.ObjectHovering.
								TransformToLocal(MouseProvider.MouseLocation.ToPoint3D());
							wallLocation.Y = 0;
							wallLocation = HomeViewport.ObjectHovering.TransformToWorld(wallLocation);
							HomeViewport.ObjectDragging.LocalLocation = wallLocation;
						} else if(HomeViewport.ObjectHovering is WallJunction) {
							// Hovering a junction moves the dragged end onto it, which the next
							// click then merges through FindNearestWallJunction.
							HomeViewport.ObjectDragging.LocalLocation = HomeViewport.ObjectHovering.LocalLocation;
						}
					} else {	// どこもHitしていない
						Point3D hitPoint;
						var isHit = HomeViewport.AdjustToGrid(MouseProvider.MouseLocation.ToPoint3D(), out hitPoint);
						HomeViewport.ObjectDragging.LocalLocation = hitPoint;
						if(HomeViewport.IsAngleSnap) {
							(HomeViewport.ObjectDragging as WallJunction).AdjustLocationStrictly();
						}
						
						var presenter = HomeViewport.World.GetExtension("Presenter2D") as WorldPresenter;
						presenter.SetGridSnap(isHit, hitPoint.ToPoint());
					}

					break;

				default:
					// The length is read before the end moves, so only the direction changes. For
					// example, with the opposite end at (0,0,0), the mouse at (3,0,4) and length
					// 2, the vector of length 5 normalizes to (0.6,0,0.8) and the end goes to
					// (1.2,0,1.6).
					var oppositeWj = _wall.GetTheOtherJunction(_wj1);
					var vector = HomeViewport.MouseLocation.ToPoint3D() - oppositeWj.LocalLocation;
					// 始点と終点が被っていたら例外
					if (doubleEx.EqualsZero(vector.Length)) {
						return;
					}

					vector.Normalize();
					vector *= _wall.Length;
					_wj1.LocalLocation = oppositeWj.LocalLocation + vector;
					if(HomeViewport.IsAngleSnap) {
						_wj1.AdjustLocationStrictly();
					}

					break;
			}

			// サイズを表示
			var app = Application.Current;
			if (app != null) {
				var message = app.Resources["DrawWallModeMouseMove"] as string;
				var meterUnit = app.Resources["MeterUnit"] as string;
				// F2 shows two decimals, so a length of 3.1 reads "3.10".
				_homeViewport.SizeHelperInfo = $"{message} {_wall.Length:F2} ({meterUnit})";
			}
		}

		public override void MouseUp(MouseButtonEventArgs e) {
			if(HomeViewport.Popup != null) {
				return;
			}
			// While a wall is being drawn, releases are ignored, because presses drive the chain.
			if(_wall != null) {
				// 壁描画段階では何もしない
				return;
			}
			base.MouseUp(e);
		}

		public override void MouseLost(MouseEventArgs e) {
			if(_isDlgShowing) {
				return;
			}
			Cancel();
			_homeViewport.SizeHelperInfo = "";
		}

		/// <summary>
		/// Removes only the wall in progress and resets the junction fields and flags, so the next
		/// click starts a new chain.
		/// </summary>
		private void Cancel() {
			HomeViewport.Popup = null;
			if(_wall != null) {
				_wall.Remove();
				_wall = null;
			}
			HomeViewport.ObjectDragging = null;
			_wj0 = null;
			_wj0Created = false;
			_wj1 = null;
			_wj1Created = false;
		}
	}
}
