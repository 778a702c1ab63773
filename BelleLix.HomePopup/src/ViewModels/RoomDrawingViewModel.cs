using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// Gives the rectangular room being drawn its exact size. Corner 0 stays, corner 3 is the
    /// dragged one, corners 1 and 2 share corner 0's Y and X; walls 0 and 1 run along X and Y.
    /// OK sets the size and finishes the room as a left click does (split walls, update rooms);
    /// it is always enabled, as the drawn size may be kept. Cancel removes the room (the caller).
    /// </summary>
    public class RoomDrawingViewModel : ViewModelBase
    {
        public static readonly DependencyProperty RoomWidthProperty =
            DependencyProperty.Register("RoomWidth", typeof(double), typeof(RoomDrawingViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty RoomHeightProperty =
            DependencyProperty.Register("RoomHeight", typeof(double), typeof(RoomDrawingViewModel), new UIPropertyMetadata(0.0));

        private readonly WallJunction[] _roomWjs;
        private readonly Wall[] _roomWalls;

        public RoomDrawingViewModel(object mainVM, WallJunction[] roomWjs, Wall[] roomWalls, Window view)
            : base(mainVM, view)
        {
            _roomWjs = roomWjs;
            _roomWalls = roomWalls;
            RoomWidth = _roomWalls[0].Length;
            RoomHeight = _roomWalls[1].Length;
            IsDirty = true;
        }

        public double RoomWidth
        {
            get { return (double)GetValue(RoomWidthProperty); }
            set { SetValue(RoomWidthProperty, value); }
        }

        public double RoomHeight
        {
            get { return (double)GetValue(RoomHeightProperty); }
            set { SetValue(RoomHeightProperty, value); }
        }

        protected override void OnOK()
        {
            base.OnOK();
            // The room keeps the direction it was drawn in from corner 0.
            Point3D p0 = _roomWjs[0].LocalLocation, p3 = _roomWjs[3].LocalLocation;
            double x = p0.X + (p3.X < p0.X ? -RoomWidth : RoomWidth);
            double y = p0.Y + (p3.Y < p0.Y ? -RoomHeight : RoomHeight);
            _roomWjs[1].LocalLocation = new Point3D(x, p0.Y, 0);
            _roomWjs[2].LocalLocation = new Point3D(p0.X, y, 0);
            _roomWjs[3].LocalLocation = new Point3D(x, y, 0);

            World world = HomeDesign.Instance.World;
            world.WallContainer.SplitWalls();
            world.RoomContainer.UpdateRooms();
            world.UpdateMomentaries();
        }
    }
}
