/*
 * A room surface whose AddChild sends any child that lists Ceiling among its allowed parents to
 * the owning room's ceiling. It reports false if that ceiling already holds the child.
 */
using System;
using System.Linq;

namespace BelleLix.HomeModel
{
    [Serializable]
    public class Floor : RoomSurface
    {
        public Floor(Room room) :base(room)
        {
            
        }

        public override bool AddChild(HomeObject child)
        {
            if (child.ParentsAllowed.Contains(typeof(Ceiling)))
            {
                // This is a plain cast, so a floor whose Parent isn't a Room throws
                // InvalidCastException here.
                Room room = (Room)this.Parent;
                if (room.Ceiling.Children.Contains(child))
                {
                    return false;
                }
                else
                {
                    return room.Ceiling.AddChild(child);
                }
            }
            else
            {
                return base.AddChild(child);
            }
        }
    }
}
