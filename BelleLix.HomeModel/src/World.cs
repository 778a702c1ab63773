/*
 * Root of the home model. It builds one container per registered type and exposes them through
 * typed properties, and it forwards collection changes from any descendant to CollectionChanged
 * subscribers. Around serialization, Memo captures the dimension children, the Man and its camera.
 * OnSerializing strips these out of the graph, OnSerialized puts them back, and OnDeserialized
 * moves fixtures stored directly on walls onto a wall surface. InternalConsistencyCheck walks the
 * whole tree and checks the links between junctions, walls, surfaces and rooms. Fix repairs rooms
 * and walls and then runs that check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using System.Diagnostics.CodeAnalysis;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    [Serializable]
    public class World : HomeObject, INotifyCollectionChanged
    {
        /// <summary>
        /// Holds the transient parts taken out of the graph during serialization so they can be
        /// restored afterwards.
        /// </summary>
        private class MemoClass
        {
            public Man Man { get; set; }
            public PerspectiveCamera Camera { get; set; }
            public ObservableCollection<HomeObject> DimensionChildren { get; set; }
        }


        [NonSerialized]
        private MemoClass _memo;
        [NonSerialized]
        private static SortedList<int, Type> _types = new SortedList<int, Type>();

        private static Type[] _parentsAllowed = null;


        [OnSerializing]

        private void OnSerializing(StreamingContext sc)
        {
            // Reading Memo also stores the snapshot in _memo, which RestoreMemo relies on after
            // serialization.
            MemoClass memo = (MemoClass)Memo;

            // Swaps in an empty collection so dimensions are not serialized; the original
            // collection is kept in the memo.
            DimensionContainer.Children = new ObservableCollection<HomeObject>();

            if (memo.Man != null)
            {
                // The Man is detached and its camera cleared so neither is written; both come back
                // in RestoreMemo.
                memo.Man.Camera = null;
                memo.Man.Detach();
            }
        }

        [OnSerialized]
        private void OnSerialized(StreamingContext sc)
        {
            RestoreMemo();
        }


        private void RestoreMemo()
        {
            // Requires _memo to be set, either by the Memo getter or by the Memo setter.
            DimensionContainer.Children = _memo.DimensionChildren;

            if (_memo.Man != null)
            {
                _memo.Man.Camera = _memo.Camera;
                AddChild(_memo.Man);
            }
        }

        public Object Memo
        {
            get
            {
                // Each read builds a new snapshot and overwrites _memo; only the first Man found
                // among the direct children is captured.
                _memo = new MemoClass();
                _memo.DimensionChildren = DimensionContainer.Children;

                foreach (HomeObject child in Children)
                {
                    if (child is Man)
                    {
                        _memo.Man = (Man)child;
                        _memo.Camera = _memo.Man.Camera;
                        break;
                    }
                }

                return _memo;
            }
            set
            {
                _memo = (MemoClass)value;
                RestoreMemo();
            }
        }
        /// <summary>
        /// With [Serializable] deserialization, field initializers do not run, so after loading
        /// this holds the value that was saved rather than the running assembly's version.
        /// </summary>
        private string _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            // World is set again because the constructor does not run during deserialization.
            World = this;

            foreach (Wall wall in WallContainer.Children)
            {
                // Fixtures are first collected into a list because they are removed from
                // wall.Children below, which cannot happen while that collection is being
                // enumerated.
                List<WallFixture> fixtures = new List<WallFixture>();

                foreach (HomeObject child in wall.Children)
                {
                    if (child is WallSurface == false)
                    {
                        // Any child that is not a WallSurface is assumed to be a WallFixture; any
                        // other type would throw InvalidCastException.
                        WallFixture fixture = (WallFixture)child;
                        fixtures.Add(fixture);
                    }
                }

                foreach (var fixture in fixtures)
                {

                    // World location is read before re-parenting so the fixture keeps its position
                    // in the new surface's local frame.
                    Point3D worldLocation = fixture.WorldLocation;

                    wall.Children.Remove(fixture);

                    WallSurface surface;
                    // Flipped fixtures go to surface 2 and all others to surface 0, the two side
                    // surfaces that CheckWallSurfaces expects.
                    if (fixture.FlipX)
                    {
                        surface = wall.Surface(2);
                    }
                    else
                    {
                        surface = wall.Surface(0);
                    }
                    surface.AddChild(fixture);

                    Point3D localLocation = surface.TransformToLocal(worldLocation);
                    // Flattens the fixture onto the surface plane, as Wall.TryAttach does.
                    localLocation.Z = 0;

                    fixture.LocalLocation = localLocation;
                }
            }

            DimensionContainer.Cleanup();
        }



        /// <summary>
        /// Containers are built from whatever is registered in _types at this moment, so
        /// RegisterContainer calls must happen before the first World is constructed.
        /// </summary>
        public World()
        {
            BuildContainers();
            World = this;
        }


        private void BuildContainers()
        {
            HomeObject container;

            foreach (var it in _types)
            {
                container = (HomeObject)Activator.CreateInstance(it.Value);
                AddChild(container);
            }
        }

        public static void RegisterContainer(int seq, Type type)
        {
            // SortedList.Add throws ArgumentException if the sequence number is already
            // registered.
            _types.Add(seq, type);
        }


        public override void Cleanup()
        {
            foreach (HomeObject child in Children)
            {
                child.Cleanup();
            }
        }

        
        
        public T GetContainer<T>() where T : HomeObject
        {
            // Matches the exact runtime type, not subclasses; First throws
            // InvalidOperationException when no such container exists.
            return (T)Children.Where(o => o.GetType() == typeof(T)).First();
        }

        public WallJunctionContainer WallJunctionContainer
        {
            get { return GetContainer<WallJunctionContainer>(); }
        }

        public WallContainer WallContainer
        {
            get { return GetContainer<WallContainer>(); }
        }

        public RoomContainer RoomContainer
        {
            get { return GetContainer<RoomContainer>(); }
        }

        public AnnotationContainer AnnotationContainer
        {
            get { return GetContainer<AnnotationContainer>(); }
        }

        public TemporaryContainer TemporaryContainer
        {
            get { return GetContainer<TemporaryContainer>(); }
        }

        public DimensionContainer DimensionContainer
        {
            get { return GetContainer<DimensionContainer>(); }
        }


        public override bool CanInteractiveRemove
        {
            get { return false; }
        }


        public override bool AddChild(HomeObject child)
        {
            return base.AddChild(child);
        }



        /// <summary>
        /// The field: target puts NonSerialized on the backing delegate, so subscribers are not
        /// serialized with the world.
        /// </summary>
        [field: NonSerialized]
        private event NotifyCollectionChangedEventHandler _CollectionChanged;
        /// <summary>
        /// Forwards change notifications from any descendant unchanged, keeping the original sender
        /// rather than this World.
        /// </summary>
        protected override void DescendentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_CollectionChanged != null)
            {
                _CollectionChanged(sender, e);
            }
        }

        public override bool IsHitTestVisible
        {
            get { return false; }
        }


        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Synchronized accessors lock on the instance while adding or removing handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            { 
                _CollectionChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove 
            { 
                _CollectionChanged -= value;
            }
        }

        public void UpdateMomentaries()
        {
            // Clears IsMomentary on every object the depth-first iterator yields.
            foreach (var child in GetDFSIterator())
            {
                child.IsMomentary = false;
            }
        }


        /// <summary>
        /// Runs the structural tree check first, then the model-specific checks; it returns false
        /// on the first failure and does not say which check failed.
        /// </summary>
        public bool InternalConsistencyCheck()
        {
            if (CheckNode(this) == false)
            {
                return false;
            }

            if (CheckWorld() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Recursively verifies that every child's Parent points back to the node that lists it.
        /// </summary>
        private bool CheckNode (HomeObject homeObject)
        {
            if (homeObject == null)
            {
                return false;
            }

            foreach (HomeObject child in homeObject.Children)
            {
                if (CheckNode(child) == false)
                {
                    return false;
                }

                if (child.Parent != homeObject)
                {
                    return false;
                }
            }

            return true;
        }

        private bool CheckWorld()
        {
            // Six registered containers are expected at minimum.
            if (Children.Count < 6)
            {
                return false;
            }

            if (GetContainer<WallJunctionContainer>() != WallJunctionContainer)
            {
                return false;
            }

            if (GetContainer<WallContainer>() != WallContainer)
            {
                return false;
            }

            if (GetContainer<RoomContainer>() != RoomContainer)
            {
                return false;
            }

            if (GetContainer<TemporaryContainer>() != TemporaryContainer)
            {
                return false;
            }

            if (GetContainer<Dimensioning.DimensionContainer>() != DimensionContainer)
            {
                return false;
            }

            if (GetContainer<AnnotationContainer>() != AnnotationContainer)
            {
                return false;
            }



            if (CheckWallJunctions() == false)
            {
                return false;
            }

            if (CheckWalls() == false)
            {
                return false;
            }

            if (CheckRooms() == false)
            {
                return false;
            }

            return true;
        }


        private bool CheckWallJunctions()
        {
            WallJunctionContainer wallJunctionContainer = WallJunctionContainer;
            WallContainer wallContainer = WallContainer;

            // Besides checking the type, every pair of junctions is compared, so this part is
            // quadratic in the junction count; two junctions whose distance EqualsZero count as an
            // error.
            foreach (HomeObject wj in wallJunctionContainer.Children)
            {
                if ((wj is WallJunction) == false)
                {
                    return false;
                }

                foreach (HomeObject wj2 in wallJunctionContainer.Children)
                {
                    if (wj2 != wj)
                    {
                        double distance = (wj2.LocalLocation - wj.LocalLocation).Length;
                        if (distance.EqualsZero())
                        {
                            return false;
                        }
                    }
                }

                WallJunction wallJunction = (WallJunction)wj;
                // Every wall a junction lists must still be in the wall container and must have
                // that junction as its Start or End.
                foreach (Wall wall in wallJunction.WallEnds)
                {
                    if (wallContainer.Children.Contains(wall) == false)
                    {
                        return false;
                    }

                    if (wall.Start != wallJunction && wall.End != wallJunction)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        private bool CheckWalls()
        {
            WallContainer wallContainer = WallContainer;
            WallJunctionContainer wallJunctionContainer = WallJunctionContainer;

            foreach (HomeObject o in wallContainer.Children)
            {
                if (o is Wall == false)
                {
                    return false;
                }

                Wall wall = (Wall)o;
                if (!CheckWall(wall))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// A wall must have two distinct junctions, both in the junction container, and each
        /// junction must list the wall in both WallEnds and WallSequence.
        /// </summary>
        private bool CheckWall(Wall wall)
        {
            WallJunctionContainer wjcont = WallJunctionContainer;
            WallJunction wjunc0 = wall.Start;
            WallJunction wjunc1 = wall.End;

            if (wjunc0 == null)
            {
                return false;
            }
            if (wjunc1 == null)
            {
                return false;
            }
            if (wjunc0 == wjunc1)
            {
                return false;
            }
            if (wjcont.Children.Contains(wjunc0) == false)
            {
                return false;
            }
            if (wjcont.Children.Contains(wjunc1) == false)
            {
                return false;
            }
            if (wjunc0.WallEnds.Contains(wall) == false)
            {
                return false;
            }
            if (wjunc0.WallSequence.Contains(wall) == false)
            {
                return false;
            }
            if (wjunc1.WallEnds.Contains(wall) == false)
            {
                return false;
            }
            if (wjunc1.WallSequence.Contains(wall) == false)
            {
                return false;
            }

            if (CheckWallSurfaces(wall) == false)
            {
                return false;
            }

            return true;
        }


        private bool CheckWallSurfaces(Wall wall)
        {
            // Child order matters: indexes 0 and 2 are side surfaces and 1 and 3 are cap surfaces,
            // each cast directly to WallSurface.
            if (wall.Children.Count < 4)
            {
                return false;
            }

            if (CheckEndSurface((WallSurface)(wall.Children[1])) == false)
            {
                return false;
            }

            if (CheckEndSurface((WallSurface)(wall.Children[3])) == false)
            {
                return false;
            }

            if (CheckSideSurface((WallSurface)(wall.Children[0])) == false)
            {
                return false;
            }

            if (CheckSideSurface((WallSurface)(wall.Children[2])) == false)
            {
                return false;
            }

            return true;
        }


        private bool CheckEndSurface(WallSurface wallSurface)
        {
            if (wallSurface.IsOnTheCap == false)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// A side surface must belong to a room in the room container. Its next and previous
        /// surfaces must exist, be in the same room, and link back to it, so the room's surfaces
        /// form a consistent doubly linked chain.
        /// </summary>
        private bool CheckSideSurface(WallSurface wallSurface)
        {
            if (wallSurface.IsOnTheCap == true)
            {
                return false;
            }

            Room room = wallSurface.Room;
            if (room == null)
            {
                return false;
            }
            if (RoomContainer.Contains(room) == false)
            {
                return false;
            }
            if (room.Surfaces.Contains(wallSurface) == false)
            {
                return false;
            }

            WallSurface wallSurfaceNext = wallSurface.NextSurface;
            if (wallSurfaceNext == null)
            {
                return false;
            }

            Room nextRoom = wallSurfaceNext.Room;
            if (nextRoom != room)
            {
                return false;
            }

            WallSurface nextWallSurfacePrevious = wallSurfaceNext.PreviousSurface;
            if (nextWallSurfacePrevious != wallSurface)
            {
                return false;
            }

            WallSurface wallSurfacePrevious = wallSurface.PreviousSurface;
            if (wallSurfacePrevious == null)
            {
                return false;
            }

            Room previousRoom = wallSurfacePrevious.Room;
            if (previousRoom != room)
            {
                return false;
            }

            WallSurface prevWallSurfaceNext = wallSurfacePrevious.NextSurface;
            if (prevWallSurfaceNext != wallSurface)
            {
                return false;
            }

            return true;
        }



        private bool CheckRooms()
        {
            RoomContainer roomContainer = RoomContainer;

            foreach (HomeObject o in roomContainer.Children)
            {
                if (o is Room == false)
                {
                    return false;
                }

                Room room = (Room)o;
                if (!CheckRoom(room))
                {
                    return false;
                }
            }

            return true;
        }



        /// <summary>
        /// Every surface a room lists must point back to that room and hang on a wall that is still
        /// in the wall container.
        /// </summary>
        private bool CheckRoom(Room room)
        {
            List<WallSurface> surfaces = room.Surfaces;
            WallContainer wallContainer = WallContainer;

            foreach (WallSurface surface in surfaces)
            {
                if (surface == null)
                {
                    return false;
                }
                if (surface.Room != room)
                {
                    return false;
                }

                HomeObject ho = surface.Parent;
                if (ho == null)
                {
                    return false;
                }
                if (ho is Wall == false)
                {
                    return false;
                }

                Wall wall = (Wall)ho;
                if (wallContainer.Children.Contains(wall) == false)
                {
                    return false;
                }
            }

            return true;
        }


        public bool Fix()
        {
            // Room updates are suppressed during the repairs below and run once at the end.
            RoomContainer.SuppressRoomsUpdate = true;

            FixChildrenParent();

            // Walks backwards so removing a room does not shift the indexes still to be visited.
            for (int i = RoomContainer.Children.Count-1; i >= 0 ; i--)
            {
                Room room = (Room)RoomContainer.Children[i];
                if (room.Area.EqualsZero())
                {
                    room.Remove();
                }
            }
        
            bool fix;
            do
            {
                fix = false;
                foreach (Wall wall in WallContainer.Children)
                {
                    // A wall shorter than 0.01 has its start junction welded to its end junction;
                    // the scan restarts after each weld because the wall collection changes.
                    if (wall.Length < 0.01)
                    {
                        wall.Start.TargetWeld(wall.End);
                        fix = true;
                        break;
                    }
                }
            } 
            while (fix);

            RoomContainer.SuppressRoomsUpdate = false;
            RoomContainer.UpdateRooms();


            // The repair result is judged by the full consistency check, so Fix returns false if
            // anything is still inconsistent.
            return InternalConsistencyCheck();
        }
    }
}
