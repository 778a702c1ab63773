/*
 * Wraps a model HomeObject in a WPF 3D visual tree whose Visual3D holds two parts: Content for the
 * object's own geometry and ChildrenContent for the Visual3D of each child presenter. Visual3D
 * also carries a transform built from the object's local rotation and location. A static map from
 * each HomeObject to its presenter lets a presenter find its children's and parent's presenters.
 * The constructor registers the presenter in that map and subscribes to the object's property and
 * children events, and Initialize must then be called to add children, set the transform and build
 * content. Later model changes rebuild transforms and content down the subtree, and derived
 * classes supply geometry through the virtual Core methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.Specialized;

using BelleLix.HomePresenter3D.Tools;
using BelleLix.HomeModel;
using System.Windows.Media;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Presenters
{
    /// <summary>
    /// Presenter represents a HomeObject.
    /// </summary>
    [HomeObject(typeof(HomeObject))]
    public class HomeObjectPresenter : IHomeObjectPresenter, INotifyPropertyChanged
    {
        /// <summary>
        /// HomeObject that is represented
        /// </summary>
        readonly HomeObject _homeObject;
        [CLSCompliant(false)]
        public HomeObject HomeObject { get { return _homeObject; } }

        public override string ToString()
        {
            return String.Format("{0}: Name:{1} Local:{2}", 
                GetType(), Name, LocalCoordinateSystem);
        } 

        [Conditional("DEBUG")]
        public void DumpPresenter()
        {
        }

        /// <summary>
        /// With Conditional("DEBUG"), calls to this method vanish outside DEBUG builds; it only
        /// looks up the presenter of each direct child in the static map.
        /// </summary>
        [Conditional("DEBUG")]
        void DumpPresenter(int level)
        {
            foreach (HomeObject child in _homeObject.Children)
            {
                GetHomePresenter(child);
            }
        }

        [Conditional("DEBUG")]
        public void DumpModel()
        {
        }

        /// <summary>
        /// Visual for the _homeObject.
        /// </summary>
        public ModelVisual3D Content { get; set; }

        /// <summary>
        /// Holds the Visual3D of each child presenter, so children sit under this presenter's
        /// Visual3D and inherit its transform.
        /// </summary>
        public ModelVisual3D ChildrenContent { get; set; }

        /// <summary>
        /// Visual for the _homeObject and aggregation of children's visual.
        /// This visual has transform and children
        /// </summary>
        public Visual3D Visual3D { get; set; }

        public HomeObjectPresenter(HomeObject homeObject)
        {
            Content = new ModelVisual3D();
            // Tags the Content visual with the attached property, so GetObjectPresenter on that
            // visual returns this presenter.
            SetObjectPresenter(Content, this);

            ChildrenContent = new ModelVisual3D();
            Visual3D = new ModelVisual3D()
            {
                Children = {Content, ChildrenContent}
            };

            _homeObject = homeObject;
            // Overwrites any earlier presenter mapped to the same object, so the most recently
            // constructed presenter for an object wins; Detach checks for this before removing the
            // entry.
            SetHomePresenterMap(_homeObject);

            // These subscriptions keep this presenter reachable from the model object until Detach
            // removes them.
            _homeObject.PropertyChanged += new PropertyChangedEventHandler(Object_PropertyChanged);
            _homeObject.Children.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);
        }

        public void Initialize()
        {
            // Children are added before the content pass so their presenters are already mapped
            // when UpdateContentRecursive walks them.
            foreach (HomeObject child in _homeObject.Children)
            {
                AddChild(child);
            }

            InitialUpdateTransform();

            InitialUpdateContent();
            UpdateContentRecursive();
            // Highlight is reset last, after transform and content exist.
            Highlight = false;
        }

        /// <summary>
        /// Rebuilds the transform from the local rotation and location.
        /// </summary>
        protected virtual void InitialUpdateTransform()
        {
            // Transform3DGroup applies children in order, so the object is rotated about its own
            // origin and then moved to LocalLocation; with a 90 degree turn about Z and
            // LocalLocation (1,0,0), the local point (1,0,0) goes to (0,1,0) and then to (1,1,0).
            InitialTransform = new Transform3DGroup();
            InitialTransform.Children.Add(new RotateTransform3D(
                    new QuaternionRotation3D(LocalRotation)));
            InitialTransform.Children.Add(new TranslateTransform3D((Vector3D)LocalLocation));

            // Each call replaces the whole transform with a fresh group, so any previous transform
            // on Visual3D is dropped.
            Visual3D.Transform = InitialTransform;
        }

        public Transform3DGroup InitialTransform { get; set; }

        /// <summary>
        /// Rebuilds this transform, runs the derived hook, then recurses depth-first; children with
        /// no mapped presenter, such as skipped HomeMaterial children, are passed over.
        /// </summary>
        public void UpdateTransformRecursive()
        {
            InitialUpdateTransform();

            UpdateTransformCore();
            foreach (HomeObject child in _homeObject.Children)
            {
                HomeObjectPresenter chPresenter = GetHomePresenter(child);
                if (chPresenter != null)
                {
                    chPresenter.UpdateTransformRecursive();
                }
            }
        }

        /// <summary>
        /// Invalidate the transform of the visual.
        /// </summary>
        protected virtual void UpdateTransformCore()
        {
        }

        public void InitialUpdateContent()
        {
            // Content is emptied first so the derived builder always starts from no models.
            Content.Children.Clear();
            InitialUpdateContentCore();
        }

        protected virtual void InitialUpdateContentCore()
        {
        }

        public void UpdateContentRecursive()
        {
            UpdateContentRecursive("");
        }
        
        /// <summary>
        /// Children are updated before this presenter (post-order), so child content is current
        /// when this UpdateContentCore runs.
        /// </summary>
        public void UpdateContentRecursive(string hint)
        {
            foreach (HomeObject child in _homeObject.Children)
            {
                HomeObjectPresenter chPresenter = GetHomePresenter(child);
                if (chPresenter != null)
                {
                    chPresenter.UpdateContentRecursive(hint);
                }
            }

            // The cast holds for the ModelVisual3D the constructor creates; assigning Visual3D
            // another visual type would make it throw InvalidCastException.
            ModelVisual3D visual = (ModelVisual3D)Visual3D;
            if (HomeObject.Visible)
            {
                // The Contains check stops Content being added twice when the object stays visible
                // across updates.
                if (!visual.Children.Contains(Content))
                    visual.Children.Add(Content);
                // The hint is the model property name when the update comes from
                // Object_PropertyChanged, letting overrides limit what they rebuild.
                UpdateContentCore(hint);
            }
            else
            {
                // Only this object's Content is removed; ChildrenContent stays attached, so each
                // child's visibility is decided by its own presenter.
                visual.Children.Remove(Content);
            }
        }

        /// <summary>
        /// Invalidates the content volume. Called when need to invalidate the model from _homeObject.
        /// This class does nothing.
        /// </summary>
        /// <remarks>
        /// Derived class should override this to build their own model representation.
        /// </remarks>
        protected virtual void UpdateContentCore(string hint)
        {
        }

        /// <summary>
        /// Part of IHomeObjectPresenter
        /// </summary>
        /// <param name="child"></param>
        public void AddChild(HomeObject child)
        {
            // HomeMaterial is not represented in 3D
            if (child is HomeMaterial)
                return;

            // If the factory yields no presenter, the child gets no visual and later recursive
            // passes skip it.
            HomeObjectPresenter chPresenter = HomePresenterFactory.CreatePresenter(child);
            if (chPresenter == null)
                return;

            ChildrenContent.Children.Add(chPresenter.Visual3D);
        }

        public void RemoveChild(HomeObject child)
        {
            HomeObjectPresenter chPresenter = GetHomePresenter(child);
            if (chPresenter == null)
                return;

            // The visual is detached and the presenter subtree leaves the static map and stops
            // listening, so a removed child is freed and no longer rebuilt.
            ChildrenContent.Children.Remove(chPresenter.Visual3D);
            chPresenter.Detach();
        }

        /// <summary>
        /// Unhooks this presenter and those of its children from their objects and the static map.
        /// A newer presenter already mapped to the same object keeps its entry.
        /// </summary>
        protected virtual void Detach()
        {
            // Children are detached depth-first before this presenter unsubscribes, so the whole
            // subtree leaves the map.
            foreach (HomeObject child in _homeObject.Children)
            {
                HomeObjectPresenter chPresenter = GetHomePresenter(child);
                if (chPresenter != null)
                    chPresenter.Detach();
            }

            _homeObject.PropertyChanged -= Object_PropertyChanged;
            _homeObject.Children.CollectionChanged -= Children_CollectionChanged;
            // Only removes the entry if it still points here, keeping a newer presenter's mapping
            // intact.
            if (GetHomePresenter(_homeObject) == this)
                _hoMap.Remove(_homeObject);
        }

        public virtual bool Highlight { get; set; }

        #region Attached Dependency Properties

        /// <summary>
        /// Shared by every presenter and keyed by the model object; the dictionary holds strong
        /// references, so entries stay until Detach removes them.
        /// </summary>
        private static Dictionary<HomeObject, HomeObjectPresenter> _hoMap
            = new Dictionary<HomeObject, HomeObjectPresenter>();

        public static readonly DependencyProperty ObjectPresenterProperty;

        static HomeObjectPresenter()
        {
            PropertyMetadata metadata = new PropertyMetadata();
            // Registered with ModelVisual3D as owner and default metadata, so GetObjectPresenter
            // returns null on a visual that was never tagged.
            ObjectPresenterProperty = DependencyProperty.RegisterAttached(
                "ObjectPresenter3D", 
                typeof(HomeObjectPresenter),
                typeof(ModelVisual3D),
                metadata);
        }

        static public HomeObjectPresenter GetObjectPresenter(DependencyObject target)
        {
            return (HomeObjectPresenter)target.GetValue(ObjectPresenterProperty);
        }

        static public void SetObjectPresenter(DependencyObject target, HomeObjectPresenter value)
        {
            target.SetValue(ObjectPresenterProperty, value);
        }
        #endregion

        #region Change Notification
        public virtual void Children_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        AddChild((HomeObject)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removed children are detached in reverse order of OldItems.
                    for (int i = e.OldItems.Count - 1; i >= 0; --i)
                    {
                        RemoveChild((HomeObject)e.OldItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Each old item at index i is swapped for the new item at the same index.
                    for (int i = 0; i < e.NewItems.Count; ++i)
                    {
                        RemoveChild((HomeObject)e.OldItems[i]);
                        AddChild((HomeObject)e.NewItems[i]);
                    }
                    break;
                // Reset clears the child visuals and detaches their presenters. Move is not
                // handled, since the visual order of ChildrenContent does not follow child order.
                case NotifyCollectionChangedAction.Reset:
                    // Reset supplies no OldItems, so child presenters are found by scanning the
                    // map for visuals inside ChildrenContent; ToList snapshots the result because
                    // Detach removes map entries during the loop.
                    foreach (var chPresenter in _hoMap.Values.Where(p => ChildrenContent.Children.Contains(p.Visual3D)).ToList())
                        chPresenter.Detach();
                    ChildrenContent.Children.Clear();
                    break;
            }
        }

        /// <summary>
        /// Any model property change, whatever its name, rebuilds transforms and content for the
        /// whole subtree, then re-raises the same name from the presenter.
        /// </summary>
        public virtual void Object_PropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            UpdateTransformRecursive();
            UpdateContentRecursive(e.PropertyName);
            NotifyPropertyChanged(e.PropertyName);
        }
        #endregion

        #region IHomeObject Members
        public IHomeObjectPresenter Parent
        {
            get
            {
                // Returns null for a root object, and also when the parent has no mapped
                // presenter.
                if (_homeObject.Parent == null)
                    return null;
                else
                    return GetHomePresenter(_homeObject.Parent);
            }
        }

        public String Name 
        { 
            get { return _homeObject.Name; }
            set { _homeObject.Name = value; } 
        }

        public CoordinateSystem LocalCoordinateSystem
        {
            get { return _homeObject.LocalCoordinateSystem; }
            set {  _homeObject.LocalCoordinateSystem = value; }
        }

        public Point3D LocalLocation
        {
            get { return _homeObject.LocalLocation; }
            set
            { 
                _homeObject.LocalLocation = value;
                // Listeners on the presenter get a change named CoordinateSystem rather than
                // LocalLocation; the model write may also reach Object_PropertyChanged through the
                // model's own event.
                NotifyPropertyChanged("CoordinateSystem");
            }
        }

        public Quaternion LocalRotation
        {
            get { return _homeObject.LocalRotation; }
            set
            {
                _homeObject.LocalRotation = value;
                // Same notification name as the LocalLocation setter, so listeners treat rotation
                // and location changes alike.
                NotifyPropertyChanged("CoordinateSystem");
            }
        }

        public CoordinateSystem WorldCoordinateSystem
        {
            get { return _homeObject.WorldCoordinateSystem; }
        }

        public bool Visible
        {
            get { return _homeObject.Visible; }
            set { _homeObject.Visible = value; }
        }

        public bool Locked
        {
            get { return _homeObject.Locked; }
            set { _homeObject.Locked = value; }
        }

        #endregion

        #region Presenter event handling.

        public virtual void MouseEnter()
        {
            // The visible effect depends on a derived override of Highlight; the base property
            // only stores the flag.
            Highlight = true;
        }

        public virtual void MouseLeave()
        {
            Highlight = false;
        }

        public virtual void MouseMove(Point3D point)
        {
        }

        /// <summary>
        /// Event handling when MouseDown occurs and this presenter is hit.
        /// </summary>
        /// <param name="hit"></param>
        /// <param name="e"></param>
        public virtual void MouseDown(RayMeshGeometry3DHitTestResult hit, MouseButtonEventArgs e)
        {
            // The base implementation takes no action for any button or click count; derived
            // presenters override it.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    switch (e.ClickCount)
                    {
                        case 1:
                            break;
                        case 2:
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Event handling when MouseUp occurs 
        /// despite this presenter is hit or not.
        /// </summary>
        /// <param name="e"></param>
        public virtual void MouseUp(RayMeshGeometry3DHitTestResult hit, MouseButtonEventArgs e)
        {
            // As with MouseDown, the base takes no action and is meant to be overridden.
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    break;
            }
        }

        #endregion

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            // PropertyChanged is null when no handler is attached, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Home Presenter Mapping
        void SetHomePresenterMap(HomeObject homeObject)
        {
            _hoMap[homeObject] = this;
        }

        static public HomeObjectPresenter GetHomePresenter(HomeObject homeObject)
        {
            // Unmapped objects yield null rather than an exception; a null homeObject makes
            // ContainsKey throw ArgumentNullException.
            if (!_hoMap.ContainsKey(homeObject))
                return null;

            return _hoMap[homeObject];
        } 
        #endregion
    }
}
