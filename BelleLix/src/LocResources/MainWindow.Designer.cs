namespace BelleLix.LocResources {
    /// <summary>
    ///   The strings of MainWindow.resx; written as ResGen would (/str), one line a string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MainWindow {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal MainWindow() {
        }
        public static global::System.Resources.ResourceManager ResourceManager {
            get { return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("BelleLix.LocResources.MainWindow", typeof(MainWindow).Assembly)); }
        }
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        public static string About { get { return ResourceManager.GetString("About", resourceCulture); } }
        public static string AnotherApplicationInstanceRunning { get { return ResourceManager.GetString("AnotherApplicationInstanceRunning", resourceCulture); } }
        public static string BMPImageFilter { get { return ResourceManager.GetString("BMPImageFilter", resourceCulture); } }
        public static string BelleLixMsgTips { get { return ResourceManager.GetString("BelleLixMsgTips", resourceCulture); } }
        public static string BelleLixRCTitle { get { return ResourceManager.GetString("BelleLixRCTitle", resourceCulture); } }
        public static string BelleLixTitle { get { return ResourceManager.GetString("BelleLixTitle", resourceCulture); } }
        public static string BetaBelleLixTitle { get { return ResourceManager.GetString("BetaBelleLixTitle", resourceCulture); } }
        public static string BlackThemeCommand { get { return ResourceManager.GetString("BlackThemeCommand", resourceCulture); } }
        public static string BlueThemeCommand { get { return ResourceManager.GetString("BlueThemeCommand", resourceCulture); } }
        public static string CheckAppUpdateCommand { get { return ResourceManager.GetString("CheckAppUpdateCommand", resourceCulture); } }
        public static string CheckModelUpdateCommand { get { return ResourceManager.GetString("CheckModelUpdateCommand", resourceCulture); } }
        public static string CheckSoftwareUpdate { get { return ResourceManager.GetString("CheckSoftwareUpdate", resourceCulture); } }
        public static string ContactUs { get { return ResourceManager.GetString("ContactUs", resourceCulture); } }
        public static string CopyCommand { get { return ResourceManager.GetString("CopyCommand", resourceCulture); } }
        public static string CurrentSoftwareVersion { get { return ResourceManager.GetString("CurrentSoftwareVersion", resourceCulture); } }
        public static string DarkBlueThemeCommand { get { return ResourceManager.GetString("DarkBlueThemeCommand", resourceCulture); } }
        public static string DockSelectorActiveFilesText { get { return ResourceManager.GetString("DockSelectorActiveFilesText", resourceCulture); } }
        public static string DockSelectorActiveToolWindowsText { get { return ResourceManager.GetString("DockSelectorActiveToolWindowsText", resourceCulture); } }
        public static string DocumentChangedMessage { get { return ResourceManager.GetString("DocumentChangedMessage", resourceCulture); } }
        public static string DocumentSaveTitle { get { return ResourceManager.GetString("DocumentSaveTitle", resourceCulture); } }
        public static string DrawEllipseCommand { get { return ResourceManager.GetString("DrawEllipseCommand", resourceCulture); } }
        public static string DrawLineCommand { get { return ResourceManager.GetString("DrawLineCommand", resourceCulture); } }
        public static string DrawRectangleCommand { get { return ResourceManager.GetString("DrawRectangleCommand", resourceCulture); } }
        public static string DrawRoomCommand { get { return ResourceManager.GetString("DrawRoomCommand", resourceCulture); } }
        public static string DrawRulerCommand { get { return ResourceManager.GetString("DrawRulerCommand", resourceCulture); } }
        public static string DrawTextCommand { get { return ResourceManager.GetString("DrawTextCommand", resourceCulture); } }
        public static string DrawWallCommand { get { return ResourceManager.GetString("DrawWallCommand", resourceCulture); } }
        public static string ElectricBom { get { return ResourceManager.GetString("ElectricBom", resourceCulture); } }
        public static string ExitCommand { get { return ResourceManager.GetString("ExitCommand", resourceCulture); } }
        public static string FAQHelp { get { return ResourceManager.GetString("FAQHelp", resourceCulture); } }
        public static string FileCouldNotBeFound { get { return ResourceManager.GetString("FileCouldNotBeFound", resourceCulture); } }
        public static string FileDescription { get { return ResourceManager.GetString("FileDescription", resourceCulture); } }
        public static string FileDisplayAll { get { return ResourceManager.GetString("FileDisplayAll", resourceCulture); } }
        public static string FileOpenFailedMessage { get { return ResourceManager.GetString("FileOpenFailedMessage", resourceCulture); } }
        public static string GreenThemeCommand { get { return ResourceManager.GetString("GreenThemeCommand", resourceCulture); } }
        public static string Help { get { return ResourceManager.GetString("Help", resourceCulture); } }
        public static string ImportCommand { get { return ResourceManager.GetString("ImportCommand", resourceCulture); } }
        public static string ImportFloorplanCommand { get { return ResourceManager.GetString("ImportFloorplanCommand", resourceCulture); } }
        public static string JPGImageFilter { get { return ResourceManager.GetString("JPGImageFilter", resourceCulture); } }
        public static string MagentaThemeCommand { get { return ResourceManager.GetString("MagentaThemeCommand", resourceCulture); } }
        public static string ModelCannotDragException { get { return ResourceManager.GetString("ModelCannotDragException", resourceCulture); } }
        public static string ModelDragExceptionTitle { get { return ResourceManager.GetString("ModelDragExceptionTitle", resourceCulture); } }
        public static string NetworkUnavailableMessage { get { return ResourceManager.GetString("NetworkUnavailableMessage", resourceCulture); } }
        public static string NetworkUnavailableTitle { get { return ResourceManager.GetString("NetworkUnavailableTitle", resourceCulture); } }
        public static string NewCommand { get { return ResourceManager.GetString("NewCommand", resourceCulture); } }
        public static string NoModelUpdatedException { get { return ResourceManager.GetString("NoModelUpdatedException", resourceCulture); } }
        public static string NotResister { get { return ResourceManager.GetString("NotResister", resourceCulture); } }
        public static string OpenCommand { get { return ResourceManager.GetString("OpenCommand", resourceCulture); } }
        public static string OptionsCommand { get { return ResourceManager.GetString("OptionsCommand", resourceCulture); } }
        public static string OptionsMenuAutoHideText { get { return ResourceManager.GetString("OptionsMenuAutoHideText", resourceCulture); } }
        public static string OptionsMenuDockableText { get { return ResourceManager.GetString("OptionsMenuDockableText", resourceCulture); } }
        public static string OptionsMenuFloatingText { get { return ResourceManager.GetString("OptionsMenuFloatingText", resourceCulture); } }
        public static string OptionsMenuHideText { get { return ResourceManager.GetString("OptionsMenuHideText", resourceCulture); } }
        public static string OptionsMenuTabbedDocumentText { get { return ResourceManager.GetString("OptionsMenuTabbedDocumentText", resourceCulture); } }
        public static string OrangeThemeCommand { get { return ResourceManager.GetString("OrangeThemeCommand", resourceCulture); } }
        public static string PNGImageFilter { get { return ResourceManager.GetString("PNGImageFilter", resourceCulture); } }
        public static string PanCommand { get { return ResourceManager.GetString("PanCommand", resourceCulture); } }
        public static string PointerCommand { get { return ResourceManager.GetString("PointerCommand", resourceCulture); } }
        public static string PrintBelleLix2DView { get { return ResourceManager.GetString("PrintBelleLix2DView", resourceCulture); } }
        public static string PrintCommand { get { return ResourceManager.GetString("PrintCommand", resourceCulture); } }
        public static string PrinterDisplayHtml { get { return ResourceManager.GetString("PrinterDisplayHtml", resourceCulture); } }
        public static string PrinterFileDescription { get { return ResourceManager.GetString("PrinterFileDescription", resourceCulture); } }
        public static string PublicCommand { get { return ResourceManager.GetString("PublicCommand", resourceCulture); } }
        public static string RotateCommand { get { return ResourceManager.GetString("RotateCommand", resourceCulture); } }
        public static string SaveAsBelleLixCommand { get { return ResourceManager.GetString("SaveAsBelleLixCommand", resourceCulture); } }
        public static string SaveAsCommand { get { return ResourceManager.GetString("SaveAsCommand", resourceCulture); } }
        public static string SaveAsImageCommand { get { return ResourceManager.GetString("SaveAsImageCommand", resourceCulture); } }
        public static string SaveCommand { get { return ResourceManager.GetString("SaveCommand", resourceCulture); } }
        public static string SaveDialogTitle { get { return ResourceManager.GetString("SaveDialogTitle", resourceCulture); } }
        public static string ScalingSettingPage { get { return ResourceManager.GetString("ScalingSettingPage", resourceCulture); } }
        public static string SendReportSucceeded { get { return ResourceManager.GetString("SendReportSucceeded", resourceCulture); } }
        public static string SequenceMeter { get { return ResourceManager.GetString("SequenceMeter", resourceCulture); } }
        public static string ShareCommand { get { return ResourceManager.GetString("ShareCommand", resourceCulture); } }
        public static string ShowHomePage { get { return ResourceManager.GetString("ShowHomePage", resourceCulture); } }
        public static string SilverThemeCommand { get { return ResourceManager.GetString("SilverThemeCommand", resourceCulture); } }
        public static string ThanksForYourFeedBack { get { return ResourceManager.GetString("ThanksForYourFeedBack", resourceCulture); } }
        public static string TutorialHelp { get { return ResourceManager.GetString("TutorialHelp", resourceCulture); } }
        public static string UntitledFileName { get { return ResourceManager.GetString("UntitledFileName", resourceCulture); } }
        public static string UpdateDimensionCommand { get { return ResourceManager.GetString("UpdateDimensionCommand", resourceCulture); } }
        public static string UpdateWiringCommand { get { return ResourceManager.GetString("UpdateWiringCommand", resourceCulture); } }
        public static string UploadDesignCommand { get { return ResourceManager.GetString("UploadDesignCommand", resourceCulture); } }
        public static string WiringBom { get { return ResourceManager.GetString("WiringBom", resourceCulture); } }
        public static string ZoomCommand { get { return ResourceManager.GetString("ZoomCommand", resourceCulture); } }
        public static string ZoomToFitCommand { get { return ResourceManager.GetString("ZoomToFitCommand", resourceCulture); } }
        public static string obdaNiaPrintAds { get { return ResourceManager.GetString("obdaNiaPrintAds", resourceCulture); } }
    }
}
