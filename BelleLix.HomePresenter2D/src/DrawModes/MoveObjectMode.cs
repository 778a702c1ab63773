/*
 * Moves objects on the 2D plan with the mouse and by drag-and-drop, and records each finished move
 * as an undoable transaction. MoveObjectMode drags ordinary objects itself. A press over a wall,
 * wall junction, room surface or mouse handle stores one of its nested modes in _innerMode, and
 * mouse and key events then go to that mode until it sets _innerMode back to null on release or
 * lost capture. Each nested mode captures the mouse on press, changes the model live while the
 * mouse moves, and on release collects the changes into a TransactionGroup that is added to
 * TransactionManager without being executed again. MouseUp clears the _abort flag before releasing
 * capture, so a later MouseLost reverts the drag only when no normal release happened.
 * ObjectStatus snapshots an object's parent and local coordinate system so that drags and catalog
 * drops can be rolled back or undone.
 */
using BelleLix.HomePopup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using System.Windows;
using BelleLix.MathEx;
using BelleLix.HomePresenter2D.Commands;

using BelleLix.Utilities.Transactions;
using System.Diagnostics;
using BelleLix.HomePresenter2D.Presenters;
using System.IO;
namespace BelleLix.HomePresenter2D.DrawModes
{
    /// <summary>
    /// Drag mode for the 2D plan. Furniture and other objects are dragged directly; walls, wall
    /// junctions, rooms and mouse handles are handed to a nested mode held in _innerMode until that
    /// mode clears it on MouseUp or MouseLost.
    /// </summary>
    class MoveObjectMode : DrawModeBase
    {
        /// <summary>
        /// Snapshot of the dragged object's parent and coordinate system, taken on MouseDown and on
        /// every DragOver. After each recorded transaction it is replaced by an empty ObjectStatus,
        /// whose null Obj makes SetStatus do nothing and whose null Parent makes ExecuteRollBack
        /// return at once.
        /// </summary>
        ObjectStatus _original = new ObjectStatus();
        /// <summary>
        /// Cleared on MouseDown and set by any MouseMove that reaches this mode. MouseUp uses it to
        /// tell a plain click, which only selects the object, from a real drag.
        /// </summary>
        bool _mouseMoved = false;
        /// <summary>
        /// When set, every mouse and key handler below forwards the event to this mode and returns.
        /// Nested modes clear it through their _outerMode reference when their drag ends.
        /// </summary>
        DrawModeBase _innerMode = null;
        /// <summary>
        /// Grab offset added to the mouse point in MouseMove. It is zero for wall fixtures and
        /// wiring fixtures, and otherwise the object's location minus the press point.
        /// </summary>
        Vector3D _vecOffset;
        /// <summary>
        /// Press point in world coordinates; the grab offset is measured from it.
        /// </summary>
        Point3D _locStart;
        /// <summary>
        /// Mouse position when a string drop entered the viewport. DragOver subtracts it from the
        /// current mouse position to get the room preview offset.
        /// </summary>
        Point _startLocation;
        /// <summary>
        /// Set only when the web drag target built in DragEnter is a room; otherwise null, so
        /// DragOver sends it no offsets.
        /// </summary>
        WebDragTargetRoom _dragRoom;

        /// <summary>
        /// Builds each nested mode once with a back reference to this mode. The same instances are
        /// reused for every drag, so each keeps its per-drag state in its own fields and resets
        /// them on its MouseDown.
        /// </summary>
        public MoveObjectMode ( HomeViewport hv ) : base ( hv )
        {
            _moveWallMode = new MoveWallMode ( this );
            _moveWallJunctionMode = new MoveWallJunctionMode ( this );
            _moveRoomMode = new MoveRoomMode ( this );
            _moveMouseHandlerMode = new MoveMouseHandlerMode (this);
            _moveCameraMode = new MoveCameraMode(this);
            _copyObjectMode = new CopyObjectMode(hv);
        }

        /// <summary>
        /// Exposes the nested mode. Assigning a mode here sends all later mouse and key events to
        /// it until it is cleared.
        /// </summary>
        public DrawModeBase InternalMode
        {
            get { return _innerMode; }
            set { _innerMode = value; }
        }

        /// <summary>
        /// Annotation container of the World reached through the viewport.
        /// </summary>
        AnnotationContainer _container
        {
            get { return this.HomeViewport.World.AnnotationContainer; }
        }

        /// <summary>
        /// World reached through the viewport's HomeDesign. Drops and hovering fallbacks use it for
        /// its TemporaryContainer and RoomContainer.
        /// </summary>
        World _world
        {
            get { return this.HomeViewport.HomeDesign.World; }
        }

        /// <summary>
        /// 家具、CAD配置等をドラッグしているかどうか
        /// WallJunctionは含まれない
        /// </summary>
        bool _isDraggingObject
        {
            // True only while this mode itself drags an object; nested wall and room modes also
            // set ObjectDragging, but they receive the events while active.
            get { return this.HomeViewport.ObjectDragging != null; }
        }

        public override Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }

        /// <summary>
        /// Sends events back to this mode, the same effect as a nested mode assigning null to
        /// _innerMode.
        /// </summary>
        public void ClearInnerMode()
        {
            _innerMode = null;
        }

        /// <summary>
        /// MouseDownイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void MouseDown(MouseButtonEventArgs e)
        {
            // An active nested mode takes every press, including other buttons pressed during its
            // drag.
            if (_innerMode != null)
            {
                _innerMode.MouseDown(e);
                return;
            }
            // A mouse handle under the cursor takes precedence over any hovered object, and its
            // nested mode is started whatever button was pressed.
            if (this.HomeViewport.MouseHandle != null)
            {
                _innerMode = _moveMouseHandlerMode;
                _innerMode.MouseDown(e);
                return;
            }
            // Only a left press on a hovered object that allows dragging starts a drag; anything
            // else returns with no state changed.
            if (e.ChangedButton != MouseButton.Left || this.HomeViewport.ObjectHovering == null
                || this.HomeViewport.ObjectHovering.CanDrag == false)
            {
                return;
            }

            // Reset before the target is chosen, so that MouseUp can later tell whether the mouse
            // moved during this press.
            _mouseMoved = false;
            var pt2d = MouseProvider.MouseLocation;
            // The 2D mouse position becomes a 3D point, used as the reference for the grab offset.
            _locStart = pt2d.ToPoint3D ();

            if (this.HomeViewport.ObjectHovering is Wall)
            {
                var wall = this.HomeViewport.ObjectHovering as Wall;
                var vec = wall.WallVector;
                // Only axis-aligned walls can be dragged. A diagonal wall leaves the click without
                // any effect.
                if (vec.X.EqualsZero ( ) || vec.Y.EqualsZero ( ))
                    _innerMode = _moveWallMode;
                else
                    return;
            }
            else if (this.HomeViewport.ObjectHovering is WallJunction)
                _innerMode = _moveWallJunctionMode;
            else if (this.HomeViewport.ObjectHovering is RoomSurface)
                _innerMode = _moveRoomMode;
            else
            {
                // The hovered object becomes the dragged one, and its status is captured before
                // anything moves so that RollBack and the MovingTransaction built on release can
                // restore it. Hovering is cleared so that the hit test in MouseMove can look for a
                // new parent.
                this.HomeViewport.ObjectDragging = this.HomeViewport.ObjectHovering;
                _original.GetStatus ( this.HomeViewport.ObjectDragging );
                this.HomeViewport.ObjectHovering = null;

                // Wall fixtures and wiring fixtures follow the cursor exactly. Other objects keep
                // the grab offset so they do not jump to the cursor when picked up.
                if (this.HomeViewport.ObjectDragging is WallFixture || this.HomeViewport.ObjectDragging is Wiring.WiringFixture)
                {
                    // With a zero offset the object's world location sits on the cursor. For other
                    // objects the offset is location minus press point: an object at (2, 3, 0)
                    // pressed at (2.5, 3.2, 0) gets (-0.5, -0.2, 0), so with the cursor later at
                    // (4, 4) it is placed at (3.5, 3.8).
                    _vecOffset = new Vector3D ( );
                }
                else
                    _vecOffset = this.HomeViewport.ObjectDragging.WorldLocation - _locStart;
                // Capture keeps MouseMove and MouseUp arriving here even when the cursor leaves
                // the viewport. The return skips the nested-mode call below because no nested mode
                // was chosen.
                MouseProvider.CaptureMouse ( );
                return;
            }
            // Reached only for walls, junctions and room surfaces. The nested mode gets the same
            // press so it can record its own start state and capture the mouse.
            _innerMode.MouseDown ( e );
        }

        /// <summary>
        /// MouseUpイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void MouseUp(MouseButtonEventArgs e)
        {
            // While a nested mode is active it handles the release and later clears _innerMode
            // itself.
            if (_innerMode != null)
            {
                _innerMode.MouseUp(e);
                return;
            }

            // Without capture no drag from this mode is in progress, so the base class handles the
            // release.
            if (!MouseProvider.IsMouseCaptured)
            {
                base.MouseUp(e);
                return;
            }
            // Only the left button ends a drag; releasing another button keeps capture and the
            // drag going.
            if (e.ChangedButton == MouseButton.Left)
            {
                if (_isDraggingObject)
                {
                    // A press and release without movement selects the object and drops the drag
                    // without any transaction. _abort is cleared so that the MouseLost raised when
                    // capture is released does not revert anything.
                    if (_mouseMoved == false)
                    {
                        this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                        this.HomeViewport.ObjectDragging = null;
                        _abort = false;
                        MouseProvider.ReleaseMouse();
                        return;
                    }

                    // An object still under the temporary container was not placed on a valid
                    // parent. It is reverted (removed if it was new) and no undo entry is made.
                    if (RollBack())
                    {
                        // After a rollback, capture is released and the method returns without
                        // making an undo entry or changing ObjectDragging.
                        MouseProvider.ReleaseMouse ( );
                        return;
                    }

                    {
                        // The move is recorded as a group with one MovingTransaction placed at
                        // index 0.
                        var tg = new TransactionGroup ( );
                        // New objects without a parent are given the temporary container so that
                        // MovingTransaction can still record and restore a parent.
                        if (this.HomeViewport.ObjectDragging.Parent == null)
                        {
                            this.HomeViewport.ObjectDragging.Parent = this.HomeViewport.World.TemporaryContainer;
                        }
                        // The new state reuses the original's Obj, because SetStatus does nothing
                        // when Obj is null.
                        var tx = new MovingTransaction (this.HomeViewport.ObjectDragging, _original, new ObjectStatus {Obj = _original.Obj, LocalCoordinateSystem = this.HomeViewport.ObjectDragging.LocalCoordinateSystem, Parent = this.HomeViewport.ObjectDragging.Parent});
                        tg.Insert ( 0, tx );
                        // Executing applies the new status, which matches the object's current
                        // state, and registers it for undo; undo restores _original and removes
                        // the object if it then sits in the temporary container.
                        TransactionManager.Execute (tg);
                        // Cleared so that any later rollback or lost capture finds no parent to
                        // restore.
                        _original = new ObjectStatus ( );
                    }

                    // The moved object becomes the active selection and the drag ends.
                    this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                    this.HomeViewport.ObjectDragging = null;
                }
                // Cleared before releasing capture so that the MouseLost that follows treats this
                // as a normal finish.
                _abort = false;
                MouseProvider.ReleaseMouse ( );
            }
        }

        #region IDropTarget メンバ
        /// <summary>
        /// When a drag leaves the viewport, an object that currently sits in the temporary
        /// container is reverted: removed if its recorded parent is the temporary container,
        /// otherwise restored. An object on a real parent stays where it is.
        /// </summary>
        public override void DragLeave(DragEventArgs e)
        {
            base.DragLeave(e);
            RollBack ( );
        }
        [Conditional ( "DEBUG" )]
        void DumpWalls()
        {
        }
        /// <summary>
        /// MouseMoveイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void MouseMove(MouseEventArgs e)
        {
            // During a nested drag only the nested mode moves anything; this mode neither hit
            // tests nor marks movement.
            if (_innerMode != null)
            {
                _innerMode.MouseMove(e);
                return;
            }
            // Set even without capture; MouseDown clears it again at the start of each drag.
            _mouseMoved = true;
            // The hit test filter accepts only types listed in the dragged object's
            // ParentsAllowed, including subclasses. If ParentsAllowed is null, nothing can be
            // hovered. When nothing is being dragged, everything is accepted.
            MouseProvider.HitTest((HomeObject ho) =>
            {
                var dragging = this.HomeViewport.ObjectDragging;
                if (dragging == null)
                    return true;
                var parentsAllowed = dragging.ParentsAllowed;
                if (parentsAllowed == null)
                    return false;
                var t = ho.GetType ( );
                foreach (var item in parentsAllowed)
                {
                    // Example: if ParentsAllowed holds Wall, a hovered Wall or any class derived
                    // from Wall passes, and anything else is rejected.
                    if (t == item)
                        return true;
                    if (t.IsSubclassOf(item))
                        return true;
                }
                return false;
            });

            // The hit test above runs even without capture, so hovering stays up to date when
            // idle; objects are moved only during a captured drag.
            if (!MouseProvider.IsMouseCaptured)
                return;

            // Adding the grab offset keeps the object at the same distance from the cursor as when
            // it was picked up.
            var point3d = MouseProvider.MouseLocation.ToPoint3D() + _vecOffset;

            // People and annotations are placed directly and skip parent re-assignment.
            // Annotations convert the point into their parent's local space.
            if (this.HomeViewport.ObjectDragging != null && this.HomeViewport.ObjectDragging is Man)
            {
                // A person gets the point as its local location and keeps its current parent.
                Man man = (Man)this.HomeViewport.ObjectDragging;
                man.LocalLocation = point3d;
                return;
            }

            if (this.HomeViewport.ObjectDragging != null && this.HomeViewport.ObjectDragging is HomeAnnotation)
            {
                // The point is a world point, so it is converted with the parent's
                // TransformToLocal before being assigned as the local location.
                this.HomeViewport.ObjectDragging.LocalLocation = this.HomeViewport.ObjectDragging.Parent.TransformToLocal(point3d);
                return;
            }

            // With no valid parent under the cursor, the object goes into the temporary container;
            // on release this makes RollBack treat the drop as invalid.
            if (this.HomeViewport.ObjectHovering == null)
                this.HomeViewport.ObjectHovering = _world.TemporaryContainer;

            // The hovered object is passed as the prospective parent, so the object is shown under
            // whatever valid parent the hit test found, or under the temporary container.
            if (_isDraggingObject)
                this.HomeViewport.ObjectDragging.SetNewPositionTemporarily(point3d, this.HomeViewport.ObjectHovering);
        }

        /// <summary>
        /// MouseLostイベントハンドラ
        /// </summary>
        /// <param name="e"></param>
        public override void MouseLost(MouseEventArgs e)
        {
            // A nested mode handles its own lost capture and clears _innerMode.
            if (_innerMode != null)
            {
                _innerMode.MouseLost(e);
                return;
            }
            // _abort is cleared by MouseUp on a normal finish. Otherwise a lost capture during a
            // drag reverts the object and still records an undo entry, whose undo restores the
            // original status.
            if (_abort && _isDraggingObject)
            {
                // Restores the recorded parent and coordinate system, or removes the object if its
                // recorded parent was the temporary container.
                ExecuteRollBack();
                // Both statuses are _original, so executing re-applies the restored state; undo
                // applies it again and removes the object if it then sits in the temporary
                // container.
                TransactionManager.Execute(new MovingTransaction(this.HomeViewport.ObjectDragging, _original, _original));
                _original = new ObjectStatus();
                this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                this.HomeViewport.ObjectDragging = null;
            }

            // Set back to true so that the next capture loss without a preceding MouseUp counts as
            // an abort.
            _abort = true;
        }

        public override void KeyDown(KeyEventArgs e)
        {
            // Key input goes to the nested mode during its drag and to the base class otherwise.
            if (_innerMode != null)
            {
                _innerMode.KeyDown(e);
                return;
            }
            base.KeyDown(e);
        }

        public override void KeyUp(KeyEventArgs e)
        {
            // Same routing as KeyDown.
            if (_innerMode != null)
            {
                _innerMode.KeyUp(e);
                return;
            }
            base.KeyUp ( e );
        }

        /// <summary>
        /// ドラッグする前の位置に戻す
        /// </summary>
        /// <returns>ドラッグする前の位置に戻ったかどうか</returns>
        bool RollBack()
        {
            // Returns false when nothing is dragged.
            var dragging = this.HomeViewport.ObjectDragging;
            if (dragging != null)
            {
                // Only a parent that is the temporary container marks the drop as invalid; an
                // object on any real parent is left where it is and false is returned.
                if (dragging.Parent is TemporaryContainer)
                {
                    ExecuteRollBack();
                    return true;
                }
            }
            return false;
        }

        void ExecuteRollBack ( )
        {
            // Works on the current ObjectDragging with the status last stored in _original.
            var dragging = this.HomeViewport.ObjectDragging;
            // Without a recorded original there is nothing to restore. An object whose original
            // parent was the temporary container came from a catalog drop and is removed instead.
            if (_original.Parent == null)
                return;
            if (_original.Parent is TemporaryContainer)
            {
                // The object did not exist before the drag, so it is taken out of the model
                // instead of being moved back.
                dragging.Remove ( );
            }
            else
            {
                // SetStatus changes the parent first and then the coordinate system.
                _original.SetStatus(dragging);
            }
        }

        /// <summary>
        /// Set in DragEnter. While true, DragOver does nothing and Drop loads the dropped file
        /// instead of placing an object. Data of any other kind leaves the previous value in place.
        /// </summary>
        bool _isDragFile;
        public override void DragEnter(DragEventArgs e)
        {
            base.DragEnter(e);
            // Cleared first so that a room from an earlier drag receives no offsets.
            _dragRoom = null;

            var iData = e.Data;
            // Without any data format nothing is set up, and DragOver and Drop see whatever state
            // remains.
            var formats = iData.GetFormats();
            if (formats == null || formats.Length == 0)
                return;

            // Only the first data format is inspected. A MemoryStream means a file drag, a string
            // is a web drag target, and a HomeProduct is a catalog item.
            var obj = iData.GetData(formats[0]);
            if (obj is MemoryStream)
            {
                // Link effect marks a file that will be opened rather than copied or moved into
                // the plan.
                e.Effects = DragDropEffects.Link;
                _isDragFile = true;
                return;
            }
            if ( obj is string )
            {
                _isDragFile = false;
                // Start point for the room offsets computed in DragOver.
                _startLocation = this.HomeViewport.MouseProvider.MouseLocation;
                var str = obj.ToString ( );
                // The factory builds a target from the dropped string and the world; only a room
                // target is kept for DragOver, but every target gets Execute with the string and
                // the start location.
                var wdt = WebDragObjectFactory.CreateWebDragTarget ( str, _world );
                if (wdt is WebDragTargetRoom)
                {
                    _dragRoom = (WebDragTargetRoom)wdt;
                }
                wdt.Execute(str, _startLocation);

                // String drops drive a room preview through _dragRoom in DragOver instead of a
                // dragged object.
                this.HomeViewport.ObjectDragging = null;
            }
            else if (obj is HomeProduct)
            {
                _isDragFile = false;
                
                // The same data is fetched again from the first format and cast to HomeObject.
                var hoOrg = (HomeObject)iData.GetData ( formats [ 0 ] );
                // A clone is dragged so the catalog entry is never modified.
                var ho = (HomeObject)hoOrg.Clone ( );

                // Wall surface materials return here without being added to the model or becoming
                // the dragged object.
                if (ho is WallSurfaceMaterial)
                {
                    return;
                }

                var parent = this.HomeViewport.ObjectHovering;
                if (ho is HomeProduct)
                {
                    // With nothing hovered the clone goes into the temporary container, which
                    // makes a later rollback treat it as not yet placed.
                    if (parent == null)
                        parent = _world.TemporaryContainer;
                    // The clone is attached to its parent before its world location is set at the
                    // cursor.
                    parent.AddChild(ho);
                    
                    var pt2d = this.HomeViewport.MouseProvider.MouseLocation;
                    var point3d = pt2d.ToPoint3D ( );
                    ho.WorldLocation = point3d;
                    // From here on DragOver moves this clone and records its status.
                    this.HomeViewport.ObjectDragging = ho;
                }
            }
        }


        /// <summary>
        /// Records a DraggingTransaction with the current _original. Executing re-applies that
        /// status; undo applies it again and removes the object, so undoing a drop deletes the
        /// dropped item. _original is reset afterwards.
        /// </summary>
        void AddTransaction()
        {
            var tg = new TransactionGroup ( );

            if (this.HomeViewport.ObjectDragging == null)
                return;

            // An object without a parent is given the temporary container so that SetStatus and
            // Remove have a parent to work with.
            if (this.HomeViewport.ObjectDragging.Parent == null)
            {
                this.HomeViewport.ObjectDragging.Parent = this.HomeViewport.World.TemporaryContainer;
            }
			var tx = new DraggingTransaction(this.HomeViewport.ObjectDragging, _original);
			tg.Insert(0,tx);
            TransactionManager.Execute(tg);
            _original = new ObjectStatus();
        }

        public override void DragOver(DragEventArgs e)
        {
            // File drags need no hit test or preview.
            if (_isDragFile)
                return;

            // Same parent filter as in MouseMove: with a dragged object only types in its
            // ParentsAllowed, or subclasses of them, can be hovered.
            MouseProvider.HitTest((HomeObject ho) =>
            {
                var dragging = this.HomeViewport.ObjectDragging;
                if (dragging == null)
                    return true;
                var parentsAllowed = dragging.ParentsAllowed;
                if (parentsAllowed == null)
                    return false;
                var t = ho.GetType();
                foreach (var item in parentsAllowed)
                {
                    if (t == item)
                        return true;
                    if (t.IsSubclassOf(item))
                        return true;
                }
                return false;
            });


            // No dragged object means a string drop, so only the room preview is updated.
            if (this.HomeViewport.ObjectDragging == null)
            {
                var pt2d = this.HomeViewport.MouseProvider.MouseLocation;
                // Web room drags move by the mouse offset from the DragEnter location.
                var vecOffset = pt2d - _startLocation;
                if (_dragRoom != null)
                    _dragRoom.UpdateRoomLocation(vecOffset);
            }
            else
            {
                var hob = this.HomeViewport.ObjectHovering;
                // Materials are not positioned; only the hovered surface found by the hit test
                // matters for Drop.
                if (this.HomeViewport.ObjectDragging is RoomSurfaceMaterial || this.HomeViewport.ObjectDragging is WallSurfaceMaterial)
                {
                    return;
                }
                else if (hob == null)
                {
                    hob = _world.TemporaryContainer;
                }

                if (_isDraggingObject)
                {
                    // Unlike MouseMove, no grab offset is added, so the object is placed at the
                    // cursor with the hovered object as prospective parent.
                    this.HomeViewport.ObjectDragging.SetNewPositionTemporarily(this.HomeViewport.MouseProvider.MouseLocation.ToPoint3D(), hob);
                    // The status is refreshed on every DragOver, so the drop rollback restores the
                    // last hovered placement and not a pre-drag one.
                    _original.GetStatus( this.HomeViewport.ObjectDragging );
                }
            }
        }

        public override void Drop(DragEventArgs e)
        {
            base.Drop ( e );

            if (_isDragFile)
            {
                // File drop data is read as an array of paths.
                var files = (Array)e.Data.GetData ( DataFormats.FileDrop );
                // With no file list the path is empty, its extension is empty, and the drop
                // returns below.
                var filePath = files == null ? string.Empty : files.GetValue(0).ToString();
                var ext = Path.GetExtension ( filePath );
                // Only .mh3d design files are loaded. Other dropped files are ignored, and only
                // the first file in the drop is used.
                if (ext != ".mh3d")
                    return;
                this.HomeViewport.DragFileName = filePath;
                // Wait cursor while the file loads, restored to the arrow afterwards.
                this.HomeViewport.Cursor = Cursors.Wait;
                this.HomeViewport.HomeDesign.FileLoad(filePath);
                this.HomeViewport.Cursor = Cursors.Arrow;
                return;
            }
            //ドラッグしているものが、壁紙や床材
            if (this.HomeViewport.ObjectDragging is RoomSurfaceMaterial)
            {
                // A material is removed from its temporary parent before being applied. It is
                // applied only when dropped onto a matching surface type.
                this.HomeViewport.ObjectDragging.Parent.Children.Remove(this.HomeViewport.ObjectDragging);

                // With anything other than a RoomSurface hovered, the material is only removed and
                // nothing is applied.
                if (this.HomeViewport.ObjectHovering is RoomSurface)
                {
                    RoomSurface surface = (RoomSurface)this.HomeViewport.ObjectHovering;
                    RoomSurfaceMaterial material = (RoomSurfaceMaterial)this.HomeViewport.ObjectDragging;
                    // The surface builds the transaction that applies the material, and executing
                    // it registers it for undo.
                    var tx = surface.GetMaterialColorTransaction(material);
                    TransactionManager.Execute ( tx );
                }
                

                // The material object, already removed from its parent, becomes the active object
                // and the drag ends.
                this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                this.HomeViewport.ObjectDragging = null;

            }

            else if (this.HomeViewport.ObjectDragging is WallSurfaceMaterial)
            {
                // Same steps as for room materials, but the target must be a WallSurface.
                this.HomeViewport.ObjectDragging.Parent.Children.Remove(this.HomeViewport.ObjectDragging);
                if (this.HomeViewport.ObjectHovering is WallSurface)
                {
                    WallSurface  surface  = (WallSurface)this.HomeViewport.ObjectHovering;
                    WallSurfaceMaterial   material = (WallSurfaceMaterial)this.HomeViewport.ObjectDragging;
                    var tx = surface.GetMaterialColorTransaction(material);
                    TransactionManager.Execute ( tx );
                }

                this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                this.HomeViewport.ObjectDragging = null;

            }
            else
            {
                // The object is first returned to the status recorded on the last DragOver, or
                // removed if that was the temporary container, and then a DraggingTransaction is
                // recorded so undo removes the dropped item.
                ExecuteRollBack ( );
                AddTransaction ( );
                this.HomeViewport.ActiveObject = this.HomeViewport.ObjectDragging;
                this.HomeViewport.ObjectDragging = null;
            }
        }
        #endregion

        #region 内部クラス
        /// <summary>
        /// Nested mode that slides an axis-aligned wall across its own direction. On press, each
        /// end held by another wall that would have to bend gets a new junction joined to the old
        /// one by a new wall. While the mouse moves, both ends shift along one axis with grid
        /// snapping. On release, inserted junctions left at their start are merged back, and
        /// junction moves, new walls, wall splits and room rebuilds are added to one undo group; a
        /// lost capture reverts everything.
        /// </summary>
        class MoveWallMode : DrawModeBase
        {
            /// <summary>
            /// Used to clear the outer mode's _innerMode when the drag ends.
            /// </summary>
            MoveObjectMode _outerMode;
            public MoveWallMode ( MoveObjectMode outerMode ) : base ( outerMode.HomeViewport )
            {
                _outerMode = outerMode;
            }
            /// <summary>
            /// Start junction minus press point; it keeps the wall from jumping to the cursor.
            /// </summary>
            Vector3D _vecOffset;
            Point3D _locStart;
            /// <summary>
            /// Junctions inserted at the start and end on press; null when that end moves its
            /// original junction or after a merge.
            /// </summary>
            WallJunction _wjStart2, _wjEnd2;
            Wall _wall;
            /// <summary>
            /// FromPos is filled on press and ToPos on release for ends that move their original
            /// junction.
            /// </summary>
            MoveHomeObjectTransactionBuilder _wjStartMoveTxBuilder = new MoveHomeObjectTransactionBuilder ( );
            MoveHomeObjectTransactionBuilder _wjEndMoveTxBuilder = new MoveHomeObjectTransactionBuilder ( );
            /// <summary>
            /// Junction positions at press; every MouseMove offsets from them and an abort returns
            /// the junctions to them.
            /// </summary>
            Point3D _wjStartLocation, _wjEndLocation;
            bool _wallIsVertical, _wallIsHorizontal;
            WallJunction _wjStart, _wjEnd;
            /// <summary>
            /// Chooses per end whether the inserted junction or the original one moves.
            /// </summary>
            bool _startHasOtherWall, _endHasOtherWall;
            /// <summary>
            /// Room snapshots taken on press, compared with the rooms on release to build the undo
            /// entry.
            /// </summary>
            Dictionary<Room, IMemento> _roomMementos;

            /// <summary>
            /// _abort is set to true so that losing capture before MouseUp reverts the drag.
            /// </summary>
            private void InitAll ( )
            {
                _startHasOtherWall = _endHasOtherWall = false;
                _wjStart2 = null;
                _wjEnd2 = null;
                _abort = true;
            }

            public override void MouseDown ( MouseButtonEventArgs e )
            {
                // The wall under the cursor becomes the dragged object and hovering is cleared.
                this.HomeViewport.ObjectDragging = this.HomeViewport.ObjectHovering;
                this.HomeViewport.ObjectHovering = null;

                InitAll ( );

                var pt2d = MouseProvider.MouseLocation;
                _locStart = pt2d.ToPoint3D ( );

                // If the dragged object is not a wall, the mouse is not captured, so MouseUp and
                // MouseMove return at their capture checks.
                _wall = this.HomeViewport.ObjectDragging as Wall;
                if (_wall == null)
                    return;

                _wjStart = _wall.Start;
                _wjEnd = _wall.End;

                _wjStartLocation = _wjStart.LocalLocation;
                _vecOffset = _wjStartLocation - _locStart;
                _wjEndLocation = _wjEnd.LocalLocation;

                // A vector with both components zero counts as vertical, because that branch is
                // checked first.
                _wallIsVertical = _wall.WallVector.X.EqualsZero ( );
                _wallIsHorizontal = _wall.WallVector.Y.EqualsZero ( );

                var world = _wall.World;
                var wjContainer = world.WallJunctionContainer;
                var wallContainer = world.WallContainer;
                var roomContainer = world.RoomContainer;
                // Room shapes are stored before the junctions change.
                _roomMementos = roomContainer.GetRoomMementos ( );

                // A junction that also carries a wall perpendicular to the dragged one cannot move
                // without bending that wall. A new junction is inserted there, linked to the old
                // one by a fresh wall, and the dragged wall is re-ended on it. A junction with no
                // such wall is moved itself, and its start position is recorded for undo.
                if (_wallIsVertical)
                {
                    // For a vertical wall, another wall at the junction counts when its vector has
                    // a non-zero Y, that is, when it is not horizontal. A horizontal wall only
                    // stretches when the junction slides in X, while any other would be bent.
                    foreach (var wall in _wjStart.WallEnds)
                    {
                        if (wall == _wall)
                            continue;
                        var vec = wall.WallVector;
                        if (!vec.Y.EqualsZero ( ))
                        {
                            _startHasOtherWall = true;
                            break;
                        }
                    }
                    foreach (var wall in _wjEnd.WallEnds)
                    {
                        if (wall == _wall)
                            continue;
                        var vec = wall.WallVector;
                        if (!vec.Y.EqualsZero ( ))
                        {
                            _endHasOtherWall = true;
                            break;
                        }
                    }
                    if (_startHasOtherWall)
                    {
                        // The new junction starts at the old junction's position, so the
                        // connecting wall is created with zero length and grows as the wall is
                        // dragged away.
                        _wjStart2 = new WallJunction ( );
                        wjContainer.AddChild ( _wjStart2 );
                        _wjStart2.LocalLocation = _wjStart.LocalLocation;
                        wallContainer.CreateWall ( _wjStart, _wjStart2 );
                        _wall.ReplaceEnd ( _wjStart, _wjStart2 );
                    }
                    else
                    {
                        // No wall blocks this end, so the original junction moves and its position
                        // is recorded for the undo entry.
                        _wjStartMoveTxBuilder.HomeObject = _wjStart;
                        _wjStartMoveTxBuilder.FromPos = _wjStart.LocalLocation;
                    }
                    if (_endHasOtherWall)
                    {
                        _wjEnd2 = new WallJunction ( );
                        wjContainer.AddChild ( _wjEnd2 );
                        _wjEnd2.LocalLocation = _wjEnd.LocalLocation;
                        wallContainer.CreateWall ( _wjEnd, _wjEnd2 );
                        _wall.ReplaceEnd ( _wjEnd, _wjEnd2 );
                    }
                    else
                    {
                        _wjEndMoveTxBuilder.HomeObject = _wjEnd;
                        _wjEndMoveTxBuilder.FromPos = _wjEnd.LocalLocation;
                    }
                }
                else if (_wallIsHorizontal)
                {
                    // Mirror of the vertical case: for a horizontal wall, another wall counts when
                    // its vector has a non-zero X, that is, when it is not vertical.
                    foreach (var wall in _wjStart.WallEnds)
                    {
                        if (wall == _wall)
                            continue;
                        var vec = wall.WallVector;
                        if (!vec.X.EqualsZero ( ))
                        {
                            _startHasOtherWall = true;
                            break;
                        }
                    }
                    foreach (var wall in _wjEnd.WallEnds)
                    {
                        if (wall == _wall)
                            continue;
                        if (!wall.WallVector.X.EqualsZero ( ))
                        {
                            _endHasOtherWall = true;
                            break;
                        }
                    }
                    if (_startHasOtherWall)
                    {
                        _wjStart2 = new WallJunction ( );
                        wjContainer.AddChild ( _wjStart2 );
                        _wjStart2.LocalLocation = _wjStart.LocalLocation;
                        wallContainer.CreateWall ( _wjStart, _wjStart2 );
                        _wall.ReplaceEnd ( _wjStart, _wjStart2 );
                    }
                    else
                    {
                        _wjStartMoveTxBuilder.HomeObject = _wjStart;
                        _wjStartMoveTxBuilder.FromPos = _wjStart.LocalLocation;
                    }
                    if (_endHasOtherWall)
                    {
                        _wjEnd2 = new WallJunction ( );
                        wjContainer.AddChild ( _wjEnd2 );
                        _wjEnd2.LocalLocation = _wjEnd.LocalLocation;
                        wallContainer.CreateWall ( _wjEnd, _wjEnd2 );
                        _wall.ReplaceEnd ( _wjEnd, _wjEnd2 );
                    }
                    else
                    {
                        _wjEndMoveTxBuilder.HomeObject = _wjEnd;
                        _wjEndMoveTxBuilder.FromPos = _wjEnd.LocalLocation;
                    }
                }

                // Capture lets MouseMove and MouseUp run; without it they return at once.
                MouseProvider.CaptureMouse ( );
            }
            public override void MouseUp ( MouseButtonEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                if (_wall == null)
                    return;

                // Room and wall containers are reached through the dragged wall's World.
                var world = _wall.World;

                if (_wjStart2 != null)
                {
                    // If the wall was released where it started, the inserted junction sits on the
                    // original one and is merged back, so no zero-length wall remains.
                    var vec = _wjStart2.LocalLocation - _wjStart.LocalLocation;
                    if (vec.Length.EqualsZero ( ))
                    {
                        _wjStart.Swallow ( _wjStart2 );
                        _wjStart2 = null;
                    }
                }
                if (_wjEnd2 != null)
                {
                    // Same zero-length check for the end junction.
                    var vec = _wjEnd2.LocalLocation - _wjEnd.LocalLocation;
                    if (vec.Length.EqualsZero ( ))
                    {
                        _wjEnd.Swallow ( _wjEnd2 );
                        _wjEnd2 = null;
                    }
                }
                var roomContainer = world.RoomContainer;

                var txGroup = new TransactionGroup();
                // Room shapes from before the drag are compared with the current shapes, so undo
                // restores any rooms the move changed.
                var txTemp = world.RoomContainer.GetRoomsTransaction(_roomMementos, roomContainer.GetRoomMementos());
                txGroup.Add(txTemp);

                // If the inserted junction survived, undo entries are added for the new junction,
                // the connecting wall found by GetWall, and the re-ending of the dragged wall. If
                // it was merged back, nothing is recorded for that end.
                if (_startHasOtherWall == true)
                {
                    if (_wjStart2 != null)
                    {
                        txTemp = _wjStart2.GetAddTransaction(_wjStart2.Parent);
                        txGroup.Add(txTemp);

                        var newWall = world.WallContainer.GetWall(_wjStart2, _wjStart);
                        txTemp = newWall.GetAddTransaction ( newWall.Parent );
                        txGroup.Add ( txTemp );
                        txTemp = _wall.GetReplaceEndTransaction(_wjStart, _wjStart2);
                        txGroup.Add ( txTemp );
                    }
                }
                else
                {
                    // The original junction moved, so its current position completes the move
                    // transaction.
                    _wjStartMoveTxBuilder.ToPos = _wjStart.LocalLocation;
                    txTemp = _wjStartMoveTxBuilder.CreateTransaction();
                    txGroup.Add(txTemp);
                }
                if (_endHasOtherWall == true)
                {
                    if (_wjEnd2 != null)
                    {
                        txTemp = _wjEnd2.GetAddTransaction(_wjEnd2.Parent);
                        txGroup.Add(txTemp);

                        var newWall = world.WallContainer.GetWall(_wjEnd2, _wjEnd);
                        txTemp = newWall.GetAddTransaction ( newWall.Parent );
                        txGroup.Add ( txTemp );
                        txTemp = _wall.GetReplaceEndTransaction(_wjEnd, _wjEnd2);
                        txGroup.Add(txTemp);
                    }
                }
                else
                {
                    _wjEndMoveTxBuilder.ToPos = _wjEnd.LocalLocation;
                    txTemp = _wjEndMoveTxBuilder.CreateTransaction();
                    txGroup.Add(txTemp);
                }

                // SplitWalls may return null when nothing was split; only a real transaction is
                // added.
                txTemp = world.WallContainer.SplitWalls();
                if (txTemp != null)
                {
                    txGroup.Add(txTemp);
                }

                // Rooms are rebuilt after any split, and the rebuild joins the same undo group.
                var rt = roomContainer.UpdateRooms();
                txGroup.Add(rt);
                // Add, not Execute: the changes are already applied in the model, so the group is
                // only recorded for undo.
                TransactionManager.Add ( txGroup );

                // _abort is cleared before capture is released, so the MouseLost that follows
                // keeps the result.
                _abort = false;
                MouseProvider.ReleaseMouse ( );
                // The drag ends and events go back to the outer mode.
                this.HomeViewport.ObjectDragging = null;
                _outerMode._innerMode = null;
            }
            public override void MouseMove ( MouseEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // The grab offset maps the mouse point onto the start junction's position.
                var pt = MouseProvider.MouseLocation.ToPoint3D() + _vecOffset;
                var wallVector = _wall.WallVector;

                // The wall moves only across its own direction. A vertical wall keeps Y and
                // follows the mouse in X; a horizontal wall does the reverse.
                if (_wallIsVertical)
                {
                    pt.Y = _wjStartLocation.Y;
                }
                else
                {
                    pt.X = _wjStartLocation.X;
                }

                // Example: a vertical wall from (2, 0) to (2, 4) pressed at (2.1, 1) has offset
                // (-0.1, -1). With the mouse at (3.1, 1.5), pt becomes (3, 0.5) with Y held at 0,
                // so the ends go to (3, 0) and (3, 4) before grid snapping.
                Point3D p, adjusted;

                // Each end is offset from its own start position and snapped to the grid
                // separately, so both ends stay aligned along the wall's fixed axis.
                if (_wallIsVertical)
                {
                    p       = _wjStartLocation;
                    p.X     = pt.X;
                    this.HomeViewport.AdjustToGrid ( p, out adjusted );
                    // The inserted junction moves when one exists, so the other wall at the old
                    // junction stays in place.
                    if (_startHasOtherWall)
                        _wjStart2.LocalLocation = adjusted;
                    else
                        _wjStart.LocalLocation  = adjusted;
                    p     = _wjEndLocation;
                    p.X   = pt.X;
                    this.HomeViewport.AdjustToGrid ( p, out adjusted );
                    if (_endHasOtherWall)
                        _wjEnd2.LocalLocation = adjusted;
                    else
                        _wjEnd.LocalLocation   = adjusted;
                }
                else
                {
                    p       = _wjStartLocation;
                    p.Y     = pt.Y;
                    this.HomeViewport.AdjustToGrid ( p, out adjusted );
                    if (_startHasOtherWall)
                        _wjStart2.LocalLocation = adjusted;
                    else
                        _wjStart.LocalLocation  = adjusted;
                    p       = _wjEndLocation;
                    p.Y     = pt.Y;
                    this.HomeViewport.AdjustToGrid ( p, out adjusted );
                    if (_endHasOtherWall)
                        _wjEnd2.LocalLocation     = adjusted;
                    else
                        _wjEnd.LocalLocation      = adjusted;
                }
            }

            public override void MouseLost ( MouseEventArgs e )
            {
                // _abort is true unless MouseUp just finished the drag normally.
                if (_abort)
                {
                    if (_wall == null)
                        return;

                    var world = _wall.World;
                    // On abort, any inserted junction is merged back into the original. Otherwise
                    // the original junction returns to its start position.
                    if (_wjStart2 != null)
                    {
                        // Merging the inserted junction back also removes the connecting wall's
                        // extra end, undoing the split made on press.
                        _wjStart.Swallow ( _wjStart2 );
                        _wjStart2 = null;
                    }
                    else
                    {
                        // An end that moved its original junction goes back to the position
                        // recorded on press.
                        _wjStart.LocalLocation = _wjStartLocation;
                    }
                    if (_wjEnd2 != null)
                    {
                        _wjEnd.Swallow ( _wjEnd2 );
                        _wjEnd2 = null;
                    }
                    else
                    {
                        _wjEnd.LocalLocation = _wjEndLocation;
                    }
                    this.HomeViewport.ObjectDragging = null;
                }
                // Reset for the next drag, and events go back to the outer mode.
                _abort = true;
                _outerMode._innerMode = null;
            }
        }


        /// <summary>
        /// Nested mode that moves a whole room. On the first move it detaches the room and collects
        /// its wall junctions; floor and ceiling items are collected on press. Every move shifts
        /// all of them by one offset from their start positions. The room snaps to a nearby foreign
        /// junction if one is close enough, and otherwise one corner snaps to the grid. Release
        /// records the moves, any merge, wall splits and room rebuild as one undo group; a lost
        /// capture undoes the group and restores all positions.
        /// </summary>
        class MoveRoomMode : DrawModeBase
        {
            /// <summary>
            /// Press point; every move offset is measured from it.
            /// </summary>
            Point3D _locStart;
            MoveObjectMode _outerMode;
            public MoveRoomMode ( MoveObjectMode outerMode ) : base ( outerMode.HomeViewport )
            {
                _outerMode = outerMode;
            }
            private Room _room;
            RoomSurface _roomSurface;
            /// <summary>
            /// _articles and _articlePositions are parallel lists, as are _wjs and _startPositions;
            /// matching indexes hold an object and its world position at the start.
            /// </summary>
            private List<HomeObject> _articles = new List<HomeObject> ( );
            private List<Point3D> _articlePositions = new List<Point3D> ( );
            private List<WallJunction> _wjs = new List<WallJunction> ( );
            private List<Point3D> _startPositions = new List<Point3D> ( );
            /// <summary>
            /// Index into _wjs of the corner used for grid snapping, chosen in BeginMove.
            /// </summary>
            int _wjPivotIdx;
            /// <summary>
            /// Collects the detach transaction in BeginMove and the move transactions on release,
            /// so one undo covers the whole drag.
            /// </summary>
            TransactionGroup _txGroup = new TransactionGroup ( );
            World _world;
            WorldPresenter _worldPresenter;
            /// <summary>
            /// Makes BeginMove run only once per drag.
            /// </summary>
            bool _beginMoved = false;
            /// <summary>
            /// Room corner and foreign junction paired in the last MouseMove; null when no pair was
            /// found.
            /// </summary>
            WallJunction _wjSnap, _wjTarget;

            /// <summary>
            /// _abort starts as true so that losing capture before MouseUp reverts the drag.
            /// </summary>
            private void InitAll ( )
            {
                _room = null;
                _roomSurface = null;
                _articles.Clear ( );
                _articlePositions.Clear ( );
                _wjs.Clear ( );
                _startPositions.Clear ( );
                _txGroup = new TransactionGroup ( );
                _beginMoved = false;
                _abort = true;
            }

            public override void MouseDown ( MouseButtonEventArgs e )
            {
                this.HomeViewport.ObjectDragging = this.HomeViewport.ObjectHovering;
                this.HomeViewport.ObjectHovering = null;

                InitAll ( );

                var pt2d = MouseProvider.MouseLocation;
                _locStart = pt2d.ToPoint3D ( );

                var surface = this.HomeViewport.ObjectDragging as RoomSurface;
                // The outer mode only starts this mode for a RoomSurface, whose parent is cast to
                // the room.
                _room = (Room)surface.Parent;
                _world = _room.World;
                // The presenter extension shows and resets the grid snap indicator.
                _worldPresenter = (WorldPresenter)_world.GetExtension ( "Presenter2D" );
                // Floor and ceiling items are collected on press, with their world positions, so
                // they move with the room.
                CollectArticles ( );

                MouseProvider.CaptureMouse ( );
            }
            private void CollectArticles ( )
            {
                // Surface materials are skipped; every other child of the floor and ceiling moves
                // with the room.
                foreach (var item in _room.Floor.Children)
                {
                    if (item is RoomSurfaceMaterial)
                        continue;
                    AddArticle ( item );
                }
                foreach (var item in _room.Ceiling.Children)
                {
                    if (item is RoomSurfaceMaterial)
                        continue;
                    AddArticle ( item );
                }
            }
            private void AddArticle ( HomeObject article )
            {
                _articles.Add ( article );
                _articlePositions.Add ( article.WorldLocation );
            }
            /// <summary>
            /// Runs once per drag, on the first move. A click without movement never detaches the
            /// room or collects its junctions.
            /// </summary>
            private void BeginMove ( )
            {
                if (_beginMoved)
                    return;
                _beginMoved = true;

                // DetachRoom may replace _room, which is why it is passed by ref. Its transaction
                // goes first in _txGroup so that MouseLost can undo it by unexecuting the group.
                var tx = _world.RoomContainer.DetachRoom(ref _room);
                if (tx != null)
                    _txGroup.Add ( tx );

                // The floor of the room, possibly replaced by DetachRoom, becomes the dragged
                // object.
                _roomSurface = _room.Floor;
                this.HomeViewport.ObjectDragging = _roomSurface;

                var walls = new List<Wall> ( );
                // Each surface's parent is cast to Wall, and walls shared by several surfaces are
                // kept once.
                foreach (var surface in _room.Surfaces)
                {
                    var wall = (Wall)surface.Parent;
                    if (!walls.Contains ( wall ))
                        walls.Add ( wall );
                }
                {
                    // Running extent of the corners: smallest X and largest Y.
                    var maxY = double.NegativeInfinity;
                    var minX = double.PositiveInfinity;
                    WallJunction wj;
                    foreach (var wall in walls)
                    {
                        // Junctions shared by two walls are added once, so each corner has one
                        // entry in the parallel lists.
                        if (!_wjs.Contains ( wall.Start ))
                        {
                            wj = wall.Start;
                            AddWallJunction ( wj );
                            if (wj.WorldLocation.X < minX)
                                minX = wj.WorldLocation.X;
                            if (wj.WorldLocation.Y > maxY)
                                maxY = wj.WorldLocation.Y;
                        }
                        if (!_wjs.Contains ( wall.End ))
                        {
                            wj = wall.End;
                            AddWallJunction ( wj );
                            if (wj.WorldLocation.X < minX)
                                minX = wj.WorldLocation.X;
                            if (wj.WorldLocation.Y > maxY)
                                maxY = wj.WorldLocation.Y;
                        }
                    }
                    // The pivot is the corner nearest the top-left of the room's extent (smallest
                    // X, largest Y). Grid snapping aligns this one corner, and the rest of the
                    // room follows by the same offset.
                    var start = new Point ( minX, maxY );
                    var minD = double.PositiveInfinity;
                    int pivotIdx = -1;
                    // Example: corners (0, 0), (4, 0), (4, 3) and (0, 3) give minX 0 and maxY 3,
                    // so (0, 3) is at distance 0 and becomes the pivot.
                    for (int i = 0 ; i < _wjs.Count ; i++)
                    {
                        var d = (_wjs [ i ].WorldLocation.ToPoint ( ) - start).Length;
                        if (d < minD)
                        {
                            minD = d;
                            pivotIdx = i;
                        }
                    }
                    _wjPivotIdx = pivotIdx;
                }
            }
            private void AddWallJunction ( WallJunction wj )
            {
                _wjs.Add ( wj );
                _startPositions.Add ( wj.WorldLocation );
            }

            public override void MouseUp ( MouseButtonEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // The grid indicator is cleared on every captured release, including a release
                // without movement.
                _worldPresenter.ResetGridSnap ( );

                // A release at the press point records nothing. Capture is released, but
                // ObjectDragging and _innerMode stay set until MouseLost.
                if ((MouseProvider.MouseLocation - _locStart.ToPoint()).Length.EqualsZero ( ))
                {
                    MouseProvider.ReleaseMouse ( );
                    return;
                }

                Transaction tx;

                // Each article and junction gets its own move transaction from its recorded start
                // position. The lists are parallel, so indexes must stay aligned with
                // _articlePositions and _startPositions.
                for (int i = 0 ; i < _articles.Count ; i++) 
                {
                    tx = new MoveHomeObjectTransaction ( _articles [ i ], _articlePositions [ i ], _articles [ i ].WorldLocation );
                    _txGroup.Add ( tx );
                }
                for (int i = 0 ; i < _wjs.Count ; i++) 
                {
                    tx = new MoveHomeObjectTransaction ( _wjs [ i ], _startPositions [ i ], _wjs [ i ].WorldLocation );
                    _txGroup.Add ( tx );
                }
                // The swallow transaction is built before Swallow runs, because it captures the
                // state of both junctions before they merge.
                if (_wjSnap != null)
                {
                    tx = _wjSnap.GetSwallowTransaction(TargetWallJunction);
                    _txGroup.Add(tx);
                    // _wjSnap and the target are left from the last MouseMove, so the snap shown
                    // during the drag is the one committed.
                    _wjSnap.Swallow ( TargetWallJunction );
                }

                // SplitWalls may return null; only a real transaction is added.
                tx = _world.WallContainer.SplitWalls();
                if (tx != null)
                {
                    _txGroup.Add(tx);
                }

                // Rooms are rebuilt after the merge and split, and the rebuild joins the group.
                tx = _world.RoomContainer.UpdateRooms();
                _txGroup.Add ( tx );

                // Add, not Execute: every change is already applied, so the group is only recorded
                // for undo.
                TransactionManager.Add ( _txGroup );

                // _abort is cleared before capture is released, so the MouseLost that follows
                // keeps the result.
                _abort = false;
                MouseProvider.ReleaseMouse ( );
                this.HomeViewport.ObjectDragging = null;
                _outerMode._innerMode = null;
            }
            /// <summary>
            /// Setting the target also makes it the hovered object, so the snap target is shown
            /// during the drag; setting null clears the hover.
            /// </summary>
            WallJunction TargetWallJunction
            {
                get { return _wjTarget; }
                set
                {
                    _wjTarget = value;
                    this.HomeViewport.ObjectHovering = _wjTarget;
                }
            }
            public override void MouseMove ( MouseEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // The first captured move detaches the room and collects its junctions; later
                // calls return at once.
                BeginMove ( );

                // The snap pair is found anew on every move, so a pair from an earlier move never
                // sticks.
                _wjSnap = null;
                WallJunction wjTarget = null;
                var pt = MouseProvider.MouseLocation.ToPoint3D();
                var vecOffset = pt - _locStart;

                // The room is first moved by the raw mouse offset, so the snap search measures
                // from where the corners would be without snapping.
                MoveRoom ( vecOffset );
                
                var wjc = _world.WallJunctionContainer;

                var minDist = double.PositiveInfinity;
                // If the world has no junctions beyond the room's own, there is nothing to snap
                // to, so the search is skipped.
                if (wjc.Children.Count>_wjs.Count)
                {
                    foreach (var wj in _wjs)
                    {
                        foreach (HomeObject item in wjc.Children)
                        {
                            var wjTemp = (WallJunction)item;
                            // The room's own corners are never snap targets.
                            if (_wjs.Contains ( wjTemp ))
                                continue;

                            var dist = (wj.WorldLocation - wjTemp.WorldLocation).Length;
                            // Only junctions closer than 0.2 world units count as snap candidates;
                            // the closest pair among all room corners and foreign junctions wins.
                            if (dist >= 0.2)
                                continue;
                            if (dist < minDist)
                            {
                                minDist = dist;
                                wjTarget = wjTemp;
                                _wjSnap = wj;
                            }
                        }
                    }
                }
                // Assigned even when null, so a target from an earlier move no longer shows as
                // hovered.
                TargetWallJunction = wjTarget;

                if (_wjSnap != null)
                {
                    // Shifts the whole room by the gap between the snapping corner and its target,
                    // so the two corners coincide. Example: snap corner at (1.05, 2) and target at
                    // (1, 2) add (-0.05, 0) to the offset.
                    vecOffset += _wjTarget.WorldLocation - _wjSnap.WorldLocation;
                    MoveRoom ( vecOffset );
                    // A junction snap takes precedence over the grid, so the grid indicator is
                    // cleared.
                    _worldPresenter.ResetGridSnap ( );
                }
                else
                {
                    Point3D adjusted;

                    var wj = _wjs[_wjPivotIdx];
                    // Only the pivot corner is snapped. Example: pivot starting at (0, 3) with a
                    // raw offset of (1.13, 0.04) sits at (1.13, 3.04); if the grid gives (1.1,
                    // 3.0), the whole room is moved by (1.1, 0, 0).
                    var ret = this.HomeViewport.AdjustToGrid ( wj.WorldLocation, out adjusted );
                    if (ret)
                    {
                        vecOffset = adjusted - _startPositions [ _wjPivotIdx ];
                        MoveRoom ( vecOffset );
                    }
                    // The indicator shows whether grid snapping applied and where.
                    _worldPresenter.SetGridSnap ( ret, adjusted.ToPoint ( ) );
                }
            }

            /// <summary>
            /// Positions are set from the start positions plus the offset, so repeated calls within
            /// one move replace each other instead of adding up.
            /// </summary>
            private void MoveRoom ( Vector3D offset )
            {
                for (int i = 0 ; i < _wjs.Count ; i++)
                {
                    _wjs [ i ].WorldLocation = _startPositions [ i ] + offset;
                }
                for (int i = 0 ; i < _articles.Count ; i++)
                {
                    _articles [ i ].WorldLocation = _articlePositions [ i ] + offset;
                }
            }

            public override void MouseLost ( MouseEventArgs e )
            {
                if (_abort)
                {
                    // Undoes the detach and anything else already added to the group, then puts
                    // every junction and article back at its start position.
                    _txGroup.Unexecute();
                    // Junctions and items are put back at their positions recorded at the start.
                    for (int i = 0 ; i < _wjs.Count ; i++)
                    {
                        _wjs [ i ].WorldLocation = _startPositions [ i ];
                    }
                    for (int i = 0 ; i < _articles.Count ; i++)
                    {
                        _articles [ i ].WorldLocation = _articlePositions [ i ];
                    }
                    this.HomeViewport.ObjectDragging = null;
                    _worldPresenter.ResetGridSnap ( );
                }
                // Reset for the next drag, and events go back to the outer mode.
                _abort = true;
                _outerMode._innerMode = null;
            }
        }

        /// <summary>
        /// Snapshot of an object's parent and local coordinate system, used for rollbacks and for
        /// both sides of the drag transactions.
        /// </summary>
        class ObjectStatus
        {
            public HomeObject Obj { get; set; }
            public HomeObject Parent { get; set; }
            public CoordinateSystem LocalCoordinateSystem { get; set; }

            /// <summary>
            /// Stores the object itself, so SetStatus can later tell a filled snapshot from an
            /// empty one.
            /// </summary>
            public void GetStatus(HomeObject homeObject)
            {
                this.Obj = homeObject;
                this.Parent = homeObject.Parent;
                this.LocalCoordinateSystem = homeObject.LocalCoordinateSystem;
            }

            /// <summary>
            /// Parent is changed before the coordinate system, because LocalCoordinateSystem is
            /// relative to the parent.
            /// </summary>
            public void SetStatus(HomeObject homeObject)
            {
                // An empty snapshot, as created after each recorded transaction, restores nothing.
                if (this.Obj == null) // 初期化時
                    return;

                homeObject.ChangeParent ( Parent );

                homeObject.LocalCoordinateSystem = LocalCoordinateSystem;
            }
        }

        /// <summary>
        /// Undo entry for a drag-and-drop placement that keeps one status; undo applies it and then
        /// removes the object.
        /// </summary>
        class DraggingTransaction : Transaction
        {
            ObjectStatus _objectStatus { get; set; }
            HomeObject _object { get; set; }

            public DraggingTransaction(HomeObject homeObject, ObjectStatus objectStatus)
            {
                _objectStatus = objectStatus;
                _object = homeObject;
            }

            public override void Execute()
            {
                // Re-applies the stored status, which on Drop matches the object's state at that
                // moment.
                _objectStatus.SetStatus(_object);
            }

            public override void Unexecute()
            {
                _objectStatus.SetStatus(_object);
                // Undo of a drop restores the status and then removes the object, so the dropped
                // item disappears.
                _object.Remove();
            }
        }

        /// <summary>
        /// Undo entry for a mouse drag that holds the status before and after the move.
        /// </summary>
        class MovingTransaction : Transaction
        {
            ObjectStatus originalStatus { get; set; }
            ObjectStatus newStatus { get; set; }
            HomeObject _object { get; set; }
            public MovingTransaction ( HomeObject homeObject, ObjectStatus originalStatus, ObjectStatus newStatus )
            {
                this.originalStatus = originalStatus;
                this.newStatus = newStatus;
                _object = homeObject;
            }
            public override void Execute ( )
            {
                // Redo puts the object under the new parent with the new coordinate system.
                this.newStatus.SetStatus ( _object );
            }
            public override void Unexecute ( )
            {
                this.originalStatus.SetStatus ( _object );
                // Undo removes objects whose original parent was the temporary container, because
                // they did not exist before the drag.
                if (_object.Parent is TemporaryContainer)
                {
                    _object.Remove ( );
                }
            }
        }

        /// <summary>
        /// Undo entry that moves one object between two world positions.
        /// </summary>
        class MoveHomeObjectTransaction : Transaction
        {
            HomeObject _homeObject;
            Point3D _fromPos, _toPos;

            public MoveHomeObjectTransaction ( HomeObject homeObject, Point3D fromPos, Point3D toPos )
            {
                _homeObject = homeObject;
                _fromPos = fromPos;
                _toPos = toPos;
            }
            public override void Execute ( )
            {
                // Sets WorldLocation, so the stored positions are treated as world coordinates.
                _homeObject.WorldLocation = _toPos;
            }
            public override void Unexecute ( )
            {
                _homeObject.WorldLocation = _fromPos;
            }
        }
        /// <summary>
        /// Collects the object and its from and to positions at different times during a drag
        /// before building the transaction.
        /// </summary>
        class MoveHomeObjectTransactionBuilder
        {
            public HomeObject HomeObject { get; set; }
            public Point3D FromPos { get; set; }
            public Point3D ToPos { get; set; }
            public MoveHomeObjectTransaction CreateTransaction ( )
            {
                return new MoveHomeObjectTransaction ( HomeObject, FromPos, ToPos );
            }
        }

        /// <summary>
        /// Nested mode that moves a single wall junction. While the mouse moves, the junction is
        /// pinned onto a hovered junction or else snapped to the grid and, with angle snap on,
        /// adjusted further. On release it merges into the nearest junction if one is found, and
        /// the move, the merge and the room changes are recorded as one undo group. A lost capture
        /// puts the junction back.
        /// </summary>
        class MoveWallJunctionMode : DrawModeBase
        {
            MoveObjectMode _outerMode;
            public MoveWallJunctionMode ( MoveObjectMode outerMode ) : base ( outerMode.HomeViewport )
            {
                _outerMode = outerMode;
            }
            /// <summary>
            /// Junction position minus press point; it keeps the junction from jumping to the
            /// cursor.
            /// </summary>
            Vector3D _vecOffset;
            Point3D _locStart;
            WallJunction _wj;
            MoveHomeObjectTransactionBuilder  _wjtBuilder = new MoveHomeObjectTransactionBuilder ( );
            World _world;
            /// <summary>
            /// Position on press, restored when the drag is aborted.
            /// </summary>
            Point3D _wjStartLocation;
            /// <summary>
            /// Room snapshots taken on press, compared with the rooms on release.
            /// </summary>
            Dictionary<Room, IMemento> _roomMementos;

            public override void MouseDown ( MouseButtonEventArgs e )
            {
                this.HomeViewport.ObjectDragging = this.HomeViewport.ObjectHovering;
                this.HomeViewport.ObjectHovering = null;

                var pt2d = MouseProvider.MouseLocation;
                _locStart = pt2d.ToPoint3D ( );

                _wj = this.HomeViewport.ObjectDragging as WallJunction;
                // If the dragged object is not a junction, the mouse is not captured and the later
                // handlers return at their capture checks.
                if (_wj == null)
                    return;

                _vecOffset = _wj.LocalLocation - _locStart;
                _world    = _wj.World;
                var roomContainer = _world.RoomContainer;
                _roomMementos = roomContainer.GetRoomMementos ( );

                _wjtBuilder.HomeObject = _wj;
                // One value serves as the undo start position and as the abort position.
                _wjtBuilder.FromPos = _wjStartLocation = _wj.LocalLocation;
                MouseProvider.CaptureMouse ( );
            }
            public override void MouseUp ( MouseButtonEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                var txGroup = new TransactionGroup();

                // The room transaction comes first in the group, before the junction move.
                var txTemp = _world.RoomContainer.GetRoomsTransaction(_roomMementos, _world.RoomContainer.GetRoomMementos());
                txGroup.Add(txTemp);
                // The current position completes the move transaction; any merge below is recorded
                // separately.
                _wjtBuilder.ToPos = _wj.LocalLocation;
                txTemp = _wjtBuilder.CreateTransaction();
                txGroup.Add(txTemp);

                // On release the junction merges into the nearest one, if any, and the rooms are
                // rebuilt. Both steps join the same undo group.
                var wjSnap = _wj.FindNearestWallJunction ( );
                if (wjSnap != null)
                {
                    // The junction is placed on the one it will merge with before the swallow
                    // transaction is built.
                    _wj.LocalLocation = wjSnap.LocalLocation;

                    txTemp = _wj.GetSwallowTransaction(wjSnap);
                    txGroup.Add(txTemp);
                    _wj.Swallow ( wjSnap );

                    // Rooms are rebuilt here only after a merge.
                    txTemp = _wj.World.RoomContainer.UpdateRooms();
                    txGroup.Add(txTemp);
                }
                TransactionManager.Add ( txGroup );

                // _abort is cleared before capture is released, so the MouseLost that follows
                // keeps the result.
                _abort = false;
                MouseProvider.ReleaseMouse ( );
                this.HomeViewport.ObjectDragging = null;
                _outerMode._innerMode = null;
            }
            public override void MouseMove ( MouseEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // The hit test during this drag accepts only wall junctions.
                MouseProvider.HitTest ( ho => ho is WallJunction   );
                var hit = this.HomeViewport.ObjectHovering;
                // Hovering another junction pins this one onto it and skips grid snapping; the
                // merge happens on MouseUp.
                if (hit is WallJunction)
                {
                    _wj.LocalLocation = hit.LocalLocation;
                    return;
                }

                Point pt;
                pt = MouseProvider.MouseLocation;
                var adjustedTo = pt.ToPoint3D();
                // The grab offset keeps the junction at the same distance from the cursor as on
                // press.
                adjustedTo +=  _vecOffset;
                Point3D adjusted;
                var ret = this.HomeViewport.AdjustToGrid ( adjustedTo, out adjusted );
                _wj.LocalLocation = adjusted;
                // The presenter extension shows whether the grid snap applied and where.
                var worldPresenter = (WorldPresenter)this.HomeViewport.World.GetExtension("Presenter2D");
                worldPresenter.SetGridSnap(ret, adjusted.ToPoint());

                // Angle snap runs after grid snap and may move the junction off the grid point.
                if (this.HomeViewport.IsAngleSnap)
                {
                    _wj.AdjustLocation();
                }
            }

            public override void MouseLost(MouseEventArgs e)
            {
                if (_abort)
                {
                    // Only the junction position is restored on abort.
                    _wj.LocalLocation = _wjStartLocation;
                    this.HomeViewport.ObjectDragging = null;
                }
                _abort = true;
                // The grid indicator is cleared on every capture loss, aborted or not.
                var worldPresenter = (WorldPresenter)this.HomeViewport.World.GetExtension("Presenter2D");
                worldPresenter.ResetGridSnap();

                _outerMode._innerMode = null;
            }
        }

        /// <summary>
        /// Nested modes built in the constructor and reused for every drag.
        /// </summary>
        MoveWallMode _moveWallMode;
        MoveWallJunctionMode _moveWallJunctionMode;
        MoveRoomMode _moveRoomMode;
        MoveMouseHandlerMode _moveMouseHandlerMode;
        DrawModeBase _moveCameraMode, _copyObjectMode;

        #region マウスハンドル用ドラッグ
        /// <summary>
        /// マウスハンドルのドラッグを処理する内部クラス
        /// </summary>
        class MoveMouseHandlerMode : DrawModeBase
        {
            /// <summary>
            /// Nested mode that passes press and move events to the viewport's mouse handle and, if
            /// capture is lost without a release, restores the active object's rotation.
            /// </summary>
            MoveObjectMode _outerMode;
            public MoveMouseHandlerMode ( MoveObjectMode outerMode ) : base ( outerMode.HomeViewport )
            {
                _outerMode = outerMode;
            }
            HomeObject _ho;
            Quaternion _startRotation;
            Tools.IMouseHandle _mouseHandleDragging;

            public override void MouseDown ( MouseButtonEventArgs e )
            {
                // The handle is taken on press, so this drag keeps using it even if the viewport's
                // MouseHandle changes.
                _mouseHandleDragging = this.HomeViewport.MouseHandle;
                var pt = MouseProvider.MouseLocation;
                _mouseHandleDragging.MouseDown(e);
                // The active object's rotation is recorded only when an object is active.
                _ho = this.HomeViewport.ActiveObject;
                if (_ho != null)
                {
                    // The rotation is recorded so that a lost capture can undo a rotation made
                    // through the handle.
                    _startRotation = _ho.LocalRotation;
                }
                // Capture lets MouseMove reach the handle and MouseUp end the drag.
                MouseProvider.CaptureMouse ( );
            }
            public override void MouseUp ( MouseButtonEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // _abort is cleared before capture is released, so the MouseLost that follows
                // keeps the rotation.
                _abort = false;
                MouseProvider.ReleaseMouse ( );
                _mouseHandleDragging = null;
                _outerMode._innerMode = null;
            }
            public override void MouseMove ( MouseEventArgs e )
            {
                if (!MouseProvider.IsMouseCaptured)
                    return;

                // Moves after the drag ended are ignored.
                if (_mouseHandleDragging == null)
                    return;

                var pt = MouseProvider.MouseLocation;
                // The handle itself decides how the move changes the object.
                _mouseHandleDragging.MouseMove ( e );
            }

            public override void MouseLost ( MouseEventArgs e )
            {
                if (_abort)
                {
                    // Only LocalRotation is put back on abort.
                    if (_ho != null)
                        _ho.LocalRotation = _startRotation;
                    _mouseHandleDragging = null;
                }
                // Reset for the next drag, and events go back to the outer mode.
                _abort = true;
                _outerMode._innerMode = null;
            }
        }

        #endregion

        #endregion
    }
}
