using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media;
using BelleLix.MathEx;
using BelleLix.Utilities;
using System.ComponentModel;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Flags, so an object can be highlighted and active at once (value 3).
    /// </summary>
    [Flags]
    public enum HomeObjectState
    {
        HighLight = 1,
        IsActive = 2,
        // The hover highlight, under the name the line, light and wire presenters read.
        Selected = HighLight,
    }

    public interface IHomeObject : INotifyPropertyChanged
    {
        string Name
        {
            get;
            set;
        }

        string Type
        {
            get;
        }


        CoordinateSystem LocalCoordinateSystem
        {
            get;
            set;
        }

        CoordinateSystem WorldCoordinateSystem
        {
            get;
        }

        /// <summary>
        /// Snap vectors used when the object is aligned to a wall and along Z.
        /// </summary>
        Vector3D WallSnapVector
        {
            get;
            set;
        }

        Vector3D ZSnapVector
        {
            get;
            set;
        }

        int FloorNo
        {
            get;
            set;
        }

        bool Locked
        {
            get; set;
        }

        bool Visible
        {
            get; set;
        }


        /// <summary>
        /// False when the user may not delete the object interactively.
        /// </summary>
        bool CanInteractiveRemove
        {
            get;
        }

        event RemoveEventHandler Removing;
    }

    public interface IMaterial
    {
        HomeMaterial Material
        {
            get;
            set;
        }

        Color Color
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Mesh is a measured quantity of the object.
    /// </summary>
    public interface IMeasurable
    {
        double Mesh
        {
            get;
        }
    }
    /// <summary>
    /// The base of every object of a design: a node of the tree under World, placed by a frame
    /// relative to its parent. Parent and World links and all event handlers are not serialized;
    /// FixChildrenParent and World.OnDeserialized rebuild them after loading.
    /// </summary>
    [Serializable]
    public abstract class HomeObject : IHomeObject
    {
        #region Identity

        /// <summary>
        /// The last Id given; raised past every loaded Id, so Ids stay unique and creation-ordered.
        /// </summary>
        private static int _lastId;

        private int _id;
        private string _name;
        private bool _isNew;

        protected HomeObject()
        {
            _id = ++_lastId;
            Children = new ObservableCollection<HomeObject>();
            BindEvents();
        }

        public int Id
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string Type
        {
            get { return GetType().Name; }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                _isNew = value;
                NotifyPropertyChanged("IsNew");
            }
        }

        #endregion

        #region Tree

        [NonSerialized]
        private WeakReference _parentRef;
        [NonSerialized]
        private World _world;
        private ObservableCollection<HomeObject> _children;

        /// <summary>
        /// The weak back-link to the parent, set without raising "Parent".
        /// </summary>
        protected WeakReference ParentRef
        {
            get { return _parentRef; }
            set { _parentRef = value; }
        }

        /// <summary>
        /// A plain back-link: setting it does not move the object between Children collections
        /// (AddChild, RemoveChild and ChangeParent do), and it raises "Parent" every time.
        /// </summary>
        public HomeObject Parent
        {
            get { return _parentRef == null ? null : (HomeObject)_parentRef.Target; }
            set
            {
                _parentRef = value == null ? null : new WeakReference(value);
                NotifyPropertyChanged("Parent");
            }
        }

        /// <summary>
        /// Adding to the collection links the child to this parent and its World; removing unlinks Parent.
        /// </summary>
        public ObservableCollection<HomeObject> Children
        {
            get { return _children; }
            set
            {
                if (_children != null)
                {
                    _children.CollectionChanged -= Children_CollectionChanged;
                }
                _children = value;
                _children.CollectionChanged += Children_CollectionChanged;
                foreach (HomeObject child in _children)
                {
                    child.World = World;
                    if (child.Parent != this)
                    {
                        child.Parent = this;
                    }
                }
            }
        }

        /// <summary>
        /// Setting it passes the world on to the whole subtree and raises "World" where it changed.
        /// </summary>
        public World World
        {
            get { return _world; }
            set
            {
                if (_world == value)
                {
                    return;
                }
                _world = value;
                foreach (HomeObject child in Children)
                {
                    child.World = value;
                }
                NotifyPropertyChanged("World");
            }
        }

        protected virtual void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // A removed child keeps its World: Wall.InteractiveRemove reads it after Remove.
                foreach (HomeObject child in e.OldItems)
                {
                    if (child.Parent == this)
                    {
                        child.Parent = null;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (HomeObject child in e.NewItems)
                {
                    child.World = World;
                    child.Parent = this;
                }
            }
            DescendentsCollectionChanged(sender, e);
        }

        /// <summary>
        /// Called for a change of any Children collection in this subtree; passed up to World.
        /// </summary>
        protected virtual void DescendentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HomeObject parent = Parent;
            if (parent != null)
            {
                parent.DescendentsCollectionChanged(sender, e);
            }
        }

        /// <summary>
        /// Adds the child unless it is already there; subclasses route some kinds of children
        /// elsewhere.
        /// </summary>
        public virtual bool AddChild(HomeObject child)
        {
            return InsertChild(child);
        }

        /// <summary>
        /// Adds the child without the routing of AddChild; false when it is already a child.
        /// </summary>
        public bool InsertChild(HomeObject child)
        {
            if (Children.Contains(child))
            {
                return false;
            }
            Children.Add(child);
            return true;
        }

        public virtual void RemoveChild(HomeObject child)
        {
            Children.Remove(child);
        }

        /// <summary>
        /// Takes the object out of its parent, so that nothing refers to it any more.
        /// </summary>
        public virtual void Remove()
        {
            if (Removing != null)
            {
                Removing(this, EventArgs.Empty);
            }
            Detach();
        }

        /// <summary>
        /// Removal by the user; callers check CanInteractiveRemove first.
        /// </summary>
        public virtual void InteractiveRemove()
        {
            Remove();
        }

        public virtual bool CanInteractiveRemove
        {
            get { return true; }
        }

        /// <summary>
        /// Takes the object out of its parent, to be added elsewhere later.
        /// </summary>
        public void Detach()
        {
            HomeObject parent = Parent;
            if (parent != null)
            {
                parent.RemoveChild(this);
            }
        }

        /// <summary>
        /// Moves the object under newParent, through its AddChild; the local frame is kept.
        /// </summary>
        public void ChangeParent(HomeObject newParent)
        {
            if (newParent == Parent)
            {
                return;
            }
            Detach();
            if (newParent != null)
            {
                newParent.AddChild(this);
            }
        }

        /// <summary>
        /// Moves the object under newParent and onto its plane at the given world point, then lets
        /// the parent adjust the frame. Callers set Elevation afterwards.
        /// </summary>
        public void SetNewPosition(Point3D worldLocation, HomeObject newParent)
        {
            ChangeParent(newParent);
            HomeObject parent = Parent;
            Point3D location = parent == null ? worldLocation : parent.TransformToLocal(worldLocation);
            location.Z = 0;
            LocalLocation = location;
            if (parent != null)
            {
                LocalCoordinateSystem = parent.AdjustChildCoordinateSystem(this, LocalCoordinateSystem);
            }
        }

        /// <summary>
        /// True when homeObject lies below this object.
        /// </summary>
        public bool Contains(HomeObject homeObject)
        {
            return homeObject != null && homeObject != this && homeObject.IsSameOrOffSpringOf(this);
        }

        public bool IsSameOrOffSpringOf(HomeObject ancestor)
        {
            for (HomeObject o = this; o != null; o = o.Parent)
            {
                if (o == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This object and its descendants, depth first, each parent before its children.
        /// </summary>
        public IEnumerable<HomeObject> GetDFSIterator()
        {
            yield return this;
            foreach (HomeObject child in Children)
            {
                foreach (HomeObject descendent in child.GetDFSIterator())
                {
                    yield return descendent;
                }
            }
        }

        /// <summary>
        /// This object and its descendants, level by level.
        /// </summary>
        public IEnumerable<HomeObject> GetBFSIterator()
        {
            Queue<HomeObject> queue = new Queue<HomeObject>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                HomeObject homeObject = queue.Dequeue();
                yield return homeObject;
                foreach (HomeObject child in homeObject.Children)
                {
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// Lets foreach walk the subtree (depth first).
        /// </summary>
        public IEnumerator<HomeObject> GetEnumerator()
        {
            return GetDFSIterator().GetEnumerator();
        }

        /// <summary>
        /// The first object of the subtree with that name, or null.
        /// </summary>
        public HomeObject FindObject(string name)
        {
            foreach (HomeObject homeObject in GetDFSIterator())
            {
                if (homeObject.Name == name)
                {
                    return homeObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Links every child of the subtree back to its parent and hooks the handlers that are not
        /// serialized; running it again changes nothing.
        /// </summary>
        protected void FixChildrenParent()
        {
            BindEvents();
            foreach (HomeObject child in Children)
            {
                child.FixChildrenParent();
                if (child.Parent != this)
                {
                    child.Parent = this;
                }
            }
        }

        /// <summary>
        /// The types this object may be placed under: the static _parentsAllowed field of its class
        /// or of the nearest base class declaring one; null allows no parent.
        /// </summary>
        public Type[] ParentsAllowed
        {
            get
            {
                for (Type type = GetType(); type != null; type = type.BaseType)
                {
                    FieldInfo field = type.GetField("_parentsAllowed", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (field != null)
                    {
                        return (Type[])field.GetValue(null);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Releases what the subtree holds on to, when the design is closed.
        /// </summary>
        public virtual void Cleanup()
        {
            foreach (HomeObject child in Children)
            {
                child.Cleanup();
            }
        }

        #endregion

        #region Coordinate systems

        private CoordinateSystem _coordinateSystem;
        protected Rect3D _bounds;
        protected Rect _bounds2D;

        /// <summary>
        /// The frame relative to the parent; setting it raises "CoordinateSystem".
        /// </summary>
        public CoordinateSystem LocalCoordinateSystem
        {
            get { return _coordinateSystem; }
            set
            {
                _coordinateSystem = value;
                NotifyPropertyChanged("CoordinateSystem");
            }
        }

        public Point3D LocalLocation
        {
            get { return _coordinateSystem.Location; }
            set
            {
                _coordinateSystem.Location = value;
                NotifyPropertyChanged("LocalLocation");
                NotifyPropertyChanged("CoordinateSystem");
            }
        }

        public Quaternion LocalRotation
        {
            get { return _coordinateSystem.Rotation; }
            set
            {
                _coordinateSystem.Rotation = value;
                NotifyPropertyChanged("LocalRotation");
                NotifyPropertyChanged("CoordinateSystem");
            }
        }

        public CoordinateSystem WorldCoordinateSystem
        {
            get
            {
                HomeObject parent = Parent;
                return parent == null ? _coordinateSystem : parent.WorldCoordinateSystem * _coordinateSystem;
            }
        }

        public Point3D WorldLocation
        {
            get { return WorldCoordinateSystem.Location; }
            set
            {
                HomeObject parent = Parent;
                LocalLocation = parent == null ? value : parent.TransformToLocal(value);
            }
        }

        public Quaternion WorldRotation
        {
            get { return WorldCoordinateSystem.Rotation; }
        }

        public Point3D TransformToLocal(Point3D worldPoint)
        {
            return WorldCoordinateSystem.Untransform(worldPoint);
        }

        public Point3D TransformToWorld(Point3D localPoint)
        {
            return WorldCoordinateSystem.Transform(localPoint);
        }

        public Vector3D TransformToWorld(Vector3D localVector)
        {
            return WorldCoordinateSystem.Transform(localVector);
        }

        /// <summary>
        /// The hook through which a parent limits where a child may be put: it returns the frame
        /// the child gets for the proposed one. The base accepts the proposal.
        /// </summary>
        public virtual CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, CoordinateSystem coord)
        {
            return coord;
        }

        /// <summary>
        /// The bounds in the object's own frame.
        /// </summary>
        public Rect3D Bounds
        {
            get { return _bounds; }
        }

        public virtual Rect Bounds2D
        {
            get { return _bounds2D; }
        }

        /// <summary>
        /// Height above the parent's origin, along the world's Z axis.
        /// </summary>
        public virtual double Elevation
        {
            get
            {
                HomeObject parent = Parent;
                return WorldLocation.Z - (parent == null ? 0 : parent.WorldLocation.Z);
            }
            set
            {
                HomeObject parent = Parent;
                Point3D location = WorldLocation;
                location.Z = value + (parent == null ? 0 : parent.WorldLocation.Z);
                WorldLocation = location;
                NotifyPropertyChanged("Elevation");
            }
        }

        /// <summary>
        /// The elevation the object gets when it is first placed.
        /// </summary>
        public virtual double InitialElevation
        {
            get { return 0; }
        }

        public Vector3D WallSnapVector { get; set; }

        public Vector3D ZSnapVector { get; set; }

        public int FloorNo { get; set; }

        #endregion

        #region State

        [NonSerialized]
        private HomeObjectState _homeObjectState;
        private bool _isMomentary;
        private bool _visible = true;
        private bool _locked;

        public HomeObjectState HomeObjectState
        {
            get { return _homeObjectState; }
            set
            {
                _homeObjectState = value;
                NotifyPropertyChanged("HomeObjectState");
            }
        }

        /// <summary>
        /// True while the object is only a preview of an operation in progress.
        /// </summary>
        public bool IsMomentary
        {
            get { return _isMomentary; }
            set
            {
                _isMomentary = value;
                NotifyPropertyChanged("IsMomentary");
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                NotifyPropertyChanged("Visible");
            }
        }

        public bool Locked
        {
            get { return _locked; }
            set
            {
                _locked = value;
                NotifyPropertyChanged("Locked");
            }
        }

        public virtual bool IsHitTestVisible
        {
            get { return true; }
        }

        public virtual bool CanDrag
        {
            get { return false; }
        }

        #endregion

        #region Events

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized]
        public event RemoveEventHandler Removing;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Called for each change of this object's own properties.
        /// </summary>
        protected virtual void HomeObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void BindEvents()
        {
            PropertyChanged -= HomeObject_PropertyChanged;
            PropertyChanged += HomeObject_PropertyChanged;
            _children.CollectionChanged -= Children_CollectionChanged;
            _children.CollectionChanged += Children_CollectionChanged;
        }

        #endregion

        #region Serialization

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _lastId = Math.Max(_lastId, _id);
            FixChildrenParent();
        }

        /// <summary>
        /// A deep copy of the subtree, with new Ids, not linked to a parent or a world.
        /// </summary>
        public object Clone()
        {
            HomeObject copy;
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                copy = (HomeObject)formatter.Deserialize(stream);
            }
            foreach (HomeObject homeObject in copy.GetDFSIterator())
            {
                homeObject._id = ++_lastId;
            }
            return copy;
        }

        #endregion
    }
}
