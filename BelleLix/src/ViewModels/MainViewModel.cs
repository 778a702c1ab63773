using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePopup;
using BelleLix.NetInterface;
using BelleLix.Utilities;
using BelleLix.Utilities.Parsers;
using BelleLix.Wiring;
using BelleLix.Wiring.HighVoltage;
using BelleLix.Wiring.LowVoltage;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// The data context of the main window and of every popup: the current design's file, title
    /// and bill of materials, and the file, view and placing jobs of the main window.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged, IHomeObjectTracker
    {
        #region Fields

        private readonly IMainView _view;
        private readonly OnlineDesignsViewModel _onlineDesigns;
        private ScriptBridge _scriptBridge;
        private string _title;
        private string _commandHelperInformation;
        private Visibility _statusbarInfoVisibility = Visibility.Visible;
        private bool _isDimensionVisible;
        private bool _isWiringVisible;
        private readonly List<LightSwitchGroup> _lightSwitchGroups = new List<LightSwitchGroup>();

        #endregion

        public MainViewModel(IMainView view)
        {
            _view = view;
            _onlineDesigns = new OnlineDesignsViewModel(this);
            Products = new ObservableCollection<ProductViewModel>();
            BOM = new BOM(HomeDesign.Instance.World, Products);
            IsNew = true;
            HomeDesign.Instance.PropertyChanged += HomeDesign_PropertyChanged;
            UpdateTitle();
        }

        #region Properties

        public IMainView View
        {
            get { return _view; }
        }

        public string Title
        {
            get { return _title; }
            private set { _title = value; NotifyPropertyChanged("Title"); }
        }

        public string DesignTitle { get; set; }

        public string Description { get; set; }

        public string FilePath { get; private set; }

        public BOM BOM { get; private set; }

        public ObservableCollection<ProductViewModel> Products { get; private set; }

        public Uri AdsUri
        {
            get { return UriHelper.BuildUri("client/page/ads"); }
        }

        /// <summary>
        /// What the catalogue page calls with the drag string of a product, e.g. "Product(201)".
        /// The views take the product itself, as from the ribbon; the drag runs on the UI thread,
        /// as the page may call from the browser's own thread.
        /// </summary>
        public ScriptBridge ScriptBridge
        {
            get
            {
                return _scriptBridge ?? (_scriptBridge = new ScriptBridge(dragData => Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    int productId;
                    var product = int.TryParse(StringParser.GetHandleString(dragData as string), out productId)
                        ? HomeProductFactory.CreateProduct(productId) : null;
                    if (product == null || product.Product == null || product.Product.ProductUrl == null)
                        return;
                    if (product is WiringFixture)
                        product.IsNew = IsNew;
                    DragDrop.DoDragDrop(View.ProductWebBrowser, product, DragDropEffects.Copy);
                }))));
            }
        }

        public string CommandHelperInformation
        {
            get { return _commandHelperInformation; }
            set { _commandHelperInformation = value; NotifyPropertyChanged("CommandHelperInformation"); }
        }

        public Visibility StatusbarInfoVisibility
        {
            get { return _statusbarInfoVisibility; }
            set { _statusbarInfoVisibility = value; NotifyPropertyChanged("StatusbarInfoVisibility"); }
        }

        /// <summary>
        /// Height of every wall and of those drawn from now on (the ribbon's wall height box).
        /// </summary>
        public double WallHeight
        {
            get { return HomeDesign.Instance.World.WallContainer.WallHeight; }
            set
            {
                // A new height resizes every wall and is saved in the file, so it is an edit.
                bool changed = HomeDesign.Instance.World.WallContainer.WallHeight != value;
                HomeDesign.Instance.World.WallContainer.WallHeight = value;
                Wall.DefaultHeight = value;
                NotifyPropertyChanged("WallHeight");
                if (changed)
                    HomeDesign.Instance.TransactionHistory.Record();
            }
        }

        public bool IsDimensionVisible
        {
            get { return _isDimensionVisible; }
            set
            {
                _isDimensionVisible = value;
                UpdateDimension();
            }
        }

        public bool IsWiringVisible
        {
            get { return _isWiringVisible; }
            set
            {
                _isWiringVisible = value;
                UpdateWiring();
            }
        }

        /// <summary>
        /// Fixtures placed from the ribbon are new ones (wired and marked), not existing ones.
        /// </summary>
        public bool IsNew { get; set; }

        /// <summary>
        /// The object the open popup edits.
        /// </summary>
        public HomeObject CurrentHomeObject { get; set; }

        #endregion

        #region File

        public void UpdateTitle()
        {
            var name = !string.IsNullOrEmpty(DesignTitle) ? DesignTitle
                : FilePath != null ? Path.GetFileName(FilePath) : View.Untitled;
            var changed = HomeDesign.Instance.TransactionHistory.IsModified ? " *" : string.Empty;
            Title = string.Format("{0}{1} - {2}", name, changed, App.AppTitle);
        }

        public void NewFileCommand()
        {
            if (!CloseFileCommand())
                return;
            HomeDesign.Instance.World = new World();
            Reset();
        }

        public void OpenFileCommand()
        {
            string fileName;
            if (!CloseFileCommand() || !View.ShowOpenDialog(out fileName))
                return;
            Open(fileName);
        }

        public void OpenFileCommand(string file)
        {
            if (CloseFileCommand())
                Open(file);
        }

        private void Open(string file)
        {
            FileLoad(file);
            FilePath = file;
            View.OnLoadFile();
            UpdateTitle();
        }

        /// <summary>
        /// Loads a design file; throws when it cannot be read.
        /// </summary>
        public void FileLoad(string path)
        {
            HomeDesign.Instance.FileLoad(path);
            Reset();
        }

        private void Reset()
        {
            View.CleanPopup();
            FilePath = null;
            DesignTitle = null;
            Description = null;
            HomeDesign.Instance.TransactionHistory.Clear();
            UpdateTitle();
        }

        /// <summary>
        /// Saves the design under a name the user picks; false when the dialog is cancelled.
        /// </summary>
        public bool SaveFileCommand()
        {
            var fileName = FilePath;
            if (!View.ShowSaveDialog(ref fileName))
                return false;
            HomeDesign.Instance.FileSave(fileName);
            FilePath = fileName;
            HomeDesign.Instance.TransactionHistory.SetSavePoint();
            View.OnSaveFile();
            UpdateTitle();
            return true;
        }

        /// <summary>
        /// Asks to save a changed design; false when the user cancels (or cancels the save).
        /// </summary>
        public bool CloseFileCommand()
        {
            if (!HomeDesign.Instance.TransactionHistory.IsModified)
                return true;
            var answer = View.AskSave();
            return answer != null && (answer == false || SaveFileCommand());
        }

        public void SaveRecoveryData()
        {
            try
            {
                HomeDesign.Instance.FileSave(PathConstants.RecoveryFileName);
            }
            catch (Exception ex)
            {
                Log.Warning("Recovery data could not be saved: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Saves the design to the file and returns a PNG snapshot of the 3D view when it is the
        /// tab shown, else of the 2D view (null if it cannot be drawn).
        /// </summary>
        public Stream FileSaveWithSnapshot(string file)
        {
            HomeDesign.Instance.FileSave(file);
            try
            {
                var stream = new MemoryStream();
                var view = View.SelectedTab == View.View3DTab ? View.View3D : View.View2D;
                OutputHelper.OutputAsImage((FrameworkElement)view, stream, "png");
                stream.Position = 0;
                return stream;
            }
            catch (Exception ex)
            {
                Log.Warning("No snapshot of the design: {0}", ex.Message);
                return null;
            }
        }

        #endregion

        #region Online designs

        public bool UploadDesign()
        {
            return PrepareOnlineDesigns().UploadDesign();
        }

        public void ShareDesign()
        {
            PrepareOnlineDesigns().ShowShareWindow();
        }

        public void PublishDesign()
        {
            PrepareOnlineDesigns().ShowPublishWindow();
        }

        public void ShowDesignManagementWindow()
        {
            PrepareOnlineDesigns().ShowManagementWindow();
        }

        private OnlineDesignsViewModel PrepareOnlineDesigns()
        {
            _onlineDesigns.Title = DesignTitle ?? string.Empty;
            _onlineDesigns.Description = Description ?? string.Empty;
            return _onlineDesigns;
        }

        #endregion

        #region Views

        /// <summary>
        /// Places a product dropped on the 3D view at the point hit, under the first object up from
        /// the one hit that the product may stand on (as a 2D drop filters); no such object, no drop.
        /// </summary>
        public void AddProduct(HomeProduct product, Point3D worldPoint, HomeObject hit)
        {
            while (hit != null && !FilterHelper.HitTestFilter(product, hit))
                hit = hit.Parent;
            if (hit == null)
                return;
            hit.AddChild(product);
            product.SetNewPosition(worldPoint, hit);
            product.Elevation = product.InitialElevation;
            HomeDesign.Instance.TransactionHistory.Record();
        }

        public void UpdateDimension()
        {
            if (IsDimensionVisible)
                HomeDesign.Instance.World.DimensionContainer.UpdateDimensions();
        }

        /// <summary>
        /// Makes the wires anew: the circuits of the fixtures placed in rooms, each with its main
        /// panel, and the lights and switches of each group, into the world's WireContainer.
        /// </summary>
        public void UpdateWiring()
        {
            var world = HomeDesign.Instance.World;
            var wireContainer = world.GetContainer<WireContainer>();
            wireContainer.Cleanup();
            if (!IsWiringVisible)
                return;

            // A group left from an earlier run must no longer switch its lights.
            foreach (var oldGroup in _lightSwitchGroups)
                oldGroup.Lights.Clear();
            _lightSwitchGroups.Clear();

            var fixtures = world.GetBFSIterator().OfType<WiringFixture>().Where(f => f.Room != null).ToList();
            var panel = fixtures.OfType<MainPanel>().FirstOrDefault(p => p.GetType() == typeof(MainPanel));
            var lowVoltagePanel = fixtures.OfType<LowVoltageMainPanel>().FirstOrDefault();
            var lighting = new LightingCircuit { CircuitType = ElectricType.LightFixture, MainPanel = panel };
            var outlets = new OutletCircuit { CircuitType = ElectricType.Outlet, MainPanel = panel };
            var network = new NetworkCircuit { CircuitType = ElectricType.Network, MainPanel = lowVoltagePanel };
            var switches = new List<FjSwitch>();
            foreach (var outlet in fixtures.OfType<Outlet>())
            {
                // Lights are fed from the panel; switches are tied to their lights by group below.
                if (outlet is LightFixture)
                    lighting.Outlets.Add(outlet);
                else if (outlet is FjSwitch)
                    switches.Add((FjSwitch)outlet);
                else if (outlet is Jack)
                    network.Outlets.Add(outlet);
                else if (outlet is HighVoltageOutlet)
                    outlets.Outlets.Add(outlet);
            }

            var wires = new List<Wire>();
            foreach (Circuit circuit in new Circuit[] { lighting, outlets, network })
            {
                if (circuit.MainPanel != null && circuit.Outlets.Count > 0)
                    wires.AddRange(circuit.MakeWiring());
            }
            foreach (var groupId in lighting.Outlets.OfType<LightFixture>().Select(l => l.GroupId).Distinct())
            {
                var group = new LightSwitchGroup();
                foreach (var light in lighting.Outlets.OfType<LightFixture>().Where(l => l.GroupId == groupId))
                    group.Lights.Add(light);
                foreach (var lightSwitch in switches.Where(w => w.GroupId == groupId))
                    group.Switches.Add(lightSwitch);
                _lightSwitchGroups.Add(group);
                wires.AddRange(group.MakeWiring());
            }
            foreach (var wire in wires)
                wireContainer.AddChild(wire);
        }

        private void HomeDesign_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "World")
                return;
            BOM.World = HomeDesign.Instance.World;
            NotifyPropertyChanged("WallHeight");
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
