/*
 * Defines the application's commands as static fields that the ribbon and other code refer to by
 * field. Most are ButtonDropDownCommand objects built from a localized text in
 * LocResources.MainWindow, a second string, one or two image paths, and the Ribbon type. Two are
 * bare RoutedCommand objects. All are created by static field initializers in the order written,
 * so every resource string is read once, when the class is first used.
 */
using DevComponents.WpfRibbon;
using System.Windows.Input;

namespace BelleLix
{
    /// <summary>
    /// Represents application common commands
    /// </summary>
    public static class MainCommands
    {
        // create commands
        public static ButtonDropDownCommand Options = new ButtonDropDownCommand(LocResources.MainWindow.OptionsCommand, "options", "Images/Options.png", typeof(Ribbon));
        /// <summary>
        /// The second string is "ProductModel" rather than a name matching the field.
        /// </summary>
        public static ButtonDropDownCommand Import = new ButtonDropDownCommand(LocResources.MainWindow.ImportCommand, "ProductModel", "Images/Importproduct32.png", typeof(Ribbon));
        public static ButtonDropDownCommand Share = new ButtonDropDownCommand(LocResources.MainWindow.ShareCommand, "shareDoc", "Images/Share2Web32.png", typeof(Ribbon));
        /// <summary>
        /// The Publish field takes its text from the PublicCommand resource.
        /// </summary>
        public static ButtonDropDownCommand Publish = new ButtonDropDownCommand(LocResources.MainWindow.PublicCommand, "publish", "Images/Pubish2Web32.png", typeof(Ribbon));
        /// <summary>
        /// The blue, black and silver theme commands each pass two image paths, one of them the
        /// file ending in 16.
        /// </summary>
        public static ButtonDropDownCommand BlueTheme = new ButtonDropDownCommand(LocResources.MainWindow.BlueThemeCommand, "blueTheme", "Images/SchemeBlue.png", "Images/SchemeBlue16.png", typeof(Ribbon));
        public static ButtonDropDownCommand BlackTheme = new ButtonDropDownCommand(LocResources.MainWindow.BlackThemeCommand, "blackTheme", "Images/SchemeBlack.png", "Images/SchemeBlack16.png", typeof(Ribbon));
        public static ButtonDropDownCommand SilverTheme = new ButtonDropDownCommand(LocResources.MainWindow.SilverThemeCommand, "silverTheme", "Images/SchemeSilver.png", "Images/SchemeSilver16.png", typeof(Ribbon));
        /// <summary>
        /// The orange, magenta, green and dark blue theme commands are built with no image path at
        /// all.
        /// </summary>
        public static ButtonDropDownCommand OrangeTheme = new ButtonDropDownCommand(LocResources.MainWindow.OrangeThemeCommand, "orangeTheme", typeof(Ribbon));
        public static ButtonDropDownCommand MagentaTheme = new ButtonDropDownCommand(LocResources.MainWindow.MagentaThemeCommand, "magentaTheme", typeof(Ribbon));
        public static ButtonDropDownCommand GreenTheme = new ButtonDropDownCommand(LocResources.MainWindow.GreenThemeCommand, "greenTheme", typeof(Ribbon));
        public static ButtonDropDownCommand DarkBlueTheme = new ButtonDropDownCommand(LocResources.MainWindow.DarkBlueThemeCommand, "darkBlueTheme", typeof(Ribbon));
        /// <summary>
        /// The pointer, drawing, pan, rotate and zoom commands below follow one pattern: localized
        /// text, a lower-camel string and a single 32 image.
        /// </summary>
        public static ButtonDropDownCommand Point = new ButtonDropDownCommand(LocResources.MainWindow.PointerCommand, "point", "Images/Point32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawRoom = new ButtonDropDownCommand(LocResources.MainWindow.DrawRoomCommand, "drawRoom", "Images/DrawRoom32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawWall = new ButtonDropDownCommand(LocResources.MainWindow.DrawWallCommand, "drawWall", "Images/Wall32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawText = new ButtonDropDownCommand(LocResources.MainWindow.DrawTextCommand, "drawText", "Images/NewText32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawLine = new ButtonDropDownCommand(LocResources.MainWindow.DrawLineCommand, "drawLine", "Images/NewLine32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawEllipse = new ButtonDropDownCommand(LocResources.MainWindow.DrawEllipseCommand, "drawEllipse", "Images/NewEllipse32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawRectangle = new ButtonDropDownCommand(LocResources.MainWindow.DrawRectangleCommand, "drawRectangle", "Images/NewRectangle32.png", typeof(Ribbon));
        public static ButtonDropDownCommand DrawRuler = new ButtonDropDownCommand(LocResources.MainWindow.DrawRulerCommand, "drawRuler", "Images/ruler.png", typeof(Ribbon));
        public static ButtonDropDownCommand Pan = new ButtonDropDownCommand(LocResources.MainWindow.PanCommand, "pan", "Images/NewPan32.png", typeof(Ribbon));
        public static ButtonDropDownCommand Rotate = new ButtonDropDownCommand(LocResources.MainWindow.RotateCommand, "rotate", "Images/Rotate32.png", typeof(Ribbon));
        public static ButtonDropDownCommand Zoom = new ButtonDropDownCommand(LocResources.MainWindow.ZoomCommand, "zoom", "Images/ZoomTool32.png", typeof(Ribbon));
        public static ButtonDropDownCommand ZoomToFit = new ButtonDropDownCommand(LocResources.MainWindow.ZoomToFitCommand, "zoomtofit", "Images/ZoomFit32.png", typeof(Ribbon));
        /// <summary>
        /// The text comes from UploadDesignCommand, and the second string is
        /// "UserDesignFileUpload", although the field is named ShowOnlineDesigns.
        /// </summary>
        public static ButtonDropDownCommand ShowOnlineDesigns = new ButtonDropDownCommand(LocResources.MainWindow.UploadDesignCommand, "UserDesignFileUpload", "Images/OpenFromWeb32.png", typeof(Ribbon));
        public static ButtonDropDownCommand UpdateWiring = new ButtonDropDownCommand(LocResources.MainWindow.UpdateWiringCommand, "updateWiring", "Images/ConnectWire32.png", typeof(Ribbon));
        public static ButtonDropDownCommand UpdateDimension = new ButtonDropDownCommand(LocResources.MainWindow.UpdateDimensionCommand, "dimension", "Images/Dimension32.png", typeof(Ribbon));
        /// <summary>
        /// The help, home page, contact and about commands read resources without the Command
        /// suffix, such as Help and About.
        /// </summary>
        public static ButtonDropDownCommand DynamicHelp = new ButtonDropDownCommand(LocResources.MainWindow.Help, "dynamicHelp", "Images/DynamicHelp32.png", typeof(Ribbon));
        public static ButtonDropDownCommand TutorialHelp = new ButtonDropDownCommand(LocResources.MainWindow.TutorialHelp, "tutorialHelp", "Images/TutorialHelp32.png", typeof(Ribbon));
        public static ButtonDropDownCommand FAQHelp = new ButtonDropDownCommand(LocResources.MainWindow.FAQHelp, "faqHelp", "Images/FAQHelp32.png", typeof(Ribbon));
        public static ButtonDropDownCommand ShowHomePage = new ButtonDropDownCommand(LocResources.MainWindow.ShowHomePage, "showHomePage", "Images/HomePage32.png", typeof(Ribbon));
        public static ButtonDropDownCommand ContactUs = new ButtonDropDownCommand(LocResources.MainWindow.ContactUs, "contactUs", "Images/ContactUs32.png", typeof(Ribbon));
        public static ButtonDropDownCommand AboutApp = new ButtonDropDownCommand(LocResources.MainWindow.About, "aboutApp", "Images/About32.png", typeof(Ribbon));
        /// <summary>
        /// The save and update-check commands use their own field names as the second string.
        /// </summary>
        public static ButtonDropDownCommand SaveAsBelleLixCommand = new ButtonDropDownCommand(LocResources.MainWindow.SaveAsBelleLixCommand, "SaveAsBelleLixCommand", "Images/BelleLix32.png", typeof(Ribbon));
        public static ButtonDropDownCommand SaveAsImageCommand = new ButtonDropDownCommand(LocResources.MainWindow.SaveAsImageCommand, "SaveAsImageCommand", "Images/SaveAsImage32.png", typeof(Ribbon));
        public static ButtonDropDownCommand CheckModelUpdateCommand = new ButtonDropDownCommand(LocResources.MainWindow.CheckModelUpdateCommand, "CheckModelUpdateCommand", "Images/ModelCheckUpdate32.png", typeof(Ribbon));
        public static ButtonDropDownCommand CheckAppUpdateCommand = new ButtonDropDownCommand(LocResources.MainWindow.CheckAppUpdateCommand, "CheckAppUpdateCommand", "Images/CheckUpdate32.png", typeof(Ribbon));
        public static ButtonDropDownCommand ImportFloorplanCommand = new ButtonDropDownCommand(LocResources.MainWindow.ImportFloorplanCommand, "ImportFloorplanCommand", "Images/DrawingImageImport32x32.png", typeof(Ribbon));

        /// <summary>
        /// Takes the literal "Crash" as its text instead of a localized resource, so it shows the
        /// same in every language.
        /// </summary>
        public static ButtonDropDownCommand CrashApp = new ButtonDropDownCommand("Crash", "CrashApp", "Images/Crash.png", typeof(Ribbon));

        /// <summary>
        /// Also uses literal text rather than a resource, with the same string for both text and
        /// second argument.
        /// </summary>
        public static ButtonDropDownCommand UploadModel = new ButtonDropDownCommand("UploadModel", "UploadModel", "Images/Helicopter32.png", typeof(Ribbon));
        
        /// <summary>
        /// A plain RoutedCommand with no text, image or owner type. What it does depends on command
        /// bindings set up outside this class.
        /// </summary>
        public static RoutedCommand DeleteObjectCmd = new RoutedCommand();
        /// <summary>
        /// Like DeleteObjectCmd, it carries no text and acts only through a binding.
        /// </summary>
        public static RoutedCommand SaveBomCommand = new RoutedCommand();
    }
}
