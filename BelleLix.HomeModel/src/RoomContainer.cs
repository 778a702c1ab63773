/*
 * Keeps the rooms of a world as its children and rebuilds them from the walls. CreateRoom traces a
 * room from one wall surface. UpdateRooms removes rooms whose surfaces no longer validate, creates
 * rooms on wall sides left without one, moves loose floor and ceiling objects into the new rooms,
 * and carries finishes over by matching wall surfaces. DetachRooms cuts selected rooms off from
 * their neighbours by copying shared junctions and walls, then calls UpdateRooms and swaps the
 * rebuilt rooms into the caller's list. A static flag can suspend rebuilding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using BelleLix.MathEx;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using BelleLix.Utilities;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// 房间的容器
    /// </summary>
    [Serializable]
    [HomeObjectContainer(0)]
    public class RoomContainer : HomeObject
    {
        /// <summary>
        /// For a Room, the proposed frame is ignored and the room keeps its current local frame.
        /// Every other child gets the base behaviour, which accepts the proposal.
        /// </summary>
        public override CoordinateSystem AdjustChildCoordinateSystem(HomeObject child, CoordinateSystem coord)
        {
            if (child is Room)
            {
                //房间的局部坐标系和容器一样
                return child.LocalCoordinateSystem;
            }
            else
            {
                return base.AdjustChildCoordinateSystem(child, coord);
            }
        }

        /// <summary>
        /// 从平面边创建一间房子
        /// </summary>
        /// <param name="startSurface"></param>
        /// <returns></returns>
        public Room CreateRoom(WallSurface startSurface)
        {
            Room room = new Room(startSurface);
            // Only a positive area below the minimum is rejected. A room of area exactly 0 passes
            // and is still added; later steps skip such rooms by comparing areas.
            if (room.Area > 0 && room.Area < Room.MinimalArea)
            {
                // The rejected room is taken out through Remove, which raises its Removing event,
                // and the caller gets null.
                room.Remove();
                return null;
            }

            AddChild(room);
            return room;
        }

        /// <summary>
        /// 刷新各个房间的形状
        /// </summary>
        public void UpdateRoomsShape()
        {
            // If any room's update throws, the rooms are rebuilt from the walls through
            // UpdateRooms instead. That rebuild does nothing while SuppressRoomsUpdate is set.
            try
            {
                foreach (Room room in Children)
                {
                    room.Update();
                }
            }
            catch (Exception)
            {
                UpdateRooms();
            }
        }

        /// <summary>
        /// Static, so setting it suspends UpdateRooms in every RoomContainer at once. Rebuilding
        /// resumes only after it is cleared.
        /// </summary>
        public static bool SuppressRoomsUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// 各个Wall更新之后，去掉不封闭的房间，从墙面重新创建房间
        /// </summary>
        public void UpdateRooms()
        {
            if (SuppressRoomsUpdate)
                return;

            WallContainer wc = World.WallContainer;

            //保存旧房间的材质信息
            Dictionary<Room, RoomContent> rooms = new Dictionary<Room, RoomContent>();
            // The finishes of every room, valid or not, are recorded before any room is removed.
            // New rooms look them up by wall surface after the old rooms are gone.
            foreach (HomeObject child in Children)
            {
                Room oldRoom = (Room)child;
                RoomContent rc = new RoomContent();
                foreach (WallSurface ws in oldRoom.Surfaces)
                {
                    rc.WallSurfs.Add(ws);
                }
                // A null material means the floor is finished by color alone. Both are kept so the
                // matching step can apply one of them.
                rc.FloorMaterial = oldRoom.Floor.Material;
                rc.FloorColor = oldRoom.Floor.Color;

                rc.CeilingMaterial = oldRoom.Ceiling.Material;
                rc.CeilingColor = oldRoom.Ceiling.Color;
                rooms.Add(oldRoom, rc);
            }

            List<HomeObject> floorObjects = new List<HomeObject>();
            List<HomeObject> ceilingObjects = new List<HomeObject>();
            //清除无封式房间
            List<Room> invalidRooms = new List<Room>();
            // Any exception ends the rebuild at that point and is not rethrown; the steps already
            // done stay done.
            try
            {
                // Invalid rooms are gathered first and removed in a second loop, because removing
                // from Children during this foreach would break its enumeration.
                foreach (Room room in Children)
                {
                    if (!room.ValidateRoomSurfaces())
                    {
                        invalidRooms.Add(room);
                    }
                }

                foreach (Room room in invalidRooms)
                {
                    List<HomeObject> roomFloorObjects = new List<HomeObject>();
                    foreach (HomeObject child in room.Floor.Children)
                    {
                        // Materials stay with the old floor; every other child is collected to be
                        // reassigned.
                        if (!(child is HomeMaterial))
                        {
                            floorObjects.Add(child);
                            roomFloorObjects.Add(child);
                        }
                    }

                    List<HomeObject> roomCeilingObjects = new List<HomeObject>();
                    foreach (HomeObject child in room.Ceiling.Children)
                    {
                        if (!(child is HomeMaterial))
                        {
                            ceilingObjects.Add(child);
                            roomCeilingObjects.Add(child);
                        }
                    }

                    // Children are detached only after the scan, from a per-room copy, for the
                    // same enumeration reason.
                    foreach (HomeObject child in roomFloorObjects)
                    {
                        room.Floor.RemoveChild(child);
                    }

                    foreach (HomeObject child in roomCeilingObjects)
                    {
                        room.Ceiling.RemoveChild(child);
                    }

                    room.Remove();
                }

                List<Room> createdRooms = new List<Room>();
                // Each wall's sides 0 and 2 are checked. A side still without a room, once invalid
                // rooms are gone, gets a new room. CreateRoom returns null for a room that is too
                // small, and that result is not recorded.
                foreach (Wall wall in wc.Children)
                {
                    if (wall.Surface(0).Room == null)
                    {
                        Room room = CreateRoom(wall.Surface(0));
                        if (room != null)
                        {
                            createdRooms.Add(room);
                        }
                    }

                    if (wall.Surface(2).Room == null)
                    {
                        Room room = CreateRoom(wall.Surface(2));
                        if (room != null)
                        {
                            createdRooms.Add(room);
                        }
                    }
                }

                #region  重新给房间内的家具和平顶分配大小和位置

                // Each collected floor object goes to the first new room, of at least the minimal
                // area, that contains its location with Z set to 0. An object inside no new room
                // stays without a parent, since it was already removed from its old floor.
                foreach (HomeObject ho in floorObjects)
                {
                    Point3D loc = ho.LocalLocation;
                    loc.Z = 0;
                    foreach (Room room in createdRooms)
                    {
                        if (room.Area < Room.MinimalArea)
                        {
                            continue;
                        }

                        if (room.IsPointInside(loc))
                        {
                            room.Floor.AddChild(ho);
                            break;
                        }
                    }
                }

                foreach (HomeObject ho in ceilingObjects)
                {
                    // Ceiling objects are tested by their location as it is, Z included, against
                    // each new room's ceiling.
                    Point3D loc = ho.LocalLocation;

                    foreach (Room room in createdRooms)
                    {
                        if (room.Area < Room.MinimalArea)
                        {
                            continue;
                        }

                        if (room.Ceiling.IsPointInside(loc))
                        {
                            room.Ceiling.AddChild(ho);
                            break;
                        }
                    }
                }
                #endregion

                #region 调整创建后的Room材质
                foreach (Room newRoom in createdRooms)
                {
                    // The new room inherits the finishes of the old room that owned its lowest-Id
                    // wall surface, e.g. surfaces with Ids 40, 12 and 27 pick 12. A room without
                    // surfaces leaves fitWallSurface null and keeps its default finishes.
                    int surfId = Int32.MaxValue;
                    WallSurface fitWallSurface = null;
                    //取Id最小的墙面，按其所属的原房间分配材质
                    foreach (WallSurface ws in newRoom.Surfaces)
                    {
                        if (ws.Id < surfId)
                        {
                            surfId = ws.Id;
                            fitWallSurface = ws;
                        }
                    }
                    Room matchedRoom = null;
                    // The first old room whose snapshot lists that surface wins. A surface owned
                    // by no old room leaves the new room's finishes unchanged.
                    foreach (Room oldRoom in rooms.Keys)
                    {
                        RoomContent rc = rooms[oldRoom];
                        //如找到WallSurface的对应，那么地板和顶面的材质一致
                        if (rc.WallSurfs.Contains(fitWallSurface))
                        {
                            matchedRoom = oldRoom;
                            break;
                        }
                    }
                    if (matchedRoom != null)
                    {
                        RoomContent rc = rooms[matchedRoom];
                        //设定地板材质
                        if (rc.FloorMaterial == null)
                        {
                            newRoom.Floor.Color = rc.FloorColor;
                        }
                        else
                        {
                            // A recorded material is set as a clone rather than assigned directly.
                            // Without a material, the recorded color is applied instead.
                            newRoom.Floor.Material = (HomeMaterial)rc.FloorMaterial.Clone();
                        }

                        //设定顶面材质
                        if (rc.CeilingMaterial == null)
                        {
                            newRoom.Ceiling.Color = rc.CeilingColor;
                        }
                        else
                        {
                            newRoom.Ceiling.Material = (HomeMaterial)rc.CeilingMaterial.Clone();
                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The snapshot of one old room taken by UpdateRooms: its wall surfaces, used to match new
        /// rooms, and its floor and ceiling materials and colors.
        /// </summary>
        private class RoomContent
        {
            public List<WallSurface> WallSurfs
            {
                get { return _wallSurfs; }
            }

            public HomeMaterial FloorMaterial
            {
                get;
                set;
            }

            public Color FloorColor
            {
                get;
                set;
            }

            public HomeMaterial CeilingMaterial
            {
                get;
                set;
            }

            public Color CeilingColor
            {
                get;
                set;
            }


            private List<WallSurface> _wallSurfs = new List<WallSurface>();
        }

        [Conditional("DEBUG")]
        public void DumpRooms()
        {
            foreach (HomeObject child in Children)
            {
            }
        }

        /// <summary>
        /// The user cannot delete the container, unlike the HomeObject default of true.
        /// </summary>
        public override bool CanInteractiveRemove
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 此方法应当被WallContainer的PersistentWalls方法调用
        /// </summary>
        public void DetachRooms(List<Room> rooms,
            out List<WallJunction> sharedWjs,
            out List<WallJunction> newWjs)
        {
            //临时保存所有要删除的墙体
            List<Wall> originalWalls = new List<Wall>();

            // Both out lists start empty. When no junction is shared, the method returns with them
            // still empty and without rebuilding rooms. Otherwise newWjs[i] is the copy of
            // sharedWjs[i], and the two lists are read together by index.
            sharedWjs = new List<WallJunction>();
            newWjs = new List<WallJunction>();

            // Maps each selected room to the first surface, on a copied or rewired wall, that
            // faces it. After UpdateRooms, that surface's room replaces the old one. A room listed
            // twice makes Dictionary.Add throw.
            Dictionary<Room, WallSurface> roomSurfaceDic = new Dictionary<Room, WallSurface>();
            foreach (Room room in rooms)
            {
                roomSurfaceDic.Add(room, null);
            }

            //记录所有的墙体
            foreach (Room room in rooms)
            {
                foreach (WallSurface wallSurface in room.Surfaces)
                {
                    Wall wall = (Wall)wallSurface.Parent;
                    // A wall bounding several selected rooms is recorded once.
                    if (!originalWalls.Contains(wall))
                    {
                        originalWalls.Add(wall);
                    }
                }
            }

            //找出与未选中房间共用的墙体
            List<Wall> wallsPersisting = new List<Wall>();
            foreach (Wall wall in originalWalls)
            {
                // A wall is kept when either side belongs to an unselected room larger than
                // Room.MinimalArea; a room of exactly the minimal area does not count. A kept wall
                // stays on its old junctions, and a copy of it is made below for the selected
                // side.
                Room room = wall.Surface(0).Room;
                if (room != null
                   && !rooms.Contains(room)
                    && room.Area > Room.MinimalArea)
                {
                    wallsPersisting.Add(wall);
                    continue;
                }

                Room room2 = wall.Surface(2).Room;
                if (room2 != null
                    && !rooms.Contains(room2)
                    && room2.Area > Room.MinimalArea)
                {
                    wallsPersisting.Add(wall);
                }
            }

            //原有墙体连接着未被选中的wallJunction
            //或者其他没有选中的房间，这样的节点是要被保持的
            List<WallJunction> wjsOfOriginalWalls = new List<WallJunction>();
            foreach (Wall wall in originalWalls)
            {
                WallJunction wj = wall.Start;
                if (!wjsOfOriginalWalls.Contains(wj))
                {
                    wjsOfOriginalWalls.Add(wj);
                }

                WallJunction wj2 = wall.End;
                if (!wjsOfOriginalWalls.Contains(wj2))
                {
                    wjsOfOriginalWalls.Add(wj2);
                }
            }

            // A junction is shared when any wall ending there is kept or lies outside the
            // selection, so it links the selected rooms to the rest of the plan. One such wall is
            // enough.
            foreach (WallJunction wj in wjsOfOriginalWalls)
            {
                foreach (Wall wall in wj.WallEnds)
                {
                    if (wallsPersisting.Contains(wall))
                    {
                        sharedWjs.Add(wj);
                        break;
                    }

                    //除非就是在此次要删除的墙体列表中，否则是外墙
                    if (!originalWalls.Contains(wall))
                    {
                        sharedWjs.Add(wj);
                        break;
                    }
                }
            }

            if (sharedWjs.Count == 0)
            {
                return;
            }

            WallJunctionContainer wjc = World.WallJunctionContainer;
            for (int i = 0; i < sharedWjs.Count; i++)
            {
                WallJunction oldWj = sharedWjs[i];
                // The copy sits at the same local location, so the geometry stays the same and
                // only the connections change.
                WallJunction newWj = wjc.CreateWallJunction(oldWj.LocalLocation);
                newWjs.Add(newWj);

            }

            WallContainer wc = World.WallContainer;
            for (int i = 0; i < wallsPersisting.Count; i++)
            {
                Wall oldWall = wallsPersisting[i];
                // Both ends of a kept wall must be in sharedWjs, because an index of -1 would make
                // newWjs throw. Example: selected room A and unselected room B share wall W from
                // J1 to J2. W is kept, J1 and J2 get copies J1' and J2', and a new wall joins J1'
                // to J2'.
                int index1 = sharedWjs.IndexOf(oldWall.Start);
                int index2 = sharedWjs.IndexOf(oldWall.End);
                WallJunction nWj1 = newWjs[index1];
                WallJunction nWj2 = newWjs[index2];

                Wall wall = wc.CreateWall(nWj1, nWj2);

                // The new wall's surface on each side where the old wall faced a selected room is
                // recorded, and the first record for a room wins. In the example, A's side of the
                // new wall is stored.
                Room relatedRoom1 = oldWall.Surface(0).Room;
                if (rooms.Contains(relatedRoom1))
                {
                    if (roomSurfaceDic[relatedRoom1] == null)
                    {
                        roomSurfaceDic[relatedRoom1] = wall.Surface(0);
                    }
                }

                Room relatedRoom2 = oldWall.Surface(2).Room;
                if (rooms.Contains(relatedRoom2))
                {
                    if (roomSurfaceDic[relatedRoom2] == null)
                    {
                        roomSurfaceDic[relatedRoom2] = wall.Surface(2);
                    }
                }
            }

            //移动剩余墙体的节点的连接
            foreach (Wall wall in originalWalls)
            {
                // Kept walls stay untouched. Every other wall of the selection has each end at a
                // shared junction moved onto its copy, e.g. A's walls meeting J1 now meet J1'.
                if (wallsPersisting.Contains(wall))
                {
                    continue;
                }

                Room r1 = wall.Surface(0).Room;
                Room r2 = wall.Surface(2).Room;

                if (sharedWjs.IndexOf(wall.Start) >= 0)
                {
                    int idx = sharedWjs.IndexOf(wall.Start);
                    WallJunction newWj = newWjs[idx];
                    wall.ReplaceEnd(wall.Start, newWj);

                    // After rewiring, this wall's sides facing selected rooms are recorded, unless
                    // the room already has a surface.
                    if (rooms.Contains(r1))
                    {
                        if (roomSurfaceDic[r1] == null)
                        {
                            roomSurfaceDic[r1] = wall.Surface(0);
                        }
                    }

                    if (rooms.Contains(r2))
                    {
                        if (roomSurfaceDic[r2] == null)
                        {
                            roomSurfaceDic[r2] = wall.Surface(2);
                        }
                    }
                }

                if (sharedWjs.IndexOf(wall.End) >= 0)
                {
                    int idx = sharedWjs.IndexOf(wall.End);
                    WallJunction newWj = newWjs[idx];
                    wall.ReplaceEnd(wall.End, newWj);

                    if (rooms.Contains(r1))
                    {
                        if (roomSurfaceDic[r1] == null)
                        {
                            roomSurfaceDic[r1] = wall.Surface(0);
                        }
                    }

                    if (rooms.Contains(r2))
                    {
                        if (roomSurfaceDic[r2] == null)
                        {
                            roomSurfaceDic[r2] = wall.Surface(2);
                        }
                    }
                }
            }

            // Rooms are rebuilt from the rewired walls. The caller's list is then updated in place
            // with the room that now owns each recorded surface.
            UpdateRooms();

            //重新获取rooms
            for (int i = 0; i < rooms.Count; i++)
            {
                Room oldRoom = rooms[i];
                // A room that recorded no surface touches no shared junction, so its walls were not
                // rewired and it stays as it was.
                Room newRoom = roomSurfaceDic[oldRoom] == null ? oldRoom : roomSurfaceDic[oldRoom].Room;
                rooms[i] = newRoom;
            }
        }



        #region 计算面积
        /// <summary>
        /// 计算房间内房屋总面积
        /// </summary>
        /// <returns></returns>
        public double CalculateMeshAreaInRoom()
        {
            // Sums CalculateInsideSurfaceArea over the Room children and skips any other child;
            // with no rooms the result is 0.
            double totalMeshArea = 0;
            foreach (HomeObject roomObj in this.Children)
            {
                if (roomObj is Room)
                {
                    Room room = (Room)roomObj;
                    double meshArea = room.CalculateInsideSurfaceArea();
                    totalMeshArea += meshArea;
                }
            }
            return totalMeshArea;
        }
        #endregion

        /// <summary>
        /// HomeObject.ParentsAllowed reads this field through reflection, so HitTestFilter accepts
        /// only a World, or a subclass of it, as this container's parent.
        /// </summary>
        static Type[] _parentsAllowed = new Type[] { typeof(World) };
    }
}
