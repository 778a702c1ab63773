/*
 * Captures a home object's parent and local coordinate system with GetStatus and writes them back
 * with SetStatus, which does nothing until a capture has happened.
 */
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D
{
    using HomeModel;

    public class ObjectStatus
    {
        HomeObject _obj;
        public HomeObject Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public HomeObject Parent { get; set; }

        public CoordinateSystem LocalCoordinateSystem { get; set; }

        public void GetStatus(HomeObject homeObject)
        { 
            Obj = homeObject;
            Parent = homeObject.Parent;
            LocalCoordinateSystem = homeObject.LocalCoordinateSystem;
            }

        public void SetStatus(HomeObject homeObject)
        {
            if (Obj == null)
            {
                return;
            }

            // The parent is changed first and the captured coordinate system is written after it,
            // so the captured value is the one left on the object.
            homeObject.ChangeParent(Parent);
            homeObject.LocalCoordinateSystem = LocalCoordinateSystem;
        }
    }
}
