/*
 * Loads a wall's length, height, thickness and room binding into dependency properties and tracks
 * each edit with a flag set in OnPropertyChanged. On OK it assigns only the flagged values to the
 * wall, then re-splits the walls and rebuilds the rooms when length or thickness changed. The
 * extension side is the exception: it goes to the wall at once and never marks the popup dirty.
 * The split and remove commands bypass the flags and act on the wall directly through Act, which
 * records a transaction and closes the window with DialogResult true.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.Utilities;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// Edits a wall: length (moving the end chosen as extension side), height, thickness and the
    /// neighbour-room binding, written back on OK only where changed; and offers the wall actions
    /// split (into equal parts) and remove, which act at once, record a transaction and close.
    /// </summary>
    public class WallViewModel : ViewModelBase
    {
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(double), typeof(WallViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty WallHeightProperty =
            DependencyProperty.Register("WallHeight", typeof(double), typeof(WallViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(double), typeof(WallViewModel), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty BindNeighborRoomsProperty =
            DependencyProperty.Register("BindNeighborRooms", typeof(bool), typeof(WallViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ExtendSideProperty =
            DependencyProperty.Register("ExtendSide", typeof(Wall.ExtendSideType), typeof(WallViewModel), new UIPropertyMetadata(Wall.ExtendSideType.None));

        /// <summary>
        /// A default of 2 makes the split command halve the wall; a count of 1 leaves the wall
        /// whole, as Split's loop never runs.
        /// </summary>
        public static readonly DependencyProperty SplitCountProperty =
            DependencyProperty.Register("SplitCount", typeof(int), typeof(WallViewModel), new UIPropertyMetadata(2));

        /// <summary>
        /// Only Start and End are offered, so None can't be picked in the popup.
        /// </summary>
        private static readonly Wall.ExtendSideType[] _extendSides = { Wall.ExtendSideType.Start, Wall.ExtendSideType.End };

        private readonly Wall _wall;
        private ICommand _splitCommand;
        private ICommand _removeCommand;

        public WallViewModel(object dataContext, Wall wall, Window view)
            : base(dataContext, view)
        {
            _wall = wall;
            Length = _wall.Length;
            WallHeight = _wall.WallHeight;
            Thickness = _wall.Thickness;
            BindNeighborRooms = _wall.BindNeighborRooms;
            // The side is shown on the wall while the popup is open; the popup resets it on close.
            ExtendSide = _wall.ExtendSide == Wall.ExtendSideType.None ? Wall.ExtendSideType.End : _wall.ExtendSide;
            // The assignments above may have passed through OnPropertyChanged. For a wall whose
            // side was None, the ExtendSide line has already written End to the wall. The flags
            // set by the other assignments are cleared so that an untouched popup changes nothing
            // on OK.
            LengthIsDirty = false;
            WallHeightIsDirty = false;
            ThicknessIsDirty = false;
            BindNeighborRoomsIsDirty = false;
            IsDirty = false;
        }

        public Wall.ExtendSideType[] ExtendSides { get { return _extendSides; } }

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }

        public double WallHeight
        {
            get { return (double)GetValue(WallHeightProperty); }
            set { SetValue(WallHeightProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public bool BindNeighborRooms
        {
            get { return (bool)GetValue(BindNeighborRoomsProperty); }
            set { SetValue(BindNeighborRoomsProperty, value); }
        }

        public Wall.ExtendSideType ExtendSide
        {
            get { return (Wall.ExtendSideType)GetValue(ExtendSideProperty); }
            set { SetValue(ExtendSideProperty, value); }
        }

        public int SplitCount
        {
            get { return (int)GetValue(SplitCountProperty); }
            set { SetValue(SplitCountProperty, value); }
        }

        protected bool LengthIsDirty { get; set; }
        protected bool WallHeightIsDirty { get; set; }
        protected bool ThicknessIsDirty { get; set; }
        protected bool BindNeighborRoomsIsDirty { get; set; }

        public ICommand SplitCommand
        {
            // Both commands are built on first use and cached; SplitCount is read when the command
            // runs, so the count last entered in the popup applies.
            get { return _splitCommand ?? (_splitCommand = new RelayCommand(obj => Act(() => Split(SplitCount)))); }
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(obj => Act(_wall.InteractiveRemove))); }
        }

        private void Act(System.Action action)
        {
            action();
            HomeDesign.Instance.TransactionHistory.Record();
            View.DialogResult = true;
        }

        /// <summary>
        /// Splits the wall into count equal walls, from its start on: each split leaves the rest
        /// as the piece that ends at the old end junction.
        /// </summary>
        private void Split(int count)
        {
            // The end junction and start point are read once, before any cut, so every cut point
            // is measured along the original wall.
            WallJunction end = _wall.End;
            Point3D start = _wall.Start.WorldLocation;
            // For example, a wall 6 long with count 3 gives a step of 2, so the cuts fall at 2 and
            // 4 from the start.
            Vector3D step = _wall.WallVector / count;
            Wall piece = _wall;
            for (int i = 1; i < count && piece != null; i++)
            {
                piece.Split(start + step * i);
                piece = null;
                // After each cut, the remaining piece is looked up among the walls meeting the old
                // end junction as the one containing the midpoint of the next span: start +
                // step*(i+0.5), which is 3 for i=1 in the example above. If no wall contains it,
                // piece stays null and the loop stops.
                foreach (Wall w in end.WallEnds)
                {
                    if (w.IsPointInside(start + step * (i + 0.5)))
                        piece = w;
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case "Length":
                    LengthIsDirty = true;
                    break;
                case "WallHeight":
                    WallHeightIsDirty = true;
                    break;
                case "Thickness":
                    ThicknessIsDirty = true;
                    break;
                case "BindNeighborRooms":
                    BindNeighborRoomsIsDirty = true;
                    break;
                // The side goes straight to the wall so it shows while the popup is open. The case
                // returns before IsDirty, so choosing a side alone never counts as an edit.
                case "ExtendSide":
                    _wall.ExtendSide = ExtendSide;
                    return;
                default:
                    return;
            }
            IsDirty = true;
        }

        protected override void OnOK()
        {
            base.OnOK();
            // Each value is assigned only if its flag is set, and a flag stays set even when the
            // value is typed back to its original.
            if (ThicknessIsDirty)
                _wall.Thickness = Thickness;
            if (WallHeightIsDirty)
                _wall.WallHeight = WallHeight;
            if (BindNeighborRoomsIsDirty)
                _wall.BindNeighborRooms = BindNeighborRooms;
            // The length moves the junction on the extension side (set above as it was chosen).
            if (LengthIsDirty)
                _wall.Length = Length;
            // The rooms follow the moved walls as after a drag in the 2D view.
            if (LengthIsDirty || ThicknessIsDirty)
            {
                // Walls are re-split first so that the room update and the shape update below work
                // from the moved walls; a height-only or binding-only edit skips all three calls.
                World world = HomeDesign.Instance.World;
                world.WallContainer.SplitWalls();
                world.RoomContainer.UpdateRooms();
                world.RoomContainer.UpdateRoomsShape();
            }
        }
    }
}
