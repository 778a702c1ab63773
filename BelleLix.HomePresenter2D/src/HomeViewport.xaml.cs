/*
 * Turns mouse, key and drag-and-drop input on the 2D plan into edits of the HomeDesign world
 * through a tree of modes. Capture-border handlers feed RootDrawMode, which passes each event down
 * the CurrentMode chain to one leaf. Idle leaves under NonCapturedMode track hover. On a press or
 * drag entry they store a new gesture context in DrawModeContext, often capture the mouse, and
 * make a CapturedMode leaf current. That leaf casts the context and forwards later events to it;
 * finishing clears IsAborted before releasing capture, and any other capture loss rolls the
 * gesture back. The control also holds grid and snap settings and the hovered, dragged and active
 * objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePopup;
using BelleLix.HomePopup.ViewModels;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;
using BelleLix.Utilities.Parsers;
using BelleLix.Wiring;
using Newtonsoft.Json;
using Point = System.Windows.Point;

namespace BelleLix.HomePresenter2D
{
    public partial class HomeViewport
    {
        /// <summary>
        /// Lower bound of the GridSpace coercion. Because GridSpace is coerced to at least this
        /// value, the divisions by GridSpace in AdjustToGrid never divide by zero or by a negative
        /// cell size.
        /// </summary>
        private const double MinGridSpace = 0.01;

        /// <summary>
        /// Upper bound of the GridSpace coercion. Any larger value, however large, is stored as
        /// exactly 100.
        /// </summary>
        private const double MaxGridSpace = 100;

        /// <summary>
        /// Becomes true once the capture-border handlers are attached and is never reset, so later
        /// Loaded events skip the hookup.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Backing field for RootDrawMode. It stays null until the getter first runs, which happens
        /// in the parameterless constructor. The tree it then holds is built once and reused for
        /// the control's lifetime.
        /// </summary>
        private RootDrawModeClass _rootDrawMode;

        /// <summary>
        /// The presenter created in the constructor. It is handed to the trackport there and again
        /// on every World replacement in hd_PropertyChanged.
        /// </summary>
        private Presenters.HomeDesignPresenter _hdp;

        /// <summary>
        /// Backing field for CurrentDrawMode. The constructor activates MoveObjectMode through the
        /// tree directly, so this stays null until the DrawMode property first changes and its
        /// callback assigns CurrentDrawMode.
        /// </summary>
        private DrawModeBase _currentDrawMode;

        /// <summary>
        /// The one object flagged IsActive. Only the ActiveObject setter writes it, so the flag and
        /// this field change together.
        /// </summary>
        private HomeObject _activeObject;



        /// <summary>
        /// Object currently treated as under the cursor. Hit testing writes it, but contexts also
        /// set it directly, for example to the temporary container over empty floor or to a
        /// snap-target junction.
        /// </summary>
        private HomeObject _objectHovering;

        /// <summary>
        /// Object being moved by the current gesture. The hit test skips it, so hovering reports
        /// what lies beneath the dragged object rather than the object itself.
        /// </summary>
        private HomeObject _objectDragging;



        /// <summary>
        /// Mouse handle found by the last hit test, or null. When it is set, MoveObjectMode starts
        /// a handle drag in preference to moving any object.
        /// </summary>
        private IMouseHandle _mouseHandle;

        /// <summary>
        /// Backing field for MouseProvider. It is null until first read, then holds the lazily
        /// built MouseProviderClass unless a provider was injected or assigned earlier.
        /// </summary>
        private IMouse _mouseProvider;

        /// <summary>
        /// Window currently shown as a popup, or null. Only the Popup setter changes it, and it
        /// closes the previous window first.
        /// </summary>
        private Window _popup;




        /// <summary>
        /// DependencyProperty for <see cref="DrawMode"/>
        /// </summary>
        public static readonly DependencyProperty DrawModeProperty =
            DependencyProperty.Register("DrawMode", typeof (DrawMode), typeof (HomeViewport),
                                        new UIPropertyMetadata(DrawMode.Point, (d, e) =>
                                                                                   {
                                                                                       // Changing the mode closes any popup and detaches
                                                                                       // trackball cursor tracking. Only pan, rotate and
                                                                                       // zoom re-attach it, so those modes show the
                                                                                       // trackball cursor while drawing modes use their
                                                                                       // own.
                                                                                       var hv = (HomeViewport) d;
                                                                                       hv.Popup = null; // Close Popup
                                                                                       // Unsubscribing on every change means the += in the
                                                                                       // navigation branch leaves at most one subscription,
                                                                                       // even when switching directly from Pan to Zoom.
                                                                                       // Removing a handler that was never added does
                                                                                       // nothing.
                                                                                       hv.TrackBall.OnCursorChanged -= hv.OnCursorChanged;
                                                                                       // The trackball is idle by default. Every drawing
                                                                                       // mode leaves it at None, and only the navigation
                                                                                       // branch below hands it a mode.
                                                                                       hv.TrackBall.DrawMode = DrawMode.None;
                                                                                       // DrawMode.None has no case. Choosing it closes the
                                                                                       // popup and idles the trackball, but leaves the
                                                                                       // previous leaf mode and its cursor in place.
                                                                                       switch ((DrawMode) e.NewValue)
                                                                                       {
                                                                                           case DrawMode.Point:
                                                                                               // Point selects MoveObjectMode, the hover-and-drag
                                                                                               // mode. Assigning CurrentDrawMode calls SetCurrent,
                                                                                               // which also makes RootDrawMode route through
                                                                                               // NonCapturedMode again, even if a captured leaf was
                                                                                               // current.
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.MoveObjectMode;
                                                                                               break;
                                                                                           case DrawMode.DrawWall:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawWallMode;
                                                                                               break;
                                                                                           case DrawMode.DrawRoom:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawRoomMode;
                                                                                               break;
                                                                                           case DrawMode.DrawText:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawTextMode;
                                                                                               break;
                                                                                           case DrawMode.DrawLine:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawLineMode;
                                                                                               break;
                                                                                           case DrawMode.DrawEllipse:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawEllipseMode;
                                                                                               break;
                                                                                           case DrawMode.DrawRectangle:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawRectangleMode;
                                                                                               break;
                                                                                           case DrawMode.DrawRuler:
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.DrawRulerMode;
                                                                                               break;
                                                                                           case DrawMode.Pan:
                                                                                           case DrawMode.Rotate:
                                                                                           case DrawMode.Zoom:
                                                                                               // Navigation modes route drawing input to a mode
                                                                                               // that does nothing, so the trackball handles the
                                                                                               // mouse.
                                                                                               hv.CurrentDrawMode = hv.RootDrawMode.NonCapturedMode.NullDrawMode;
                                                                                               // The trackball receives the same enum value, so
                                                                                               // Pan, Rotate and Zoom map one to one onto its own
                                                                                               // modes.
                                                                                               hv.TrackBall.DrawMode = (DrawMode) e.NewValue;
                                                                                               // Assigning CurrentDrawMode above set the cursor to
                                                                                               // NullDrawMode's default cross. This line replaces
                                                                                               // it with the trackball's cursor, and the
                                                                                               // subscription on the next line keeps it in step
                                                                                               // afterwards.
                                                                                               hv.Cursor = hv.TrackBall.Cursor;
                                                                                               hv.TrackBall.OnCursorChanged += hv.OnCursorChanged;
                                                                                               break;
                                                                                       }
                                                                                   }));

        /// <summary>
        /// Set by DragFileContext.HandleDrop when a dropped file has the .mh3d extension. A drop of
        /// any other file leaves the previous value in place.
        /// </summary>
        public string DragFileName { get; set; }



        public HomeViewport()
        {
            // Creates _trackport from the markup. Everything below reads _trackport, so this call
            // must stay first.
            InitializeComponent();
            // The root mode is built lazily here, before the presenter exists. Its tree is set to
            // the move mode on start.
            RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            if (_hdp == null)
            {
                _hdp = new HomeDesignPresenter(this);
            }
            // Loads the design into the trackport for the World that is current at construction.
            // hd_PropertyChanged repeats this when the World is replaced.
            _trackport.LoadModel(_hdp);

            // Subscribes to the shared HomeDesign singleton. In the handler, only the World
            // property name triggers any work.
            HomeDesign.Instance.PropertyChanged += hd_PropertyChanged;
        }

        /// <summary>
        /// The parameterless constructor runs first and never reads MouseProvider. No default
        /// MouseProviderClass is therefore created before the injected provider is stored.
        /// </summary>
        public HomeViewport(IMouse mouseProvider)
            : this()
        {
            MouseProvider = mouseProvider;
        }


        #region RootDrawMode

        public RootDrawModeClass RootDrawMode
        {
            // Building the root also builds NonCapturedMode, CapturedMode and all their leaves,
            // since each constructor creates its own children.
            get { return _rootDrawMode ?? (_rootDrawMode = new RootDrawModeClass(this)); }
        }

        #endregion

        /// <summary>
        /// Holds the context of the gesture in progress. Each gesture stores a fresh context here
        /// before calling its first handler, and the captured leaf casts this value to the type it
        /// expects. The stored type must therefore match the leaf made current.
        /// </summary>
        private DrawModeContextBase DrawModeContext { get; set; }

        /// <summary>
        /// Starts a copy gesture from code rather than from a click. The context clones the object,
        /// captures the mouse and makes CopyObjectMode current. If the clone comes back null it
        /// returns first and the modes stay unchanged.
        /// </summary>
        public void CopyObject(HomeObject homeObject)
        {
            var context = new CopyObjectContext(this);
            DrawModeContext = context;
            context.HandleStartingCopy(homeObject);
        }


        #region HomeDesignPresenter

        // Handling Details 
        private void hd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a world replacement needs a reload. The new world's presenter must receive the
            // current grid settings because those are stored on this control.
            if (e.PropertyName != "World") return;
            // Reloads the trackport with the same presenter instance, which now shows the
            // replacement World.
            _trackport.LoadModel(_hdp);
            var world = HomeDesign.Instance.World;
            // Looks up the presenter of the new World, which must be a WorldPresenter for the two
            // assignments below.
            var wp = HomeObjectPresenter.GetHomePresenter(world) as WorldPresenter;
            // Only GridSpace and IsGridVisible are copied here. Their property-changed callbacks
            // fire only when the value changes, so without this step a new World would keep its
            // own presenter's settings.
            wp.GridSpace = GridSpace;
            wp.GridVisible = IsGridVisible;
        }
        #endregion

        #region HomeModel - Easy Accessor


        public World World
        {
            // Reads the HomeDesign singleton on every access. After a World replacement, this
            // accessor and the container accessors below return the new World's objects.
            get { return HomeDesign.Instance.World; }
        }


        public WallJunctionContainer WallJunctionContainer
        {
            get { return World.WallJunctionContainer; }
        }

        public WallContainer WallContainer
        {
            get { return World.WallContainer; }
        }

        public RoomContainer RoomContainer
        {
            get { return World.RoomContainer; }
        }

        public AnnotationContainer AnnotationContainer
        {
            get { return World.AnnotationContainer; }
        }

        public HomeDesignPresenter HomeDesignPresenter
        {
            // The presenter built in the constructor. It does not change when the World is
            // replaced.
            get { return _hdp; }
        }


        #endregion


        /// <summary>
        /// Current DrawMode
        /// </summary>
        public DrawMode DrawMode
        {
            // The callback on DrawModeProperty fires only when the value changes, so setting the
            // mode it already has does not re-run the switch. The default is Point, which matches
            // the MoveObjectMode that the constructor activates.
            get { return (DrawMode) GetValue(DrawModeProperty); }
            set { SetValue(DrawModeProperty, value); }
        }

        private void OnCursorChanged(Cursor cursor)
        {
            // Attached to the trackball only in Pan, Rotate and Zoom, so drawing modes keep their
            // own cursors.
            Cursor = cursor;
        }


        #region CurrentDrawMode

        // Various Draw Mode switch
        public DrawModeBase CurrentDrawMode
        {
            get { return _currentDrawMode; }
            set
            {
                // Stores the leaf before activating it. The getter therefore returns the mode last
                // chosen here, even after a gesture has moved input into a captured mode.
                _currentDrawMode = value;
                // SetCurrent swims up and then sinks down the tree. A leaf has nothing below it,
                // so root input now reaches exactly this mode.
                _currentDrawMode.SetCurrent();
                // The cursor comes from the leaf: MoveObjectMode gives an arrow, the drawing modes
                // give their resource cursors, and NullDrawMode falls back to the base cross.
                Cursor = value.DefaultCursor;
            }
        }

        #endregion

        public Trackport2D Trackport
        {
            get { return _trackport; }
        }

        public Trackball2D TrackBall
        {
            // Fetched from the trackport on every access rather than cached.
            get { return _trackport.GetTrackBall(); }
        }


        /// <summary>
        /// Hooking Mouse Events to RootDrawModes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _trackport_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once. Loaded can fire again when the control is re-parented, and handlers would
            // otherwise be attached twice.
            if (!_loaded)
            {
                // All input handlers hang on this border, and MouseProviderClass captures the
                // mouse on the same element. A captured gesture therefore keeps receiving moves
                // and releases here even when the cursor leaves the view.
                var originBorder = _trackport.GetCaptureBorder();
                originBorder.MouseDown += (s, e1) =>
                                          {
                                              // Only the left and right buttons are dispatched.
                                              // Middle and extra buttons reach no mode.
                                              switch (e1.ChangedButton)
                                              {
                                                  case MouseButton.Left:
                                                      RootDrawMode.LeftMouseDown(e1);
                                                      break;
                                                  case MouseButton.Right:
                                                      RootDrawMode.RightMouseDown(e1);
                                                      break;
                                              }
                                          };
                originBorder.MouseUp += (s, e1) =>
                                        {
                                            // Releases follow the same rule as presses: left and
                                            // right only.
                                            switch (e1.ChangedButton)
                                            {
                                                case MouseButton.Left:
                                                    RootDrawMode.LeftMouseUp(e1);
                                                    break;
                                                case MouseButton.Right:
                                                    RootDrawMode.RightMouseUp(e1);
                                                    break;
                                            }
                                        };

                // Enter and leave do not update MouseLocation, so their handlers see the position
                // of the last move or drag event.
                originBorder.MouseEnter += (s, e1) => { RootDrawMode.MouseEnter(e1); };
                originBorder.MouseLeave += (s, e1) => { RootDrawMode.MouseLeave(e1); };

                originBorder.MouseMove += (s, e1) =>
                                          {
                                              // MouseLocation is updated before dispatch so the
                                              // modes read the position of this event.
                                              MouseLocation = e1.GetPosition(_trackport.GetRoot());
                                              RootDrawMode.MouseMove(e1);
                                          };

                originBorder.DragEnter += (s, e1) =>
                                          {
                                              // Drag handlers read the position through
                                              // MouseProvider.MouseLocation. Each drag event
                                              // therefore stores its own position first, as
                                              // MouseMove does.
                                              MouseLocation = e1.GetPosition(_trackport.GetRoot());
                                              RootDrawMode.DragEnter(e1);
                                          };

                originBorder.DragOver += (s, e1) =>
                                         {
                                             MouseLocation = e1.GetPosition(_trackport.GetRoot());
                                             RootDrawMode.DragOver(e1);
                                         };

                originBorder.Drop += (s, e1) =>
                                     {
                                         MouseLocation = e1.GetPosition(_trackport.GetRoot());
                                         RootDrawMode.Drop(e1);
                                     };
                originBorder.DragLeave += (s, e1) =>
                {
                    MouseLocation = e1.GetPosition(_trackport.GetRoot());
                    RootDrawMode.DragLeave(e1);
                };

                // Capture loss is the common finish path. Every captured mode returns to a
                // non-captured mode from its MouseLost handler.
                originBorder.LostMouseCapture += (s, e1) => { RootDrawMode.MouseLost(e1); };
                // Set only after every handler is attached.
                _loaded = true;
            }
        }


        #region ActiveObject & ObjectHovering

        // Handling HomeObjects (with Material)

        public HomeObject ActiveObject
        {
            get { return _activeObject; }
            // Keeps the IsActive flag on exactly the one object that is active. The old object is
            // cleared before the new one is flagged.
            set
            {
                if (_activeObject != null)
                {
                    // Clears only the IsActive bit and keeps any other state bits of the old
                    // object.
                    _activeObject.HomeObjectState &= ~HomeObjectState.IsActive;
                }
                _activeObject = value;
                if (_activeObject != null)
                {
                    // Sets only the IsActive bit on the new object and leaves its other state bits
                    // as they were.
                    _activeObject.HomeObjectState |= HomeObjectState.IsActive;
                }
            }
        }

        #endregion

        /// <summary>
        /// Read by AdjustToGrid, which returns false straight away when this is off. The wall and
        /// room drawing modes also read it and skip showing the grid marker when it is off.
        /// </summary>
        public bool SnapToGrids
        {
            get { return (bool) GetValue(SnapToGridsProperty); }
            set { SetValue(SnapToGridsProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="SnapToGrids"/>
        /// </summary>
        public static readonly DependencyProperty SnapToGridsProperty =
            DependencyProperty.Register("SnapToGrids", typeof (bool), typeof (HomeViewport),
                                        new UIPropertyMetadata(true));

        /// <summary>
        /// Read by MoveWallJunctionContext and DrawWallContext to decide whether a free point is
        /// passed through the junction's angle adjustment. DrawWallContext also writes the dialog's
        /// choice back here.
        /// </summary>
        public bool IsAngleSnap
        {
            get { return (bool) GetValue(IsAngleSnapProperty); }
            set { SetValue(IsAngleSnapProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="IsAngleSnap"/>
        /// </summary>
        public static readonly DependencyProperty IsAngleSnapProperty =
            DependencyProperty.Register("IsAngleSnap", typeof (bool), typeof (HomeViewport),
                                        new UIPropertyMetadata(true));


        /// <summary>
        /// The callback below forwards it to the current World's WorldPresenter. hd_PropertyChanged
        /// re-applies it to the presenter of each new World.
        /// </summary>
        public bool IsGridVisible
        {
            get { return (bool) GetValue(IsGridVisibleProperty); }
            set { SetValue(IsGridVisibleProperty, value); }
        }

        /// <summary>
        /// Identified the IsGridVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGridVisibleProperty =
            DependencyProperty.Register("IsGridVisible", typeof (bool), typeof (HomeViewport),
                                        new UIPropertyMetadata(true, (d, e) =>
                                                                     {
                                                                         // Runs only on a change, so the default of true is
                                                                         // never pushed from here. A newly loaded World gets
                                                                         // the value through hd_PropertyChanged instead.
                                                                         var hp = d as HomeViewport;
                                                                         var world = hp.World;
                                                                         var wp = HomeObjectPresenter.GetHomePresenter(world)
                                                                             as WorldPresenter;
                                                                         wp.GridVisible = (bool) e.NewValue;
                                                                     }));

        /// <summary>
        /// Always within [0.01, 100] after coercion. AdjustToGrid uses it as the cell size for both
        /// X and Y.
        /// </summary>
        public double GridSpace
        {
            get { return (double) GetValue(GridSpaceProperty); }
            set { SetValue(GridSpaceProperty, value); }
        }

        /// <summary>
        /// Coerced into the range [0.01, 100]. For example, 0.001 becomes 0.01 and 250 becomes 100.
        /// </summary>
        public static readonly DependencyProperty GridSpaceProperty =
            DependencyProperty.Register("GridSpace", typeof (double), typeof (HomeViewport),
                                        new UIPropertyMetadata(1.0, (d, e) =>
                                                                    {
                                                                        // The callback receives the coerced value, so the
                                                                        // presenter never sees a spacing outside the allowed
                                                                        // range.
                                                                        var hp = d as HomeViewport;
                                                                        var world = hp.World;
                                                                        var wp = HomeObjectPresenter.GetHomePresenter(world)
                                                                            as WorldPresenter;
                                                                        wp.GridSpace = (double) e.NewValue;
                                                                    },
                                                                    (d, v) =>
                                                                    {
                                                                        var vDouble = (double) v;
                                                                        // Both comparisons are inclusive, so 0.01 and 100
                                                                        // themselves take these branches and come back
                                                                        // unchanged.
                                                                        if (vDouble <= MinGridSpace)
                                                                        {
                                                                            vDouble = MinGridSpace;
                                                                        }
                                                                        else if (vDouble >= MaxGridSpace)
                                                                        {
                                                                            vDouble = MaxGridSpace;
                                                                        }
                                                                        return vDouble;
                                                                    }));

        /// <summary>
        /// The callback below forwards it to the WorldPresenter's BackgroundVisible. The default is
        /// false.
        /// </summary>
        public bool BackgroundImageVisible
        {
            get { return (bool) GetValue(BackgroundImageVisibleProperty); }
            set { SetValue(BackgroundImageVisibleProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="BackgroundImageVisible"/>
        /// </summary>
        public static readonly DependencyProperty BackgroundImageVisibleProperty =
            DependencyProperty.Register("BackgroundImageVisible", typeof (bool), typeof (HomeViewport),
                                        new UIPropertyMetadata(false, (d, e) =>
                                                                      {
                                                                          var hp = d as HomeViewport;
                                                                          var world = hp.World;
                                                                          var wp = HomeObjectPresenter.GetHomePresenter(world)
                                                                              as WorldPresenter;
                                                                          wp.BackgroundVisible = (bool) e.NewValue;
                                                                      }));

        #region ObjectHovering

        public HomeObject ObjectHovering
        {
            get { return _objectHovering; }
            set
            {
                // Setting the same object again is a no-op, so MouseEnter is not raised twice.
                if (_objectHovering == value)
                {
                    return;
                }
                if (_objectHovering != null)
                {
                    // The old object's presenter gets MouseLeave before the field changes, so its
                    // hover feedback ends before the new object's feedback begins.
                    var homePresenter = HomeObjectPresenter.GetHomePresenter(_objectHovering);
                    // ReSharper disable PossibleNullReferenceException
                    homePresenter.MouseLeave();

                    // ReSharper restore PossibleNullReferenceException
                }
                _objectHovering = value;
                if (_objectHovering != null)
                {
                    // The new object's presenter gets MouseEnter only after the field holds it.
                    var homePresenter = HomeObjectPresenter.GetHomePresenter(_objectHovering);
                    // ReSharper disable PossibleNullReferenceException
                    homePresenter.MouseEnter();

                    // ReSharper restore PossibleNullReferenceException
                }
            }
        }

        #endregion

        #region ObjectDragging

        /// <summary>
        /// Any change re-runs hit testing so hover state reflects that the dragged object is now
        /// excluded. Starting a drag clears the active object.
        /// </summary>
        public HomeObject ObjectDragging
        {
            get { return _objectDragging; }
            set
            {
                // The field is written before the hit test below, so that test already skips the
                // new dragged object. Setting null lets the previously dragged object be hit
                // again.
                _objectDragging = value;
                if (_objectDragging != null) // DragPosition or DragRotation
                {
                    ActiveObject = null; // Hide RotationHelper if exists
                }

                // Re-runs hit testing at the stored MouseLocation with no filter. Contexts that
                // start a drag set ObjectHovering to null right after this, which overrides
                // whatever this test found.
                HitTestGeometryInVisual(_trackport.GetRoot().Visual);
            }
        }

        #endregion


        #region MouseLocation

        /// <summary>
        /// DependencyProperty for <see cref="MouseLocation"/>
        /// </summary>
        public static readonly DependencyProperty MouseLocationProperty =
            DependencyProperty.Register("MouseLocation", typeof (Point), typeof (HomeViewport),
                                        new UIPropertyMetadata(new Point()));

        /// <summary>
        /// Current Mouse Location
        /// </summary>
        public Point MouseLocation
        {
            // Position in the coordinates of the trackport root. The border's move and drag
            // handlers write it before dispatch, and MouseProviderClass can also set it.
            get { return (Point) GetValue(MouseLocationProperty); }
            set { SetValue(MouseLocationProperty, value); }
        }

        #endregion

        #region HitTestGeometryInVisual

        public void HitTestGeometryInVisual(Visual visual)
        {
            // No filter is applied, so every hit-test-visible, non-momentary object except the
            // dragged one qualifies.
            HitTestGeometryInVisual(visual, null);
        }

        /// <summary>
        /// The hit walk stops at the first mouse handle or at the first valid object. A handle
        /// takes priority over any object, and when a handle is hit, the hovered object becomes
        /// null.
        /// </summary>
        public void HitTestGeometryInVisual(Visual visual, Func<HomeObject, HomeObject,bool> filter)
        {
            // These locals collect the result inside the callback. The properties are assigned
            // only after the whole walk, so their enter and leave callbacks fire once per test.
            IMouseHandle mouseHandle = null;
            HomeObject objectHovering = null;
            
            // WPF reports hits from the topmost visual downwards, so stopping at the first match
            // picks the frontmost handle or object. The filter argument of HitTest is null, so
            // every visual reaches the result callback.
            VisualTreeHelper.HitTest(visual, null, result =>
                                                   {
                                                       DependencyObject o = result.VisualHit;
                                                       // A visual registered as a mouse handle ends the
                                                       // walk at once, before any object check.
                                                       IMouseHandle mh = MouseHandleBase.GetMouseHandle(o);
                                                       if (mh != null)
                                                       {
                                                           mouseHandle = mh;
                                                           return HitTestResultBehavior.Stop;
                                                       }

                                                       // Visuals that have no HomeObjectPresenter are
                                                       // passed over, and the walk goes on beneath them.
                                                       var p =
                                                           HomeObjectPresenter.GetObjectPresenter(o) as
                                                           HomeObjectPresenter;
                                                       if (p == null)
                                                       {
                                                           return HitTestResultBehavior.Continue;
                                                       }
                                                       // The object the presenter stands for. The checks
                                                       // below decide whether it may become the hovered
                                                       // one.
                                                       HomeObject ho = p.HomeObject;

                                                       // Hide the HomeObject in dragging.
                                                       if (ho == ObjectDragging)
                                                       {
                                                           return HitTestResultBehavior.Continue;
                                                       }
                                                       // For performance and logical sake.
                                                       if (!ho.IsHitTestVisible || ho.IsMomentary || (filter != null && !filter(ObjectDragging, ho)))
                                                       {
                                                           return HitTestResultBehavior.Continue;
                                                       }
                                                       objectHovering = ho; // Did find a valid HomeObject.
                                                       return HitTestResultBehavior.Stop;
                                                   },
                             new PointHitTestParameters(MouseLocation));
            // Both are always reassigned, so their leave and enter callbacks fire. A miss clears
            // them.
            MouseHandle = mouseHandle; // mouseHandle could be null
            ObjectHovering = objectHovering; // objectHovering could be null
        }

        /// <summary>
        /// Unlike ObjectHovering, this setter has no equality check. Setting the same handle again
        /// calls MouseLeave and then MouseEnter on it.
        /// </summary>
        public IMouseHandle MouseHandle
        {
            get { return _mouseHandle; }
            set
            {
                if (_mouseHandle != null)
                {
                    // The previous handle is told the mouse left before the field changes.
                    _mouseHandle.MouseLeave();
                }
                _mouseHandle = value;
                if (_mouseHandle != null)
                {
                    _mouseHandle.MouseEnter();
                }
            }
        }

        #endregion

        #region ByPass Public Methods To  CurrentDrawMode

        public void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Keys go through the root. While a gesture holds the mouse, CapturedMode.KeyDown sees
            // them, so Escape can abort. In NonCapturedMode no leaf here overrides KeyDown, so
            // keys are ignored there.
            RootDrawMode.KeyDown(e);
        }

        public void HandleKeyUp(object sender, KeyEventArgs e)
        {
            // No mode here overrides KeyUp, so this reaches a leaf that ignores it.
            RootDrawMode.KeyUp(e);
        }

        public void LeftMouseDownProxy(MouseButtonEventArgs e)
        {
            // Unlike the border handlers, these proxies call the leaf stored in CurrentDrawMode
            // directly instead of routing through RootDrawMode. They therefore target the mode
            // last chosen through DrawMode, even while a captured mode is current.
            CurrentDrawMode.LeftMouseDown(e);
        }

        public void RightMouseDownProxy(MouseButtonEventArgs e)
        {
            CurrentDrawMode.RightMouseDown(e);
        }

        #endregion



        /// <summary>
        /// Returns true only when the nearest grid point is within 20% of a grid cell. Otherwise
        /// locAdjusted is the input unchanged. For example, with GridSpace 1, (2.15, 3.0) snaps to
        /// (2, 3) at a distance of 0.15, but (2.3, 3.0) does not snap because 0.3 is more than 0.2.
        /// Snapping turned off always returns false.
        /// </summary>
        public bool AdjustToGrid(Point3D location, out Point3D locAdjusted)
        {
            // The out value defaults to the unchanged input, so callers can use it whatever the
            // result.
            locAdjusted = location;
            if (!SnapToGrids)
            {
                return false;
            }
            // Point3D is a struct, so this is a copy and the input stays unchanged for the
            // distance test.
            var point = location;

            // Banker's rounding sends exact halves to the even grid line. For example, 2.5 / 1
            // rounds to 2.
            point.X = Math.Round(point.X/GridSpace, MidpointRounding.ToEven)*GridSpace;
            // Z is never rounded, so the snapped point keeps the input's height.
            point.Y = Math.Round(point.Y/GridSpace, MidpointRounding.ToEven)*GridSpace;

            // Z is left untouched, so this is the distance in the plane and the catch area is a
            // circle of radius GridSpace * 0.2. With GridSpace 0.5, a point snaps only when it
            // lies within 0.1 of a grid point.
            if ((point - location).Length < GridSpace*0.2) // Threshold for Grid Snap
            {
                locAdjusted = point;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Snapping order: a hovered junction takes its exact location; a hovered wall projects
        /// onto the wall's centre line, which is local Y = 0; anything else falls back to the grid,
        /// and the grid marker is updated.
        /// </summary>
        public Point3D AdjustLocation(Point3D loc)
        {
            Point3D loc2;
            if (ObjectHovering is WallJunction)
            {
                // A hovered junction wins outright. The result is its location, wherever inside
                // the junction the cursor sits.
                loc2 = ObjectHovering.LocalLocation;
            }
            else if (ObjectHovering is Wall)
            {
                // Converting into the wall's own frame makes its centre line the line where local
                // Y is zero. Zeroing Y drops the point onto that line before it is converted back.
                loc2 = ObjectHovering.TransformToLocal(loc);
                loc2.Y = 0;
                loc2 = ObjectHovering.TransformToWorld(loc2);
            }
            else
            {
                // Only this branch touches the grid marker. Snapping to a junction or a wall
                // leaves the marker as it was.
                var gridSnap = AdjustToGrid(loc, out loc2);
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(World);
                wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(loc2));
            }
            return loc2;
        }

        /// <summary>
        /// Written by NonCapturedMode.RightMouseUp just before a popup is created. Nothing in this
        /// file reads it back.
        /// </summary>
        public Point MouseLocationSnapshot { get; set; }

        public IMouse MouseProvider
        {
            get
            {
                // Created on first read. If a provider was injected before then, the default is
                // never built.
                return _mouseProvider ?? (_mouseProvider = new MouseProviderClass(this));
            }
            set { _mouseProvider = value; }
        }

        #region Popup

        /// <summary>
        /// Assigning a new window closes the old one first. The dialog is shown through the
        /// dispatcher so the setter returns before ShowDialog blocks.
        /// </summary>
        public Window Popup
        {
            get { return _popup; }
            set
            {
                // Assigning the window that is already shown does nothing, so it is neither closed
                // nor shown twice.
                if (_popup == value)
                {
                    return;
                }
                if (_popup != null)
                {
                    // Closing the old window first means at most one popup is open at a time.
                    // Assigning null closes the current window and stops there.
                    _popup.Close();
                }
                _popup = value;
                if (_popup != null)
                {
                    // Needs a running application, because Application.Current is dereferenced
                    // here.
                    _popup.Owner = Application.Current.MainWindow;
                    // The position is set before showing, so the window opens at the cursor.
                    SetPopupLocation(_popup);
                    // The lambda reads the _popup field when the dispatcher runs it, not the
                    // window assigned in this call.
                    Action action = () => { _popup.ShowDialog(); };
                    Dispatcher.BeginInvoke(action);
                }
            }
        }

        /// <summary>
        /// The popup is placed at the mouse location converted from host to screen coordinates.
        /// </summary>
        public void SetPopupLocation(Window popup)
        {
            // Read through MouseProvider, so an injected provider's location is used.
            Point posMouseInHost = MouseProvider.MouseLocation;
            Point posScreen = _trackport.Host.PointToScreen(posMouseInHost);
            PopupLocationHelper.AdjustPopupLocation(popup, posScreen);
        }

        #endregion

        /// <summary>
        /// Status text written by DrawRoomContext and DrawWallContext while a room or a wall is
        /// being sized. It is cleared to an empty string when their capture ends.
        /// </summary>
        public string SizeHelperInfo
        {
            get { return (string) GetValue(SizeHelperInfoProperty); }
            set { SetValue(SizeHelperInfoProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for <see cref="SizeHelperInfo"/>
        /// </summary>
        public static readonly DependencyProperty SizeHelperInfoProperty =
            DependencyProperty.Register("SizeHelperInfo", typeof (string), typeof (HomeViewport),
                                        new UIPropertyMetadata(""));


        /// <summary>
        /// Scrolls 3 units when the mouse is within 10 pixels of an edge. Only one edge acts per
        /// move, checked in the order top, left, right, bottom. The translate direction is opposite
        /// to the left and right edges. With no running application it does nothing.
        /// </summary>
        protected void AutoGlideViewport(MouseEventArgs e)
        {
            // With no application object, the method returns before touching the trackball.
            if (Application.Current == null)
            {
                return;
            }
            // The edge test uses this control's own coordinates and size, not MouseLocation, which
            // is relative to the trackport root.
            Point pointInHostCoordinate = e.GetPosition(this);
            double width = ActualWidth;
            double height = ActualHeight;

            // The checks are ordered, so a point in a corner triggers only the first match. At (5,
            // 5) the view moves Up only.
            if (pointInHostCoordinate.Y < 10)
            {
                TrackBall.Translate(3, MotionDirection.Up);
            }
            else if (pointInHostCoordinate.X < 10)
            {
                TrackBall.Translate(3, MotionDirection.Right);
            }
            else if (pointInHostCoordinate.X > width - 10)
            {
                // The right edge uses a strict comparison and the bottom an inclusive one. With
                // width 800 and height 600, X = 790 does not scroll Left, while Y = 590 does
                // scroll Down.
                TrackBall.Translate(3, MotionDirection.Left);
            }
            else if (pointInHostCoordinate.Y >= height - 10)
            {
                TrackBall.Translate(3, MotionDirection.Down);
            }
        }

        #region DrawModeBase

        /// <summary>
        /// A node in the mode tree. Input always goes to CurrentMode recursively until it reaches a
        /// leaf that overrides the handler. Leaves that do not override a handler ignore that
        /// event.
        /// </summary>
        public abstract class DrawModeBase
        {
            private readonly HomeViewport _homeViewport;
            private readonly DrawModeBase _parentMode;
            /// <summary>
            /// Kept in insertion order. Index 0 is the default that OnSetCurrentSink picks.
            /// </summary>
            private readonly List<DrawModeBase> _childrenModes = new List<DrawModeBase>();

            public DrawModeBase(HomeViewport homeViewport, DrawModeBase parentMode)
            {
                _homeViewport = homeViewport;
                _parentMode = parentMode;
            }

            public HomeViewport HomeViewport
            {
                get { return _homeViewport; }
            }

            /// <summary>
            /// Resolved through the viewport on every access, so replacing the viewport's provider
            /// also affects every mode.
            /// </summary>
            protected IMouse MouseProvider
            {
                get { return _homeViewport.MouseProvider; }
            }

            public DrawModeBase ParentMode
            {
                get { return _parentMode; }
            }

            /// <summary>
            /// The child that input is routed to. Leaves keep it null, and that is where each event
            /// forwarder below stops.
            /// </summary>
            public DrawModeBase CurrentMode { get; set; }

            /// <summary>
            /// The first child added becomes the default current mode.
            /// </summary>
            protected void AddChildMode(DrawModeBase childMode)
            {
                if (_childrenModes.Count == 0)
                {
                    // Only the first child sets the default. Later children are just recorded.
                    CurrentMode = childMode;
                }
                _childrenModes.Add(childMode);
            }

            /// <summary>
            /// Walks upward, making each ancestor point at this branch so input from the root
            /// reaches this mode.
            /// </summary>
            private void OnSetCurrentSwim()
            {
                if (_parentMode != null)
                {
                    // Each ancestor is pointed at the child on the path. For example, MoveWallMode
                    // sets CapturedMode.CurrentMode to itself, and CapturedMode then sets
                    // RootDrawMode.CurrentMode to CapturedMode.
                    _parentMode.CurrentMode = this;
                    _parentMode.OnSetCurrentSwim();
                }
            }

            /// <summary>
            /// Walks downward, always selecting the first child, so activating an inner node lands
            /// on its default leaf.
            /// </summary>
            private void OnSetCurrentSink()
            {
                if (_childrenModes.Count == 0)
                {
                    return;
                }
                // Resets the selection below this node and discards the previous choice inside it.
                // NonCapturedMode.SetCurrent, for example, lands on MoveObjectMode even if
                // DrawWallMode had been chosen.
                CurrentMode = _childrenModes[0];
                CurrentMode.OnSetCurrentSink();
            }

            /// <summary>
            /// Must run upward first and then downward. Activating a branch such as NonCapturedMode
            /// resets it to its first child, MoveObjectMode.
            /// </summary>
            public void SetCurrent()
            {
                OnSetCurrentSwim();
                OnSetCurrentSink();
            }


            #region Events

            public virtual void LeftMouseDown(MouseButtonEventArgs e)
            {
                // A null CurrentMode marks a leaf. An event that the leaf does not override ends
                // here without effect.
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.LeftMouseDown(e);
            }

            public virtual void RightMouseDown(MouseButtonEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.RightMouseDown(e);
            }

            public virtual void LeftMouseUp(MouseButtonEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.LeftMouseUp(e);
            }

            public virtual void RightMouseUp(MouseButtonEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.RightMouseUp(e);
            }

            public virtual void MouseMove(MouseEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.MouseMove(e);
            }

            public virtual void MouseEnter(RoutedEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.MouseEnter(e);
            }

            public virtual void MouseLeave(RoutedEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                // Leaving the view also clears the grid snap marker, after the current mode has
                // handled the leave.
                CurrentMode.MouseLeave(e);
                // The grid marker is reset on every leave, whichever leaf is current, including
                // during a captured gesture.
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                wp.ResetGridSnap();
            }

            public virtual void MouseLost(MouseEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                // Capture loss travels the same path. Captured leaves override it and hand it to
                // their context, which decides between finishing and rolling back.
                CurrentMode.MouseLost(e);
            }

            public virtual void DragEnter(DragEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.DragEnter(e);
            }

            public virtual void Drop(DragEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.Drop(e);
            }

            public virtual void DragOver(DragEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.DragOver(e);
            }

            public virtual void DragLeave(DragEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.DragLeave(e);
            }

            public virtual void KeyDown(KeyEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                // Among the modes here, only CapturedMode overrides KeyDown. While a gesture is
                // captured, the key stops there and no leaf below it sees the key.
                CurrentMode.KeyDown(e);
            }

            public virtual void KeyUp(KeyEventArgs e)
            {
                if (CurrentMode == null)
                {
                    return;
                }
                CurrentMode.KeyUp(e);
            }

            #endregion

            public virtual Cursor DefaultCursor
            {
                // The cross used by every mode that does not override this property, including the
                // captured leaves and NullDrawMode.
                get { return Cursors.Cross; }
            }
        }
        #endregion

        /// <summary>
        /// 
        /// RootDrawMode
        /// 
        /// ├──NonCapturedMode
        /// │  ├──MoveObjectMode
        /// │  ├──DrawWallMode
        /// │  └──DrawTextMode
        /// │
        /// └──CapturedMode
        ///     ├──DrawWallEndMode
        ///     ├──MoveWallMode
        ///     ├──MoveWallJunctionMode
        ///     └──MoveRoomMode
        /// 
        /// </summary>
        #region RootDrawModeClass

        public class RootDrawModeClass : DrawModeBase
        {
            private readonly CapturedMode _capturedMode;
            private readonly NonCapturedMode _nonCapturedMode;

            public RootDrawModeClass(HomeViewport homeViewport)
                : base(homeViewport, null)
            {
                _nonCapturedMode = new NonCapturedMode(homeViewport, this);
                // Added first, so it is the root's default branch.
                AddChildMode(_nonCapturedMode);
                _capturedMode = new CapturedMode(homeViewport, this);
                // Added second, so it is reached only through an explicit SetCurrent on one of its
                // leaves.
                AddChildMode(_capturedMode);
            }

            public NonCapturedMode NonCapturedMode
            {
                get { return _nonCapturedMode; }
            }

            public CapturedMode CapturedMode
            {
                get { return _capturedMode; }
            }
        }
        #endregion

        #region DrawModeContextBase
        /// <summary>
        /// Holds the state of one gesture from the first mouse down until capture is lost. A new
        /// context is created for each gesture and stored in DrawModeContext, which the captured
        /// modes cast to their expected type.
        /// </summary>
        private abstract class DrawModeContextBase
        {
            private readonly HomeViewport _homeViewport;

            protected HomeViewport HomeViewport
            {
                get { return _homeViewport; }
            }

            /// <summary>
            /// True means a capture loss must undo the gesture. Handlers that finish normally clear
            /// it before releasing capture.
            /// </summary>
            protected bool IsAborted { get; set; }

            public DrawModeContextBase(HomeViewport homeViewport)
            {
                _homeViewport = homeViewport;
                // Every gesture starts as aborted. Only a completed finish clears the flag, so any
                // other capture loss counts as a cancel.
                IsAborted = true;
            }

            /// <summary>
            /// Releasing capture leads to the capture-loss handler, which rolls back because
            /// IsAborted is still true.
            /// </summary>
            public virtual void Abort()
            {
                // Contexts that never took capture, such as the drag-and-drop contexts, are left
                // unchanged by this.
                if (!HomeViewport.MouseProvider.IsMouseCaptured)
                {
                    return;
                }
                HomeViewport.MouseProvider.ReleaseMouse();

            }

            /// <summary>
            /// Empty by default. Contexts started by drag entry or by CopyObject use their own
            /// entry methods instead.
            /// </summary>
            public virtual void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
            }
        }


        /// <summary>
        /// Handle Mouse drag for MoveMouseHandle
        /// </summary>
        private class MoveMouseHandleContext : DrawModeContextBase
        {
            /// <summary>
            /// The active object whose rotation is saved. It is null when nothing was active, and
            /// then nothing is restored.
            /// </summary>
            private HomeObject _ho;
            private Quaternion _startRotation;
            /// <summary>
            /// The handle grabbed at mouse down. Later moves go to it even if another handle is now
            /// under the cursor.
            /// </summary>
            private IMouseHandle _mouseHandleDragging;

            public MoveMouseHandleContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            /// <summary>
            /// The handle and the object's starting rotation are stored before capture, so a
            /// cancelled drag can restore the rotation.
            /// </summary>
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                // MoveObjectMode creates this context only when MouseHandle is non-null, so the
                // handle is present here.
                _mouseHandleDragging = HomeViewport.MouseHandle;
                // The handle receives the press first, and the capture and mode switch follow.
                _mouseHandleDragging.MouseDown(e);
                _ho = HomeViewport.ActiveObject;
                if (_ho != null)
                {
                    _startRotation = _ho.LocalRotation;
                }
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.MoveMouseHandleMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                // Cleared before the release, so the capture-loss handler that follows keeps the
                // new rotation.
                IsAborted = false;
                HomeViewport.MouseProvider.ReleaseMouse();
                // Recorded after capture is released, so the history holds the state the handle
                // left.
                HomeDesign.Instance.TransactionHistory.Record();
                // HandleMouseLost sets the same mode again, so the result does not depend on which
                // of the two runs last.
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                if (_mouseHandleDragging == null)
                {
                    return;
                }
                // Each move goes to the grabbed handle, which applies the change itself.
                _mouseHandleDragging.MouseMove(e);
            }

            /// <summary>
            /// Only rotation is restored on cancel. Changes a handle makes to location are kept.
            /// </summary>
            public void HandleMouseLost(MouseEventArgs e)
            {
                if (IsAborted && _ho != null)
                {
                    _ho.LocalRotation = _startRotation;
                }
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }
        }

        /// <summary>
        /// Handle DragEnter From Browser
        /// </summary>
        private class DragFileContext : DrawModeContextBase
        {
            /// <summary>
            /// Link is reported so the drop source sees the file as accepted.
            /// </summary>
            public void HandleDragEnter(DragEventArgs e)
            {
                e.Effects = DragDropEffects.Link;
                // DragFileMode overrides only DragLeave and Drop, so drag-over events while a file
                // is held do nothing. No mouse capture is taken.
                HomeViewport.RootDrawMode.CapturedMode.DragFileMode.SetCurrent();
            }

            public void HandleDragLeave(DragEventArgs e)
            {
                // NonCapturedMode keeps its CurrentMode while CapturedMode is active. This
                // therefore returns to whichever idle leaf was in use before the drag, and sinking
                // from a leaf changes nothing.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }

            public void HandleDrop(DragEventArgs e)
            {
                // Only the first dropped file is used. Only a .mh3d extension is stored, and the
                // comparison is case-sensitive.
                var files = (Array)e.Data.GetData(DataFormats.FileDrop);
                // A missing file list gives an empty name, whose extension is empty, so nothing is
                // stored.
                var fileName = files == null ? string.Empty : files.GetValue(0).ToString();
                string extension = Path.GetExtension(fileName);
                // A file named plan.MH3D is therefore not stored.
                if (extension == ".mh3d")
                {
                    HomeViewport.DragFileName = fileName;
                }
                // Returns to the idle leaf that was in use before the drag, whether or not a name
                // was stored.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }

            public DragFileContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }
        }
        #endregion

        #region NullDrawMode
        /// <summary>
        /// A none DrawMode
        /// </summary>
        public sealed class NullDrawMode : DrawModeBase
        {
            /// <summary>
            /// Overrides no handler, so each event reaches this leaf and stops. Its cursor is the
            /// base cross.
            /// </summary>
            public NullDrawMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }
        }
        #endregion

        #region DragRoomPolyContext
        /// <summary>
        /// Previews a room outline that is dragged in as text. On entry it creates real junctions
        /// and walls around the cursor. Each drag-over moves them rigidly, with junction or grid
        /// snapping. On drop it joins them into the plan and records history.
        /// </summary>
        private class DragRoomPolyContext : DrawModeContextBase
        {
            public DragRoomPolyContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            /// <summary>
            /// Expects a JSON array of [x, y] pairs, for example [[0,0],[388,0]]. Values after the
            /// second in each pair are ignored.
            /// </summary>
            private List<Point> Parse(string handleString)
            {
                var pointsDouble = JsonConvert.DeserializeObject<List<double[]>>(handleString);
                IEnumerable<Point> pointsQuery = from p in pointsDouble select new Point(p[0], p[1]);
                return pointsQuery.ToList();
            }

            /// <summary>
            /// Junctions created for the outline, in the outline's order. Null until DragEnter
            /// succeeds, and null again after DragLeave.
            /// </summary>
            List<WallJunction> _wjs;
            /// <summary>
            /// Walls of the outline. A null value is the signal that makes DragOver, DragLeave and
            /// Drop do nothing.
            /// </summary>
            List<Wall> _walls;
            /// <summary>
            /// Index into _wjs and _startPositions of the junction nearest the outline's top-left.
            /// It serves as the grid-snapping anchor.
            /// </summary>
            int _wjPivotIdx;
            /// <summary>
            /// Raw panel coordinates of each corner, in the same order as _wjs. MoveRoom adds the
            /// full offset to these.
            /// </summary>
            List<Point3D> _startPositions = new List<Point3D>();
            /// <summary>
            /// The outline's own junction that is paired with the snap target in the current
            /// DragOver.
            /// </summary>
            WallJunction _wjSnap;
            WallJunction _wjTarget;

            /// <summary>
            /// Setting the target also marks it as hovered so the snap target is highlighted. Null
            /// clears the highlight.
            /// </summary>
            private WallJunction TargetWallJunction
            {
                get { return _wjTarget; }
                set
                {
                    _wjTarget = value;
                    HomeViewport.ObjectHovering = _wjTarget;
                }
            }

            public void HandleDragEnter(DragEventArgs e)
            {
                var data = e.Data;
                var formats = data.GetFormats();
                var o = data.GetData(formats[0]);
                World world = HomeViewport.World;
                WallJunctionContainer wjc = world.WallJunctionContainer;
                WallContainer wc = world.WallContainer;
                // Cleared so the list lines up index for index with the junctions created below.
                _startPositions.Clear();

                // The outline is read from the text format of the drag data.
                var stringData = (string)data.GetData(DataFormats.Text);
                var handleString = StringParser.GetHandleString(stringData);

                /*
                 * Get polyPoints from the ObjectPanel:
                 *    [[0,0],[388,0],[388,586],[0,586]] 
                 */
                var rectPoints = Parse(handleString);
                // Fewer than three points cannot enclose a room. Returning here leaves _walls
                // null, so the later DragOver, DragLeave and Drop handlers do nothing.
                if (rectPoints.Count < 3)
                {
                    return;
                }
                // Subtracting the default Point3D turns the mouse point into a vector from the
                // origin, so panel coordinates can be shifted by it directly. For example, a mouse
                // at (10, 5) makes vec (10, 5, 0).
                var vec = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation) - (Point3D)default(Vector3D);
                // Created only after the outline has enough points, so an early return leaves both
                // lists null.
                _wjs = new List<WallJunction>();
                _walls = new List<Wall>();
                // The extremes start at the opposite infinities so the first point always replaces
                // them. The min X and max Y together form the top-left reference used to pick the
                // pivot junction.
                double maxY = double.NegativeInfinity;
                double minX = double.PositiveInfinity;
                Point3D loc;
                WallJunction wj;
                for (int i = 0; i < rectPoints.Count; i++)
                {
                    loc = PointEx.ToPoint3D(rectPoints[i]);
                    // Each corner is placed relative to the cursor. With the mouse at (2, 3),
                    // corner (388, 586) is created at (390, 589).
                    loc = loc + vec;
                    if (loc.X < minX)
                    {
                        minX = loc.X;
                    }
                    if (loc.Y > maxY)
                    {
                        maxY = loc.Y;
                    }

                    wj = wjc.CreateWallJunction(loc);
                    _wjs.Add(wj);
                    // The unshifted point is kept instead of loc, because later offsets are always
                    // full offsets measured from the panel origin.
                    _startPositions.Add(PointEx.ToPoint3D(rectPoints[i]));
                }
                //adjust the wjs according to the leftTopPoint
                var leftTopPoint = new Point(minX, maxY);
                var shortDis = double.PositiveInfinity;
                // The index stays -1 only if no distance is below infinity. The list always has at
                // least three junctions at this point, so a pivot is always found.
                var startIdx = -1;
                for (int i = 0; i < _wjs.Count; i++)
                {
                    WallJunction w = _wjs[i];
                    var dis = (Point3DEx.ToPoint(w.WorldLocation) - leftTopPoint).Length;
                    // The strict comparison keeps the earlier index when two corners are equally
                    // close.
                    if (dis < shortDis)
                    {
                        shortDis = dis;
                        startIdx = i;
                    }
                }
                _wjPivotIdx = startIdx;

                // Joins each junction to the next one, then the last to the first, so n points
                // give n walls and a closed outline.
                for (int i = 0; i < _wjs.Count - 1; i++)
                {
                    // For four corners this loop makes walls 0-1, 1-2 and 2-3, and the line after
                    // it adds 3-0.
                    Wall w = wc.CreateWall(_wjs[i], _wjs[i + 1]);
                    _walls.Add(w);
                }
                Wall w2 = wc.CreateWall(_wjs[_wjs.Count - 1], _wjs[0]);
                _walls.Add(w2);


                // Makes DragRoomPolyMode current without capturing the mouse. Drag events keep
                // arriving through the border's drag handlers.
                HomeViewport.RootDrawMode.CapturedMode.DragRoomPolyMode.SetCurrent();
            }

            /// <summary>
            /// Removing the walls takes the preview shape out of the model when the drag leaves
            /// without a drop. The fields are cleared so later drag events return early.
            /// </summary>
            public void HandleDragLeave(DragEventArgs e)
            {
                if (_walls == null)
                {
                    return;
                }
                foreach (Wall w in _walls)
                {
                    w.Remove();
                }
                _walls = null;
                _wjs = null;
                // Returns to the idle leaf that was current before the drag entered.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }

            public void HandleDragOver(DragEventArgs e)
            {
                if (_walls == null)
                {
                    return;
                }
                // Cleared on every pass, so a pairing from the previous position cannot survive.
                _wjSnap = null;
                WallJunction ho = null;
                var endPoint = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation) - (Point3D)default(Vector3D);
                // Places the shape at the raw cursor offset first, so snap distances are measured
                // from where the cursor alone would put it.
                MoveRoom(endPoint);

                World world = HomeViewport.World;
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(world);
                var wjc = world.WallJunctionContainer;
                // Starts at infinity, so the first pair under 0.2 always becomes the best match.
                double minDis = double.PositiveInfinity;

                // Snapping needs at least one junction outside the dragged shape. If the container
                // holds only the shape's own junctions, there is nothing to snap to.
                if (wjc.Children.Count > _wjs.Count)
                {
                    foreach (WallJunction w in _wjs)
                    {
                        foreach (WallJunction w2 in wjc.Children)
                        {
                            // Skips the outline's own junctions, so the shape never snaps to
                            // itself.
                            if (!_wjs.Contains(w2))
                            {
                                var dis = (w.WorldLocation - w2.WorldLocation).Length;
                                // A foreign junction counts as a snap target only within 0.2
                                // units. Among all pairs, the closest one wins.
                                if (dis < 0.2)
                                {

                                    if (dis < minDis)
                                    {
                                        minDis = dis;
                                        ho = w2;
                                        _wjSnap = w;
                                    }
                                }
                            }
                        }
                    }
                }
                // Null when nothing is within range, which also clears the hover highlight.
                TargetWallJunction = ho;
                if (_wjSnap != null)
                {
                    // Shifts the whole shape by the gap between the matched pair so those two
                    // junctions land exactly on top of each other. Junction snap takes priority
                    // over grid snap.
                    endPoint += TargetWallJunction.WorldLocation - _wjSnap.WorldLocation;
                    // Re-applies the whole offset from the start positions, so this second
                    // placement replaces the first rather than adding to it.
                    MoveRoom(endPoint);
                    // A junction snap hides the grid marker.
                    wp.ResetGridSnap();
                    
                }
                else
                {
                    Point3D loc;
                    // Only the pivot is tested against the grid, using its location after the
                    // raw-offset placement.
                    var gridDrag = HomeViewport.AdjustToGrid(_wjs[_wjPivotIdx].WorldLocation, out loc);
                    if (gridDrag)
                    {
                        // The grid-snapped pivot location minus the pivot's raw panel position
                        // gives the offset that puts the pivot on the grid. Every other corner
                        // keeps its distance from the pivot.
                        endPoint = loc - _startPositions[_wjPivotIdx];
                        MoveRoom(endPoint);
                    }
                    // When nothing snapped, loc is the pivot's unchanged location, and the false
                    // flag tells the presenter that no snap occurred.
                    wp.SetGridSnap(gridDrag, Point3DEx.ToPoint(loc));

                }
            }

            public void HandleDrop(DragEventArgs e)
            {
                if (_walls == null)
                {
                    return;
                }
                World world = HomeViewport.World;
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(world);
                // The grid marker is cleared first, whatever was showing during the drag.
                wp.ResetGridSnap();
                // Splitting walls where they cross, then rebuilding rooms, must happen before the
                // history record, so that the recorded state already contains the joined walls and
                // rooms.
                world.WallContainer.SplitWalls();
                world.RoomContainer.UpdateRooms();
                HomeDesign.Instance.TransactionHistory.Record();
                // No object was marked as dragged in this context, but assigning null still
                // re-runs the hit test and refreshes hover after the drop.
                HomeViewport.ObjectDragging = null;
                // Returns to the idle leaf that was in use before the drag began.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }

            /// <summary>
            /// Moves every junction to its recorded start position plus the offset rather than
            /// nudging by a delta, so repeated calls with the same offset always land in the same
            /// place and rounding never drifts. Room updates are suppressed while the loop runs so
            /// rooms are not rebuilt once per junction; they are re-enabled at the end so the next
            /// change rebuilds them once.
            /// </summary>
            private void MoveRoom(Vector3D vecOffset)
            {
                Room.SuppressRoomUpdate = true;
                for (int i = 0; i < _wjs.Count; i++)
                {
                    // _startPositions holds the raw panel points, not the mouse-shifted ones, so
                    // the offset passed in must be the full world offset. For example, a panel
                    // corner (388, 0) with the mouse at (10, 5) goes to (398, 5).
                    _wjs[i].WorldLocation = _startPositions[i] + vecOffset;
                }
                Room.SuppressRoomUpdate = false;
            }
        }
        #endregion

        #region DrawWallMode

        public class DrawWallMode : DrawModeBase
        {
            public DrawWallMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // Each press in this idle mode builds a fresh context, so no state carries over
                // from an earlier wall sequence.
                var context = new DrawWallContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                // Hover is limited to junctions and walls, which is what AdjustLocation snaps to
                // when the next press starts a wall.
                MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is WallJunction || hoCandidate is Wall);
                if (HomeViewport.SnapToGrids)
                {
                    Point3D loc;
                    // The marker follows the raw cursor. The press itself snaps through
                    // AdjustLocation, which prefers a hovered wall or junction over the grid.
                    var gridSnap = HomeViewport.AdjustToGrid(PointEx.ToPoint3D(HomeViewport.MouseLocation), out loc);

                    var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                    // A missing WorldPresenter only skips the marker.
                    if (wp != null)
                    {
                        wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(loc));
                    }
                }
            }
        }

        #endregion

        #region DrawLineMode

        public class DrawLineMode : DrawModeBase
        {
            public DrawLineMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // The line context takes capture and switches to DrawLineEndMode, where further
                // clicks chain segments.
                var context = new DrawLineContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            public override Cursor DefaultCursor
            {
                get { return PresenterResourceDictionary.Instance.DrawLineCursor; }
            }
        }

        #endregion

        #region DrawEllipseMode

        public class DrawEllipseMode : DrawModeBase
        {
            public DrawEllipseMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // The ellipse grows from the press point until the release; DrawEllipseContext
                // holds that state.
                var context = new DrawEllipseContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            public override Cursor DefaultCursor
            {
                get { return PresenterResourceDictionary.Instance.DrawEllipseCursor; }
            }
        }

        #endregion

        /// <summary>
        /// 
        /// CapturedMode
        /// 
        /// ├──DrawWallEndMode
        /// ├──MoveWallMode
        /// ├──MoveWallJunctionMode
        /// └──MoveRoomMode
        /// 
        /// </summary>
        #region CapturedMode

        public class CapturedMode : DrawModeBase
        {
            private readonly DrawRoomEndMode _drawRoomEndMode;
            private readonly DrawWallEndMode _drawWallEndMode;
            private readonly MoveWallMode _moveWallMode;
            private readonly MoveWallJunctionMode _moveWallJunctionMode;
            private readonly MoveRoomMode _moveRoomMode;
            private readonly MoveMouseHandleMode _moveMouseHandleMode;
            private readonly MoveOtherObjectMode _moveOtherObjectMode;
            private readonly DragProductMode _dragProductMode;
            private readonly DragRoomPolyMode _dragRoomPolyMode;
            private readonly DragFileMode _dragFileMode;
            private readonly DrawEllipseEndMode _drawEllipseEndMode;
            private readonly DrawRectangleEndMode _drawRectangleEndMode;
            private readonly DrawLineEndMode _drawLineEndMode;
            private readonly CopyObjectMode _copyObjectMode;
            private readonly DrawRulerEndMode _drawRulerEndMode;

            public CapturedMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
                _drawRoomEndMode = new DrawRoomEndMode(homeViewport, this);
                // Because DrawRoomEndMode is added first, a SetCurrent on CapturedMode itself
                // would land there. The contexts instead activate the exact leaf they need.
                AddChildMode(_drawRoomEndMode);
                _drawWallEndMode = new DrawWallEndMode(homeViewport, this);
                AddChildMode(_drawWallEndMode);
                _moveWallMode = new MoveWallMode(homeViewport, this);
                AddChildMode(_moveWallMode);
                _moveWallJunctionMode = new MoveWallJunctionMode(homeViewport, this);
                AddChildMode(_moveWallJunctionMode);
                _moveRoomMode = new MoveRoomMode(homeViewport, this);
                AddChildMode(_moveRoomMode);
                _moveMouseHandleMode = new MoveMouseHandleMode(homeViewport, this);
                AddChildMode(_moveMouseHandleMode);
                _moveOtherObjectMode = new MoveOtherObjectMode(homeViewport, this);
                AddChildMode(_moveOtherObjectMode);
                _dragProductMode = new DragProductMode(homeViewport, this);
                AddChildMode(_dragProductMode);
                _dragRoomPolyMode = new DragRoomPolyMode(homeViewport, this);
                AddChildMode(_dragRoomPolyMode);
                _dragFileMode = new DragFileMode(homeViewport, this);
                AddChildMode(_dragFileMode);
                _drawEllipseEndMode = new DrawEllipseEndMode(homeViewport, this);
                AddChildMode(_drawEllipseEndMode);
                _drawRectangleEndMode = new DrawRectangleEndMode(homeViewport, this);
                AddChildMode(_drawRectangleEndMode);
                _drawLineEndMode = new DrawLineEndMode(homeViewport, this);
                AddChildMode(_drawLineEndMode);
                _copyObjectMode = new CopyObjectMode(homeViewport, this);
                AddChildMode(_copyObjectMode);
                _drawRulerEndMode = new DrawRulerEndMode(homeViewport, this);
                AddChildMode(_drawRulerEndMode);
            }

            public DrawRoomEndMode DrawRoomEndMode
            {
                get { return _drawRoomEndMode; }
            }

            public DrawWallEndMode DrawWallEndMode
            {
                get { return _drawWallEndMode; }
            }

            public MoveWallMode MoveWallMode
            {
                get { return _moveWallMode; }
            }

            public MoveWallJunctionMode MoveWallJunctionMode
            {
                get { return _moveWallJunctionMode; }
            }

            public MoveRoomMode MoveRoomMode
            {
                get { return _moveRoomMode; }
            }

            public MoveMouseHandleMode MoveMouseHandleMode
            {
                get { return _moveMouseHandleMode; }
            }

            public MoveOtherObjectMode MoveOtherObjectMode
            {
                get { return _moveOtherObjectMode; }
            }

            public DragProductMode DragProductMode
            {
                get { return _dragProductMode; }
            }

            public DragRoomPolyMode DragRoomPolyMode
            {
                get { return _dragRoomPolyMode; }
            }

            public DragFileMode DragFileMode
            {
                get { return _dragFileMode; }
            }

            public DrawEllipseEndMode DrawEllipseEndMode
            {
                get { return _drawEllipseEndMode; }
            }

            public DrawRectangleEndMode DrawRectangleEndMode
            {
                get { return _drawRectangleEndMode; }
            }

            public DrawLineEndMode DrawLineEndMode
            {
                get { return _drawLineEndMode; }
            }

            public CopyObjectMode CopyObjectMode
            {
                get { return _copyObjectMode; }
            }

            public DrawRulerEndMode DrawRulerEndMode
            {
                get { return _drawRulerEndMode; }
            }

            /// <summary>
            /// Escape during any captured gesture aborts the current context. Capture loss then
            /// cleans up.
            /// </summary>
            public override void KeyDown(KeyEventArgs e)
            {
                // The check reads the keyboard state rather than e.Key. Pressing any key while
                // Escape is held down therefore also aborts.
                if (Keyboard.IsKeyDown(Key.Escape))
                {
                    DrawModeContextBase context = HomeViewport.DrawModeContext;
                    if (context != null)
                    {
                        // Abort releases capture only when it is held. The leaf's capture-loss
                        // handler then performs the rollback.
                        context.Abort();
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// Handle Size Changing of Wall
        /// </summary>
        private class MoveWallContext : DrawModeContextBase
        {
            /// <summary>
            /// Offset from the grab point to the start junction. It is added to every later mouse
            /// position.
            /// </summary>
            private Vector3D _vecOffset;
            private Point3D _locStart;
            /// <summary>
            /// Fresh junctions created when an end has to be split off. Null when that end moves in
            /// place.
            /// </summary>
            private WallJunction _wjStart2;
            private WallJunction _wjEnd2;

            private Wall _wall;
            /// <summary>
            /// Start and end locations at mouse down. Each move derives new positions from these
            /// rather than from the current ones.
            /// </summary>
            private Point3D _wjStartLocation;
            private Point3D _wjEndLocation;
            /// <summary>
            /// Orientation fixed at mouse down. A zero-length wall has both flags true and is
            /// treated as vertical, since that branch is tested first.
            /// </summary>
            private bool _wallIsVertical;
            private bool _wallIsHorizontal;
            private WallJunction _wjStart;
            private WallJunction _wjEnd;
            /// <summary>
            /// True when the start junction carries another wall that the slide would bend, which
            /// means _wjStart2 is in use.
            /// </summary>
            private bool _startHasOtherWall;
            private bool _endHasOtherWall;

            public MoveWallContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            /// <summary>
            /// Only axis-aligned walls can be slid. A diagonal wall returns before the mouse is
            /// captured, so no mode change happens.
            /// </summary>
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                // MoveObjectMode picks this context only when a Wall is hovered.
                var wall = HomeViewport.ObjectHovering as Wall;
                var vec = wall.WallVector;
                // A wall with vector (3, 0) or (0, 4) passes. A wall with (3, 4) returns here with
                // nothing changed and no capture taken.
                if (!doubleEx.EqualsZero(vec.X) && !doubleEx.EqualsZero(vec.Y))
                {
                    return;
                }
                HomeViewport.ObjectDragging = HomeViewport.ObjectHovering;
                HomeViewport.ObjectHovering = null; //Clear hover indicator
                // Recorded for the offset below. Later moves add that offset to the raw cursor
                // position.
                _locStart = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                _wall = HomeViewport.ObjectDragging as Wall;
                if (_wall == null)
                {
                    return;
                }
                _wjStart = _wall.Start;
                _wjEnd = _wall.End;
                _wjStartLocation = _wjStart.LocalLocation;
                // The offset from the mouse to the start junction keeps the wall from jumping to
                // the cursor on the first move.
                _vecOffset = _wjStartLocation - _locStart;
                _wjEndLocation = _wjEnd.LocalLocation;
                _wallIsVertical = doubleEx.EqualsZero(_wall.WallVector.X);
                _wallIsHorizontal = doubleEx.EqualsZero(_wall.WallVector.Y);
                World world = _wall.World;
                WallJunctionContainer wjc = world.WallJunctionContainer;
                WallContainer wc = world.WallContainer;
                // For a vertical wall, an attached wall with a Y component at either end would be
                // bent by the slide. That end is given a fresh junction joined by a new connector
                // wall, so neighbours keep their shape and the connector stretches.
                if (_wallIsVertical)
                {
                    foreach (Wall w in _wjStart.WallEnds)
                    {
                        if (w != _wall)
                        {
                            Vector3D w2 = w.WallVector;
                            // A horizontal neighbour (4, 0) has no Y part and simply stretches
                            // with the slide. A collinear neighbour (0, 3) or a diagonal one (2,
                            // 2) forces a split.
                            if (!doubleEx.EqualsZero(w2.Y))
                            {
                                _startHasOtherWall = true;
                                break;
                            }
                        }
                    }
                    foreach (Wall w in _wjEnd.WallEnds)
                    {
                        if (w != _wall)
                        {
                            Vector3D w2 = w.WallVector;
                            if (!doubleEx.EqualsZero(w2.Y))
                            {
                                _endHasOtherWall = true;
                                break;
                            }
                        }
                    }
                    if (_startHasOtherWall)
                    {
                        // The new junction starts exactly on the old one and is joined to it by a
                        // zero-length connector. The slid wall's end moves onto the new junction,
                        // so the neighbours stay on the old one.
                        _wjStart2 = wjc.CreateWallJunction(_wjStart.LocalLocation);
                        wc.CreateWall(_wjStart, _wjStart2);
                        _wall.ReplaceEnd(_wjStart, _wjStart2);
                    }
                    if (_endHasOtherWall)
                    {
                        _wjEnd2 = wjc.CreateWallJunction(_wjEnd.LocalLocation);
                        wc.CreateWall(_wjEnd, _wjEnd2);
                        _wall.ReplaceEnd(_wjEnd, _wjEnd2);
                    }
                }
                else if (_wallIsHorizontal)
                {
                    foreach (Wall w in _wjStart.WallEnds)
                    {
                        if (w != _wall)
                        {
                            Vector3D w2 = w.WallVector;
                            // Mirror of the vertical case: for a horizontal wall, neighbours with
                            // an X part force a split.
                            if (!doubleEx.EqualsZero(w2.X))
                            {
                                _startHasOtherWall = true;
                                break;
                            }
                        }
                    }
                    foreach (Wall w in _wjEnd.WallEnds)
                    {
                        if (w != _wall)
                        {
                            if (!doubleEx.EqualsZero(w.WallVector.X))
                            {
                                _endHasOtherWall = true;
                                break;
                            }
                        }
                    }
                    if (_startHasOtherWall)
                    {
                        _wjStart2 = wjc.CreateWallJunction(_wjStart.LocalLocation);
                        wc.CreateWall(_wjStart, _wjStart2);
                        _wall.ReplaceEnd(_wjStart, _wjStart2);
                    }
                    if (_endHasOtherWall)
                    {
                        _wjEnd2 = wjc.CreateWallJunction(_wjEnd.LocalLocation);
                        wc.CreateWall(_wjEnd, _wjEnd2);
                        _wall.ReplaceEnd(_wjEnd, _wjEnd2);
                    }
                }
                
                // Capture is taken only after the split, so a diagonal wall or a non-wall press
                // never enters MoveWallMode.
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.MoveWallMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                RoomContainer roomC = world.RoomContainer;
                // If the slide ended where it started, a split junction sits on its original. The
                // two are welded and the zero-length connector disappears.
                if (_wjStart2 != null)
                {
                    // Distance between the split junction and its original after the slide.
                    var vec = _wjStart2.LocalLocation - _wjStart.LocalLocation;
                    if (doubleEx.EqualsZero(vec.Length))
                    {
                        // Welding merges the pair, and clearing the field records that no split
                        // remains at this end.
                        _wjStart.TargetWeld(_wjStart2);
                        _wjStart2 = null;
                    }
                }
                if (_wjEnd2 != null)
                {
                    if (doubleEx.EqualsZero((_wjEnd2.LocalLocation - _wjEnd.LocalLocation).Length))
                    {
                        _wjEnd.TargetWeld(_wjEnd2);
                        _wjEnd2 = null;
                    }
                }
                // Splitting walls, updating rooms and updating room shapes must all come before
                // the history record so that the undo state holds the finished geometry.
                world.WallContainer.SplitWalls();
                // Update Room
                roomC.UpdateRooms();
                roomC.UpdateRoomsShape();
                HomeDesign.Instance.TransactionHistory.Record();
                // Cleared after the history record and before the release, so the capture-loss
                // handler does not restore the design.
                IsAborted = false;
                HomeViewport.MouseProvider.ReleaseMouse();
                // Clearing the dragged object also re-runs the hit test, so hover can pick up the
                // wall again.
                HomeViewport.ObjectDragging = null;
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                // The slide is restricted to the axis perpendicular to the wall. A vertical wall
                // keeps its Y, and any other wall keeps its X, so the wall moves sideways without
                // changing its length.
                Point3D locEnd = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation) + _vecOffset;
                if (_wallIsVertical)
                {
                    locEnd.Y = _wjStartLocation.Y;
                }
                else
                {
                    locEnd.X = _wjStartLocation.X;
                }
                Point3D loc;
                if (_wallIsVertical)
                {
                    // A vertical wall from (2, 0) to (2, 4) grabbed at (2.1, 1) has offset (-0.1,
                    // -1). Moving the mouse to (3.1, 1.5) gives X = 3, so the start moves to (3,
                    // 0) and the end to (3, 4).
                    Point3D ls = _wjStartLocation;
                    ls.X = locEnd.X;

                    // Each end is grid-snapped separately. AdjustToGrid writes the unchanged point
                    // when it does not snap, so loc is always usable.
                    HomeViewport.AdjustToGrid(ls, out loc);
                    if (_startHasOtherWall)
                    {
                        // With a split, the new junction moves while the old one stays with the
                        // neighbours, and the connector stretches between them.
                        _wjStart2.LocalLocation = loc;
                    }
                    else
                    {
                        _wjStart.LocalLocation = loc;
                    }

                    Point3D le = _wjEndLocation;
                    le.X = locEnd.X;

                    HomeViewport.AdjustToGrid(le, out loc);
                    if (_endHasOtherWall)
                    {
                        _wjEnd2.LocalLocation = loc;
                    }
                    else
                    {
                        _wjEnd.LocalLocation = loc;
                    }
                }
                else
                {
                    // The same steps apply to any non-vertical wall, taking the new Y instead of
                    // the new X.
                    Point3D ls = _wjStartLocation;
                    ls.Y = locEnd.Y;

                    Point3D loc2;
                    HomeViewport.AdjustToGrid(ls, out loc2);
                    if (_startHasOtherWall)
                    {
                        _wjStart2.LocalLocation = loc2;
                    }
                    else
                    {
                        _wjStart.LocalLocation = loc2;
                    }

                    Point3D le = _wjEndLocation;
                    le.Y = locEnd.Y;

                    HomeViewport.AdjustToGrid(le, out loc2);
                    if (_endHasOtherWall)
                    {
                        _wjEnd2.LocalLocation = loc2;
                    }
                    else
                    {
                        _wjEnd.LocalLocation = loc2;
                    }
                }
            }

            /// <summary>
            /// When capture is lost before a completed mouse up, the whole design is restored from
            /// history. This also undoes the junctions and connectors added on mouse down.
            /// </summary>
            public void HandleMouseLost(MouseEventArgs e)
            {
                // IsAborted is still true only when the release handler did not finish, for
                // example after Escape.
                if (IsAborted)
                {
                    HomeViewport.ObjectDragging = null;
                    HomeDesign.Instance.TransactionHistory.RestoreHomeDesign();
                }
                // Both the finished path and the aborted path end here, back in the idle move
                // mode.
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }
        }

        /// <summary>
        /// Handle RoomMoving
        /// </summary>
        private class MoveRoomContext : DrawModeContextBase
        {
            private Point3D _locStart;
            private RoomSurface _roomSurface;
            /// <summary>
            /// Rooms that move together, starting with the clicked one. _roomContents holds their
            /// contents at the same indexes.
            /// </summary>
            private List<Room> _rooms = new List<Room>();
            private List<RoomContent> _roomContents = new List<RoomContent>();
            /// <summary>
            /// Every distinct junction of the moved rooms' walls, mapped to its world location when
            /// the move began.
            /// </summary>
            private Dictionary<WallJunction, Point3D> _wjs = new Dictionary<WallJunction, Point3D>();
            /// <summary>
            /// The junction nearest the group's top-left. Its original location anchors grid
            /// snapping.
            /// </summary>
            private WallJunction _wjPivot;
            /// <summary>
            /// Guards BeginMove so the detach happens once per gesture.
            /// </summary>
            private bool _beginMoved;
            private WallJunction _wjSnap;
            /// <summary>
            /// Junctions that DetachRooms reports as shared with the rest of the plan. They are
            /// refreshed on a finished release.
            /// </summary>
            private List<WallJunction> _sharedWjs;
            /// <summary>
            /// Junctions that DetachRooms reports as newly created. They are also refreshed on a
            /// finished release.
            /// </summary>
            private List<WallJunction> _newWjs;
            private WallJunction _wjTarget;

            public MoveRoomContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            private void CollectCommodities()
            {
                // The indexes of _rooms and _roomContents match, because CollectConnectedRooms
                // adds to both lists together.
                for (int i = 0; i < _rooms.Count; i++)
                {
                    Room room = _rooms[i];
                    var content = _roomContents[i];
                    foreach (HomeObject obj in room.Floor.Children)
                    {
                        // Materials are skipped, so only placed objects ride along with the room.
                        if (!(obj is HomeMaterial))
                        {
                            // The Commodity records the object's world location now, before
                            // anything moves.
                            content.FloorCommodities.Add(new Commodity(obj));
                        }
                    }
                    foreach (HomeObject obj in room.Ceiling.Children)
                    {
                        if (!(obj is HomeMaterial))
                        {
                            content.CeilCommodities.Add(new Commodity(obj));
                        }
                    }
                }
            }

            /// <summary>
            /// Runs only on the first mouse move. A click without movement therefore never detaches
            /// rooms or their contents.
            /// </summary>
            private void BeginMove()
            {
                if (_beginMoved)
                {
                    return;
                }
                _beginMoved = true;
                for (int i = 0; i < _rooms.Count; i++)
                {
                    var room = _rooms[i];
                    RoomContent content = _roomContents[i];
                    // Floor and ceiling objects are detached before DetachRooms and re-added
                    // afterwards, so they stay with their room through the detach. Only
                    // non-material children were collected, so materials remain in place.
                    foreach (var c in content.FloorCommodities)
                    {
                        var ho = c.HomeObject;
                        // Detached before the rooms are split off. The loop after DetachRooms
                        // re-adds each object to the same room's floor or ceiling.
                        ho.Detach();
                    }
                    foreach (Commodity c in content.CeilCommodities)
                    {
                        HomeObject ho = c.HomeObject;
                        ho.Detach();
                    }
                }
                World world = HomeViewport.World;
                RoomContainer roomC = world.RoomContainer;
                // DetachRooms reports which junctions are shared with the rest of the plan and
                // which were newly created. Both lists are refreshed on mouse up.
                roomC.DetachRooms(_rooms, out _sharedWjs, out _newWjs);
                for (int i = 0; i < _rooms.Count; i++)
                {
                    Room room = _rooms[i];
                    RoomContent content = _roomContents[i];
                    foreach (Commodity c in content.FloorCommodities)
                    {
                        HomeObject ho = c.HomeObject;
                        // Re-added to the room that owned it, found through the shared index.
                        room.Floor.AddChild(ho);
                    }
                    foreach (Commodity c in content.CeilCommodities)
                    {
                        HomeObject ho = c.HomeObject;
                        room.Ceiling.AddChild(ho);
                    }
                }
                // The first collected room is the one clicked, so its floor is the surface marked
                // as dragging.
                _roomSurface = _rooms[0].Floor;

                // Collects each wall once, even when two moved rooms share it.
                List<Wall> walls = new List<Wall>();
                foreach (Room room in _rooms)
                {
                    foreach (WallSurface ws in room.Surfaces)
                    {
                        // Each surface listed here is a wall surface whose parent is the wall.
                        Wall w = (Wall)ws.Parent;
                        if (!walls.Contains(w))
                        {
                            walls.Add(w);
                        }
                    }
                }
                // Seeded at the opposite infinities, so the first junction always replaces both
                // values.
                double maxY = double.NegativeInfinity;
                double minX = double.PositiveInfinity;
                foreach (Wall w in walls)
                {
                    // _wjs is a dictionary keyed by junction, so a junction shared by two walls is
                    // recorded once with its original world location.
                    if (!_wjs.ContainsKey(w.Start))
                    {
                        WallJunction wj = w.Start;
                        AddWallJunction(wj);
                        // The extremes are taken over all distinct junctions of every moved room.
                        // The pivot chosen from them drives grid snapping for the whole group.
                        if (wj.WorldLocation.X < minX)
                        {
                            minX = wj.WorldLocation.X;
                        }
                        if (wj.WorldLocation.Y > maxY)
                        {
                            maxY = wj.WorldLocation.Y;
                        }
                    }
                    if (!_wjs.ContainsKey(w.End))
                    {
                        WallJunction wj = w.End;
                        AddWallJunction(wj);
                        if (wj.WorldLocation.X < minX)
                        {
                            minX = wj.WorldLocation.X;
                        }
                        if (wj.WorldLocation.Y > maxY)
                        {
                            maxY = wj.WorldLocation.Y;
                        }
                    }
                }
                //adjust the wjs according to the leftTopPoint
                var leftTopPoint = new Point(minX, maxY);
                var shortDis = double.PositiveInfinity;
                WallJunction startWj = null;
                foreach (KeyValuePair<WallJunction, Point3D> wp in _wjs)
                {
                    WallJunction wj = wp.Key;
                    var dis = (Point3DEx.ToPoint(wj.WorldLocation) - leftTopPoint).Length;
                    // The strict comparison keeps the first junction found in dictionary order
                    // when two are equally close.
                    if (dis < shortDis)
                    {
                        shortDis = dis;
                        startWj = wj;
                    }
                }
                _wjPivot = startWj;
            }

            private void AddWallJunction(WallJunction wj)
            {
                // Dictionary.Add throws on a duplicate key, which is why both callers check
                // ContainsKey first.
                _wjs.Add(wj, wj.WorldLocation);
            }

            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                // The clicked room surface becomes the dragged object, which keeps it out of hit
                // testing.
                HomeViewport.ObjectDragging = HomeViewport.ObjectHovering;
                HomeViewport.ObjectHovering = null; //Clear hover indicator
                _locStart = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                // MoveObjectMode picks this context only when a RoomSurface is hovered, so the
                // cast holds on that path.
                var rs = (RoomSurface) HomeViewport.ObjectDragging;
                var room = (Room) rs.Parent;

                // Rooms are collected before contents, because CollectCommodities walks _rooms and
                // _roomContents by index.
                CollectConnectedRooms(room);
                CollectCommodities();

                // Nothing is detached yet. The first move does that in BeginMove.
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.MoveRoomMode.SetCurrent();
            }

            /// <summary>
            /// Walk is recursive over walls marked BindNeighborRooms, so rooms bound through such
            /// walls move together. The Contains check stops cycles.
            /// </summary>
            private void CollectConnectedRooms(Room room)
            {
                _rooms.Add(room);
                // A content holder is added with each room, which keeps both lists the same
                // length.
                _roomContents.Add(new RoomContent());
                foreach (WallSurface s in room.Surfaces)
                {
                    var wall = (Wall) s.Parent;
                    if (wall.BindNeighborRooms)
                    {
                        // The room on the other side of a binding wall joins the move.
                        var oppSurf = wall.GetOppositeSurface(s);
                        var oppRoom = oppSurf.Room;
                        if (_rooms.Contains(oppRoom))
                        {
                            continue;
                        }
                        // Rooms with an area below 0.1 are skipped and neither moved nor walked
                        // through.
                        if (oppRoom.Area < Room.MinimalArea) // Ignore invalid rooms
                        {
                            continue;
                        }
                        CollectConnectedRooms(oppRoom);
                    }
                }
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                var wpWorld = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(world);
                wpWorld.ResetGridSnap();

                // A release at the start point is treated as a click. Capture is released without
                // splitting walls or recording history. IsAborted stays true, so the capture-loss
                // handler then restores the design.
                if (doubleEx.EqualsZero((HomeViewport.MouseProvider.MouseLocation - Point3DEx.ToPoint(_locStart)).Length))
                {
                    HomeViewport.MouseProvider.ReleaseMouse();
                    return;
                }
                RoomContainer roomC = world.RoomContainer;
                WallContainer wc = world.WallContainer;
                // Walls are split where the moved shape now crosses others. This happens before
                // junctions are refreshed and rooms rebuilt.
                wc.SplitWalls();

                foreach (WallJunction wj in _sharedWjs)
                {
                    wj.RefreshWallJunction();
                }

                foreach (WallJunction wj in _newWjs)
                {
                    wj.RefreshWallJunction();
                }

                // Rooms are rebuilt after all junctions are refreshed, so they see the final
                // layout.
                roomC.UpdateRooms();

                HomeDesign.Instance.TransactionHistory.Record();
                // Cleared after the record and before the release, so the capture-loss handler
                // keeps the move.
                IsAborted = false;
                HomeViewport.ObjectDragging = null;
                // Releasing capture hands off to HandleMouseLost, which returns to MoveObjectMode.
                HomeViewport.MouseProvider.ReleaseMouse();
            }

            private WallJunction TargetWallJunction
            {
                get { return _wjTarget; }
                set
                {
                    _wjTarget = value;
                    HomeViewport.ObjectHovering = _wjTarget;
                }
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                // Does nothing after its first call in this gesture.
                BeginMove();
                // Re-set on every move because BeginMove may have replaced the clicked surface
                // with the floor of the first room. Setting it also re-runs the hit test and drops
                // the active object.
                HomeViewport.ObjectDragging = _roomSurface;
                _wjSnap = null;
                WallJunction ho = null;
                Point3D loc = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                // Offset from the press point. Pressing at (1, 1) and moving to (3, 2) gives (2,
                // 1).
                var vecOffset = loc - _locStart;
                // Applied to the original positions, so this is the raw placement before any snap.
                MoveRoom(vecOffset);

                World world = HomeViewport.World;
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(world);
                var wjc = world.WallJunctionContainer;
                double minDis = double.PositiveInfinity;

                // Same snapping rule as the polygon drag: only foreign junctions within 0.2 units
                // qualify, and the closest pair wins.
                if (wjc.Children.Count > _wjs.Count)
                {
                    foreach (KeyValuePair<WallJunction, Point3D> wp2 in _wjs)
                    {
                        WallJunction w = wp2.Key;
                        foreach (WallJunction w3 in wjc.Children)
                        {
                            // Junctions of the moved group are never snap targets.
                            if (!_wjs.ContainsKey(w3))
                            {
                                var dis = (w.WorldLocation - w3.WorldLocation).Length;
                                if (dis < 0.2)
                                {
                                    if (dis < minDis)
                                    {
                                        minDis = dis;
                                        ho = w3;
                                        _wjSnap = w;
                                    }
                                }
                            }
                        }
                    }
                }
                TargetWallJunction = ho;
                if (_wjSnap != null)
                {
                    // Adds the remaining gap so the paired junctions meet. MoveRoom then applies
                    // the total offset to the originals.
                    vecOffset += TargetWallJunction.WorldLocation - _wjSnap.WorldLocation;
                    MoveRoom(vecOffset);
                    wp.ResetGridSnap();
                }
                else
                {
                    Point3D loc1;
                    // The pivot's position after the raw placement is what gets snapped.
                    var gridDrag = HomeViewport.AdjustToGrid(_wjPivot.WorldLocation, out loc1);
                    if (gridDrag)
                    {
                        // The dictionary value is the pivot's original world location, so this
                        // offset puts the pivot on the grid and keeps the shape rigid.
                        vecOffset = loc1 - _wjs[_wjPivot];
                        MoveRoom(vecOffset);

                    }
                    // When nothing snapped, loc1 is the pivot's unchanged location, and the false
                    // flag tells the presenter that no snap occurred.
                    wp.SetGridSnap(gridDrag, Point3DEx.ToPoint(loc1));
                }
            }

            /// <summary>
            /// Positions are always set from the stored originals plus the offset, so repeated
            /// moves never accumulate error. Both suppress flags must be reset before room.Update,
            /// or the updates would be skipped.
            /// </summary>
            private void MoveRoom(Vector3D offset)
            {
                Room.SuppressRoomUpdate = true;
                // Both flags are set before any junction moves, so per-junction updates are held
                // back until all junctions have moved.
                WallJunction.SuppressUpdateWallSequence = true;
                foreach (KeyValuePair<WallJunction, Point3D> a in _wjs)
                {
                    WallJunction w = a.Key;
                    Point3D p = a.Value;
                    w.WorldLocation = p + offset;
                }
                WallJunction.SuppressUpdateWallSequence = false;
                Room.SuppressRoomUpdate = false;
                foreach (Room room in _rooms)
                {
                    // Each room is updated once, after every junction is in place.
                    room.Update();
                }

                foreach (RoomContent rc in _roomContents)
                {
                    foreach (Commodity c in rc.FloorCommodities)
                    {
                        // Each content item keeps the world location captured before the move, so
                        // furniture follows the room by the same offset.
                        c.HomeObject.WorldLocation = c.Location + offset;
                    }
                    foreach (Commodity c in rc.CeilCommodities)
                    {
                        c.HomeObject.WorldLocation = c.Location + offset;
                    }
                }
            }

            /// <summary>
            /// Capture is lost on every finish, including a normal mouse up. Only a capture loss
            /// with no completed move restores the design from history.
            /// </summary>
            public void HandleMouseLost(MouseEventArgs e)
            {
                if (IsAborted)
                {
                    HomeViewport.ObjectDragging = null;
                    HomeDesign.Instance.TransactionHistory.RestoreHomeDesign();
                }
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }
        }

        /// <summary>
        /// Objects that ride along with one room during a move. The order matches _rooms by index.
        /// </summary>
        private class RoomContent
        {
            /// <summary>
            /// Floor objects that move with the room, each paired with its starting location.
            /// </summary>
            public List<Commodity> FloorCommodities { get; set; }

            /// <summary>
            /// Ceiling objects, handled the same way as the floor objects.
            /// </summary>
            public List<Commodity> CeilCommodities { get; set; }

            public RoomContent()
            {
                FloorCommodities = new List<Commodity>();
                CeilCommodities = new List<Commodity>();
            }
        }

        /// <summary>
        /// Pairs an object with its world location at collection time. Moves are always applied
        /// from this stored location.
        /// </summary>
        private class Commodity
        {
            public HomeObject HomeObject { get; set; }

            public Point3D Location { get; set; }

            public Commodity(HomeObject homeObject)
            {
                HomeObject = homeObject;
                // Captured once at construction. Later moves add the offset to this value.
                Location = homeObject.WorldLocation;
            }
        }

        #region DragProductMode

        public class DragProductMode : DrawModeBase
        {
            public DragProductMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DragProductContext Context
            {
                // Cast of the shared context. It is valid while a DragProductContext is stored,
                // which HandleDragEnter ensures before making this mode current.
                get { return (DragProductContext)HomeViewport.DrawModeContext; }
            }

            public override void DragLeave(DragEventArgs e)
            {
                // Only drag events are overridden, so mouse events in this mode are ignored.
                Context.HandleDragLeave(e);
            }

            public override void DragOver(DragEventArgs e)
            {
                Context.HandleDragOver(e);
            }

            public override void Drop(DragEventArgs e)
            {
                Context.HandleDrop(e);
            }
        }
        # endregion

        #region MouseProviderClass

        /// <summary>
        /// Provides underlying mouse access
        /// </summary>
        private class MouseProviderClass : IMouse
        {
            private readonly HomeViewport _hv;

            public MouseProviderClass(HomeViewport hv)
            {
                _hv = hv;
            }

            #region IMouse Members

            public void CaptureMouse()
            {
                // The same border that receives all input events, so a captured gesture keeps
                // getting them.
                _hv._trackport.GetCaptureBorder().CaptureMouse();
            }

            public void ReleaseMouse()
            {
                _hv._trackport.GetCaptureBorder().ReleaseMouseCapture();
            }

            public bool IsMouseCaptured
            {
                // Reports the border's capture state. Abort uses it to decide whether there is
                // anything to release.
                get { return _hv._trackport.GetCaptureBorder().IsMouseCaptured; }
            }

            public void HitTest(Func<HomeObject, HomeObject, bool> filter)
            {
                // Hit tests the whole trackport root at the viewport's MouseLocation and applies
                // the filter as (dragged, candidate).
                _hv.HitTestGeometryInVisual(_hv._trackport.GetRoot().Visual, filter);
            }
            
            public void HitTest()
            {
                _hv.HitTestGeometryInVisual(_hv._trackport.GetRoot().Visual);
            }

            public Point MouseLocation
            {
                get { return _hv.MouseLocation; }
                // Writes the viewport property, so modes that read the location see the new value.
                set { _hv.MouseLocation = value; }
            }

            #endregion
        }
        #endregion

        #region MoveWallMode

        public class MoveWallMode : DrawModeBase
        {
            public MoveWallMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private MoveWallContext Context
            {
                // Valid while MoveWallContext is stored. That context makes this mode current only
                // after taking capture.
                get { return (MoveWallContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                // Forwarded without checks, because the context's fields were set up at the press.
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                // Both the finished slide and the aborted slide reach the context here.
                Context.HandleMouseLost(e);
            }


        }
        #endregion

        #region MoveOtherObjectContext
        /// <summary>
        /// Other Situation
        /// </summary>
        private class MoveOtherObjectContext : DrawModeContextBase
        {
            /// <summary>
            /// Set on the first move. A click without movement only releases capture.
            /// </summary>
            private bool _mouseMoved;

            /// <summary>
            /// Offset from the cursor to the object at the press. It is zero for wall and wiring
            /// fixtures.
            /// </summary>
            private Vector3D _vecOffset;
            /// <summary>
            /// Parent at the press, restored on rollback.
            /// </summary>
            private HomeObject _oldParent;

            /// <summary>
            /// Local coordinate system at the press, restored together with the parent.
            /// </summary>
            private CoordinateSystem _oldCoord;
            /// <summary>
            /// Elevation at the press. It is re-applied after every re-host so that a new host does
            /// not change the height.
            /// </summary>
            private double _oldElevation;

            public MoveOtherObjectContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            /// <summary>
            /// Aligned to DragObjectContext
            /// </summary>
            /// <param name="e"></param>
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                // MoveObjectMode has already checked that a draggable object is hovered.
                HomeObject ho = HomeViewport.ObjectHovering;
                _oldParent = ho.Parent;
                _oldCoord = ho.LocalCoordinateSystem;
                _oldElevation = ho.Elevation;

                HomeViewport.ObjectDragging = ho;
                HomeViewport.ObjectHovering = null; //Clear hover indicator
                // Wall and wiring fixtures take no grab offset, so they track the cursor directly.
                // Other objects keep their offset from the cursor.
                if (HomeViewport.ObjectDragging is WallFixture || HomeViewport.ObjectDragging is WiringFixture)
                {
                    _vecOffset = new Vector3D();
                }
                else
                {
                    // An object at (5, 5) grabbed at (4, 6) gets offset (1, -1), so the mouse at
                    // (10, 10) places it at (11, 9).
                    _vecOffset = HomeViewport.ObjectDragging.WorldLocation -
                                 PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                }

                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.MoveOtherObjectMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                // A press and release with no move only releases capture. IsAborted is still true,
                // so HandleMouseLost rolls back to the unchanged parent and makes the object
                // active. In the usual case a plain click therefore just selects the object.
                if (!_mouseMoved)
                {
                    HomeViewport.MouseProvider.ReleaseMouse();
                    return;
                }
                // Ending over no host, which is the temporary container, rolls the object back
                // instead of recording the move.
                if (RollBack())
                {
                    // After the rollback IsAborted is still true, so the capture-loss handler also
                    // treats the drag as cancelled and makes the object active.
                    HomeViewport.MouseProvider.ReleaseMouse();
                }
                else
                {
                    // Recorded before IsAborted is cleared and capture released, so the history
                    // holds the new host and position.
                    HomeDesign.Instance.TransactionHistory.Record();
                    HomeViewport.ActiveObject = HomeViewport.ObjectDragging;
                    // Cleared before the release, so HandleMouseLost skips its rollback branch
                    // whatever IsAborted holds.
                    HomeViewport.ObjectDragging = null;
                    IsAborted = false;
                    HomeViewport.MouseProvider.ReleaseMouse();
                }
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                _mouseMoved = true;
                // Hover is refreshed first, so the host chosen below is the object under the
                // cursor now.
                HomeViewport.MouseProvider.HitTest(FilterHelper.HitTestFilter);
                var locEnd = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation) + _vecOffset;
                if (HomeViewport.ObjectDragging is Man)
                {
                    // A Man figure is placed directly, with no host change and no elevation
                    // restore.
                    HomeViewport.ObjectDragging.LocalLocation = locEnd;
                }
                    
                else if (HomeViewport.ObjectDragging is HomeAnnotation)
                {
                    // Annotations take the world point converted into their parent's frame.
                    HomeViewport.ObjectDragging.LocalLocation = HomeViewport.ObjectDragging.Parent.TransformToLocal(locEnd);
                }
                else
                {
                    // move to another host
                    if (HomeViewport.ObjectHovering == null)
                    {
                        // no host or mouth move to the ground
                        HomeViewport.ObjectHovering = HomeViewport.World.TemporaryContainer;
                    }
                    // Re-parents onto the hovered object, or onto the temporary container over
                    // empty floor. Elevation is restored afterwards because a new host may change
                    // it.
                    HomeViewport.ObjectDragging.SetNewPosition(locEnd, HomeViewport.ObjectHovering);
                    
                    HomeViewport.ObjectDragging.Elevation = _oldElevation;
                }
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                if (IsAborted && HomeViewport.ObjectDragging != null)
                {
                    // Called before ActiveObject is set, so the restored object is the one made
                    // active.
                    ExecuteRollBack();
                    HomeViewport.ActiveObject = HomeViewport.ObjectDragging;
                    HomeViewport.ObjectDragging = null;
                }
                // Every ending, finished or aborted, returns to the idle move mode.
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }

            /// <summary>
            /// An object that started and ended in the temporary container is removed. Otherwise it
            /// returns to its old parent and coordinate system.
            /// </summary>
            private void ExecuteRollBack()
            {
                var ho = HomeViewport.ObjectDragging;
                // An object with no parent has nothing to restore.
                if (ho.Parent == null)
                {
                    return;
                }
                if (ho.Parent is TemporaryContainer && _oldParent is TemporaryContainer)
                {
                    // The old host and the current host are both the temporary container, so the
                    // object never had a real host and is removed instead of kept.
                    ho.Remove();
                    return;
                }
                
                ho.ChangeParent(_oldParent);
                // Set after the parent change, so the saved local values apply under the original
                // parent.
                ho.LocalCoordinateSystem = _oldCoord;
            }

            private bool RollBack()
            {
                HomeObject ho = HomeViewport.ObjectDragging;
                // Ending over empty floor leaves the object in the temporary container. That case
                // is rolled back, and the method reports true.
                if (ho != null && ho.Parent is TemporaryContainer)
                {
                    ExecuteRollBack();
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region DrawEllipseEndMode

        public class DrawEllipseEndMode : DrawModeBase
        {
            public DrawEllipseEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DrawEllipseContext Context
            {
                get { return (DrawEllipseContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }

        private class DrawEllipseContext : DrawModeContextBase
        {
            private HomeEllipse _homeEllipse;
            public DrawEllipseContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                // Start and end both take the press point, so the ellipse starts with zero size.
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                _homeEllipse = new HomeEllipse();
                _homeEllipse.StartPoint = loc;
                _homeEllipse.EndPoint = loc;

                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                // Added to the model at once, so it is drawn while the mouse moves.
                ac.AddChild(_homeEllipse);
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.DrawEllipseEndMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;

                // Shapes 0.05 units or less in either dimension are discarded instead of recorded.
                if (_homeEllipse.Bounds2D.Width <= 0.05 || _homeEllipse.Bounds2D.Height <= 0.05)
                {
                    // With start (1, 1) and end (1.03, 3) the width is 0.03, too small, so the
                    // ellipse is removed.
                    ac.RemoveChild(_homeEllipse);
                }
                else
                {
                    HomeDesign.Instance.TransactionHistory.Record();
                }

                // Cleared so the capture-loss handler that follows the release finds nothing to
                // remove, and the recorded ellipse stays.
                _homeEllipse = null;

                HomeViewport.MouseProvider.ReleaseMouse();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                // Scrolls first when the cursor is near an edge, then reads the position.
                HomeViewport.AutoGlideViewport(e);
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                _homeEllipse.EndPoint = loc;
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                // A non-null ellipse here means capture ended without a release, for example on
                // Escape, so the preview is removed.
                if (_homeEllipse != null)
                {
                    World world = HomeViewport.World;
                    AnnotationContainer ac = world.AnnotationContainer;
                    ac.RemoveChild(_homeEllipse);
                    _homeEllipse = null;
                }
                // Back to the idle ellipse mode for the next shape.
                HomeViewport.RootDrawMode.NonCapturedMode.DrawEllipseMode.SetCurrent();
            }
        }
        #endregion

        #region DrawRulerMode
        public class DrawRulerMode : DrawModeBase
        {
            public DrawRulerMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // Starts a one-off measurement. The ruler line is removed again when capture ends.
                var context = new DrawRulerContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

        }
        #endregion

        #region MoveWallJunctionMode

        public class MoveWallJunctionMode : DrawModeBase
        {
            public MoveWallJunctionMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private MoveWallJunctionContext Context
            {
                get { return (MoveWallJunctionContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }

        private class MoveWallJunctionContext : DrawModeContextBase
        {
            /// <summary>
            /// Offset from the cursor to the junction at the press.
            /// </summary>
            private Vector3D _vecOffset;
            private Point3D _locStart;
            private WallJunction _wj;
            private Point3D _wjStartLocation;

            public MoveWallJunctionContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            /// <summary>
            /// The offset keeps the junction from jumping to the cursor. The start location is kept
            /// so an aborted drag can put it back.
            /// </summary>
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                HomeViewport.ObjectDragging = HomeViewport.ObjectHovering;
                HomeViewport.ObjectHovering = null; //Clear hover indicator
                _locStart = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                _wj = HomeViewport.ObjectDragging as WallJunction;
                // A press on anything other than a junction ends here without capture, so no mode
                // switch happens.
                if (_wj == null)
                {
                    return;
                }
                _vecOffset = _wj.LocalLocation - _locStart;
                _wjStartLocation = _wj.LocalLocation;
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.MoveWallJunctionMode.SetCurrent();
            }
            /// <summary>
            /// This handler does not switch modes. Releasing capture raises the capture-loss
            /// handler, which returns to MoveObjectMode.
            /// </summary>
            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                WallContainer wc = world.WallContainer;
                RoomContainer roomC = world.RoomContainer;
                // Splitting, room rebuilding and shape updates come before the record, so the
                // history holds the final geometry.
                wc.SplitWalls();
                roomC.UpdateRooms();
                roomC.UpdateRoomsShape();
                HomeDesign.Instance.TransactionHistory.Record();
                // Cleared before the release, so the capture-loss handler keeps the new location.
                IsAborted = false;
                HomeViewport.MouseProvider.ReleaseMouse();
                // The capture-loss handler clears the dragged object only on an abort, so a
                // finished drag clears it here.
                HomeViewport.ObjectDragging = null;
            }
            public void HandleNextMouseMove(MouseEventArgs e)
            {
                try
                {
                    // Only other wall junctions are considered when hovering. The dragged junction
                    // itself is skipped by the hit test, so hovering one means snapping onto it.
                    HomeViewport.MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is WallJunction);

                    HomeObject ho = HomeViewport.ObjectHovering;
                    if (ho is WallJunction)
                    {
                        // The junction lands exactly on the other junction. No grid or angle snap
                        // applies in that case.
                        _wj.LocalLocation = ho.LocalLocation;
                    }
                    else
                    {
                        Point locMouse = HomeViewport.MouseProvider.MouseLocation;
                        Point3D loc = PointEx.ToPoint3D(locMouse);
                        // Keeps the grab offset, so the junction does not jump to the cursor.
                        loc = loc + _vecOffset;
                        Point3D newPosition;
                        // Grid snapping comes first. If angle snap is on, AdjustLocation may then
                        // move the point again, so the grid marker can differ from the final spot.
                        var gridSnap = HomeViewport.AdjustToGrid(loc, out newPosition);
                        _wj.LocalLocation = newPosition;
                        var wpWorld = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                        wpWorld.SetGridSnap(gridSnap, Point3DEx.ToPoint(newPosition));
                        if (HomeViewport.IsAngleSnap)
                        {
                            _wj.AdjustLocation();
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception during a move releases capture. IsAborted is still true, so
                    // the capture-loss handler puts the junction back at its start location.
                    HomeViewport.MouseProvider.ReleaseMouse();
                }
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                if (IsAborted)
                {
                    // Only the junction location is restored. Nothing was recorded for this drag.
                    _wj.LocalLocation = _wjStartLocation;
                    HomeViewport.ObjectDragging = null;
                }
                var wpWorld = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                if (wpWorld != null)
                {
                    // The grid marker is cleared on every ending.
                    wpWorld.ResetGridSnap();
                }
                // Returns to the idle move mode.
                HomeViewport.RootDrawMode.NonCapturedMode.MoveObjectMode.SetCurrent();
            }
        }
        #endregion

        #region DragRoomPolyMode

        public class DragRoomPolyMode : DrawModeBase
        {
            public DragRoomPolyMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            /// <summary>
            /// Valid while DragRoomPolyContext is stored. Its handlers check _walls and do nothing
            /// after a rejected or finished drag.
            /// </summary>
            private DragRoomPolyContext Context
            {
                get { return (DragRoomPolyContext)HomeViewport.DrawModeContext; }
            }

            public override void DragLeave(DragEventArgs e)
            {
                Context.HandleDragLeave(e);
            }

            public override void DragOver(DragEventArgs e)
            {
                Context.HandleDragOver(e);
            }

            public override void Drop(DragEventArgs e)
            {
                Context.HandleDrop(e);
            }
        }
        #endregion

        #region DrawRoomMode

        public class DrawRoomMode : DrawModeBase
        {

            public DrawRoomMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // Each room gets a fresh context, so each rectangle starts from clean fields.
                var context = new DrawRoomContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                // Hover is limited to junctions and walls, which AdjustLocation then snaps the
                // first corner to.
                MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is WallJunction || hoCandidate is Wall);
                if (HomeViewport.SnapToGrids)
                {
                    Point3D loc;
                    var gridSnap = HomeViewport.AdjustToGrid(PointEx.ToPoint3D(HomeViewport.MouseLocation), out loc);

                    var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                    wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(loc));
                }
            }

            public override Cursor DefaultCursor
            {
                get { return PresenterResourceDictionary.Instance.DrawRoomCursor; }
            }
        }

        /// <summary>
        /// 
        /// Collect Users' inputs and show relative feedbacks
        /// </summary>
        private class DrawRoomContext : DrawModeContextBase
        {
            /// <summary>
            /// Corners (0, 0) and (0.6, 0.7) have a diagonal of about 0.92 and are removed. Corners
            /// (0, 0) and (0.8, 0.8) give about 1.13 and are kept.
            /// </summary>
            private const double MinimalRoomSize = 1;
            /// <summary>
            /// Corners 0 to 3. Corner 0 stays at the press, corner 3 is dragged, and corners 1 and
            /// 2 follow.
            /// </summary>
            private readonly WallJunction[] _roomWjs = new WallJunction[4];

            private Wall[] _roomWalls;
            /// <summary>
            /// True while the size dialog is open. Moves and capture loss are ignored during that
            /// time.
            /// </summary>
            private bool _isDlgShowing;

            public DrawRoomContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            /// <summary>
            /// Collecting First MouseDown
            /// </summary>
            /// <param name="e"></param>
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                if (Application.Current != null)
                {
                    // Shows the first-press hint only when an application exists to supply the
                    // resources.
                    HomeViewport.SizeHelperInfo = Properties.Resource.DrawRoomModeMouseDown;
                }
                World world = HomeViewport.World;
                WallJunctionContainer wjc = world.WallJunctionContainer;
                WallContainer wc = world.WallContainer;
                Point loc = HomeViewport.MouseProvider.MouseLocation;

                Point3D locAdjusted = PointEx.ToPoint3D(loc);
                // Snaps the first corner to a hovered junction or wall, or else to the grid, using
                // the hover from the last idle move.
                locAdjusted = HomeViewport.AdjustLocation(locAdjusted);
                // All four corners start at the same point. Corner 3 follows the mouse, corner 1
                // shares corner 0's Y, and corner 2 shares corner 0's X, so the walls 0-1, 0-2,
                // 1-3 and 2-3 always form an axis-aligned rectangle.
                for (int i = 0; i < 4; i++)
                {
                    _roomWjs[i] = wjc.CreateWallJunction(locAdjusted);
                }
                _roomWalls = new Wall[4];
                // Wall 0 joins corners 0 and 1, wall 1 joins corners 0 and 2, wall 2 joins corners
                // 1 and 3, and wall 3 joins corners 2 and 3.
                _roomWalls[0] = wc.CreateWall(_roomWjs[0], _roomWjs[1]);
                _roomWalls[1] = wc.CreateWall(_roomWjs[0], _roomWjs[2]);
                _roomWalls[2] = wc.CreateWall(_roomWjs[1], _roomWjs[3]);
                _roomWalls[3] = wc.CreateWall(_roomWjs[2], _roomWjs[3]);
                foreach (Wall w in _roomWalls)
                {
                    // No Snap while dragging
                    w.IsMomentary = true;
                }
                // Corner 3 is the dragged junction, so the hit test skips it and reports what lies
                // underneath.
                HomeViewport.ObjectDragging = _roomWjs[3];
                // Capture keeps moves and the next press flowing to DrawRoomEndMode.
                HomeViewport.MouseProvider.CaptureMouse();

                // Change to Captured Mode
                HomeViewport.RootDrawMode.CapturedMode.DrawRoomEndMode.SetCurrent();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                if (_isDlgShowing)
                {
                    return;
                }
                HomeViewport.AutoGlideViewport(e);

                HomeViewport.MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is WallJunction || hoCandidate is Wall);

                // Null after the dialog or a finishing click, so late moves change nothing.
                if (HomeViewport.ObjectDragging == null)
                {
                    return;
                }

                Point loc = HomeViewport.MouseProvider.MouseLocation;
                Point3D locP3 = PointEx.ToPoint3D(loc);
                // The dragged corner snaps to a hovered junction or wall, or to the grid.
                locP3 = HomeViewport.AdjustLocation(locP3);

                HomeViewport.ObjectDragging.LocalLocation = locP3;
                // With corner 0 at (1, 1) and the mouse at (4, 3), corner 1 goes to (4, 1), corner
                // 2 to (1, 3) and corner 3 to (4, 3). Z is forced to 0 for corners 1 and 2.
                _roomWjs[1].LocalLocation = new Point3D(locP3.X, _roomWjs[0].LocalLocation.Y, 0);
                _roomWjs[2].LocalLocation = new Point3D(_roomWjs[0].LocalLocation.X, locP3.Y, 0);
                if (Application.Current != null)
                {
                    string widthStr = Properties.Resource.DrawRoomModeRoomWidth,
                        heightStr = Properties.Resource.DrawRoomModeRoomHeight,
                        meterStr = Properties.Resource.MeterUnit;
                    // Wall 0 runs along X and wall 1 along Y, so these are the width and height.
                    // For example, corners (0,0) and (3,2.5) show 3.00 and 2.50.
                    HomeViewport.SizeHelperInfo = String.Format("{0} {1:F2}, {2} {3:F2}({4})", widthStr, _roomWalls[0].Length, heightStr, _roomWalls[1].Length, meterStr);
                }
            }

            public void HandleNextLeftMouseDown(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                var wc = world.WallContainer;
                var rc = world.RoomContainer;
                // This compares the opposite corners 0 and 3 of the rectangle. A diagonal under one
                // unit is treated as too small, and the walls are removed instead of kept.
                if ((_roomWjs[0].LocalLocation - _roomWjs[3].LocalLocation).Length < MinimalRoomSize)
                {
                    // remove the room
                    foreach (Wall w in _roomWalls)
                    {
                        // Rooms that are too small are removed here. IsAborted is cleared
                        // afterwards, so the capture-loss handler does not remove them a second
                        // time.
                        w.Remove();
                    }
                }
                else
                {
                    // Split Wall
                    wc.SplitWalls();
                    // Rooms are rebuilt after the split, and only then are the momentary flags
                    // cleared and the history recorded.
                    rc.UpdateRooms();
                    // Called once the walls have joined the plan. The four walls were marked
                    // momentary at the press.
                    world.UpdateMomentaries();
                    HomeDesign.Instance.TransactionHistory.Record();
                }
                HomeViewport.ObjectDragging = null;
                IsAborted = false;
                // The release leads to HandleMouseLost, which clears the status text and grid
                // marker and returns to DrawRoomMode.
                HomeViewport.MouseProvider.ReleaseMouse();
            }

            public void HandleNextRightMouseDown(MouseButtonEventArgs e)
            {
                // ShowDialog blocks here. See the flag handling in the capture-loss handler.
                var popup = new RoomDrawingPopup(HomeViewport.DataContext, _roomWjs, _roomWalls);
                popup.Owner = Application.Current.MainWindow;
                _isDlgShowing = true;
                HomeViewport.SetPopupLocation(popup);
                // ShowDialog blocks and takes the capture away, so the flag stops the capture-loss
                // handler from tearing the room down mid-dialog. Capture is taken again and
                // released afterwards so the finish runs once the dialog is closed. Any result
                // other than true counts as an abort.
                IsAborted = popup.ShowDialog() != true;
                HomeViewport.MouseProvider.CaptureMouse();
                _isDlgShowing = false;
                // Cleared so that moves arriving before the finish do nothing.
                HomeViewport.ObjectDragging = null;
                // This release runs the capture-loss handler with the flag down. It removes the
                // walls unless the dialog was confirmed.
                HomeViewport.MouseProvider.ReleaseMouse();
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                // Ignored while the dialog holds the capture, so the preview survives.
                if (_isDlgShowing)
                {
                    return;
                }
                // IsAborted is false only after a finished left click or a confirmed dialog. Every
                // other way out removes the preview walls.
                if (IsAborted)
                {
                    foreach (Wall w in _roomWalls)
                    {
                        w.Remove();
                    }
                }

                HomeViewport.ObjectDragging = null;
                var wpWorld = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                wpWorld.ResetGridSnap();
                // Clears the size text shown during drawing.
                HomeViewport.SizeHelperInfo = "";
                // Returns to idle room drawing for the next rectangle.
                HomeViewport.RootDrawMode.NonCapturedMode.DrawRoomMode.SetCurrent();
            }
        }
        #endregion

        #region MoveObjectMode

        public class MoveObjectMode : DrawModeBase
        {
            public MoveObjectMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override Cursor DefaultCursor
            {
                get { return Cursors.Arrow; }
            }

            /// <summary>
            /// Collates the events into different DrawModeContext
            /// </summary>
            /// <param name="e"></param>
            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // One context is chosen per press, or none, in which case the press is ignored.
                DrawModeContextBase context;
                // MouseHandle Editing
                if (HomeViewport.MouseHandle != null)
                {
                    // A handle under the cursor wins over any hovered object.
                    context = new MoveMouseHandleContext(HomeViewport);
                }
                else if (HomeViewport.ObjectHovering == null)
                {
                    // A press over nothing starts no gesture.
                    return;
                }
                #region HomeObject
                else if (HomeViewport.ObjectHovering.CanDrag)
                {
                    // The type checks run in order: Wall, then WallJunction, then RoomSurface,
                    // then any other draggable object.
                    if (HomeViewport.ObjectHovering is Wall)
                    {
                        context = new MoveWallContext(HomeViewport);
                    }
                    else if (HomeViewport.ObjectHovering is WallJunction)
                    {
                        context = new MoveWallJunctionContext(HomeViewport);
                    }
                    else if (HomeViewport.ObjectHovering is RoomSurface)
                    {
                        context = new MoveRoomContext(HomeViewport);
                    }
                    else
                    {
                        context = new MoveOtherObjectContext(HomeViewport); // works for other HomeObject
                    }
                }
                #endregion
                else
                {
                    // A hovered object that cannot be dragged starts no gesture.
                    return;
                }
                // Stored before the first handler runs, because that handler makes the captured
                // leaf current and that leaf reads this property.
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            /// <summary>
            /// Empty outside of debug builds, and calls to it are removed there.
            /// </summary>
            [Conditional("DEBUG")]
            private void DumpWalls()
            {
            }

            public override void MouseMove(MouseEventArgs e)
            {
                // Idle moves only refresh hover and mouse handles.
                MouseProvider.HitTest(FilterHelper.HitTestFilter);                
            }

        }
        #endregion

        #region DrawTextMode
        public class DrawTextMode : DrawModeBase
        {
            public DrawTextMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                Point loc = MouseProvider.MouseLocation;
                string sampleText = Properties.Resource.SampleText;

                var homeText = new HomeText(sampleText);
                // Each click places a sample text at the cursor, with no capture and no drag.
                homeText.LocalLocation = PointEx.ToPoint3D(loc);

                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                ac.AddChild(homeText);

                // Recorded at once, so each click makes one history entry.
                HomeDesign.Instance.TransactionHistory.Record();
            }

            public override void MouseMove(MouseEventArgs e)
            {
                // Hover is limited to existing text objects.
                MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is HomeText);
            }

            public override Cursor DefaultCursor
            {
                get { return PresenterResourceDictionary.Instance.DrawTextCursor; }
            }
        }
        #endregion

        #region NonCapturedMode
        public class NonCapturedMode : DrawModeBase
        {
            private readonly DrawLineMode _drawLineMode;
            private readonly DrawRoomMode _drawRoomMode;
            private readonly DrawWallMode _drawWallMode;
            private readonly DrawTextMode _drawTextMode;
            private readonly MoveObjectMode _moveObjectMode;
            private readonly DrawRectangleMode _drawRectangleMode;
            private readonly DrawEllipseMode _drawEllipseMode;
            private readonly DrawRulerMode _drawRulerMode;
            private readonly NullDrawMode _nullDrawMode;

            public NonCapturedMode(HomeViewport homeViewport, DrawModeBase parentMode) : base(homeViewport, parentMode)
            {
                // Added first, so it is the default leaf that NonCapturedMode.SetCurrent sinks to.
                _moveObjectMode = new MoveObjectMode(homeViewport, this);
                AddChildMode(_moveObjectMode);
                _drawRoomMode = new DrawRoomMode(homeViewport, this);
                AddChildMode(_drawRoomMode);
                _drawWallMode = new DrawWallMode(homeViewport, this);
                AddChildMode(_drawWallMode);
                _drawTextMode = new DrawTextMode(homeViewport, this);
                AddChildMode(_drawTextMode);
                _drawLineMode = new DrawLineMode(homeViewport, this);
                AddChildMode(_drawLineMode);
                _drawEllipseMode = new DrawEllipseMode(homeViewport, this);
                AddChildMode(_drawEllipseMode);
                _drawRectangleMode = new DrawRectangleMode(homeViewport, this);
                AddChildMode(_drawRectangleMode);
                _drawRulerMode = new DrawRulerMode(homeViewport, this);
                AddChildMode(_drawRulerMode);
                // The empty leaf used by the navigation modes.
                _nullDrawMode = new NullDrawMode(homeViewport, this);
                AddChildMode(_nullDrawMode);
            }

            public MoveObjectMode MoveObjectMode
            {
                get { return _moveObjectMode; }
            }

            public DrawRoomMode DrawRoomMode
            {
                get { return _drawRoomMode; }
            }

            public DrawWallMode DrawWallMode
            {
                get { return _drawWallMode; }
            }

            public DrawTextMode DrawTextMode
            {
                get { return _drawTextMode; }
            }

            public DrawLineMode DrawLineMode
            {
                get { return _drawLineMode; }
            }

            public DrawEllipseMode DrawEllipseMode
            {
                get { return _drawEllipseMode; }
            }

            public DrawRectangleMode DrawRectangleMode
            {
                get { return _drawRectangleMode; }
            }

            public DrawRulerMode DrawRulerMode
            {
                get { return _drawRulerMode; }
            }

            public NullDrawMode NullDrawMode
            {
                get { return _nullDrawMode; }
            }

            /// <summary>
            /// The mouse snapshot is taken before the popup opens. Right-clicking empty space opens
            /// nothing.
            /// </summary>
            public override void RightMouseUp(MouseButtonEventArgs e)
            {
                if (HomeViewport.ObjectHovering == null)
                {
                    return;
                }
                HomeViewport.MouseLocationSnapshot = MouseProvider.MouseLocation;// use when create new product box
                // The factory builds a window for the hovered object. Assigning it closes any
                // previous popup and shows this one through the dispatcher.
                HomeViewport.Popup = HomePopupFactory.CreatePopup(HomeViewport.DataContext,
                                                                   HomeViewport.ObjectHovering);
            }

            /// <summary>
            /// Handle Different DnD Situaion
            /// </summary>
            /// <param name="e"></param>
            public override void DragEnter(DragEventArgs e)
            {
                IDataObject data = e.Data;
                var formats = data.GetFormats();
                // A drag with no formats is ignored.
                if (formats == null || formats.Length == 0)
                {
                    return;
                }

                // The kind of drag is chosen by the type of the first data format: a stream means
                // a file, a string means a room outline, and a product means an item.
                object o = data.GetData(formats[0]);
                // A stream starts a file drag. If the first format matches none of the three
                // types, no context is created, and later drag events reach an idle leaf that
                // ignores them.
                if (o is MemoryStream)
                {
                    // Browser
                    var context = new DragFileContext(HomeViewport);
                    HomeViewport.DrawModeContext = context;
                    context.HandleDragEnter(e);
                }
                else if (o is string)
                {
                    // XXX.Room
                    var context = new DragRoomPolyContext(HomeViewport);
                    // Each drag entry replaces the stored context and drops any earlier one.
                    HomeViewport.DrawModeContext = context;
                    context.HandleDragEnter(e);
                }
                else if (o is HomeProduct)
                {
                    // XXX.Product
                    var context = new DragProductContext(HomeViewport);
                    HomeViewport.DrawModeContext = context;
                    context.HandleDragEnter(e);
                }
            }

        }
        #endregion

        #region DrawWallContext
        /// <summary>
        /// During the period from the first mouse down to the next 
        /// </summary>
        private class DrawWallContext : DrawModeContextBase
        {
            /// <summary>
            /// Start junction of the segment being drawn.
            /// </summary>
            private WallJunction _wj0;
            /// <summary>
            /// End junction of the segment, the one the mouse drags.
            /// </summary>
            private WallJunction _wj1;
            /// <summary>
            /// The momentary segment that is not yet committed.
            /// </summary>
            private Wall _wall;
            /// <summary>
            /// How moves place the end junction. It can be changed from the dialog.
            /// </summary>
            private WallLengthMode _wallLengthMode;
            /// <summary>
            /// True while the settings dialog is open.
            /// </summary>
            private bool _isDlgShowing;
            public DrawWallContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }

            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                if (Application.Current != null)
                {
                    // The hint text appears only when an application exists.
                    HomeViewport.SizeHelperInfo = Properties.Resource.DrawWallModeMouseDown;
                }
                World world = HomeViewport.World;
                WallJunctionContainer wjc = world.WallJunctionContainer;
                WallContainer wc = world.WallContainer;
                // StartLocked lets the end follow the cursor freely. The other length mode, chosen
                // in the dialog, keeps the wall length and only turns it toward the mouse.
                _wallLengthMode = WallLengthMode.StartLocked;
                // Hover is refreshed for walls and junctions right at the press, so AdjustLocation
                // snaps the start to what is under the cursor now.
                HomeViewport.MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is WallJunction ||
                                                                             hoCandidate is Wall);
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                Point3D locAdjusted = PointEx.ToPoint3D(loc);
                locAdjusted = HomeViewport.AdjustLocation(locAdjusted);
                // Two junctions at the same snapped point form a zero-length wall. Its end
                // junction is the one being dragged.
                _wj0 = wjc.CreateWallJunction(locAdjusted);
                _wj1 = wjc.CreateWallJunction(locAdjusted);
                _wall = wc.CreateWall(_wj0, _wj1);
                // Marked momentary so hover and snapping leave it out while it follows the mouse.
                _wall.IsMomentary = true;
                // The end junction is the dragged one, which the hit test then skips.
                HomeViewport.ObjectDragging = _wj1;
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.DrawWallEndMode.SetCurrent();
            }

            public void HandleNextLeftMouseDown(MouseButtonEventArgs e)
            {
                // Segments shorter than 0.24 units end the drawing sequence instead of being kept.
                if (_wall.Length < Wall.MinimalWallLength)
                {
                    // Abort releases capture. IsAborted is still true, so the capture-loss handler
                    // removes this short segment and ends the drawing.
                    Abort();
                    return;
                }
                World world = HomeViewport.World;
                var wjc = world.WallJunctionContainer;
                var wc = world.WallContainer;
                var rc = world.RoomContainer;
                // Taken before SplitWalls, so the next segment starts where this one ended.
                Point3D loc = _wj1.LocalLocation;
                wc.SplitWalls();
                rc.UpdateRooms();

                // The segment leaves momentary state before the record, so the history sees it as
                // a normal wall.
                _wall.IsMomentary = false;
                // Each committed segment is its own history entry. IsAborted stays true, so a
                // later capture loss removes only the new momentary segment.
                HomeDesign.Instance.TransactionHistory.Record();

                // The next segment starts at the end of the committed one. Drawing continues until
                // capture is lost.
                _wj0 = wjc.CreateWallJunction(loc);
                _wj1 = wjc.CreateWallJunction(loc);
                // The new segment starts at zero length on the previous end point.
                _wall = wc.CreateWall(_wj0, _wj1);
                _wall.IsMomentary = true;
                HomeViewport.ObjectDragging = _wj1;
            }

            public void HandleNextRightMouseDown(MouseButtonEventArgs e)
            {
                // The dialog works on the current segment.
                var popup = new WallDrawingPopup(HomeViewport.DataContext, _wall);
                popup.Owner = Application.Current.MainWindow;
                WallDrawingViewModel vm = popup.ViewModel;
                // The dialog opens with the viewport's current settings.
                vm.IsAngleSnap = HomeViewport.IsAngleSnap;
                vm.WallLengthMode = _wallLengthMode;
                _isDlgShowing = true;
                HomeViewport.SetPopupLocation(popup);
                // ShowDialog takes the capture, and the flag keeps the capture-loss handler from
                // ending the drawing. Capture is taken back so drawing continues if the dialog is
                // confirmed.
                bool confirmed = popup.ShowDialog() == true;
                HomeViewport.MouseProvider.CaptureMouse();
                _isDlgShowing = false;
                if (!confirmed)
                {
                    // A cancelled dialog releases capture. With the flag down and IsAborted true,
                    // the capture-loss handler removes the open segment and ends the drawing.
                    HomeViewport.MouseProvider.ReleaseMouse();
                    return;
                }
                // Only a confirmed dialog updates the length mode and the shared angle-snap
                // setting.
                _wallLengthMode = vm.WallLengthMode;
                HomeViewport.IsAngleSnap = vm.IsAngleSnap;
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                if (_isDlgShowing)
                {
                    return;
                }
                HomeViewport.AutoGlideViewport(e);
                Point locMouse = HomeViewport.MouseProvider.MouseLocation;
                Point3D locP3 = PointEx.ToPoint3D(locMouse);

                // In StartLocked mode the end follows the cursor, with snapping.
                if (_wallLengthMode == WallLengthMode.StartLocked)
                {
                    HomeViewport.MouseProvider.HitTest((hoDragging, hoCandidate) => hoCandidate is Wall ||
                                                                                 hoCandidate is WallJunction);
                    locP3 = HomeViewport.AdjustLocation(locP3);
                    // When a wall or junction is hovered, AdjustLocation has already snapped the
                    // point onto it. Only free space falls back to grid snapping and optional
                    // angle snapping.
                    if (HomeViewport.ObjectHovering != null)
                    {
                        // When a wall or junction is hovered, the snapped point is used directly,
                        // with no angle adjustment.
                        _wj1.LocalLocation = locP3;
                    }
                    else
                    {
                        Point3D loc2P3;
                        var gridSnap = HomeViewport.AdjustToGrid(PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation), out loc2P3);
                        _wj1.LocalLocation = loc2P3;
                        // ObjectDragging is _wj1 here, so the angle adjustment acts on the end
                        // junction.
                        if (HomeViewport.IsAngleSnap)
                        {
                            ((WallJunction)HomeViewport.ObjectDragging).AdjustLocationStrictly();
                        }

                        var wp = (WorldPresenter)HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                        if (wp != null)
                        {
                            wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(loc2P3));
                        }
                    }
                }
                else
                {
                    var wjStart = _wall.GetTheOtherJunction(_wj1);
                    // Direction from the start junction toward the cursor.
                    var vecP3 = PointEx.ToPoint3D(HomeViewport.MouseLocation) - wjStart.LocalLocation;
                    // A zero vector cannot be normalized. The move is skipped while the mouse sits
                    // on the start junction.
                    if (doubleEx.EqualsZero(vecP3.Length))
                        return;
                    vecP3.Normalize();
                    // The direction is scaled to the current wall length. For example, a 3-unit
                    // wall pointed at (0,5) from the origin ends at (0,3).
                    vecP3 *= _wall.Length;
                    _wj1.LocalLocation = wjStart.LocalLocation + vecP3;
                    if (HomeViewport.IsAngleSnap)
                    {
                        // Angle snap may turn the fixed-length segment further after it is placed.
                        _wj1.AdjustLocationStrictly();
                    }
                }
                if (Application.Current != null)
                {
                    string baseStr = Properties.Resource.DrawWallModeMouseMove,
                        meter = Properties.Resource.MeterUnit;
                    // A segment of length 2.456 shows as 2.46.
                    HomeViewport.SizeHelperInfo = String.Format("{0} {1:F2} ({2})", baseStr, _wall.Length, meter);
                }
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                if (_isDlgShowing)
                {
                    return;
                }
                // Only the uncommitted momentary segment is removed. Segments already recorded
                // stay in the plan.
                if (IsAborted)
                {
                    // Removes only the open segment. Committed segments stay.
                    _wall.Remove();
                }

                HomeViewport.ObjectDragging = null;
                HomeViewport.SizeHelperInfo = "";
                // Returns to idle wall drawing.
                HomeViewport.RootDrawMode.NonCapturedMode.DrawWallMode.SetCurrent();
            }
        }

        #endregion

        #region DrawWallEndMode

        public class DrawWallEndMode : DrawModeBase
        {
            public DrawWallEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            /// <summary>
            /// Valid while DrawWallContext is stored. LeftMouseUp is not overridden, so releases
            /// between presses are ignored and each segment ends on a press.
            /// </summary>
            private DrawWallContext Context
            {
                get { return (DrawWallContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // A further press commits the current segment and starts the next.
                Context.HandleNextLeftMouseDown(e);
            }

            public override void RightMouseDown(MouseButtonEventArgs e)
            {
                // A right press opens the settings dialog.
                Context.HandleNextRightMouseDown(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DrawRulerContext
        private class DrawRulerContext : DrawModeContextBase
        {
            /// <summary>
            /// The measuring line, present only while the gesture lasts.
            /// </summary>
            private HomeLine _homeRuler;

            public DrawRulerContext(HomeViewport homeViewport)
                : base(homeViewport)
            {
            }
            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                _homeRuler = new HomeLine();
                _homeRuler.StartPoint = loc;
                _homeRuler.EndPoint = loc;
                // Added to the annotation container so it shows while the mouse drags.
                ac.AddChild(_homeRuler);
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.DrawRulerEndMode.SetCurrent();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                // The end follows the cursor with no snapping.
                _homeRuler.EndPoint = loc;
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                HomeViewport.ObjectDragging = null;
                if (_homeRuler != null)
                {
                    // Removed on every ending, including after a normal release, so the ruler
                    // never stays in the plan.
                    _homeRuler.Remove();
                    _homeRuler = null;
                }
                HomeViewport.RootDrawMode.NonCapturedMode.DrawRulerMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                var x = _homeRuler.EndPoint.X - _homeRuler.StartPoint.X;
                var y = _homeRuler.EndPoint.Y - _homeRuler.StartPoint.Y;
                // Start (1, 1) and end (4, 5) give sqrt(9 + 16) = 5, shown as 5.00.
                var distance = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));
                string dis = Properties.Resource.Distance,
                    meter = Properties.Resource.Meter;
                // The message box blocks until it is closed. Capture is released only after that.
                MessageBox.Show(String.Format(dis + "{0}" + meter, distance.ToString("0.00")));
                // Releasing capture removes the ruler through the capture-loss handler.
                HomeViewport.MouseProvider.ReleaseMouse();
            }
        }
        #endregion

        #region DrawRoomEndMode
        public class DrawRoomEndMode : DrawModeBase
        {
            public DrawRoomEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DrawRoomContext Context
            {
                // Valid while DrawRoomContext is stored. A left press finishes the room and a
                // right press opens the size dialog; releases are not overridden and are ignored.
                get { return (DrawRoomContext)HomeViewport.DrawModeContext; }
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseDown(e);
            }

            public override void RightMouseDown(MouseButtonEventArgs e)
            {
                Context.HandleNextRightMouseDown(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DrawRectangleContext
        private class DrawRectangleContext : DrawModeContextBase
        {
            private HomeRectangle _homeRectangle;

            public DrawRectangleContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                // Start and end both take the press point, so the rectangle starts with zero size.
                _homeRectangle = new HomeRectangle();
                _homeRectangle.StartPoint = loc;
                _homeRectangle.EndPoint = loc;

                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                ac.AddChild(_homeRectangle);
                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.DrawRectangleEndMode.SetCurrent();
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                // The same size rule as the ellipse: start (0, 0) with end (2, 0.04) has height
                // 0.04 and is removed, while end (2, 1) is recorded.
                if (_homeRectangle.Bounds2D.Width <= 0.05 || _homeRectangle.Bounds2D.Height <= 0.05)
                {
                    ac.RemoveChild(_homeRectangle);
                }
                else
                {
                    HomeDesign.Instance.TransactionHistory.Record();
                }
                // Cleared so the capture-loss handler that follows does not remove the finished
                // rectangle.
                _homeRectangle = null;
                HomeViewport.MouseProvider.ReleaseMouse();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                HomeViewport.AutoGlideViewport(e);
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                _homeRectangle.EndPoint = loc;
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                // Still set only when capture ended without a release, so the preview is removed.
                if (_homeRectangle != null)
                {
                    World world = HomeViewport.World;
                    AnnotationContainer ac = world.AnnotationContainer;
                    ac.RemoveChild(_homeRectangle);
                    _homeRectangle = null;
                }
                // Returns to idle rectangle drawing.
                HomeViewport.RootDrawMode.NonCapturedMode.DrawRectangleMode.SetCurrent();
            }
        }
        #endregion

        #region DrawLineContext
        private class DrawLineContext : DrawModeContextBase
        {
            /// <summary>
            /// The line currently following the cursor. Earlier lines in the chain have already
            /// been committed.
            /// </summary>
            private HomeLine _homeLine;

            public DrawLineContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            public override void HandleFirstLeftMouseDown(MouseButtonEventArgs e)
            {
                Point loc = HomeViewport.MouseProvider.MouseLocation;

                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                // This branch never runs here, because every line gesture starts with a new
                // context.
                if (_homeLine != null)
                {
                    _homeLine.IsMomentary = false;
                    HomeDesign.Instance.TransactionHistory.Record();
                }
                _homeLine = new HomeLine();
                _homeLine.StartPoint = loc;
                _homeLine.EndPoint = loc;
                // Momentary while it follows the mouse, so hit testing ignores it.
                _homeLine.IsMomentary = true;
                ac.AddChild(_homeLine);

                HomeViewport.MouseProvider.CaptureMouse();
                HomeViewport.RootDrawMode.CapturedMode.DrawLineEndMode.SetCurrent();
            }

            public void HandleNextLeftMouseDown(MouseButtonEventArgs e)
            {
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                World world = HomeViewport.World;
                AnnotationContainer ac = world.AnnotationContainer;
                // Each further click commits the current line to history and starts a new
                // momentary line at the same point, so lines chain.
                _homeLine.IsMomentary = false;
                HomeDesign.Instance.TransactionHistory.Record();
                _homeLine = new HomeLine();
                _homeLine.StartPoint = loc;
                _homeLine.EndPoint = loc;
                _homeLine.IsMomentary = true;
                ac.AddChild(_homeLine);
            }

            public void HandleNextRightMouseDown(MouseButtonEventArgs e)
            {
                // Abort releases capture. The capture-loss handler then removes the open line and
                // keeps the committed ones.
                Abort();
            }

            /// <summary>
            /// Releases are ignored, so the line stays open after the button goes up and ends only
            /// at the next press.
            /// </summary>
            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                HomeViewport.AutoGlideViewport(e);
                Point loc = HomeViewport.MouseProvider.MouseLocation;
                // The open line's end follows the cursor.
                _homeLine.EndPoint = loc;
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
               
                // Capture loss removes only the uncommitted line still being drawn.
                _homeLine.Remove();
                _homeLine = null;
                // Returns to idle line drawing.
                HomeViewport.RootDrawMode.NonCapturedMode.DrawLineMode.SetCurrent();
            }
        }
        #endregion

        #region CopyObjectContext
        private class CopyObjectContext : DrawModeContextBase
        {
            /// <summary>
            /// The copy being placed, either a new wall or a clone.
            /// </summary>
            private HomeObject _copy;
            /// <summary>
            /// Elevation of the source object, re-applied after each re-host.
            /// </summary>
            private double _elevation;

            public CopyObjectContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            /// <summary>
            /// Aligned to DragObjectContext
            /// </summary>
            /// <param name="homeObject"></param>
            public void HandleStartingCopy(HomeObject homeObject)
            {
                World world = HomeViewport.World;
                WallJunctionContainer wjc = world.WallJunctionContainer;
                WallContainer wc = world.WallContainer;
                AnnotationContainer ac = world.AnnotationContainer;
                TemporaryContainer tc = world.TemporaryContainer;
                // A copied wall gets new junctions at the same places. Other objects are cloned
                // into the annotation container or the temporary container.
                if (homeObject is Wall)
                {
                    var w = (Wall) homeObject;
                    w.ExtendSide = Wall.ExtendSideType.None;
                    // New junctions at the source's end locations, so the copy starts on top of
                    // the original.
                    WallJunction wj1 = wjc.CreateWallJunction(w.Start.LocalLocation);
                    WallJunction wj2 = wjc.CreateWallJunction(w.End.LocalLocation);
                    _copy = wc.CreateWall(wj1, wj2);
                }
                else
                {
                    // Objects other than walls are cloned. A null clone stops the copy before
                    // capture is taken.
                    _copy = (HomeObject) homeObject.Clone();
                    _elevation = homeObject.Elevation;
                    if (_copy == null)
                    {
                        return;
                    }
                    // Annotations stay in the annotation container. Other objects wait in the
                    // temporary container until they are placed.
                    if (homeObject.Parent is AnnotationContainer)
                    {
                        ac.AddChild(_copy);
                    }
                    else
                    {
                        tc.Child = _copy;
                    }
                }

                // Marked as dragged so hover ignores it.
                HomeViewport.ObjectDragging = _copy;
                HomeViewport.MouseProvider.CaptureMouse();
                // Capture is taken before the mode switch, so the following moves reach
                // CopyObjectMode.
                HomeViewport.RootDrawMode.CapturedMode.CopyObjectMode.SetCurrent();
            }

            public void HandleNextMouseMove(MouseEventArgs e)
            {
                HomeViewport.AutoGlideViewport(e);
                // The copy and its descendants are excluded so hovering never picks the copy
                // itself.
                HomeViewport.MouseProvider.HitTest((hoDragging, hoCandidate) => !hoCandidate.IsSameOrOffSpringOf(_copy));
                var loc = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                if (_copy is Wall)
                {
                    var wall = (Wall) _copy;
                    // Start (0, 0) and end (3, 0) with the mouse at (5, 2) give a delta of (-5,
                    // -2). The start moves to (5, 2) and the end to (8, 2), so the wall keeps its
                    // shape.
                    Vector3D deltaVector = wall.Start.LocalLocation - loc;
                    wall.Start.LocalLocation = loc;
                    wall.End.LocalLocation = wall.End.LocalLocation - deltaVector;
                    // The wall vector, kept while the ends are snapped.
                    Vector3D vec = wall.End.LocalLocation - wall.Start.LocalLocation;
                    Point3D wjLoc;
                    // Tries to snap the start to the grid first, then the end, and keeps the wall
                    // vector so the copy does not change shape.
                    var gridSnap = HomeViewport.AdjustToGrid(wall.Start.LocalLocation, out wjLoc);
                    var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                    if (gridSnap)
                    {
                        wall.Start.LocalLocation = wjLoc;
                        wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(wjLoc));
                        // The end follows the snapped start by the same vector.
                        wall.End.LocalLocation = wjLoc + vec;
                    }
                    else
                    {
                        gridSnap = HomeViewport.AdjustToGrid(wall.End.LocalLocation, out wjLoc);
                        wall.End.LocalLocation = wjLoc;
                        wp.SetGridSnap(gridSnap, Point3DEx.ToPoint(wjLoc));
                        // When the start did not snap, the end is tried. If that also fails, loc
                        // is unchanged and the wall stays where the mouse put it.
                        wall.Start.LocalLocation = wjLoc - vec;
                    }
                }
                else if (_copy is HomeAnnotation)
                {
                    // Annotations take the world point converted to their parent's frame.
                    _copy.LocalLocation = _copy.Parent.TransformToLocal(loc);
                }
                else
                {
                    // The copy is placed at the cursor, then re-hosted on the hovered object or on
                    // the temporary container.
                    _copy.WorldLocation = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                    if (HomeViewport.ObjectHovering == null)
                    {
                        HomeViewport.ObjectHovering = HomeViewport.World.TemporaryContainer;
                    }
                    _copy.SetNewPosition(loc, HomeViewport.ObjectHovering);
                    // The source's elevation is restored after re-hosting.
                    _copy.Elevation = _elevation;
                }
            }

            public void HandleNextLeftMouseUp(MouseButtonEventArgs e)
            {
                // A product released over nothing stays captured and keeps following the mouse.
                if ((HomeViewport.ObjectHovering == null || HomeViewport.ObjectHovering is TemporaryContainer) && _copy is HomeProduct)
                {
                    return;
                }
                World world = HomeViewport.World;
                TemporaryContainer tc = world.TemporaryContainer;
                // Clearing the temporary container before the record keeps preview items out of
                // history.
                tc.Clear();
                if (_copy is Wall)
                {
                    var wc = world.WallContainer;
                    // Copied walls are split into the plan and rooms rebuilt before the record.
                    wc.SplitWalls();
                    world.RoomContainer.UpdateRooms();
                }
                HomeDesign.Instance.TransactionHistory.Record();
                var wp = (WorldPresenter) HomeObjectPresenter.GetHomePresenter(HomeViewport.World);
                wp.ResetGridSnap();
                // Cleared before the release, so the capture-loss handler keeps the copy.
                IsAborted = false;
                HomeViewport.MouseProvider.ReleaseMouse();
            }

            public void HandleMouseLost(MouseEventArgs e)
            {
                if (IsAborted)
                {
                    // A cancelled copy, for example on Escape, is removed.
                    _copy.InteractiveRemove();
                }

                HomeViewport.ObjectDragging = null;
                // Returns to whichever idle leaf was current, since a copy can start from any
                // mode.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }
        }

        public class CopyObjectMode : DrawModeBase
        {
            public CopyObjectMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private CopyObjectContext Context
            {
                // Valid while CopyObjectContext is stored. Presses are not overridden in this
                // mode.
                get { return (CopyObjectContext)HomeViewport.DrawModeContext; }
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region MoveOtherObjectMode

        public class MoveOtherObjectMode : DrawModeBase
        {
            public MoveOtherObjectMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private MoveOtherObjectContext Context
            {
                get { return (MoveOtherObjectContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DrawRulerEndMode
        public class DrawRulerEndMode : DrawModeBase
        {
            public DrawRulerEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DrawRulerContext Context
            {
                // Valid while DrawRulerContext is stored.
                get { return (DrawRulerContext) HomeViewport.DrawModeContext; }
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }
        }
        #endregion

        #region DrawRectangleEndMode
        public class DrawRectangleEndMode : DrawModeBase
        {
            public DrawRectangleEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DrawRectangleContext Context
            {
                get { return (DrawRectangleContext) HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DrawLineEndMode
        public class DrawLineEndMode : DrawModeBase
        {
            public DrawLineEndMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DrawLineContext Context
            {
                get { return (DrawLineContext) HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseDown(e);
            }

            public override void RightMouseDown(MouseButtonEventArgs e)
            {
                Context.HandleNextRightMouseDown(e);
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DragProductContext
        private class DragProductContext : DrawModeContextBase
        {
            public DragProductContext(HomeViewport homeViewport) : base(homeViewport)
            {
            }

            /// <summary>
            /// Any failure while reading or cloning the data is ignored, and the mode stays
            /// unchanged.
            /// </summary>
            public void HandleDragEnter(DragEventArgs e)
            {
                IDataObject data = e.Data;
                var formats = data.GetFormats();
                // Hover is refreshed without a filter before the data is read, which gives the
                // first host.
                HomeViewport.MouseProvider.HitTest();
                try
                {
                    // The object in the first format is cast. Any other type throws, and the
                    // exception is ignored below.
                    var product = (HomeObject) data.GetData(formats[0]);
                    // Clones the dragged product, so the source object is never placed itself.
                    var homeObject = (HomeObject) product.Clone();
                    HomeObject ho = HomeViewport.ObjectHovering;

                    // Only products enter DragProductMode. Other objects leave the mode unchanged.
                    if (homeObject is HomeProduct)
                    {
                        if (ho == null)
                        {
                            // Over empty floor, the product is hosted in the temporary container.
                            ho = HomeViewport.World.TemporaryContainer;
                        }
                        // Materials are not added as children. They only apply to a surface when
                        // dropped.
                        if (!(homeObject is HomeMaterial))
                        {
                            ho.AddChild(homeObject);
                        }
                        // Placed under the cursor before the first PlaceObject call.
                        homeObject.WorldLocation = PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation);
                        // Marked as dragged so hover looks past it.
                        HomeViewport.ObjectDragging = homeObject;
                        PlaceObject();
                        HomeViewport.RootDrawMode.CapturedMode.DragProductMode.SetCurrent();
                    }
                }
                catch (Exception)
                {
                }
            }

            public void HandleDragLeave(DragEventArgs e)
            {
                // Leaving the view removes the preview product.
                HomeViewport.ObjectDragging.Remove();
                HomeViewport.ObjectDragging = null;
                // Returns to the idle leaf that was in use before the drag.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
                
            }

            public void HandleDragOver(DragEventArgs e)
            {
                PlaceObject();
            }

            public void HandleDrop(DragEventArgs e)
            {
                // The host at drop time: the hovered object, the temporary container, or none for
                // a material that was never added.
                HomeObject containerOld = HomeViewport.ObjectDragging.Parent;
                // A dropped material is applied to the hovered object when that object accepts
                // materials. It is recorded even when nothing is hovered.
                if (HomeViewport.ObjectDragging is HomeMaterial)
                {
                    if (containerOld != null)
                    {
                        // The material is taken out of its container's children, if it has a
                        // container, before it is applied.
                        containerOld.Children.Remove(HomeViewport.ObjectDragging);
                    }
                    var homeMaterial = (HomeMaterial) HomeViewport.ObjectDragging;
                    if (HomeViewport.ObjectHovering is IMaterial)
                    {
                        var materialObject = (IMaterial) HomeViewport.ObjectHovering;
                        // Applied only when the hovered object accepts materials.
                        materialObject.Material = homeMaterial;
                    }
                    HomeDesign.Instance.TransactionHistory.Record();
                }
                else if (containerOld is TemporaryContainer)
                {
                    // A product dropped on empty floor is removed, not recorded.
                    HomeViewport.ObjectDragging.Remove();
                }
                else
                {
                    HomeDesign.Instance.TransactionHistory.Record();
                }
                HomeViewport.ActiveObject = HomeViewport.ObjectDragging;
                // Clearing the dragged object re-runs the hit test.
                HomeViewport.ObjectDragging = null;
                // Returns to the idle leaf that was in use before the drag.
                HomeViewport.RootDrawMode.NonCapturedMode.CurrentMode.SetCurrent();
            }

            private void PlaceObject()
            {
                // Hover is refreshed with the shared filter, so the host follows the cursor.
                HomeViewport.MouseProvider.HitTest(FilterHelper.HitTestFilter);
                HomeObject ho = HomeViewport.ObjectHovering;
                if (HomeViewport.ObjectDragging is HomeMaterial)
                {
                    // Materials are not positioned. They only matter at the drop.
                    return;
                }
                if (ho == null)
                {
                    ho = HomeViewport.World.TemporaryContainer;
                }
                // Re-hosts the product at the cursor, on the hovered object or on the temporary
                // container.
                HomeViewport.ObjectDragging.SetNewPosition(PointEx.ToPoint3D(HomeViewport.MouseProvider.MouseLocation), ho);
                // Each placement resets elevation to the product's initial value after re-hosting.
                HomeViewport.ObjectDragging.Elevation = HomeViewport.ObjectDragging.InitialElevation;
            }
        }
        #endregion

        #region MoveRoomMode

        public class MoveRoomMode : DrawModeBase
        {
            public MoveRoomMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private MoveRoomContext Context
            {
                get { return (MoveRoomContext)HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion

        #region DrawRectangleMode

        public class DrawRectangleMode : DrawModeBase
        {
            public DrawRectangleMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            public override void LeftMouseDown(MouseButtonEventArgs e)
            {
                // Each press gets a fresh rectangle context.
                var context = new DrawRectangleContext(HomeViewport);
                HomeViewport.DrawModeContext = context;
                context.HandleFirstLeftMouseDown(e);
            }

            public override Cursor DefaultCursor
            {
                get { return PresenterResourceDictionary.Instance.DrawRectangleCursor; }
            }
        }
        #endregion

        #region MoveMouseHandleMode

        /// <summary>
        /// Support dragging the mouse handle to modify HomeObject Location and Rotation
        /// </summary>
        public class MoveMouseHandleMode : DrawModeBase
        {
            public MoveMouseHandleMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private MoveMouseHandleContext Context
            {
                // Valid while MoveMouseHandleContext is stored.
                get { return (MoveMouseHandleContext) HomeViewport.DrawModeContext; }
            }

            public override void LeftMouseUp(MouseButtonEventArgs e)
            {
                Context.HandleNextLeftMouseUp(e);
            }

            public override void MouseMove(MouseEventArgs e)
            {
                Context.HandleNextMouseMove(e);
            }

            public override void MouseLost(MouseEventArgs e)
            {
                Context.HandleMouseLost(e);
            }
        }
        #endregion
        
        #region DragFileMode

        public class DragFileMode : DrawModeBase
        {
            public DragFileMode(HomeViewport homeViewport, DrawModeBase parentMode)
                : base(homeViewport, parentMode)
            {
            }

            private DragFileContext Context
            {
                // Valid while DragFileContext is stored. DragOver is not overridden.
                get { return (DragFileContext) HomeViewport.DrawModeContext; }
            }

            public override void DragLeave(DragEventArgs e)
            {
                Context.HandleDragLeave(e);
            }

            public override void Drop(DragEventArgs e)
            {
                Context.HandleDrop(e);
            }
        }
        #endregion
    }
}
