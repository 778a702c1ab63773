namespace BelleLix.LocResources {
    /// <summary>
    ///   The strings of MainResourceDictionary.resx; written as ResGen would (/str), one line a string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MainResourceDictionary {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal MainResourceDictionary() {
        }
        public static global::System.Resources.ResourceManager ResourceManager {
            get { return resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("BelleLix.LocResources.MainResourceDictionary", typeof(MainResourceDictionary).Assembly)); }
        }
        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        public static string PointCmdHelperInfo { get { return ResourceManager.GetString("PointCmdHelperInfo", resourceCulture); } }
        public static string DrawWallCmdHelperInfo { get { return ResourceManager.GetString("DrawWallCmdHelperInfo", resourceCulture); } }
        public static string DrawRoomCmdHelperInfo { get { return ResourceManager.GetString("DrawRoomCmdHelperInfo", resourceCulture); } }
        public static string DrawTextCmdHelperInfo { get { return ResourceManager.GetString("DrawTextCmdHelperInfo", resourceCulture); } }
        public static string DrawLineCmdHelperInfo { get { return ResourceManager.GetString("DrawLineCmdHelperInfo", resourceCulture); } }
        public static string DrawEllipseCmdHelperInfo { get { return ResourceManager.GetString("DrawEllipseCmdHelperInfo", resourceCulture); } }
        public static string DrawRectangleCmdHelperInfo { get { return ResourceManager.GetString("DrawRectangleCmdHelperInfo", resourceCulture); } }
        public static string DrawRulerCmdHelperInfo { get { return ResourceManager.GetString("DrawRulerCmdHelperInfo", resourceCulture); } }
        public static string PanCmdHelperInfo { get { return ResourceManager.GetString("PanCmdHelperInfo", resourceCulture); } }
        public static string RotateCmdHelperInfo { get { return ResourceManager.GetString("RotateCmdHelperInfo", resourceCulture); } }
        public static string ZoomCmdHelperInfo { get { return ResourceManager.GetString("ZoomCmdHelperInfo", resourceCulture); } }
        public static string ZoomToFitCmdHelperInfo { get { return ResourceManager.GetString("ZoomToFitCmdHelperInfo", resourceCulture); } }
        public static string MaterialDragCmdHelperInfo { get { return ResourceManager.GetString("MaterialDragCmdHelperInfo", resourceCulture); } }
        public static string DoorWindowDragCmdHelperInfo { get { return ResourceManager.GetString("DoorWindowDragCmdHelperInfo", resourceCulture); } }
    }
}
