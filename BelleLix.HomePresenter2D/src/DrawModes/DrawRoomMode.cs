/*
 * Lets the user draw a rectangular room in three steps: a first click places four wall junctions
 * and four temporary walls at one point, mouse moves drag the opposite corner and report the
 * room's size, and a second click either commits everything as one transaction group or, with the
 * right button, opens a room dialog. The corner, wall and merge arrays, together with _operating
 * and _isDlgShowing, carry state from the starting click through the moves to the finishing click.
 * Losing the mouse capture cancels the room, unless the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Xml.Serialization;
using BelleLix.HomeModel;
using BelleLix.Wiring;
using BelleLix.Utilities;
using BelleLix.MathEx;
using BelleLix.Utilities.Transactions;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePopup;

namespace BelleLix.HomePresenter2D.DrawModes
{
    class DrawRoomMode : DrawModeBase
    {
        #region variables
        /// <summary>
        /// A finished room whose first and last walls are closer together than this is thrown away,
        /// not committed.
        /// </summary>
        private const double MinimalRoomSize = 1.0;
        private HomeDesign _hd;
        private World _world;
        private WallJunctionContainer _wjContainer;
        private WallContainer _wallContainer;
        private RoomContainer _roomContainer;
        /// <summary>
        /// Corner 0 is the anchor, corner 3 follows the cursor, corner 1 takes the cursor's X and
        /// the anchor's Y, and corner 2 takes the anchor's X and the cursor's Y.
        /// </summary>
        private WallJunction[] _roomWjs = new WallJunction[4];
        /// <summary>
        /// A true entry means that corner is an existing junction already in the container, so
        /// committing the room adds no junction for it.
        /// </summary>
        private bool[] _isWjMerged = new bool[4];
        private Wall[] _roomWalls;
        private HomeViewport _homeViewport;
        /// <summary>
        /// Set while the modal room dialog is open, so MouseLost does not cancel the room
        /// meanwhile.
        /// </summary>
        private bool _isDlgShowing;

        /// <summary>
        /// True from the starting click until the room is committed or cancelled; Cancel only
        /// removes walls while this is set.
        /// </summary>
        private bool _operating;
        #endregion

        #region constructor
        public DrawRoomMode(HomeViewport hv)
            : base(hv)
        {
            _homeViewport = hv;
            _hd = hv.HomeDesign;
            _world = _hd.World;
            _wjContainer = _world.WallJunctionContainer;
            _wallContainer = _world.WallContainer;
            _roomContainer = _world.RoomContainer;
        }
        #endregion

        #region override MouseDown/MouseUp/MouseMove/MouseLost
        /// <summary>
        /// The same handler starts a room when the mouse is not captured and finishes it when it
        /// is, so two clicks bracket one room.
        /// </summary>
        public override void MouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            Application app = Application.Current;
            if (app != null)
                _homeViewport.SizeHelperInfo = app.Resources["DrawRoomModeMouseDown"] as string;

            bool isRightButton = false;
            // Non-left buttons matter only during a drag, and only the right one, which opens the
            // dialog instead of committing.
            if (e.ChangedButton != MouseButton.Left)
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                if (e.ChangedButton != MouseButton.Right)
                    return;

                isRightButton = true;
            }

            if (MouseProvider.IsMouseCaptured)
            {
                //end drag
                Vector3D dir = _roomWalls[0].LocalLocation - _roomWalls[3].LocalLocation;
                // Example: after a click without moving, all corners share one point, the distance
                // is 0, and the four walls are simply removed.
                if (dir.Length < MinimalRoomSize)
                {
                   foreach (Wall wall in _roomWalls)
                    {
                        wall.Remove();
                    }
                }
                else
                {
                    if (isRightButton)
                    {
                        // The dialog receives the live corners, walls and merge flags, and a
                        // result other than true cancels the whole room.
                        RoomDrawingPopup roomDlg = new RoomDrawingPopup(_roomWjs, _roomWalls, _isWjMerged);
                        roomDlg.Owner = Application.Current.MainWindow;
                        var vm = roomDlg.ViewModel;
                        _isDlgShowing = true;
                        if (roomDlg.ShowDialog() != true)
                            Cancel();
                        _isDlgShowing = false;
                        MouseProvider.ReleaseMouse();
                        // This return skips the transaction group and the cleanup below, because
                        // the dialog path ends here.
                        return;
                    }

                    // merge overlapped walljunctions
                    for (int i = 1; i < 4; i++)
                    {
                        WallJunction wjFound = null;
                        foreach (WallJunction wj in _wjContainer.Children)
                        {
                            // Each of corners 1 to 3 is compared with every other junction; the
                            // first one at zero distance swallows the corner and takes its place.
                            if (wj == _roomWjs[i]) continue;
                            double dist = (wj.LocalLocation - _roomWjs[i].LocalLocation).Length;
                            if (doubleEx.EqualsZero(dist))
                            {
                                wjFound = wj;
                                break;
                            }
                        }
                        if (wjFound != null)
                        {
                            wjFound.Swallow(_roomWjs[i]);
                            _roomWjs[i] = wjFound;
                            _isWjMerged[i] = true;
                        }
                    }

                    // add junctions and ways to the container
                    TransactionGroup tg = new TransactionGroup();
                    // Only corners that did not land on an existing junction get an add
                    // transaction.
                    for (int i = 0; i < _isWjMerged.Length; i++)
                    {
                        if (!_isWjMerged[i])
                        {
                            Transaction tranWj = _roomWjs[i].GetAddTransaction(_wjContainer);
                            tg.Add(tranWj);
                        }
                    }
                    foreach (Wall wa in _roomWalls)
                    {
                        if (_wallContainer.Children.Contains(wa))
                        {
                            Transaction tranWa = wa.GetAddTransaction(_wallContainer);
                            tg.Add(tranWa);
                        }
                    }
                    // Splitting walls may yield no transaction, whereas the room update is always
                    // added to the group.
                    Transaction tranSplitWalls = _wallContainer.SplitWalls();
                    if (tranSplitWalls != null)
                        tg.Add(tranSplitWalls);
                    Transaction tranUpdateRooms = _roomContainer.UpdateRooms();
                    tg.Add(tranUpdateRooms);

                    // Adding, splitting and room updating are recorded together as one transaction
                    // group.
                    TransactionManager.Add(tg);
                }

                // Clears the drag target and capture state so the next click starts a new room.
                this.HomeViewport.ObjectDragging = null;

                _operating = false;
                MouseProvider.ReleaseMouse();
                _hd.UpdateMomentaries();

                return;
            } //end drag

            InitAll();

            //mouse left button down
            Point pt = MouseProvider.MouseLocation;
            Point3D loc3d = PointEx.ToPoint3D(pt);

            _operating = true;

            // Starting on a hovered junction reuses it as the anchor and marks it merged, so no
            // duplicate is added.
            if (this.HomeViewport.ObjectHovering is WallJunction)
            {
                _roomWjs[0] = this.HomeViewport.ObjectHovering as WallJunction;
                _isWjMerged[0] = true;
            }
            else
            {
                Point3D adjustedLocation = AdjustLocation(loc3d);

                _roomWjs[0] = _wjContainer.CreateWallJunction(adjustedLocation);
            }
            // Corners 1 to 3 start on top of the anchor, so the room has zero size until the mouse
            // moves.
            for (int i = 1; i < 4; i++)
            {
                _roomWjs[i] = _wjContainer.CreateWallJunction(_roomWjs[0].LocalLocation);
            }
            _roomWalls = new Wall[4];
            // Walls 0 and 1 leave the anchor along its two sides, and walls 2 and 3 close the
            // rectangle at corner 3; walls 0 and 1 therefore measure width and height.
            _roomWalls[0] = this.HomeViewport.WallContainer.CreateWall(_roomWjs[0], _roomWjs[1]);
            _roomWalls[1] = this.HomeViewport.WallContainer.CreateWall(_roomWjs[0], _roomWjs[2]);
            _roomWalls[2] = this.HomeViewport.WallContainer.CreateWall(_roomWjs[1], _roomWjs[3]);
            _roomWalls[3] = this.HomeViewport.WallContainer.CreateWall(_roomWjs[2], _roomWjs[3]);
            foreach (Wall wall in _roomWalls)
            {
                // These walls are flagged momentary while the room is being dragged.
                wall.IsMomentary = true;
            }

            // Only corner 3 is dragged directly; MouseMove derives corners 1 and 2 from it.
            this.HomeViewport.ObjectDragging = _roomWjs[3];

            MouseProvider.CaptureMouse();
        }

        /// <summary>
        /// Snaps a point to the hovered junction, onto the hovered wall, or else to the grid, in
        /// that order.
        /// </summary>
        private Point3D AdjustLocation(Point3D loc)
        {
            Point3D locN;
            if (HomeViewport.ObjectHovering is WallJunction)
            {
                locN = this.HomeViewport.ObjectHovering.LocalLocation;
            }
            else if (HomeViewport.ObjectHovering is Wall)
            {
                // Setting the wall-local Y to 0 moves the point onto the wall's own axis while
                // keeping its position along the wall.
                locN = HomeViewport.ObjectHovering.TransformToLocal(loc);
                locN.Y = 0;
                locN = HomeViewport.ObjectHovering.TransformToWorld(locN);
            }
            else
            {
                // The grid snap indicator is updated only when nothing is hovered.
                bool snap = HomeViewport.AdjustToGrid(loc, out locN);

                // Use gridsnap feature only when the object hovering is null.
                WorldPresenter wp = (WorldPresenter)HomeViewport.World.GetExtension("Presenter2D");
                wp.SetGridSnap(snap, locN.ToPoint());
            }
            return locN;
        }

        /// <summary>
        /// Resets the merge flags before each new room so flags from the previous room do not carry
        /// over.
        /// </summary>
        private void InitAll()
        {
            for (int i = 0; i < _isWjMerged.Length; i++)
                _isWjMerged[i] = false;
        }

        /// <summary>
        /// While not dragging it only previews grid snapping; while dragging it moves the corners
        /// and updates the size text.
        /// </summary>
        public override void MouseMove(System.Windows.Input.MouseEventArgs e)
        {
            if (MouseProvider.IsMouseCaptured)
            {
                AutoGlideViewport(e, HomeViewport);
                // While dragging, hit testing only picks up junctions and walls, the targets that
                // AdjustLocation snaps to.
                MouseProvider.HitTest(ho =>
                {
                    return ho is WallJunction || ho is Wall;
                });
            }
            else
            {
                base.MouseMove(e);
                // The grid preview is shown only when snapping to the grid is enabled.
                if (this.HomeViewport.SnapToGrids)
                {
                    Point3D locN;
                    bool snap = this.HomeViewport.AdjustToGrid(this.HomeViewport.MouseLocation.ToPoint3D(), out locN);

                    WorldPresenter wp = (WorldPresenter)this.HomeViewport.World.GetExtension("Presenter2D");
                    wp.SetGridSnap(snap, locN.ToPoint());
                }

                return;
            }

            if (this.HomeViewport.ObjectDragging == null)
                return;
            Point pt = MouseProvider.MouseLocation;
            Point3D loc3d = PointEx.ToPoint3D(pt);
            loc3d = AdjustLocation(loc3d);

            Point3D loc = this.HomeViewport.ObjectDragging.LocalLocation;
            this.HomeViewport.ObjectDragging.LocalLocation = loc3d;
            // Example: with the anchor at (0,0) and the cursor at (4,3), corner 1 becomes (4,0),
            // corner 2 (0,3) and corner 3 (4,3).
            _roomWjs[1].LocalLocation = new Point3D(loc3d.X, _roomWjs[0].LocalLocation.Y, 0);
            _roomWjs[2].LocalLocation = new Point3D(_roomWjs[0].LocalLocation.X, loc3d.Y, 0);

            Application app = Application.Current;
            if (app != null)
            {
                string txtRoomWidth = app.Resources["DrawRoomModeRoomWidth"] as string;
                string txtRoomHeight = app.Resources["DrawRoomModeRoomHeight"] as string;
                string txtMeterUnit = app.Resources["MeterUnit"] as string;
                // Shows the lengths of walls 0 and 1 with two decimals, for example a width of
                // 4.00 and a height of 3.00 for the example above.
                _homeViewport.SizeHelperInfo = String.Format("{0} {1:F2}, {2} {3:F2}({4})",
                    txtRoomWidth, _roomWalls[0].Length, txtRoomHeight, _roomWalls[1].Length, txtMeterUnit);
            }
        }

        public override void MouseLost(System.Windows.Input.MouseEventArgs e)
        {
            // Capture is lost while the modal dialog is open, and the dialog result decides
            // whether the room is cancelled.
            if (_isDlgShowing)
                return;

            Cancel();
        }

        /// <summary>
        /// Removes the walls of a room still in progress and always resets the grid snap indicator,
        /// the operating flag and the size text.
        /// </summary>
        private void Cancel()
        {
            if (_operating)
            {
                if (_roomWalls != null)
                {
                    //mouse cancelled
                    foreach (Wall wall in _roomWalls)
                    {
                        wall.Remove();
                    }
                    _roomWalls = null;
                    this.HomeViewport.ObjectDragging = null;
                }
            }

            WorldPresenter wp = (WorldPresenter)this.HomeViewport.World.GetExtension("Presenter2D");
            wp.ResetGridSnap();

            _operating = false;
            _homeViewport.SizeHelperInfo = "";
        }

        public override Cursor DefaultCursor
        {
            get { return PresenterResourceDictionary.Instance.DrawRoomCursor; }
        }
        #endregion
    }
}
