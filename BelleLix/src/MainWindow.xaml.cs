/*
 * Code-behind for the main ribbon window of a home design editor. It connects WPF routed commands,
 * ribbon buttons, drag and drop and dock-tab selection to a MainViewModel and to the shared
 * HomeDesign.Instance document. The constructor builds the ribbon bindings and creates the view
 * model, which becomes the DataContext. It also starts a five-minute recovery-save timer, sets up
 * the recent-files list and hooks undo-history, camera and design-change events. Many handlers
 * forward to the view model; others act directly on the 2D and 3D viewports and record a step in
 * the shared TransactionHistory after edits such as deletion and material drops. The tab kept in
 * SelectedDockWindow by DockWindow_Selected decides whether Print can run, which element print and
 * image export use, and whether status hints appear.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Microsoft.Win32;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.LocResources;
using BelleLix.NetInterface;
using BelleLix.NetInterface.NetOperators;
using BelleLix.Utilities;
using BelleLix.Utilities.Dialogs;
using BelleLix.Utilities.Mru;
using BelleLix.ViewModels;
using BelleLix.Views;
using BelleLix.Wiring;
using FileDialog = BelleLix.Utilities.Dialogs.FileDialog;
using MainWindowLoc = BelleLix.LocResources.MainWindow;

namespace BelleLix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    /// 
    public partial class MainWindow 
        : RibbonWindow, IMainView
    {
        #region Fields

        // default for xaml design
        private static readonly String _untitled = MainWindowLoc.UntitledFileName;
        /// <summary>
        /// Dock tabs for the home page, contact and FAQ web pages. SetDockWindow fills one with a
        /// browser the first time it is shown and adds it to mainDockWindowGroup; later calls reuse
        /// the tab and reload its page.
        /// </summary>
        private DockWindow _homePageDockWindow
        = new DockWindow();
        private DockWindow _contactUsDockWindow
        = new DockWindow();
        private DockWindow _faqDockWindow
        = new DockWindow();

        /// <summary>
        /// Theme state written by ChangeColors. CanExecuteChangeRibbonColor reads the ribbon style
        /// and the custom flag to decide which theme button shows as checked; m_CustomColor is true
        /// when a tint colour other than Transparent was applied.
        /// </summary>
        private eRibbonVisualStyle m_ActiveRibbonColor;
        private eDockVisualStyle m_ActiveDockStyle;
        private bool m_CustomColor;

        #endregion

        #region Constructors

        /// <summary>
        /// The calls are ordered. InitializeComponent creates the named elements (AppDock,
        /// menuFileRecentFiles, View3D) that InitializeRibbon, InitializeMruList and the handlers
        /// below use, and VM must exist before InitializeAdsUrl reads VM.AdsUri.
        /// </summary>
        public MainWindow() : base()
        {
            // Required to initialize variables
            InitializeComponent();
            InitializeRibbon();
            VM = new MainViewModel(this);
            // _assemblyVersion and _releaseDate feed the login page query, the update message and
            // the About window. ReleaseDate is read as-is from app settings and is null when the
            // key is absent.
            _assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            _releaseDate = ConfigurationManager.AppSettings["ReleaseDate"];

            // start timer
            _timer = new System.Windows.Threading.DispatcherTimer();
            // Every five minutes MainWindowTimer_Tick asks the view model to save recovery data;
            // SecureFromCrash stops this timer.
            _timer.Interval = TimeSpan.FromMinutes(5);
            _timer.Tick += MainWindowTimer_Tick;
            _timer.Start();

            // init mru list
            InitializeMruList();

            // ads
            InitializeAdsUrl();

            // event handlers
            HomeDesign.Instance.TransactionHistory.StateChanged += TransactionManager_StateChanged;
            // Switching the 3D camera into or out of first-person view turns walk mode on or off,
            // and closing asks the view model whether the current file may be closed.
            View3D.Trackport.CameraViewChanged += Trackport_CameraViewChanged;
            Closing += MainWindow_Closing;
            // The web tabs report their selection like the view tabs, so print, save as image and
            // the status hints follow them.
            foreach (var webDockWindow in new[] { _homePageDockWindow, _contactUsDockWindow, _faqDockWindow })
                webDockWindow.AddHandler(System.Windows.Controls.Primitives.Selector.SelectedEvent, new RoutedEventHandler(DockWindow_Selected));

            // ambient light
            var ambientLight = (AmbientLight)View3D.Trackport.FindName("AmbientLight");
            // The ambient light colour comes from the AmbientLightColor setting as a hex RGB
            // number. When the light or the setting is missing, the colour set in XAML stays.
            if (ambientLight != null)
            {
                var hexColor = ConfigurationManager.AppSettings["AmbientLightColor"];
                if (!string.IsNullOrEmpty(hexColor))
                {
                    // Example: "FF8000" parses to 0xFF8000, giving blue (low byte) 0x00, green
                    // 0x80 and red (bits 16 to 23) 0xFF. Bits above 24 are dropped, and text that
                    // is not hex makes int.Parse throw out of the constructor.
                    var colorInt = int.Parse(hexColor, NumberStyles.HexNumber);
                    var LSB = (byte)(colorInt & 0xff);
                    var middle = (byte)((colorInt >> 8) & 0xff);
                    var MSB = (byte)((colorInt >> 16) & 0xff);
                    ambientLight.Color = Color.FromRgb(MSB, middle, LSB);
                }
            }

            // Any property change on the design, whatever its name, reruns
            // HomeDesign_PropertyChanged.
            HomeDesign.Instance.PropertyChanged += HomeDesign_PropertyChanged;
        }

        /// <summary>
        /// Recomputes the transforms of the whole presenter tree in both the 2D and 3D views for
        /// the current world. Both casts use as, so the current world must already have a 2D and a
        /// 3D WorldPresenter, or the calls throw a NullReferenceException.
        /// </summary>
        private void HomeDesign_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var world = HomeDesign.Instance.World;

            // The BOM follows the world itself (MainViewModel hands it the new world); a second
            // listener here counted every change twice.

            //For scaling, delay the computation of size helper info until world needed to be updated.
            var presenterWorld = HomeObjectPresenter.GetHomePresenter(world) as WorldPresenter;
            presenterWorld.UpdateTransformRecursive();
            var presenterWorld3D = HomePresenter3D.Presenters.HomeObjectPresenter.GetHomePresenter(world) as HomePresenter3D.Presenters.WorldPresenter;
            presenterWorld3D.UpdateTransformRecursive();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting VM also makes it the window's DataContext, so XAML bindings switch to the new
        /// view model at once.
        /// </summary>
        public MainViewModel VM
        {
            get
            {
                return _vm;
            }

            set
            {
                _vm = value;
                DataContext = _vm;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Builds the recent-files manager from the stored settings list and the Recent Files menu.
        /// Choosing an entry raises FileSelected, handled by mruManager_FileSelected, while
        /// IMainView.OnSaveFile and OnLoadFile add paths to it.
        /// </summary>
        public void InitializeMruList()
        {
            // create _mruManager
            _mruManager = new MruManager(SettingsManager.ApplicationSettings.RecentFilesList, menuFileRecentFiles);
            _mruManager.FileSelected += mruManager_FileSelected;
        }

        private void mruManager_FileSelected(object sender, MruFileOpenEventArgs e)
        {
            // A listed file that no longer exists is reported with its path on a second line and
            // then removed from the list, so it is not offered again.
            if (!File.Exists(e.FileName))
            {
                var msg1 = MainWindowLoc.FileCouldNotBeFound;
                var msg = string.Format("{0}\n({1})", msg1, e.FileName);
                var mnwndtitle = MainWindowLoc.BelleLixRCTitle;
                MessageBox.Show(msg, mnwndtitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                _mruManager.Delete(e.FileName);
                return;
            }

            OpenFileCommand(e.FileName);
        }

        /// <summary>
        /// Opens a file through the view model. Any exception it throws is caught and shown as the
        /// generic load-failure message, so callers never see it.
        /// </summary>
        private void OpenFileCommand(string fileName)
        {
            try
            {
                VM.OpenFileCommand(fileName);
            }
            catch (Exception ex)
            {
                MessageBoxes.OnLoadFileFailed();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Points the product browser at the client/page/login page with the URL-encoded assembly
        /// version as the version query, e.g. ?version=1.2.3.4. ObjectForScripting exposes
        /// VM.ScriptBridge to script on that page, and LoadCompleted stores its session cookie.
        /// Exceptions during this set-up are caught and ignored, so the window still opens when the
        /// page cannot be addressed.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var version = HttpUtility.UrlEncode(_assemblyVersion.ToString());

                productWebBrowser.LoadCompleted += productWebBrowser_LoadCompleted;
                productWebBrowser.ScrollBarsEnabled = false;
                productWebBrowser.Source = UriHelper.BuildUri("client/page/login", "?version=" + version);
                productWebBrowser.ObjectForScripting = VM.ScriptBridge;
            }
            catch (UriFormatException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the cookie from each completed page load in the static NetOperator.SessionCookie,
        /// replacing the previous value.
        /// </summary>
        public void productWebBrowser_LoadCompleted(object sender, WrappedWebBrowserEventArgs e)
        {
            NetOperator.SessionCookie = e.SessionCookie;
        }

        /// <summary>
        /// A null or empty path starts a new design; otherwise the path is opened, with failures
        /// reported by OpenFileCommand.
        /// </summary>
        public void HandleCommandLine(string filePath)
        {
            // parse the command line
            if (string.IsNullOrEmpty(filePath))
            {
                VM.NewFileCommand();
                return;
            }

            OpenFileCommand(filePath);
        }

        /// <summary>
        /// Save is always enabled; whether there is anything to upload is left to VM.UploadDesign.
        /// </summary>
        private void CanExecuteSaveCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void UndoCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HomeDesign.Instance.TransactionHistory.Undo();
        }

        /// <summary>
        /// Undo and Redo are enabled from the shared transaction history, so their buttons grey out
        /// when there is nothing to undo or redo.
        /// </summary>
        private void CanExecuteUndoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HomeDesign.Instance.TransactionHistory.CanUndo;
        }

        private void RedoCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            HomeDesign.Instance.TransactionHistory.Redo();
        }

        private void CanExecuteRedoCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = HomeDesign.Instance.TransactionHistory.CanRedo;
        }

        /// <summary>
        /// Puts the active 2D object on the clipboard and starts an interactive copy of it in the
        /// 2D view; CanExecuteCopyCommand ensures that object is a HomeProduct.
        /// </summary>
        private void CopyCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var product = View2D.ActiveObject;
            Clipboard.SetDataObject(product);
            // The copy follows the mouse in the 2D view until a click places it.
            View2D.CopyObject(product);
        }

        private void CanExecuteCopyCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var activeObject = View2D.ActiveObject;
            e.CanExecute = activeObject is HomeProduct;
        }

        private void CloseCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ShareCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            VM.ShareDesign();
        }

        private void PublishCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            VM.PublishDesign();
        }

        /// <summary>
        /// The PrintBomButton sends the bill of materials to BomExporter. Any other source prints
        /// the 2D plan through a printer dialog, and cancelling that dialog prints nothing.
        /// </summary>
        private void PrintCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Source is Button && ((Button)e.Source).Name == "PrintBomButton")
            {
                BomExporter.Print(VM.BOM);
            }
            else
            {
                // Configure the printing
                PrintDialog dialog = new PrintDialog();
                if (dialog.ShowDialog() != true)
                {
                    return;
                }

                // Everything is drawn into one DrawingVisual, which must be closed before it is
                // handed to PrintVisual.
                DrawingVisual printingVisual = new DrawingVisual();
                DrawingContext printingContext = printingVisual.RenderOpen();

                HomePresenter2D.HomeViewport viewport2d = this.View2D;

                //Get bounds of the HomeContents (spec as printable area size)
                var contentRect = HomeDesign.Instance.GetContentBounds2D();

                // An empty design has no usable bounds, so the root drawing is printed unscaled
                // instead of being fitted to the page.
                if (contentRect.Width <= 0 || contentRect.Height <= 0)
                {
                    //No contents but printer output size.
                    printingContext.DrawDrawing(viewport2d.Trackport.GetRoot().Visual.Drawing);
                }
                else
                {
                    //ContentRect Size  PrintableArea Size
                    //--------------- = --------------------
                    //PrintedSize            ? 

                    var contentW = dialog.PrintableAreaWidth * 3 / 4;
                    var contentH = contentW * contentRect.Height / contentRect.Width;
                    var deltaX = (dialog.PrintableAreaWidth - contentW) / 2;
                    var deltaY = (dialog.PrintableAreaHeight - contentH) / 2;

                    var ratio = contentW / contentRect.Width;
                    // The scale pushed second is applied first and flips y, so plan y grows upward
                    // on paper; the translation follows. With the example numbers a point maps to
                    // (1.5x − 50, 725 − 1.5y): x 100..500 lands on 100..700, and y from Bottom 250
                    // to Top 50 lands on 350..650, so the plan sits centred.
                    printingContext.PushTransform(new TranslateTransform(deltaX - contentRect.Left * ratio, deltaY + contentRect.Bottom * ratio));
                    printingContext.PushTransform(new ScaleTransform(ratio, -ratio));
                    // The plan lies in the root's child visuals, so the whole tree is drawn.
                    printingContext.DrawRectangle(new VisualBrush(viewport2d.Trackport.GetRoot().Visual)
                    {
                        ViewboxUnits = BrushMappingMode.Absolute, Viewbox = contentRect, Stretch = Stretch.Fill
                    }, null, contentRect);
                    // Both transforms are popped before the text, so the marketing line is placed
                    // in page coordinates.
                    printingContext.Pop();
                    printingContext.Pop();

                    //marketing copy
                    string marketingCopy = MainWindowLoc.obdaNiaPrintAds;
                    FormattedText formattedText = new FormattedText(marketingCopy, CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight, new Typeface("Arial"), 15, Brushes.Red);
                    // The obdaNiaPrintAds text is centred horizontally, 10 units below the top of
                    // the printable area, in red 15-unit Arial.
                    printingContext.DrawText(formattedText, new Point((dialog.PrintableAreaWidth - formattedText.Width) / 2, 10));
                }

                printingContext.Close();

                string printTitle = MainWindowLoc.PrintBelleLix2DView;
                dialog.PrintVisual(printingVisual, printTitle);
            }
        }

        /// <summary>
        /// Printing is offered only on the BOM tab and the 2D tab, matching the two branches of
        /// PrintCommandExecute.
        /// </summary>
        private void CanExecutePrintCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = new[] { BOMDockWin, View2DDockWin }.Contains(SelectedDockWindow);
        }

        private void NewCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            VM.NewFileCommand();
        }

        private void OpenCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                VM.OpenFileCommand();
            }
            catch (Exception ex)
            {
                MessageBoxes.OnLoadFileFailed();
            }
        }

        /// <summary>
        /// Only a successful upload marks the history's save point, and the title is refreshed
        /// after that so it reflects the saved state.
        /// </summary>
        private void SaveCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (VM.UploadDesign())
            {
                HomeDesign.Instance.TransactionHistory.SetSavePoint();
                VM.UpdateTitle();
            }
        }

        private void SaveAsCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            VM.SaveFileCommand();
        }

        /// <summary>
        /// Exports the element of the selected tab (2D view, 3D view or BOM grid). On any other tab
        /// SelectedElement is null and nothing happens.
        /// </summary>
        private void SaveAsImageCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (SelectedElement != null)
            {
                OutputHelper.OutputAsImage(this, (FrameworkElement)SelectedElement);
            }
        }

        /// <summary>
        /// Writes the BOM as CSV unless the chosen extension is htm or html, compared
        /// case-insensitively and without a dot. FileMode.Create replaces an existing file, and the
        /// text is encoded with Encoding.Default.
        /// </summary>
        private void SaveBomCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            string csvDescription = MainWindowLoc.PrinterFileDescription;
            string htmlDescription = MainWindowLoc.PrinterDisplayHtml;
            var fd = FileDialog.CreateDialog(csvDescription, "*.csv");
            fd.Filter.Add(new FilterEntry(htmlDescription, "*.html"));
            if (fd.ShowSave(this))
            {
                string data = string.Empty;
                if ("htm" == fd.Extension.ToLower() || "html" == fd.Extension.ToLower())
                {
                    data = HtmlMaker.ToHTML(VM.BOM);
                }
                else
                {
                    data = CsvMaker.ToCSV(VM.BOM);
                }

                using (var fs = File.Open(fd.FileName, FileMode.Create, FileAccess.Write))
                {
                    var dataArray = System.Text.Encoding.Default.GetBytes(data);
                    fs.Write(dataArray, 0, dataArray.Length);
                }
            }
        }

        private void ShowOnlineDesignsExecute(object sender, ExecutedRoutedEventArgs e)
        {
            VM.ShowDesignManagementWindow();
        }

        /// <summary>
        /// Each drawing command sets the 2D viewport's DrawMode and shows the hint stored under its
        /// command name plus CmdHelperInfo. ZoomToFit keeps the current mode instead: it fits the
        /// 2D view to the content, and fits the 3D view too only when the camera is in bird view.
        /// </summary>
        private void ExecuteSelectDrawMode(object sender, ExecutedRoutedEventArgs e)
        {
            var command = e.Command;
            var viewport = View2D;
            if (command == MainCommands.DrawWall)
            {
                viewport.DrawMode = DrawMode.DrawWall;
                UpdateStatusCommandHelperInfo("DrawWallCmdHelperInfo");
            }
            else if (command == MainCommands.Point)
            {
                viewport.DrawMode = DrawMode.Point;
                UpdateStatusCommandHelperInfo("PointCmdHelperInfo");
            }
            else if (command == MainCommands.DrawRoom)
            {
                viewport.DrawMode = DrawMode.DrawRoom;
                UpdateStatusCommandHelperInfo("DrawRoomCmdHelperInfo");
            }
            else if (command == MainCommands.DrawText)
            {
                viewport.DrawMode = DrawMode.DrawText;
                UpdateStatusCommandHelperInfo("DrawTextCmdHelperInfo");
            }
            else if (command == MainCommands.DrawLine)
            {
                viewport.DrawMode = DrawMode.DrawLine;
                UpdateStatusCommandHelperInfo("DrawLineCmdHelperInfo");
            }
            else if (command == MainCommands.DrawEllipse)
            {
                viewport.DrawMode = DrawMode.DrawEllipse;
                UpdateStatusCommandHelperInfo("DrawEllipseCmdHelperInfo");
            }
            else if (command == MainCommands.DrawRectangle)
            {
                viewport.DrawMode = DrawMode.DrawRectangle;
                UpdateStatusCommandHelperInfo("DrawRectangleCmdHelperInfo");
            }
            else if (command == MainCommands.DrawRuler)
            {
                viewport.DrawMode = DrawMode.DrawRuler;
                UpdateStatusCommandHelperInfo("DrawRulerCmdHelperInfo");
            }
            else if (command == MainCommands.Pan)
            {
                viewport.DrawMode = DrawMode.Pan;
                UpdateStatusCommandHelperInfo("PanCmdHelperInfo");
            }
            else if (command == MainCommands.Rotate)
            {
                viewport.DrawMode = DrawMode.Rotate;
                UpdateStatusCommandHelperInfo("RotateCmdHelperInfo");
            }
            else if (command == MainCommands.Zoom)
            {
                viewport.DrawMode = DrawMode.Zoom;
                UpdateStatusCommandHelperInfo("ZoomCmdHelperInfo");
            }
            else if (command == MainCommands.ZoomToFit)
            {
                View2D.TrackBall.FitToContent(HomeDesign.Instance.GetContentBounds2D());
                if (View3D.Trackport.CameraView == CameraViewMode.Bird)
                {
                    View3D.Trackport.BirdView.FitToContent(HomeDesign.Instance.GetContentBounds3D());
                }
                UpdateStatusCommandHelperInfo("ZoomToFitCmdHelperInfo");
            }
        }

        /// <summary>
        /// Hints appear only while the 2D tab is selected; on other tabs the call does nothing and
        /// the text DockWindow_Selected cleared stays empty. A key missing from the resources makes
        /// GetString return null.
        /// </summary>
        private void UpdateStatusCommandHelperInfo(string cmdKey)
        {
            if (cmdKey is null ||SelectedDockWindow != View2DDockWin)
            {
                return;
            }
            VM.CommandHelperInformation = MainResourceDictionary.ResourceManager.GetString(cmdKey);
        }

        /// <summary>
        /// Keeps the ribbon drawing buttons in step with the viewport: the button whose mode equals
        /// View2D.DrawMode is checked and the others are unchecked, so they act like a radio group.
        /// Without an IButtonCommandParameter the method returns before CanExecute is set, which
        /// leaves the command disabled. ZoomToFit gets only CanExecute true, as it has no mode to
        /// show.
        /// </summary>
        private void CanExecuteSelectDrawMode(object sender, CanExecuteRoutedEventArgs e)
        {
            var viewport = View2D;
            var parameter = e.Parameter as IButtonCommandParameter;
            if (parameter is null) return;
            var command = e.Command;
            e.CanExecute = true;
            if (command == MainCommands.DrawWall)
            {
                parameter.IsChecked = View2D.DrawMode == DrawMode.DrawWall;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.Point)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.Point;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawRoom)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawRoom;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawEllipse)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawEllipse;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawRectangle)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawRectangle;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawLine)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawLine;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawText)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawText;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.DrawRuler)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.DrawRuler;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.Pan)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.Pan;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.Rotate)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.Rotate;
                parameter.ValueChanged = true;
            }
            else if (command == MainCommands.Zoom)
            {
                parameter.IsChecked = viewport.DrawMode == DrawMode.Zoom;
                parameter.ValueChanged = true;
            }
        }

        /// <summary>
        /// The first press shows dimensions; once they are visible, later presses recompute them
        /// instead of hiding them. ExecuteDisplayWiringCommand does the same for wiring.
        /// </summary>
        private void ExecuteDisplayDimensionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (VM.IsDimensionVisible)
            {
                VM.UpdateDimension();
            }
            else
            {
                VM.IsDimensionVisible = true;
            }
        }

        private void ExecuteDisplayWiringCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (VM.IsWiringVisible)
            {
                VM.UpdateWiring();
            }
            else
            {
                VM.IsWiringVisible = true;
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested runs first, so command states are re-evaluated even when the
        /// drop is ignored.
        /// </summary>
        private void View2D_Drop(object sender, DragEventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();

            //only file drop
            var formats = e.Data.GetFormats();
            var hasFile = false;
            foreach (var format in formats)
            {
                if (format == DataFormats.FileDrop)
                {
                    hasFile = true;
                    break;
                }
            }

            if (!hasFile)
            {
                return;
            }

            // Only the first of several dropped files is used, and only if its extension is .mh3d
            // in any letter case: Plan.MH3D opens, plan.zip is ignored.
            var fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
            var filePath = fileNames[0];
            if (string.IsNullOrEmpty(filePath)) return;
            var extension = Path.GetExtension(filePath).ToLower();
            if (extension != ".mh3d") return;
            OpenFileCommand(filePath);
        }

        /// <summary>
        /// A drop on the 3D view needs a surface under the mouse; without a LastMouseObject nothing
        /// happens.
        /// </summary>
        private void View3D_Drop(object sender, DragEventArgs e)
        {
            if (View3D.LastMouseObject is null) return;

            var dataObject = e.Data;
            var formats = dataObject.GetFormats();
            if (formats is null || formats.Length == 0) return;
            // Only the first data format offered by the drop is read; anything but a HomeObject is
            // ignored. The ribbon drag supplies the HomeProduct itself.
            var productSrc = dataObject.GetData(formats[0]) as HomeObject;
            // The dragged object is cloned, so each drop inserts a new object and the ribbon's
            // source product stays unchanged.
            var product = (HomeObject)productSrc?.Clone();

            if (product is null) return;

            // PointHit is in the hit object's local space and is converted to world coordinates
            // before the product is placed.
            var pointed = View3D.PointHit;
            var hitObject = View3D.LastMouseObject.HomeObject;
            pointed = hitObject.TransformToWorld(pointed);

            if (product is HomeProduct)
            {
                // A material is not added as an object. It is assigned to the hit object when that
                // object implements IMaterial, the history records a step, and the method returns.
                // Other products go to VM.AddProduct with the world point and the object they were
                // dropped on.
                if (product is HomeMaterial)
                {
                    var material = (HomeMaterial)product;
                    if (hitObject is IMaterial)
                    {
                        var hitMaterial = (IMaterial)hitObject;
                        hitMaterial.Material = material;
                    }
                    HomeDesign.Instance.TransactionHistory.Record();
                    return;
                }

                VM.AddProduct((HomeProduct)product, pointed, hitObject);
            }
        }

        private void HandleModelException()
        {
            var noModelErrorMsg = MainWindowLoc.ModelCannotDragException;
            var noModelTitle = MainWindowLoc.ModelDragExceptionTitle;
            MessageBox.Show(noModelErrorMsg, noModelTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Starts a ribbon drag. The button's Tag holds a product id as text, which
        /// HomeProductFactory turns into a product. A missing Tag, a non-numeric Tag, a factory
        /// exception or a product without a ProductUrl all end in the same message and no drag.
        /// </summary>
        private void ButtonDropDown_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var sourceElement = (ButtonDropDown)sender;
            e.GetPosition(View2D);

            var dataObject = sourceElement.Tag;
            if (dataObject is null)
            {
                HandleModelException();
                return;
            }

            // The wait cursor covers product creation and is set back to the arrow on both the
            // failure and the success path.
            Cursor = Cursors.Wait;
            HomeProduct product = null;
            try
            {
                product = HomeProductFactory.CreateProduct(int.Parse(dataObject.ToString()));
            }
            catch
            {
                //noop
            }
            if (product is null || product.Product is null || product.Product.ProductUrl is null)
            {
                HandleModelException();
                Cursor = Cursors.Arrow;
                return;
            }

            Cursor = Cursors.Arrow;
            // With the 2D tab selected, the hint follows what is dragged.
            UpdateStatusCommandHelperInfo(product is HomeMaterial ? "MaterialDragCmdHelperInfo" : "DoorWindowDragCmdHelperInfo");

            // Wiring fixtures take the view model's IsNew value before being dragged.
            if (product is WiringFixture)
            {
                product.IsNew = VM.IsNew;
            }
            try
            {
                // DoDragDrop blocks until the drop ends; the product is the drag data that
                // View3D_Drop later reads and clones. Exceptions from the drag are only written to
                // the console.
                DragDrop.DoDragDrop(sourceElement, product, DragDropEffects.Copy);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Creates the room creation panel once and reuses it. It is added to the right dock group
        /// only if it is not already there, then selected.
        /// </summary>
        private void RoomCreating_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_roomCreationWnd is null)
            {
                _roomCreationWnd = new RoomCreationWindow();
            }
            try
            {
                if (!RightDockWindowGroup.Items.Contains(_roomCreationWnd))
                {
                    RightDockWindowGroup.Items.Add(_roomCreationWnd);
                }
                _roomCreationWnd.IsSelected = true;
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Key handling applies only while the 2D view is visible. F1 is tested with
        /// Keyboard.IsKeyDown, so help opens whenever F1 is held, whichever key raised the event,
        /// and every key is still forwarded to the 2D view.
        /// </summary>
        private void RibbonWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (View2D.IsVisible)
            {
                if (Keyboard.IsKeyDown(Key.F1))
                {
                    ShowHelpWindow();
                }
                View2D.HandleKeyDown(sender, e);
            }
        }

        private void RibbonWindow_KeyUp(object sender, KeyEventArgs e)
        {
            if (View2D.IsVisible)
            {
                View2D.HandleKeyUp(sender, e);
            }
        }

        private void Trackport_CameraViewChanged(object sender, CameraModeEventArgs e)
        {
            if (e.CameraView == CameraViewMode.FirstPerson)
            {
                HomeDesign.Instance.ActivateWalkMode(e.Camera);
            }
            else
            {
                HomeDesign.Instance.DeactivateWalkMode();
            }
        }

        private void UpdateCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The localized CurrentSoftwareVersion text is a format string whose {0} receives the
            // assembly version; no server check is made here.
            var currentVersion = MainWindowLoc.CurrentSoftwareVersion;
            var checkUpdate = MainWindowLoc.CheckSoftwareUpdate;
            var noSoftwareUpdatedException = string.Format(currentVersion, _assemblyVersion.ToString());
            MessageBox.Show(noSoftwareUpdatedException, checkUpdate);
        }

        private void ExecuteCheckModelUpdateCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // The two fixed rows (wires and pipes, ProductId Int32.MaxValue) are no products.
            var ids = VM.Products.Select(product => product.ProductId).Where(id => id != Int32.MaxValue).ToArray();
            // Asks the server for the model URLs of the BOM's products and lets ProductManager
            // pick those whose models changed. The dialog opens only when some product changed; it
            // is modeless and owned by this window.
            var productIdUrlMap = ProductOperator.GetModelUrls(ids);
            var updatedProducts = ProductManager.GetUpdatedProducts(productIdUrlMap);
            if (productIdUrlMap is null || productIdUrlMap.Count == 0 || updatedProducts.Count == 0)
            {
                var noModelUpdatedException = MainWindowLoc.NoModelUpdatedException;
                MessageBox.Show(noModelUpdatedException);
                return;
            }

            var updateModelDialog = new CheckUpdateModelDialog(updatedProducts)
            {
                Owner = this
            };
            updateModelDialog.Show();
        }

        /// <summary>
        /// Imports a floor plan image as the 2D background. The wizard's view model supplies the
        /// image path and scaling ratio, and nothing is set when the dialog is cancelled or its
        /// DataContext is not a FloorplanImportWizardViewModel.
        /// </summary>
        private void ExecuteImportFloorplan(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new FloorplanImportWizardDialog();
            var dialogViewModel = dialog.DataContext as FloorplanImportWizardViewModel;
            if (dialogViewModel is null) return;

            dialog.Owner = this;
            if (dialog.ShowDialog() == true)
            {
                View2D.BackgroundImageVisible = true;
                var world = View2D.World;
                var presenterWorld = (HomeObjectPresenter.GetHomePresenter(world) as WorldPresenter);
                presenterWorld.SetBackground(dialogViewModel.ImagePath, .5, dialogViewModel.ScalingRatio);
            }
        }

        /// <summary>
        /// Deletes the object under the mouse in the 2D view, not a selection. A history step is
        /// recorded, and the event marked handled, only when the object can be removed; otherwise
        /// the command keeps routing.
        /// </summary>
        private void DeleteObjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var objectHovering = View2D.ObjectHovering;
            if (objectHovering is null) return;
            if (objectHovering.CanInteractiveRemove)
            {
                objectHovering.InteractiveRemove();
                HomeDesign.Instance.TransactionHistory.Record();
                e.Handled = true;
            }
        }

        #endregion

        #region Implements IMainView

        /// <summary>
        /// Maps the three-way prompt onto bool?: Yes gives true (save), No gives false (discard),
        /// and Cancel or closing the box gives null.
        /// </summary>
        public bool? AskSave()
        {
            var message = MainWindowLoc.DocumentChangedMessage;
            var title = MainWindowLoc.DocumentSaveTitle;
            var result = MessageBox.Show(message, title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The name passed in prefills the dialog. Whatever the dialog ends with is written back
        /// through ref even when the user cancels, so callers must check the returned bool.
        /// </summary>
        public bool ShowSaveDialog(ref string fileName)
        {
            var description = MainWindowLoc.FileDescription;
            var fd = FileDialog.CreateDialog(description, "*.mh3d");
            fd.InitialDirectory = PathConstants.MyDocumentsFolderPath;
            fd.Title = MainWindowLoc.SaveDialogTitle;
            if (!string.IsNullOrEmpty(fileName))
            {
                fd.FileName = fileName;
            }

            var result = fd.ShowSave(this);
            fileName = fd.FileName;
            return result;
        }

        /// <summary>
        /// Offers .mh3d files plus a show-all filter, starting in My Documents; fileName is set
        /// even when the dialog is cancelled.
        /// </summary>
        public bool ShowOpenDialog(out string fileName)
        {
            var description = MainWindowLoc.FileDescription;
            var all = MainWindowLoc.FileDisplayAll;
            var fd = FileDialog.CreateDialog(description, "*.mh3d");
            fd.Filter.Add(new FilterEntry(all, "*.*"));
            fd.InitialDirectory = PathConstants.MyDocumentsFolderPath;
            var result = fd.ShowOpen(this);
            fileName = fd.FileName;
            return result;
        }

        /// <summary>
        /// Every save or load puts VM.FilePath into the recent-files list.
        /// </summary>
        void IMainView.OnSaveFile()
        {
            _mruManager.Add(VM.FilePath);
        }

        void IMainView.OnLoadFile()
        {
            _mruManager.Add(VM.FilePath);
        }

        UIElement IMainView.ProductWebBrowser
        {
            get
            {
                return productWebBrowser;
            }
        }

        Cursor IMainView.Cursor
        {
            get
            {
                return Cursor;
            }

            set
            {
                Cursor = value;
            }
        }

        UIElement IMainView.View2DTab
        {
            get
            {
                return View2DDockWin;
            }
        }

        UIElement IMainView.View3DTab
        {
            get
            {
                return View3DDockWin;
            }
        }

        UIElement IMainView.BOMTab
        {
            get
            {
                return BOMDockWin;
            }
        }

        /// <summary>
        /// Reading returns the tab last reported by DockWindow_Selected. Writing only selects the
        /// tab, and the value must be a DockWindow: the as cast gives null otherwise and IsSelected
        /// then throws.
        /// </summary>
        UIElement IMainView.SelectedTab
        {
            get
            {
                return SelectedDockWindow;
            }

            set
            {
                var dockWindow = value as DockWindow;
                dockWindow.IsSelected = true;
            }
        }

        UIElement IMainView.View2D
        {
            get
            {
                return View2D;
            }
        }

        UIElement IMainView.View3D
        {
            get
            {
                return View3D;
            }
        }

        /// <summary>
        /// Removes any popup shown over the 2D and 3D views.
        /// </summary>
        public void CleanPopup()
        {
            View2D.Popup = null;
            View3D.Popup = null;
        }

        /// <summary>
        /// Maps the selected tab to the element that printing and image export use; web tabs and
        /// any other tab give null.
        /// </summary>
        public UIElement SelectedElement
        {
            get
            {
                if (SelectedDockWindow == View2DDockWin)
                {
                    return View2D;
                }
                else if (SelectedDockWindow == View3DDockWin)
                {
                    return View3D;
                }
                else if (SelectedDockWindow == BOMDockWin)
                {
                    return BOMDataGrid;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Localized name for a design that has not been saved yet.
        /// </summary>
        public string Untitled { get { return _untitled; } }

        #endregion

        #region Unity Dialog Interactions

        /// <summary>
        /// Set only by DockWindow_Selected, which the constructor attaches to the three web tabs.
        /// </summary>
        private DockWindow _selectedDockWindow;
        public DockWindow SelectedDockWindow
        {
            get
            {
                return _selectedDockWindow;
            }
            set
            {
                _selectedDockWindow = value;
            }
        }

        /// <summary>
        /// _helpWindow and _roomCreationWnd are created on first use and then reused, so the panels
        /// keep their state between openings.
        /// </summary>
        private HelpWindow _helpWindow;
        private System.Windows.Threading.DispatcherTimer _timer;
        private readonly Version _assemblyVersion;
        private readonly string _releaseDate;
        private MruManager _mruManager;
        private MainViewModel _vm;
        private RoomCreationWindow _roomCreationWnd;

        private void DockWindow_Selected(object sender, RoutedEventArgs e)
        {
            // Selected also bubbles up from elements nested inside a dock window (e.g. a row of
            // the BOM grid); only a dock window's own selection changes the selected tab.
            if (!(e.OriginalSource is DockWindow)) return;
            // Each tab change clears the status hint. The 2D tab shows the status bar and selects
            // the Drawing ribbon tab; the 3D tab hides it, refits a bird-view camera to the 3D
            // content and selects the 3D ribbon tab; other tabs only hide it.
            VM.CommandHelperInformation = "";
            SelectedDockWindow = e.OriginalSource as DockWindow;

            if (SelectedDockWindow == View2DDockWin)
            {
                VM.StatusbarInfoVisibility = Visibility.Visible;
                RibbonTabDrawing.IsSelected = true;
            }
            else if (SelectedDockWindow == View3DDockWin)
            {

                VM.StatusbarInfoVisibility = Visibility.Hidden;
                if (View3D.Trackport.CameraView == CameraViewMode.Bird)
                {
                    View3D.Trackport.BirdView.FitToContent(HomeDesign.Instance.GetContentBounds3D());
                }
                RibbonTab3DView.IsSelected = true;
            }
            else
            {
                VM.StatusbarInfoVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs all help-menu commands, but only when the parameter is an IButtonCommandParameter;
        /// otherwise none of them does anything.
        /// </summary>
        private void ExecuteHelpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(e.Parameter is IButtonCommandParameter))
            {
                return;
            }

            var command = e.Command;
            if (command == MainCommands.DynamicHelp)
            {
                ShowHelpWindow();
            }
            else if (command == MainCommands.TutorialHelp)
            {
                MessageBox.Show(MainWindowLoc.TutorialHelp);
            }
            else if (command == MainCommands.FAQHelp)
            {
                var faqUrlFormat = ConfigurationManager.AppSettings["FAQUrl"];
                var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
                var major = assemblyVersion.Major;
                var minor = assemblyVersion.Minor;
                var language = Thread.CurrentThread.CurrentUICulture.ToString().ToLower();
                var formattedFaqUrl = string.Format(faqUrlFormat, major, minor, language);
                SetDockWindow(MainWindowLoc.FAQHelp, formattedFaqUrl, _faqDockWindow);
            }
            else if (command == MainCommands.ShowHomePage)
            {
                // Only the authority (host and port) of the current host URI is passed, because
                // SetDockWindow adds the scheme.
                SetDockWindow(MainWindowLoc.ShowHomePage, UriHelper.CurrentHostUri.Authority, _homePageDockWindow);
            }
            else if (command == MainCommands.ContactUs)
            {
                SetDockWindow(MainWindowLoc.ContactUs, ConfigurationManager.AppSettings["ContactUsUrl"], _contactUsDockWindow);
            }
            else if (command == MainCommands.AboutApp)
            {
                var about = new AboutWindow();
                try
                {
                    // The About window shows the assembly version, the ReleaseDate setting and the
                    // full host URI; any failure while showing it is reported in an error box.
                    about.VM.Version = _assemblyVersion.ToString();
                    about.VM.PublishDate = _releaseDate;
                    about.VM.HomePageUrl = UriHelper.CurrentHostUri.ToString();
                    about.Owner = this;
                    about.ShowDialog();
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
            else if (command == MainCommands.CrashApp)
            {
                // Throws an exception out of the handler, with the sender and event arguments
                // stored in its Data.
                var e1 = new Exception("Gratuitous crash, as per your request.");
                e1.Data["sender"] = sender.ToString();
                e1.Data["ExecutedRoutedEventArgs"] = e.ToString();
                throw e1;
            }
            else if (command == MainCommands.UploadModel)
            {
                var uploadModelWindow = new UploadModelDialog();
                // The upload runs only when the dialog returns true, since GetValueOrDefault turns
                // a null result into false. The message then shows one of two fixed texts, chosen
                // by result.DidSucceed.
                if (!uploadModelWindow.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
                var productOperator = ProductOperator.Create(uploadModelWindow.VM.ProductId);
                productOperator.FilePath = uploadModelWindow.VM.FileName;
                productOperator.Description = uploadModelWindow.VM.Description;
                var result = productOperator.Upload();
                MessageBox.Show(result.DidSucceed ? "上传成功" : "上传失败");
            }
        }

        /// <summary>
        /// The help panel is added to the right dock group when it has no parent, or when its
        /// parent is a dock group that is not the right one; either way it is then selected.
        /// </summary>
        private void ShowHelpWindow()
        {
            if (_helpWindow is null)
            {
                _helpWindow = new HelpWindow();
            }

            if (_helpWindow.Parent is null || (_helpWindow.Parent is DockWindowGroup && !RightDockWindowGroup.Items.Contains(_helpWindow)))
            {
                RightDockWindowGroup.Items.Add(_helpWindow);
            }

            _helpWindow.IsSelected = true;
        }

        /// <summary>
        /// Stops recovery saves and removes the closing handler, so a later Close ends the window
        /// without asking the view model.
        /// </summary>
        public void SecureFromCrash()
        {
            _timer.Stop();
            Closing -= MainWindow_Closing;
        }

        private void MainWindowTimer_Tick(object sender, EventArgs e)
        {
            VM.SaveRecoveryData();
        }

        private void ShowError(string message)
        {
            MessageBox.Show(this, message, "BelleLix",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }

        /// <summary>
        /// The window closes only when VM.CloseFileCommand returns true; false cancels the close.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = !VM.CloseFileCommand();
        }

        /// <summary>
        /// Changes in the transaction history refresh the window title through the view model.
        /// </summary>
        private void TransactionManager_StateChanged()
        {
            VM.UpdateTitle();
        }

        /// <summary>
        /// Points the ad browser at VM.AdsUri when that element exists.
        /// </summary>
        private void InitializeAdsUrl()
        {
            if (adWebBrowser != null)
                adWebBrowser.Source = VM.AdsUri;
        }

        private void SetDockWindow(string name, string url, DockWindow dockWindow)
        {
            if (dockWindow is null) return;
            if (mainDockWindowGroup.Items.Contains(dockWindow))
            {
                //Have created Dockwindow
                dockWindow.IsSelected = true;
                dockWindow.Visibility = Visibility.Visible;
                //reload
                var browser = dockWindow.Content as WrappedWebBrowser;
                if (browser != null)
                {
                    browser.Source = null;
                    browser.Source = new Uri("http://" + url);
                }
            }
            else
            {
                dockWindow.Header = name;
                dockWindow.CanClose = true;
                dockWindow.IsSelected = true;
                dockWindow.CloseButtonVisibility = Visibility.Visible;

                var browser = new WrappedWebBrowser();
                browser.Source = new Uri("http://" + url);
                dockWindow.Content = browser;

                mainDockWindowGroup.Items.Add(dockWindow);
            }
        }

        #endregion

        /// <summary>
        /// Localizes the dock menus, gives the standard application commands ribbon text and icons,
        /// then binds every ribbon command to its handler. Bindings without a CanExecute handler
        /// leave their command always enabled.
        /// </summary>
        private void InitializeRibbon()
        {
            LocalizeDockSiteSystemText(AppDock);

            // Each extender pairs a localized label with one image, or with a large and a small
            // image where two paths are given.
            RibbonCommandManager.Connect(ApplicationCommands.Open, new ButtonDropDownCommandExtender(MainWindowLoc.OpenCommand, "Images/FileOpen32.png"));
            RibbonCommandManager.Connect(ApplicationCommands.New, new ButtonDropDownCommandExtender(MainWindowLoc.NewCommand, "Images/FileNew32.png", "Images/NewDocument.png"));
            RibbonCommandManager.Connect(ApplicationCommands.Close, new ButtonDropDownCommandExtender(MainWindowLoc.ExitCommand, "Images/Exit.png"));
            RibbonCommandManager.Connect(ApplicationCommands.Copy, new ButtonDropDownCommandExtender(MainWindowLoc.CopyCommand, "Images/Copy.png"));
            RibbonCommandManager.Connect(ApplicationCommands.Save, new ButtonDropDownCommandExtender(MainWindowLoc.SaveCommand, "Images/Save32.png", "Images/Save.png"));
            RibbonCommandManager.Connect(ApplicationCommands.SaveAs, new ButtonDropDownCommandExtender(MainWindowLoc.SaveAsCommand, "Images/SaveAs32.png"));
            RibbonCommandManager.Connect(ApplicationCommands.Print, new ButtonDropDownCommandExtender(MainWindowLoc.PrintCommand, "Images/Print32.png"));



            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, CloseCommandExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Open, OpenCommandExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.New, NewCommandExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, SaveCommandExecute, CanExecuteSaveCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAsCommandExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.ShowOnlineDesigns, ShowOnlineDesignsExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.Share, ShareCommandExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.Publish, PublishCommandExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.SaveAsBelleLixCommand, SaveAsCommandExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.SaveAsImageCommand, SaveAsImageCommandExecute));
            CommandBindings.Add(new CommandBinding(MainCommands.SaveBomCommand, SaveBomCommandExecute));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Print, PrintCommandExecute, CanExecutePrintCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Undo, UndoCommandExecute, CanExecuteUndoCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Redo, RedoCommandExecute, CanExecuteRedoCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCommandExecute, CanExecuteCopyCommand));

            // All drawing and view-mode commands share one Execute and one CanExecute handler,
            // which tell them apart by e.Command.
            CommandBindings.Add(new CommandBinding(MainCommands.Pan, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.Rotate, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.Zoom, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.ZoomToFit, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.CheckModelUpdateCommand, ExecuteCheckModelUpdateCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.CheckAppUpdateCommand, UpdateCommandExecute));

            // All seven themes share ChangeRibbonColor and its CanExecute handler.
            CommandBindings.Add(new CommandBinding(MainCommands.BlueTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.BlackTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.SilverTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.OrangeTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.MagentaTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.GreenTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));
            CommandBindings.Add(new CommandBinding(MainCommands.DarkBlueTheme, ChangeRibbonColor, CanExecuteChangeRibbonColor));

            CommandBindings.Add(new CommandBinding(MainCommands.Point, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawRoom, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawWall, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawText, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawLine, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawEllipse, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawRectangle, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.DrawRuler, ExecuteSelectDrawMode, CanExecuteSelectDrawMode));
            CommandBindings.Add(new CommandBinding(MainCommands.ImportFloorplanCommand, ExecuteImportFloorplan));

            CommandBindings.Add(new CommandBinding(MainCommands.UpdateWiring, ExecuteDisplayWiringCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.UpdateDimension, ExecuteDisplayDimensionCommand));

            CommandBindings.Add(new CommandBinding(MainCommands.DynamicHelp, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.TutorialHelp, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.FAQHelp, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.ShowHomePage, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.ContactUs, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.AboutApp, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.CrashApp, ExecuteHelpCommand));
            CommandBindings.Add(new CommandBinding(MainCommands.UploadModel, ExecuteHelpCommand));
        }

        /// <summary>
        /// Only the Black, Blue and Silver buttons get a checked state. A tinted theme sets
        /// m_CustomColor and so unchecks all three, even though it uses the Silver style; the other
        /// theme buttons are enabled without a checked state.
        /// </summary>
        private void CanExecuteChangeRibbonColor(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            var param = e.Parameter as IButtonCommandParameter;
            if (param is null) return;

            if (e.Command == MainCommands.BlackTheme)
            {
                param.IsChecked = !m_CustomColor && (m_ActiveRibbonColor == eRibbonVisualStyle.Office2007Black);
                param.ValueChanged = true;
            }
            else if (e.Command == MainCommands.BlueTheme)
            {
                param.IsChecked = !m_CustomColor && (m_ActiveRibbonColor == eRibbonVisualStyle.Office2007Blue);
                param.ValueChanged = true;
            }
            else if (e.Command == MainCommands.SilverTheme)
            {
                param.IsChecked = !m_CustomColor && (m_ActiveRibbonColor == eRibbonVisualStyle.Office2007Silver);
                param.ValueChanged = true;
            }
        }

        private void ChangeRibbonColor(object sender, ExecutedRoutedEventArgs e)
        {
            var command = e.Command;
            // Black, Blue and Silver use the plain scheme, with Transparent meaning no tint;
            // Orange, Magenta, Green and DarkBlue use the Silver scheme tinted with their own
            // colour.
            if (command == MainCommands.BlueTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Blue, eDockVisualStyle.Office2007Blue,
            Colors.Transparent);
            else if (command == MainCommands.BlackTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Black, eDockVisualStyle.Office2007Black,
            Colors.Transparent);
            else if (command == MainCommands.SilverTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Silver, eDockVisualStyle.Office2007Silver,
            Colors.Transparent);
            else if (command == MainCommands.OrangeTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Silver, eDockVisualStyle.Office2007Silver,
                    Color.FromArgb(0xFF, 0xFF, 0x80, 0x00));
            else if (command == MainCommands.MagentaTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Silver, eDockVisualStyle.Office2007Silver,
                    Color.FromArgb(0xFF, 0xD7, 0x17, 0xCC));
            else if (command == MainCommands.GreenTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Silver, eDockVisualStyle.Office2007Silver,
                    Color.FromArgb(0xFF, 0x00, 0x95, 0x04));
            else if (command == MainCommands.DarkBlueTheme)
                ChangeColors(eRibbonVisualStyle.Office2007Silver, eDockVisualStyle.Office2007Silver,
                    Colors.SteelBlue);
        }

        /// <summary>
        /// Saves the chosen styles, then recolours the ribbon and the dock together so both match.
        /// A tint colour selects the ChangeColorScheme overload that takes a base colour.
        /// </summary>
        private void ChangeColors(eRibbonVisualStyle ribbonColor, eDockVisualStyle dockColor, Color customBaseColor)
        {
            m_ActiveRibbonColor = ribbonColor;
            m_ActiveDockStyle = dockColor;
            m_CustomColor = customBaseColor != Colors.Transparent;
            if (m_CustomColor)
            {
                AppRibbon.ChangeColorScheme(ribbonColor, customBaseColor);
                AppDock.ChangeColorScheme(dockColor, customBaseColor);
            }
            else
            {
                AppRibbon.ChangeColorScheme(ribbonColor);
                AppDock.ChangeColorScheme(dockColor);
            }
        }

        /// <summary>
        /// Replaces the dock site's built-in menu and selector texts with localized resources;
        /// InitializeRibbon calls it before any command set-up.
        /// </summary>
        private void LocalizeDockSiteSystemText(DockSite ds)
        {
            var dl = ds.SystemText; //Alias
            dl.OptionsMenuAutoHideText = MainWindowLoc.OptionsMenuAutoHideText;
            dl.OptionsMenuDockableText = MainWindowLoc.OptionsMenuDockableText;
            dl.OptionsMenuFloatingText = MainWindowLoc.OptionsMenuFloatingText;
            dl.OptionsMenuHideText = MainWindowLoc.OptionsMenuHideText;
            dl.OptionsMenuTabbedDocumentText = MainWindowLoc.OptionsMenuTabbedDocumentText;
            dl.DockSelectorActiveFilesText = MainWindowLoc.DockSelectorActiveFilesText;
            dl.DockSelectorActiveToolWindowsText = MainWindowLoc.DockSelectorActiveToolWindowsText;
        }
    }
}
