namespace BelleLix.LocResources {
    /// <summary>
    ///   The ResourceManager of MainResourceDictionary.resx; its strings are read by key
    ///   (MainWindow.UpdateStatusCommandHelperInfo), so it has no string properties.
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
    }
}
